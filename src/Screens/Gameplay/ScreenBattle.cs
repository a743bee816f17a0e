/*
 * Battle HUD reached through a static instance. Its update methods read gold, hero count and
 * next-day gold from the current battle and write them to text fields. Nothing refreshes on its
 * own, so callers must invoke them whenever the values change.
 */
using Cores;
using TMPro;
using UnityEngine;

namespace Screens.Gameplay
{
    public class ScreenBattle : MonoBehaviour
    {
        public static ScreenBattle Main;
        
        public TMP_Text goldTxt;
        public TMP_Text heroesTxt;
        public TMP_Text goldNextDayTxt;
        
        private void Awake()
        {
            Main = this;
        }

        public void UpdateGold()
        {
            var gold = TDGame.Battle.Gold;
            goldTxt.SetText($"{gold}");
        }

        public void UpdateHeroCount()
        {
            var curCount = TDGame.Battle.Heroes.Count;
            var max = TDGame.Battle.MaxHeroesAmount;
            // Shows current over maximum, such as 3/10.
            heroesTxt.SetText($"{curCount}/{max}");
        }

        public void UpdateCurrenciesNextDayTxt()
        {
            // N0 groups thousands with no decimals, so 12500 shows as +12,500 under an English
            // culture.
            goldNextDayTxt.SetText($"+{TDGame.Battle.GoldNextDay:N0}");
        }

        public void OnDay()
        {
            
        }

        public void OnNight()
        {
            
        }
    }
}
