/*
 * Spell contract: GetSpell maps an id to a new spell instance, and unknown ids get the heal spell.
 * A spell is attached to an indicator, and the cast is then finished at a position.
 */
using Indicators;
using UnityEngine;

namespace Spell
{
    public interface ISpellBase
    {
        static ISpellBase GetSpell(string id) => id switch
        {
            "spell_001" => new SpellDamageAOE(),
            "spell_002" => new SpellHealAOE(),
            _ => new SpellHealAOE()
        };


        void UseIndicator(Indicator indicator);

        void StartCast()
        {
        }

        void FinishCast(Vector2 position);
    }
}
