/*
 * Prince skill that sweeps an area toward the first detected target, damages everything caught and
 * heals the prince for part of that damage. OnStart faces the target, computes the angle to it and
 * spawns a detector rotated that way, built from the prince's attack filters plus an air-unit
 * test. DoAction runs on the clip event: it spawns the vfx with the same rotation, hits each
 * detected entity for five times attack damage, heals 45% of the total and destroys the detector.
 */
using System.Collections.Generic;
using System.Linq;
using Cards;
using Cores;
using Entities;
using Maps;
using Projectiles;
using UnityEngine;

namespace Abilities
{
    public class Skill_HeroPrince : SkillBase
    {
        [SerializeField] private ProjectileAOE detector;
        [SerializeField] private GameObject vfx;

        private Vector2 _castPosition;
        private Quaternion _rotation;

        private ProjectileAOE _detector;

        private List<System.Func<Entity, bool>> targetFilter;

        public override void LoadConfig()
        {
            MaxCooldown = 7;

            targetFilter = new List<System.Func<Entity, bool>>();
            targetFilter.AddRange(Self.AttackableFilters);
            targetFilter.Add(target => Self.IsAirUnit(target));
        }

        public override bool ShouldCast => Self.findingDetector.targets.Any();

        public override void OnStart()
        {
            var target = Self.findingDetector.targets.First();
            Self.Look(target);
            _castPosition = target.transform.position;
            _rotation = Quaternion.Euler(new Vector3(0, 0, CalculateAngle(Self.transform.position, _castPosition)));

            _detector = Instantiate(detector, Self.transform.position, _rotation, LevelContainer.Projectiles);
            _detector.SetOwner(Self);
            _detector.BuildFilters(targetFilter);
        }

        protected override void DoAction()
        {
            Instantiate(vfx, Self.transform.position, _rotation, LevelContainer.Projectiles);

            var totalDamageDeal = 0f;

            foreach (var target in _detector.targets)
            {
                // Attack damage is read again for each target.
                var dmg = Self.AttackDamage * 5f;
                totalDamageDeal += dmg;
                target.TakeDamage(dmg, _detector.transform);
            }

            // E.g. attack damage 40 against 3 targets deals 200 each, 600 in total, and heals 270.
            Self.Heal(totalDamageDeal * 0.45f);
            Destroy(_detector.gameObject);
        }

        public static float CalculateAngle(Vector2 fromPosition, Vector2 toPosition)
        {
            var dir = toPosition - fromPosition;
            // calculate angle in degree
            var angle = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg;

            // convert from range[-180, 180] to range[0, 360]
            if (angle < 0)
            {
                // E.g. a target straight below gives Atan2 -90 degrees, returned as 270.
                angle += 360;
            }

            return angle;
        }
    }
}
