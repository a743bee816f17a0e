/*
 * Succeeds once the entity's skill reports its cooldown complete and fails until then.
 */
using Abilities;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace AI.Conditionals
{
    public class IsCompletedSkillCooldown : _EntityConditional
    {
        private SkillBase Skill;
        

        public override void OnStart()
        {
            // The skill is taken from the entity on the first start and reused on every later
            // start.
            if (Skill == null)
            {
                Skill = Self.Skill;
            }
        }

        public override TaskStatus OnUpdate()
        {
            if (!Skill.CompletedCooldown)
            {
                return TaskStatus.Failure;
            }

            return TaskStatus.Success;
        }
    }
}
