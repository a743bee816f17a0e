/*
 * Enums for an ice minion's attack or defend state and an ability's read-only or interactive mode.
 */
using Animancer;
using Cards;
using Entities;
using UnityEngine;

namespace Abilities
{
    public enum MinionIceState
    {
        Attack = 0,
        Defend = 1
    }

    public enum AbilityInteractType
    {
        ReadOnly = 0,
        Interact = 1,
    }
}
