/*
 * Contract that adjusts incoming damage, given its amount and source transform, and returns the
 * new amount.
 */
using UnityEngine;

namespace Abilities {
    public interface ITakeDamageModifier
    {
        public float OnTakeDamage(float damage, Transform damageSource);
    }
}
