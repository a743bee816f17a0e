/*
 * A ranged attack that locks the target's foot position at start and shows a warning marker there.
 * It lobs a projectile to that fixed point, and when the projectile completes it hides the marker,
 * spawns a remnant at the spot and releases the cooldown hold.
 */
using Entities;
using Projectiles;
using UnityEngine;

namespace AI.Actions
{
    public class AttackBomb : AttackRanged
    {
        public GameObject warning;
        public GameObject remnant;
        
        public override EntityAction Action { get; } = new Attack_Bomb();
    }
    
    
    public class Attack_Bomb : Attack_Ranged
    {
        private Vector2 AttackDestination;
        private bool WaitingToCooldown;
        private AttackBomb Ref;


        /// <summary>
        /// Cooldown is held from the moment the shot starts until OnProjectileEnd clears the flag.
        /// </summary>
        protected override bool AllowCooldown => !WaitingToCooldown;

        
        public override void OnAwake()
        {
            base.OnAwake();
            
            // Self.attack is cast to AttackBomb, so the entity's attack component must be of that
            // type.
            Ref = (AttackBomb) Self.attack;
        }

        public override void OnStart()
        {
            base.OnStart();
            
            AttackDestination = Self.AttackingTarget.FootPosition;
            
            Ref.warning.SetActive(true);
            Ref.warning.transform.position = AttackDestination;
        }

        /// <summary>
        /// Always reports the target as valid, since the destination was already fixed in OnStart.
        /// </summary>
        protected override bool TargetNoValid()
        {
            return false;
        }

        protected override void StartShoot()
        {
            WaitingToCooldown = true;
            
            Projectile projectile = Projectile.ShootPositioning(
                Self, 
                AttackDestination, 
                Ref.shootPoint.position,
                OnHit, 
                Ref.projectile, 
                ProjectileParam.Prefab
            );
            
            projectile.OnCompleted = OnProjectileEnd;
        }

        private void OnProjectileEnd()
        {
            Ref.warning.SetActive(false);
            
            // The remnant is parented under the level's projectile container, keeping its world
            // position, and then moved onto the destination.
            Object.Instantiate(Ref.remnant, Maps.LevelContainer.Projectiles, true).transform.position = AttackDestination;
            
            WaitingToCooldown = false;
        }
    }
}
