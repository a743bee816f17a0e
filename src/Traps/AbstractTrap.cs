/*
 * Base for traps built on an Entity on the same object. Awake finds that entity. After that,
 * InitEvents routes each target that the entity's finding detector reports as entering to the
 * subclass's OnTrigger.
 */
using Cores;
using Entities;
using Projectiles;
using UnityEngine;
using Cysharp.Threading.Tasks;
using Maps;

namespace Traps
{
    public abstract class AbstractTrap : MonoBehaviour
    {
        public Entity Self { get; set; }

        protected virtual void Awake()
        {
            Self = GetComponent<Entity>();
        }

        public void InitEvents()
        {
            Self.findingDetector.OnEnter += OnTrigger;
        }

        public abstract void OnTrigger(Entity entity);
    }
}
