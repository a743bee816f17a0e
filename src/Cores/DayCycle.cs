/*
 * Keeps a static reference to this instance from Awake and, when SetTime is called, tweens the 2D
 * main light to the day color over 1.5 seconds or to the night color over 3 seconds.
 */
using Cysharp.Threading.Tasks;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Rendering.Universal;

namespace Cores
{
    public class DayCycle : MonoBehaviour
    {
        public static DayCycle Main;

        [SerializeField] private Light2D mainLight;
        
        [SerializeField] private Color dayLight;
        [SerializeField] private Color nightLight;

        void Awake()
        {
            Main = this;
        }

        public void SetTime(DayTime time)
        {
            // Any DayTime value other than Day or Night leaves the light unchanged.
            switch (time)
            {
                case DayTime.Day:
                    mainLight.DOColor(dayLight, 1.5f).SetEase(Ease.InOutCirc);
                    break;
                case DayTime.Night:
                    mainLight.DOColor(nightLight, 3f).SetEase(Ease.InOutCirc);

                    break;
            }
        }
    }
}
