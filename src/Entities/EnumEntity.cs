/*
 * Enums describing entities: team, kind, behavior state, facing, attack style, movement mode and
 * navigation agent type.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;

namespace Entities
{
    public enum EntityTeam
    {
        Ally = 0,
        Enemy = 1
    }

    public enum EntityType
    {
        Unset = 0,
        /// <summary>
        /// MainTower is -10, lower than every other kind.
        /// </summary>
        MainTower = -10,

        Hero = 10,
        Minion = 20,
        Tower = 30,
        Special = 40,
        Trap = 50,
        Spell = 60,

        /// <summary>
        /// Monster is the only kind at 100 or above.
        /// </summary>
        Monster = 100
    }

    public enum EntityState
    {
        Unset = 0,
        Idle = 1,
        Move = 2,
        Follow = 3,
        Attack = 4,
        Death = 5,
        Stun = 6
    }

    public enum LookDirection
    {
        /// <summary>
        /// The values are -1 and 1, the sign of a horizontal direction.
        /// </summary>
        Left = -1,
        Right = 1
    }
    
    public enum AttackType
    {
        None = -1,
        Melee = 0,
        Ranged = 1
    }

    public enum MoveType
    {
        Unset = 0,

        MoveToRequestedPoint = 1,
        MoveToRequestedTarget = 2,

        FindingTarget = 3,
        
        FollowToCommander = 4,

        MoveToMainTower = 5,
    }

    public enum AgentType
    {
        /// <summary>
        /// Static is -1, apart from the movable agent kinds.
        /// </summary>
        Static = -1,
        Ground = 0,
        Fly = 1,
        Water = 2
    }
}
