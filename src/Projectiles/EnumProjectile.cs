/*
 * Enums that configure projectiles: a Prefab or Origin parameter choice, homing or positioning
 * flight, distance or physics hit checks, aiming at a target, direction or position, and curved or
 * straight paths.
 */
using Animancer;
using Entities;
using UnityEngine;

namespace Projectiles
{
    public enum ProjectileParam
    {
        Prefab = 0,
        Origin = 1
    }

    public enum ProjectileType
    {
        None = 0,
        Homing = 1,
        Positioning = 2
    }

    public enum ProjectileHitMethod
    {
        Distance = 0,
        Physic = 10,
    }

    public enum ProjectileTarget
    {
        Target = 0,
        Direction = 10,
        Position = 20
    }

    public enum ProjectileTrajectory
    {
        Curve = 0, Line = 10,
    }
}
