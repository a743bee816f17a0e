/*
 * A projectile variant that moves itself from its own Update. It flies to its target along a
 * quadratic Bezier arc or a straight line and, on arrival, hits either that target or every entity
 * an AOE trigger holds. StartShoot only records the arc's start and control point without calling
 * base, so the base movement coroutine never runs, and the empty trigger override ignores
 * contacts.
 */
using System.Linq;
using UnityEngine;

namespace Projectiles
{
    public class HomingProjectile : Projectile
    {
        [SerializeField] private ProjectileAOE aoe;
        public float curveHeight = 2f;
        
        //MovementCurve.
        private Vector2 startPoint;
        private Vector2 midPoint;
        private float time;

        protected override void StartShoot()
        {
            startPoint = transform.position;
            // The control point lies halfway between start and target, lifted by curveHeight;
            // start (0,0) and target (4,0) with height 2 give (2,2).
            midPoint = (startPoint + (Vector2)Target.transform.position) / 2f;
            midPoint += Vector2.up * curveHeight;
            time = 0f;
            
            if (aoe) aoe.SetOwner(Owner);
        }

        private void Update()
        {
            // A dead target ends the flight with no hit callback.
            if (!Target.IsAlive)
            {
                ReturnPool();
                return;
            }

            // time is the Bezier parameter, so at speed 2 the arc completes in 0.5 seconds
            // whatever its length; Vector2.Lerp clamps past 1, keeping the projectile on the
            // target.
            time += (speed * Time.deltaTime);
            var targetT = Target.model.transform;
            if (trajectory == ProjectileTrajectory.Curve)
            {
                Vector2 A = Vector2.Lerp(startPoint, midPoint, time);
                // The second leg ends at the target's current position, so the arc bends toward a
                // moving target.
                Vector2 B = Vector2.Lerp(midPoint, targetT.position, time);
                
                Vector2 pos = Vector2.Lerp(A, B, time);
                var dif = pos - (Vector2)transform.position;
                transform.position = pos;
                var a = Mathf.Atan2(dif.y, dif.x) * Mathf.Rad2Deg;
                transform.rotation = Quaternion.Euler(new Vector3(0,0, a + rotationOffset));
            }
            else if (trajectory == ProjectileTrajectory.Line)
            {
                var dir = (targetT.position - transform.position).normalized;
                transform.position += dir * (speed * Time.deltaTime);
                var a = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg;
                transform.rotation = Quaternion.Euler(new Vector3(0,0, a + rotationOffset));
            }

            // Arrival means being within 0.1 units of the target model.
            if (Vector2.Distance(transform.position, targetT.position) < 0.1f)
            {
                if (aoe)
                {
                    // ToList takes a copy because hit callbacks may kill targets, and their death
                    // handlers remove them from aoe.targets during the loop.
                    foreach (var t in aoe.targets.ToList())
                    {
                        CallbackHit(t);
                    }
                }
                else
                {
                    CallbackHit(Target);
                }
                ReturnPool();
            }
        }

        protected override void OnTriggerEnter2D(Collider2D col)
        {
        }
    }
}
