/*
 * Stats with cached values built from modifiers. A StatModifier holds a mutable value and a fixed
 * type. A CharacterStat keeps a list of them and recomputes only while flagged dirty, which adding
 * or removing a modifier sets. Changing a modifier's Value in place does not set the flag, so
 * whoever does that must mark the stat dirty.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Kryz.CharacterStats
{
    public enum StatModType
    {
        Flat = 100,
        PercentAdd = 200,
        PercentMult = 300
    }

    public class StatModifier
    {
        public float Value;
        public readonly StatModType Type;

        public StatModifier(float value, StatModType type)
        {
            Value = value;
            Type = type;
        }
    }

    public class CharacterStat
    {
        public float BaseValue;
        /// <summary>
        /// Starts true so the first read computes the value.
        /// </summary>
        public bool isDirty = true;

        private float _value;
        private readonly List<StatModifier> statModifiers = new List<StatModifier>();

        public CharacterStat(float baseValue)
        {
            BaseValue = baseValue;
        }

        // Flat adds, PercentAdd sums then multiplies once, PercentMult multiplies each, in that order.
        public float Value
        {
            get
            {
                if (isDirty)
                {
                    var flat = statModifiers.Where(m => m.Type == StatModType.Flat).Sum(m => m.Value);
                    var percentAdd = statModifiers.Where(m => m.Type == StatModType.PercentAdd).Sum(m => m.Value);
                    var percentMult = statModifiers.Where(m => m.Type == StatModType.PercentMult).Aggregate(1f, (v, m) => v * (1 + m.Value));
                    // E.g. base 100, flat 20, percent-add 0.1 and 0.2, percent-mult 0.5: (100+20)
                    // * 1.3 * 1.5 = 234.
                    _value = (BaseValue + flat) * (1 + percentAdd) * percentMult;
                    isDirty = false;
                }
                return _value;
            }
        }

        public void AddModifier(StatModifier modifier)
        {
            statModifiers.Add(modifier);
            isDirty = true;
        }

        public void RemoveModifier(StatModifier modifier)
        {
            statModifiers.Remove(modifier);
            isDirty = true;
        }
    }
}
