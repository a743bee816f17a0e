/*
 * Tracks the entities inside a 2D trigger area. The list is updated on trigger entry, on trigger
 * exit and on an entity's death, and enter and exit callbacks are raised. Allies and Enemies build
 * new filtered lists on every access, split by whether the type is Monster.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Entities;
using UnityEngine;

namespace Spell
{
    public class SpellDetector : MonoBehaviour
    {
        public List<Entity> entities;

        public System.Action<Entity> OnEnter;
        public System.Action<Entity> OnExit;

        public List<Entity> Allies => entities.Where(e => e.type != EntityType.Monster).ToList();
        public List<Entity> Enemies => entities.Where(e => e.type == EntityType.Monster).ToList();
        
        void OnTriggerEnter2D(Collider2D other)
        {
            var target = other.gameObject.GetComponent<Entity>();
            Add(target);
        }

        void OnTriggerExit2D(Collider2D other)
        {
            var entity = other.GetComponent<Entity>();

            Remove(entity);
        }

        private void Add(Entity target)
        {
            // The death subscription removes a dying entity from the list even if no trigger exit
            // follows.
            target.OnDeath += OnTargetDeath;

            entities.Add(target);

            OnEnter?.Invoke(target);
        }

        private void Remove(Entity entity)
        {
            // The membership guard turns a second removal, such as an exit after a death, into a
            // no-op, so the death handler is not unsubscribed twice and OnExit is not raised
            // twice.
            if (!entities.Contains(entity)) return;

            entity.OnDeath -= OnTargetDeath;

            entities.Remove(entity);

            OnExit?.Invoke(entity);
        }

        private void OnTargetDeath(Entity deathTarget)
        {
            Remove(deathTarget);
        }
    }
}
