/*
 * Base for effects on an entity: a duration plus overridable hooks for admission, adding, stacking
 * and removal.
 */
using Entities;

namespace Effects {
    public abstract class Effect {
        public const float Infinity = 0;
        public float duration;

        public virtual bool CanAdd(Entity self) => true;

        public virtual void OnAdd(Entity self) { }

        public virtual void OnStack(Entity self) { }

        public virtual void OnRemove(Entity self) { }
    }
}
