/*
 * Archer skill that shoots a projectile at a random enemy and deals more damage and a longer stun
 * the farther from the shot's start the hit lands. OnStart picks the target, turns toward it and
 * records its model position. DoAction runs on the clip's active event and fires toward that
 * recorded point from the archer's current position. The skill only wants to cast while a battle
 * runs and enemies exist.
 */
using System.Linq;
using Cores;
using Cysharp.Threading.Tasks;
using Entities;
using Projectiles;
using UnityEngine;

namespace Abilities {
    public class Skill_HeroArcher : SkillBase
    {
        [SerializeField] Projectile projectile;

        private Vector2 castPosition;
        private Vector2 startPosition;
        
        public override void LoadConfig()
        {
            MaxCooldown = 5;
        }

        public override bool ShouldCast => TDGame.InBattle && TDGame.Battle.Enemies.Any();

        public override void OnStart()
        {
            var enemies = TDGame.Battle.Enemies;
            Entity target = enemies[Random.Range(0, enemies.Count)];
            Self.Look(target);
            
            startPosition = transform.position;
            castPosition = target.model.transform.position;
        }

        protected override void DoAction()
        {
            startPosition = Self.transform.position;
            var dir = (castPosition - startPosition).normalized;
            
            Debug.Log($"START: ${dir}");
            Projectile.ShootDirection(Self, dir, 25, startPosition, OnHit, projectile, ProjectileParam.Prefab);
        }

        void OnHit(Entity hitTarget, Projectile _projectile)
        {
            var close = 0.5f;
            var far = 30f;

            var minDmg = 100;
            var maxDmg = 1000;
            
            var minStun = 1;
            var maxStun = 5;

            // Distance from startPosition, which is reset at firing, is mapped linearly from 0.5
            // to 30 units onto 0..1; e.g. a hit 15.25 units away gives t 0.5, so 550 damage and
            // stun 3.
            var t = Mathf.Clamp01((Vector2.Distance(startPosition, hitTarget.transform.position) -  close) / (far - close));
            var damage = minDmg + (maxDmg - minDmg) * t;
            var stun = minStun + (maxStun - minStun) * t;

            hitTarget.TakeDamage(damage, _projectile.transform);
            hitTarget.ApplyStun(stun).Forget();
            Debug.Log($"{t}, {damage}, {stun}");
        }
    }
}
