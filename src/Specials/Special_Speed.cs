/*
 * Buff that adds one speed effect to the ally team's general effects on activation and removes it
 * on deactivation.
 */
namespace Specials
{
    using Effects;
    using Entities;

    public class Special_Speed : SpecialBuff
    {
        private Effect_SpecialSpeed effect;

        public override void OnActive()
        {
            // Creating it only once keeps the same instance, so removal matches the effect that
            // was added.
            if (effect == null) effect = new Effect_SpecialSpeed();
            Cores.TDGame.Battle.AddGeneralEffect(effect, EntityTeam.Ally);
        }

        public override void OnDeactivate()
        {
            Cores.TDGame.Battle.RemoveGeneralEffect(effect, EntityTeam.Ally);
        }

        public override string IconKey { get; } = "buff_icon_speed";
    }
}
