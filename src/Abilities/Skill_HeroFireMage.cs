/*
 * Fire mage skill that places a damage area on the first detected target's position and burns
 * whatever is inside it over time. OnStart records that position. DoAction switches to the
 * maintain clip, spawns the area as a child of the mage and starts DealDamage. Duration adds 8
 * seconds to the clip length, so IsCasting covers the 7 seconds of ticks.
 */
using System.Collections;
using System.Linq;
using Animancer;
using Cores;
using Entities;
using Maps;
using Projectiles;
using UnityEngine;

namespace Abilities
{
    public class Skill_HeroFireMage : SkillBase
    {
        [SerializeField] private ClipTransition maintainClip;
        [SerializeField] private ProjectileAOE detect;
        [SerializeField] private GameObject vfxHit;

        private ProjectileAOE _detect;
        private Vector2 castPosition;

        public override void LoadConfig()
        {
            MaxCooldown = 8;
        }

        public override bool ShouldCast => Self.findingDetector.targets.Any();

        public override float Duration => ClipDuration + MaintainDuration;

        private float MaintainDuration = 8;

        public override void OnStart()
        {
            var target = Self.findingDetector.targets.First();
            castPosition = target.transform.position;
        }

        protected override void DoAction()
        {
            Self.Play(maintainClip);

            _detect = Instantiate(detect, castPosition, Quaternion.identity, Self.transform);
            _detect.SetOwner(Self);

            StartCoroutine(DealDamage());
        }

        IEnumerator DealDamage()
        {
            var damage = 25;

            // apply damage along the duration/20
            for (int i = 0; i < 20; i++)
            {
                // There are twenty ticks 0.35 seconds apart; damage starts at 25 and rises by 5
                // each tick, so the last tick deals 120, and a target inside for every tick takes
                // 1450.
                yield return new WaitForSeconds(.35f);

                foreach (var target in _detect.targets)
                {
                    target.TakeDamage(damage, _detect.transform);
                    InstantiateAsync(vfxHit, LevelContainer.Projectiles, target.FootPosition, Quaternion.identity);
                }

                damage += 5;
            }

            // The area is destroyed only after the last tick.
            Destroy(_detect.gameObject);
        }
    }
}
