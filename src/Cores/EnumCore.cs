/*
 * Shared tuning constants, such as distances, cost factors and the gold price of moving, plus the
 * day and night phase enum.
 */
using UnityEngine;

namespace Cores
{
    public static class Constant
    {
        public const float DefaultReachedDistance = 0.35f;
        public const float SafeDistance = 5;
        public const float MaxSafeDistance = 4.8f;
        public const float MinSafeDistance = 2.5f;

        public const int FirstDay = 1;
        public const float SwitchTimeWait = 2;

        public const float HealingCostFactor = .65f;
        public const float RecallCostFactor = .6f;

        /// <summary>
        /// Gold the move button requires before it becomes clickable.
        /// </summary>
        public const int MoveCost = 10;

        public const int Infinity = -1;
        public const int ReRollCost = 1;
    }

    public enum DayTime
    {
        Day = 0,
        Night = 1,
    }
}
