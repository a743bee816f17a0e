/*
 * Royal minion passive that, at awake, attaches an Effect_MinionRoyal bound to this component,
 * which holds a Stack count and a vfx transform.
 */
using Cores;
using Entities;
using Kryz.CharacterStats;
using UnityEngine;

namespace Abilities
{
    public class MinionRoyal_Passive : AbilityBase
    {
        private Entity Self;

        public Transform vfx;

        public int Stack { get; set; }

        public override AbilityInteractType InteractType { get; }

        public override void OnAwake()
        {
            Self = GetComponent<Entity>();
            Self.AddEffect(new Effect_MinionRoyal(this));
        }
    }
}
