/*
 * Keeps a list of the entities inside a trigger collider that the owning entity may target.
 * Trigger enter adds a valid entity and subscribes to its OnDeath; trigger exit or that death
 * removes it and unsubscribes, and each change raises OnEnter or OnExit. The trigger is shaped by
 * a circle radius or by the two-path polygon that SetRange builds. StunSource holds only a
 * duration.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Entities
{

    public class StunSource
    {
        public float duration;
    }

    public class EntityDetector : MonoBehaviour
    {
        public List<Entity> targets;

        [SerializeField]
        private CircleCollider2D circleCollider;

        [SerializeField]
        private PolygonCollider2D polygonCollider;

        /// <summary>
        /// Found on this object or a parent in Awake. Triggers from the owner's own object are
        /// ignored.
        /// </summary>
        private Entity Owner;

        public Action<Entity> OnEnter;
        public Action<Entity> OnExit;

        public bool HaveTarget => targets.Any();

        public bool NoTarget => !HaveTarget;

        private void Awake()
        {
            Owner = GetComponentInParent<Entity>();
        }

        private void OnTriggerEnter2D(Collider2D other)
        {
            if (other.gameObject == Owner.gameObject)
            {
                return;
            }

            TryAdd(other.gameObject.GetComponent<Entity>());
        }

        private void OnTriggerExit2D(Collider2D other)
        {
            if (other.gameObject == Owner.gameObject)
            {
                return;
            }

            TryRemove(other.GetComponent<Entity>());
        }

        private void TryAdd(Entity target)
        {
            if (!Owner.ValidToTarget(target))
            {
                return;
            }

            // Subscribing to OnDeath lets a target that dies inside range leave the list without a
            // trigger exit.
            target.OnDeath += OnTargetDeath;

            targets.Add(target);
            OnEnter?.Invoke(target);
        }

        private void TryRemove(Entity target)
        {
            // Entities that were never accepted are skipped, so they get no unsubscribe or OnExit,
            // and a second removal after death does nothing.
            if (!targets.Contains(target))
            {
                return;
            }

            target.OnDeath -= OnTargetDeath;

            targets.Remove(target);
            OnExit?.Invoke(target);
        }

        private void OnTargetDeath(Entity deathTarget)
        {
            TryRemove(deathTarget);
        }

        public void SetRadius(float radius)
        {
            circleCollider.radius = radius;
        }

        public void SetRange(float min, float max)
        {
            // Path 0 uses points built for max and path 1 uses points built for min, giving an
            // outer and an inner outline.
            polygonCollider.pathCount = 2;
            polygonCollider.SetPath(0, Physicals.AttackRange_MinMax_Sync.GetPoints(max));
            polygonCollider.SetPath(1, Physicals.AttackRange_MinMax_Sync.GetPoints(min));
        }
    }
}
