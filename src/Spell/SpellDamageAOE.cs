/*
 * Area spell that damages each monster inside the indicator's radius by a share of that monster's
 * maximum HP when the cast finishes.
 */
using Indicators;
using UnityEngine;

namespace Spell
{
    public class SpellDamageAOE : ISpellBase
    {
        public const float radius = 4;
        public const float damagePercent = .65f;

        private SpellDetector _detector;

        public void UseIndicator(Indicator indicator)
        {
            _detector = indicator.UsePoint(radius).GetComponentInChildren<SpellDetector>(true);
        }

        /// <summary>
        /// UseIndicator must run first to set the detector. The targets come from the detector, not
        /// from the position. At 0.65, a monster with 200 max HP takes 130.
        /// </summary>
        public void FinishCast(Vector2 position)
        {
            foreach (var target in _detector.Enemies)
            {
                target.TakeDamage(target.MaxHP * damagePercent);
            }
        }
    }
}
