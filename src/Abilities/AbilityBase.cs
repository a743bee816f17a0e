/*
 * Base for entity abilities with a cooldown and a duration that Update counts down each frame by
 * Time.deltaTime. When either reaches zero, it is clamped to zero and the matching
 * OnCooldownCompleted or OnDurationCompleted hook fires once. StartCooldown calls
 * OnPreStartCooldown before copying MaxCooldown, so subclasses can set MaxCooldown in that hook.
 */
using Entities;
using UnityEngine;

namespace Abilities
{
    
    public abstract class AbilityBase : MonoBehaviour
    {
        public abstract AbilityInteractType InteractType { get; }
        public float CurrentDuration = 0f;
        public float MaxDuration = 0f;
        public float MaxCooldown { get; protected set; }
        public float CurrentCooldown { get; protected set; }
        public bool ReadyCooldown => CurrentCooldown <= 0;
        public bool UseCooldown => MaxCooldown > 0;
        public bool InDuration => CurrentDuration > 0;

        protected Entity Owner;

        void Awake()
        {
            Owner = GetComponent<Entity>();
        }

        public virtual void OnAwake()
        {
        }

        void Update()
        {
            // With MaxCooldown at zero, the countdown is skipped and OnCooldownCompleted never
            // fires.
            if (UseCooldown && CurrentCooldown > 0)
            {
                CurrentCooldown -= Time.deltaTime;
                if (CurrentCooldown <= 0)
                {
                    CurrentCooldown = 0;
                    OnCooldownCompleted();
                }
            }

            if (InDuration)
            {
                // A duration of 1.5 ends on the frame where the summed deltaTime passes 1.5, and
                // any overshoot is clamped to 0.
                CurrentDuration -= Time.deltaTime;
                if (CurrentDuration <= 0f)
                {
                    CurrentDuration = 0f;
                    OnDurationCompleted();
                }
            }
        }

        public virtual void OnCooldownCompleted()
        {
        }

        public virtual void OnPreStartCooldown()
        {
        }

        public void StartCooldown()
        {
            OnPreStartCooldown();
            CurrentCooldown = MaxCooldown;
        }

        public void StartDuration()
        {
            CurrentDuration = MaxDuration;
        }

        public virtual void OnDurationCompleted()
        {
        }

        public virtual void OnStartCast()
        {
        }

        public virtual void OnStopCast()
        {
        }
    }
}
