/*
 * Which targets an attacker may pick: none, ground only by default, all, ground only, or flying
 * only.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Cards
{
    public enum AttackableFilter
    {
        None = -1,
        Default = 0, // Ground Only

        All = 10,
        OnlyGround = 100,
        OnlyFly = 110
    }
}
