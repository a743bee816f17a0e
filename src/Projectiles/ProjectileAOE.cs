/*
 * Collects entities entering its 2D trigger into a list. Entries are filtered by a single custom
 * predicate, a list of predicates, or the owner's targeting rule, checked in that priority. Each
 * added entity's death event is subscribed so dead entities drop out, and every remaining entity
 * is unsubscribed on destroy. Nothing is collected or removed until SetOwner is called.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Entities;
using UnityEngine;

namespace Projectiles
{
    public class ProjectileAOE : MonoBehaviour
    {
        public List<Entity> targets;
        /// <summary>
        /// Returns a copy, so callers can iterate while entries are removed.
        /// </summary>
        public List<Entity> Targets => targets.ToList();
        
        private Entity Owner;
        public void SetOwner(Entity _owner)
        {
            Owner = _owner;
        }
        
        /// <summary>
        /// When true, the owner's own collider also goes through the filters.
        /// </summary>
        public bool AllowOwner { get; set; }
        
        // Custom Filter
        private Func<Entity, bool> CustomFilter;
        private bool UseCustomFilter => CustomFilter != null;
        
        // Custom Filters
        private List<Func<Entity, bool>> CustomFilters;
        private bool UseCustomFilters => CustomFilters != null;

        public void SetFilter(Func<Entity, bool> filter)
        {
            CustomFilter = filter;
        }

        public void BuildFilters(List<Func<Entity, bool>> customFilters)
        {
            CustomFilters = customFilters;
        }

        /// <summary>
        /// Allies are rejected first; otherwise the entity passes if any filter accepts it.
        /// </summary>
        public bool CustomValidToTarget(Entity target)
        {
            if (Owner.IsAlly(target)) return false;
            if (CustomFilters.Any(filter => filter.Invoke(target))) return true;
            return false;
        }
        
        private void OnTriggerEnter2D(Collider2D other)
        {
            if (Owner == null) return;
            if (!AllowOwner && other.gameObject == Owner.gameObject) return;
            TryAdd(other.gameObject.GetComponent<Entity>());
        }

        private void OnTriggerExit2D(Collider2D other)
        {
            if (Owner == null) return;
            if (!AllowOwner && other.gameObject == Owner.gameObject) return;
            TryRemove(other.GetComponent<Entity>());
        }

        private void TryAdd(Entity target)
        {
            // Only one filter kind applies: a single filter overrides a filter list, which
            // overrides the owner's own rule.
            if (UseCustomFilter)
            {
                if (!CustomFilter(target)) return;
            }
            else if (UseCustomFilters)
            {
                if (!CustomValidToTarget(target)) return;
            }
            else
            {
                // Validate Normal
                if (!Owner.ValidToTarget(target)) return;
            }
            
            // The death subscription is what lets a killed entity leave the list before it exits
            // the trigger.
            target.OnDeath += OnTargetDeath;
            targets.Add(target);
        }

        private void TryRemove(Entity target)
        {
            // Ignores entities never added, such as those the filters rejected.
            if (!targets.Contains(target)) return;
            
            target.OnDeath -= OnTargetDeath;
            targets.Remove(target);
        }

        /// <summary>
        /// Removal happens during the death event itself, so hit loops over the list must work on a
        /// copy.
        /// </summary>
        private void OnTargetDeath(Entity deathTarget)
        {
            TryRemove(deathTarget);
        }

        private void OnDestroy()
        {
            // Unsubscribing keeps later death events from calling into this destroyed component.
            targets.ForEach(target => target.OnDeath -= OnTargetDeath);
        }
    }
}
