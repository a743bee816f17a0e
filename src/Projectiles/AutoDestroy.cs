/*
 * Destroys its GameObject a set number of seconds after each enable, using an unawaited UniTask
 * delay.
 */
namespace Projectiles
{
    using Cysharp.Threading.Tasks;
    using UnityEngine;
    
    public class AutoDestroy : MonoBehaviour
    {
        [SerializeField] private float time = 3f;

        private async void OnEnable()
        {
            DestroyAfter().Forget();
        }
        
        private async UniTask DestroyAfter()
        {
            await UniTask.WaitForSeconds(time);
            // Skips Destroy if the component was destroyed during the wait.
            if (this) Destroy(gameObject);
        }
    }
}
