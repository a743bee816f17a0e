/*
 * Buff that heals every ally by HealingPercent each time a night ends; activating and deactivating
 * it do nothing on their own.
 */
using Cores;
using Cysharp.Threading.Tasks;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Specials
{
    public class Special_Heal : SpecialBuff
    {
        public float HealingPercent = .25f;

        public override string IconKey { get; } = "buff_icon_heal";

        public override void OnActive()
        {
        }

        public override void OnDeactivate()
        {
        }

        public override void OnExitNight()
        {
            foreach (var hero in TDGame.Battle.Allies)
            {
                hero.HealPercent(HealingPercent);
            }
        }
    }
}
