/*
 * Holds per-day spawn settings and a hero cap as an editor-created asset.
 */
using System.Collections.Generic;
using UnityEngine;


namespace Cores
{
    [CreateAssetMenu(menuName = "Configs/Spawn Level", fileName = "spawn_", order = 0)]
    public class LevelConfig : ScriptableObject
    {
        [Space] public int MaxHero = 3;

        [Space] public List<DayConfig> days;

        /// <summary>
        /// Days are 1-based: GetDay(1) returns days[0], and day 0 is out of range.
        /// </summary>
        public DayConfig GetDay(int day)
        {
            return days[day - 1];
        }

        /// <summary>
        /// Renumbers every entry in the editor, so its day field matches its 1-based position.
        /// </summary>
        void OnValidate()
        {
            for (int i = 0; i < days.Count; i++)
            {
                days[i].day = i + 1;
            }
        }
    }
}
