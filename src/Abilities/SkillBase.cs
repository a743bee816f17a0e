/*
 * Base for entity skills that run through an animation clip. Cast marks the skill as casting,
 * plays the clip on the owning entity and calls OnStart. It then starts two coroutines: one clears
 * IsCasting after Duration seconds, and the other counts CurrentCooldown down from MaxCooldown
 * each frame before setting CompletedCooldown. Awake registers DoAction on the clip's on_active
 * event, so the effect lands partway through the animation. Subclasses set MaxCooldown in
 * LoadConfig and gate casting with ShouldCast.
 */
using System.Collections;
using Animancer;
using Entities;
using UnityEngine;

namespace Abilities
{
    public abstract class SkillBase : MonoBehaviour
    {
        public bool CompletedCooldown { get; protected set; } = true;
        protected Entity Self;
        public ClipTransition clip;

        public abstract void LoadConfig();
        public abstract bool ShouldCast { get; }
        public abstract void OnStart();
        protected abstract void DoAction();

        public bool IsCasting { get; protected set; }
        public float MaxCooldown { get; protected set; }
        public float CurrentCooldown { get; protected set; }
        public virtual float Duration => ClipDuration;


        /// <summary>
        /// Playback time after speed; e.g. a 2 second clip at speed 2 lasts 1 second.
        /// </summary>
        protected float ClipDuration => clip.Length / clip.Speed;

        //logic handling when this skill transfer/inject to other spell
        public virtual void OnBroken()
        {
        }

        private void Awake()
        {
            Self = GetComponent<Entity>();

            HandleEvents();
        }

        protected virtual void HandleEvents()
        {
            clip.Events.AddCallback("on_active", DoAction);
        }

        private IEnumerator DoDuration()
        {
            IsCasting = true;
            yield return new WaitForSeconds(Duration);
            IsCasting = false;
        }

        private IEnumerator DoCooldown()
        {
            CompletedCooldown = false;
            CurrentCooldown = MaxCooldown;
            while (CurrentCooldown > 0)
            {
                yield return null;
                CurrentCooldown -= Time.deltaTime;
            }

            OnCooldownCompleted();
        }

        private void OnCooldownCompleted()
        {
            CurrentCooldown = 0;
            CompletedCooldown = true;
        }

        public void Cast()
        {
            IsCasting = true;

            Self.Play(clip);
            OnStart();

            StartCoroutine(DoDuration());
            StartCoroutine(DoCooldown());
        }
    }
}
