/*
 * Pulses a sprite's alpha with DOTween between its original alpha and a configured value. The
 * tween yoyos endlessly while the object is enabled and is killed on disable.
 */
using DG.Tweening;
using UnityEngine;

namespace Projectiles
{
    public class AlphaTweener : MonoBehaviour
    {
        [SerializeField] private float alpha = 0.65f;
        [SerializeField] private float duration = 0.25f;
        [SerializeField] private Ease ease = Ease.OutQuad;
        
        private SpriteRenderer renderer;
        private float startAlpha;
        private Tween _tween;
        private void Awake()
        {
            renderer = GetComponent<SpriteRenderer>();
            // Captured once, so every enable restarts the pulse from the sprite's original alpha.
            startAlpha = renderer.color.a;
        }

        private void OnEnable()
        {
            // A zero-duration fade snaps back to the start alpha, since disabling may have killed
            // the loop mid-fade.
            renderer.DOFade(startAlpha, 0);
            _tween = renderer.DOFade(alpha, duration)
                .SetEase(ease)
                .SetLoops(-1, LoopType.Yoyo);
        }

        private void OnDisable()
        {
            _tween?.Kill(false);
        }
    }
}
