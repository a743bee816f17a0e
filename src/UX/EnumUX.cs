/*
 * Enums naming the context of a shown tip, such as choosing where to summon, build or move, and of
 * an error message.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UX
{
    public enum TipContext {
        Unknown = 0,
        ChoosePlaceToSummon = 1,
        ChooseHeroToFollow = 2,
        ChoosePlaceToBuild = 3,
        ChoosePlaceToMove = 4
    }

    public enum ErrorContext
    {
        ReachMaximumNumberOfHeroes = 0,
        LetSummonHeroesFirst = 1,
        NeedAtLeastOneHeroWithoutMinions = 2,
        CanOnlyBeUsedAtDay = 3,
        CanOnlyBeUsedAtNight = 4
    }
}
