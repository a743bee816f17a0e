/*
 * Action that casts the entity's skill on start and keeps running until the skill stops reporting
 * IsCasting.
 */
using Abilities;
using BehaviorDesigner.Runtime.Tasks;
using Entities;
using Maps;
using UnityEngine;

namespace AI.Actions
{
    public class CastSkill : EntityAction
    {
        private SkillBase Skill;
        public override void OnStart()
        {
            // The skill is fetched from Self once and reused on later starts.
            if (Skill is null) Skill = Self.Skill;
            Debug.Log("Cast...");
            Skill.Cast();
        }


        public override void OnEnd()
        {
            Debug.Log("End cast...");
        }

        public override TaskStatus OnUpdate()
        {
            if (Skill.IsCasting == false) return TaskStatus.Success;
            return TaskStatus.Running;
        }
    }
}
