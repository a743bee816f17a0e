/*
 * Area spell that heals each non-monster entity inside the indicator's radius through HealPercent
 * with healPercent when the cast finishes.
 */
using Indicators;
using UnityEngine;

namespace Spell
{
    public class SpellHealAOE : ISpellBase
    {
        public const float radius = 3;
        public const float healPercent = .5f;

        private SpellDetector _detector;

        public void UseIndicator(Indicator indicator)
        {
            _detector = indicator.UsePoint(radius).GetComponentInChildren<SpellDetector>(true);
        }

        /// <summary>
        /// UseIndicator must run first to set the detector, and the position argument is not read.
        /// </summary>
        public void FinishCast(Vector2 position)
        {
            foreach (var target in _detector.Allies)
            {
                target.HealPercent(healPercent);
            }
        }
    }
}
