/*
 * Ranged attack settings plus a knock-up effect prefab and clip, handing out an Attack_MinionMage
 * action.
 */
using Entities;
using Projectiles;
using UnityEngine;

namespace AI.Actions
{
    public class AttackMinionMage : AttackRanged
    {
        public GameObject knockUpVfx;
        public Animancer.ClipTransition knockUpClip;
        public override EntityAction Action { get; } = new Attack_MinionMage();
    }
}
