/*
 * A ranged attack with four shoot points, each covering a 90-degree sector centred on 45, 135, 225
 * or 315 degrees. For each sector it takes the first detected target whose angle from the main
 * shoot point falls inside that sector. It then fires a straight projectile at that target from
 * the sector's own shoot point, with range attackRange.y.
 */
using System.Linq;
using Entities;
using Projectiles;
using UnityEngine;

namespace AI.Actions
{
    public class AttackFourDirection : AttackRanged
    {
        public Transform[] shootPoints;
        
        
        public override EntityAction Action { get; } = new Attack_FourDirection();
    }
    
    
    public class Attack_FourDirection : Attack_Ranged
    {
        private AttackFourDirection Ref;
        
        
        /// <summary>
        /// Sector centres in degrees. Index i pairs with shootPoints[i], so the inspector array
        /// needs at least four entries in this order.
        /// </summary>
        private readonly float[] Angles = new[]
        {
            45f, 135f, 225f, 315f
        };
        
        
        public override void OnAwake()
        {
            base.OnAwake();

            Ref = (AttackFourDirection) Self.attack;
        }

        protected override bool TargetNoValid()
        {
            return false;
        }

        protected override void StartShoot()
        {
            var targets = Self.attackDetector.targets;
            
            for (int i = 0; i < Angles.Length; i++)
            {
                var angle = Angles[i];
 
                // Any stops at the first match, so each sector fires at most once. A target
                // exactly on a boundary, such as 90 degrees, matches both the 45 and 135 sectors.
                targets.Any(target =>
                {
                    float calculatedAngle = CalculateAngle(Ref.shootPoint.position, target.transform.position);
                    if (calculatedAngle >= angle - 45 && calculatedAngle <= angle + 45)
                    {
                        // Any runs immediately, so the lambda reads the current loop index.
                        Shoot(i, target);
                        return true;
                    }
                    
                    return false;
                });
            }
        }

        private void Shoot(int index, Entity target)
        {
            // The aim is recomputed from the sector's own shoot point, not from the main point
            // used to pick the sector.
            float angle = CalculateAngle(
                Ref.shootPoints[index].position, 
                target.transform.position
            );
            
            Vector2 direction = AngleToDirection(angle);
            Projectile.ShootDirection(
                Self,
                direction,
                Self.attackRange.y,
                Ref.shootPoints[index].position,
                OnHit,
                Ref.projectile,
                ProjectileParam.Prefab
            );
        }
        
        private Vector2 AngleToDirection(float angle)
        {
            float radians = angle * Mathf.Deg2Rad;
            return new Vector2(Mathf.Cos(radians), Mathf.Sin(radians));
        }
        
        /// <summary>
        /// Returns an angle in [0, 360). Atan2 gives (-180, 180], and negatives are wrapped; for
        /// example, direction (0,-1) gives -90, which becomes 270.
        /// </summary>
        public static float CalculateAngle(Vector2 fromPosition, Vector2 toPosition)
        {
            Vector2 direction = toPosition - fromPosition;
            float angle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;
            if (angle < 0) angle += 360f;
            return angle;
        }
    } 
}
