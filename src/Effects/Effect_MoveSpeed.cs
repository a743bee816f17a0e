/*
 * Raises an entity's move speed with a PercentAdd modifier of 0.5 while applied.
 */
using Kryz.CharacterStats;

namespace Effects {
    public class Effect_MoveSpeed : Effect
    {
        /// <summary>
        /// The same instance is added and removed, so removal undoes the addition exactly.
        /// </summary>
        private readonly StatModifier modifier = new(0.5f, StatModType.PercentAdd);

        public override void OnAdd(Entities.Entity self) {
            self.AddModify_MoveSpeed(modifier);
        }

        public override void OnRemove(Entities.Entity self) {
            self.RemoveModify_MoveSpeed(modifier);
        }
    }
}
