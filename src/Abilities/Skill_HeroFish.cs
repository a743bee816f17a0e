/*
 * Healing skill, wanted once the hero falls below 75% of max HP, that spawns an area at its feet
 * and heals entities inside. The area is filtered to allied non-building entities and also counts
 * the owner, because AllowOwner is set. The area is destroyed after the healing rounds end.
 */
using System.Collections;
using Cores;
using Entities;
using Projectiles;
using UnityEngine;

namespace Abilities
{
    public class Skill_HeroFish : SkillBase
    {
        [SerializeField, Space] private ProjectileAOE detect;
        private ProjectileAOE _detect;

        public override void LoadConfig()
        {
            MaxCooldown = 8;
        }

        public override bool ShouldCast => Self.CurrentHP < Self.MaxHP * .75f;

        public override void OnStart()
        {
        }

        protected override void DoAction()
        {
            _detect = Instantiate(detect, Self.FootPosition, Quaternion.identity, Self.transform);
            _detect.SetOwner(Self);
            _detect.SetFilter(Filter);
            _detect.AllowOwner = true;

            StartCoroutine(Healing());
        }

        bool Filter(Entity target) => target.IsAlly(Self) && target.IsNotBuilding();

        IEnumerator Healing()
        {
            var heal = 75;

            for (int i = 0; i < 10; i++)
            {
                // The first round heals at once, before any wait; ten rounds of 75 half a second
                // apart give up to 750 to an entity that stays inside.
                foreach (var target in _detect.targets)
                {
                    target.Heal(heal);
                }

                yield return new WaitForSeconds(.5f);
            }

            Destroy(_detect.gameObject);
        }
    }
}
