/*
 * Buff that does nothing on activation or deactivation, but gives every current ally a shield of
 * the configured amount at each night start.
 */
namespace Specials
{
    public class Special_Shield : SpecialBuff
    {
        public override void OnActive() { }
        public override void OnDeactivate() { }
        public override void OnEnterNight()
        {
            foreach (var ally in Cores.TDGame.Battle.Allies)
            {
                ally.AddShield(shield);
            }
        }

        public int shield = 1000;
        public override string IconKey { get; } = "buff_icon_shield";
    }
}
