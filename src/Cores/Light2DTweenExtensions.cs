/*
 * Adds DOColor to Light2D by tweening the light's color through a getter and a setter.
 */
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;
using UnityEngine.Rendering.Universal;

namespace Cores
{
    public static class Light2DTweenExtensions
    {
        public static TweenerCore<Color, Color, ColorOptions> DOColor(this Light2D target, Color endValue, float duration)
        {
            var t = DOTween.To(() => target.color , x => target.color = x, endValue, duration);
            // Setting the light as the target lets DOTween find or kill the tween by that light.
            t.SetTarget(target);
            return t;
        }
    }
}
