/*
 * While active, this buff adds a fixed gold amount to the battle's next-day bonus, and on
 * deactivation it subtracts the same amount.
 */
using Cores;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Specials
{
    public class Special_Gold : SpecialBuff
    {
        public int BonusGold = 500;

        public override string IconKey { get; } = "buff_icon_gold";

        public override void OnActive()
        {
            TDGame.Battle.BonusGoldNextDay += BonusGold;
        }

        public override void OnDeactivate()
        {
            TDGame.Battle.BonusGoldNextDay -= BonusGold;
        }
    }
}
