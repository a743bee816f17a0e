/*
 * Base projectile, fired through three static Shoot methods that set owner, goal and hit callback
 * before StartShoot begins a per-frame coroutine. The coroutine moves the shot by its target mode
 * (entity, fixed position or direction) and its trajectory (straight line or quadratic Bezier
 * curve). When a homing target is lost, it switches the shot to a fixed position. A shot ends on a
 * distance hit, a trigger hit, reaching its goal, or passing its lifetime distance from the start.
 * Hits go to OnHit, either for the single target or for each entity an attached ProjectileAOE
 * holds.
 */
using System;
using System.Linq;
using Entities;
using Maps;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Projectiles
{
    using System.Collections;

    public class Projectile : MonoBehaviour
    {
        /// <summary>
        /// Ignored on trigger contact; its ValidToTarget decides which entities count as hits.
        /// </summary>
        protected Entity Owner { get; set; }
        protected Entity Target { get; set; }
        protected Vector2 Direction { get; set; }
        protected Vector3 Destination { get; set; }
        /// <summary>
        /// Maximum distance from the start point before the projectile is removed; ShootDirection
        /// overwrites it.
        /// </summary>
        protected float LifeTimeDistance { get; set; } = 15f;
        
        [Space]
        public float speed = 3.5f;
        [Space]
        public ProjectileTarget targetType;
        public ProjectileTrajectory trajectory;
        public ProjectileHitMethod hitMethod;
        public float rotationOffset;
        
        /// <summary>
        /// Upward lift of the curve's control point, scaled by a random factor in 1 ±
        /// curveHeightRandom; 2 with 0.5 gives a lift between 1 and 3.
        /// </summary>
        public float curveHeight = 2f;
        public float curveHeightRandom;

        public bool lookTrajectory = true;

        public Action<Entity, Projectile> OnHit;
        public Action OnCompleted;
        /// <summary>
        /// When set, a distance hit calls OnHit without removing the projectile, so the hit repeats
        /// on each later frame the shot is still within 0.1 units.
        /// </summary>
        public bool dontDestroyWhenHit;

        /// <summary>
        /// Optional trigger area; when present, all its collected entities receive the hit instead
        /// of the single target.
        /// </summary>
        [SerializeField] private ProjectileAOE aoe;

        //MovementCurve.
        private Vector2 startPoint;
        private Vector2 midPoint;
        private float time;
        
        //Move
        private Vector2 movementDirection;
        /// <summary>
        /// Refreshed on every TargetPosition read in Target mode, so it holds the aim point from
        /// the last frame the target was alive.
        /// </summary>
        private Vector3 lastTargetPosition;

        /// <summary>
        /// Sets up the path and starts the coroutine. The AOE owner is set only for curved shots,
        /// and ProjectileAOE ignores every trigger entry while its owner is null.
        /// </summary>
        protected virtual void StartShoot()
        {
            // startPoint also anchors the lifetime distance check in every mode, not just for
            // curves.
            startPoint = transform.position;
            
            // MovementPath: Curve
            if (trajectory == ProjectileTrajectory.Curve)
            {
                // With start (0,0), goal (4,0), height 2 and no randomness, the control point is
                // (2,2).
                midPoint = (startPoint + (Vector2)TargetPosition) / 2f;
                midPoint += Vector2.up * curveHeight * (1 + Random.Range(-curveHeightRandom, curveHeightRandom));
                time = 0f;
            
                // AOE.
                if (aoe) aoe.SetOwner(Owner);
            }

            // Do Movement
            StartCoroutine(UpdateShoot());
        }

        private IEnumerator UpdateShoot()
        {
            // Runs once per frame; deactivation or destruction also halts the coroutine.
            while (gameObject.activeSelf)
            {
                // A lost or dead target turns the shot into a Position shot. It aims at the
                // target's transform if that still exists, otherwise at the last aimed point.
                if (MissingTarget())
                {
                    targetType = ProjectileTarget.Position;
                    Destination = Target ? Target.transform.position : lastTargetPosition;
                }

                Update_Move();

                // With the Physic method, reaching the goal without a trigger hit just removes the
                // projectile, because Physic hits come only from OnTriggerEnter2D.
                if (IsCloseTarget())
                {
                    if (hitMethod == ProjectileHitMethod.Distance)
                    {
                        OnHitTarget();
                    }
                    else if (hitMethod == ProjectileHitMethod.Physic)
                    {
                        ReturnPool();
                    }
                }

                // Applies in every mode; a Direction shot with distance 6 is removed once it is
                // more than 6 units from its start.
                if (Vector2.Distance(startPoint, transform.position) > LifeTimeDistance)
                {
                    ReturnPool();
                }
                
                yield return null;
            }
        }

        private bool MissingTarget()
        {
            return targetType == ProjectileTarget.Target && (Target == null || !Target.IsAlive);
        }

        private void Update_Move()
        {
            // MovementType
            if (targetType == ProjectileTarget.Direction)
            {
                // Direction mode ignores trajectory and always flies straight.
                Update_MoveDirection();
                return;
            }
            
            // MovementTarget
            if (trajectory == ProjectileTrajectory.Curve)
            {
                Update_MoveCurve();
            }
            else if (trajectory == ProjectileTrajectory.Line)
            {
                Update_MoveLine();
            }
        }

        private void Update_MoveLine()
        {
            // Re-aims each frame at the current goal, so it follows a moving target; normalizing
            // keeps each step at speed times deltaTime.
            var dir = (TargetPosition - transform.position).normalized;
            transform.position += dir * (speed * Time.deltaTime);

            // LookingLine
            if (lookTrajectory)
            {
                var a = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg;
                transform.rotation = Quaternion.Euler(new Vector3(0, 0, a + rotationOffset));
            }
        }
        
        private void Update_MoveDirection()
        {
            // Direction is not normalized here, so its length multiplies the speed; a direction of
            // length 2 moves twice as fast.
            transform.position += (Vector3)(Direction * (speed * Time.deltaTime));
            
            // LookingDirection
            if (lookTrajectory)
            {
                var a = Mathf.Atan2(Direction.y, Direction.x) * Mathf.Rad2Deg;
                transform.rotation = Quaternion.Euler(new Vector3(0, 0, a + rotationOffset));
            }
        }
        
        private void Update_MoveCurve()
        {
            // Lerp clamps this parameter to 1, so once past the end the projectile sits on the
            // goal.
            time += (speed * Time.deltaTime);

            // The nested lerps form a quadratic Bezier; with (0,0), (2,2), (4,0) at t 0.5, A is
            // (1,1), B is (3,1) and the point is (2,1).
            Vector2 A = Vector2.Lerp(startPoint, midPoint, time);
            Vector2 B = Vector2.Lerp(midPoint, TargetPosition, time);
                
            Vector2 pos = Vector2.Lerp(A, B, time);
            // Facing uses this frame's displacement, so it follows the curve's tangent.
            movementDirection = pos - (Vector2)transform.position;
                
            transform.position = pos;

            // LookingCurve
            if (lookTrajectory)
            {
                var a = Mathf.Atan2(movementDirection.y, movementDirection.x) * Mathf.Rad2Deg;
                transform.rotation = Quaternion.Euler(new Vector3(0, 0, a + rotationOffset));
            }
        }

        /// <summary>
        /// Goal point for the current mode; reading it in Target mode also refreshes
        /// lastTargetPosition.
        /// </summary>
        private Vector3 TargetPosition
        {
            get
            {
                switch (targetType)
                {
                    case ProjectileTarget.Target:
                        // Aims 0.25 units above the model's position.
                        return lastTargetPosition = Target.model.transform.position + Vector3.up * 0.25f;
                    case ProjectileTarget.Position:
                        return Destination;
                    default:
                        // In Direction mode the point is measured from the world origin.
                        return Direction * LifeTimeDistance;
                }
            }
        }

        private bool IsCloseTarget()
        {
            // Direction shots never count as arriving; they end only by lifetime distance or a
            // trigger hit.
            return (targetType is ProjectileTarget.Target or ProjectileTarget.Position) &&
                   Vector2.Distance(transform.position, TargetPosition) < 0.1f;
        }

        private void OnHitTarget()
        {
            // Iterates a snapshot, since hit callbacks may kill entities whose death handlers
            // remove them from the AOE list.
            if (aoe)
            {
                foreach (var t in aoe.targets.ToList())
                {
                    CallbackHit(t);
                }
            }
            else
            {
                // A fresh ShootPositioning shot never sets Target, so OnHit can receive null here.
                CallbackHit(Target);
            }
            
            if (!dontDestroyWhenHit)
            {
                ReturnPool();
            }
        }

        public static Projectile ShootHoming(Entity owner, Entity target, Vector2 shootPoint, Action<Entity, Projectile> onHit,
            Projectile _projectile, ProjectileParam projectileParam = ProjectileParam.Prefab)
        {
            // Origin fires the passed object itself; any other value makes a new copy under the
            // level's projectile container.
            Projectile p = projectileParam == ProjectileParam.Origin ? _projectile : 
                Instantiate(_projectile, LevelContainer.Projectiles);
            p.transform.position = shootPoint;
            p.Owner = owner;
            // Target mode comes from the prefab's targetType; these methods set only the goal
            // field, not the mode.
            p.Target = target;
            p.OnHit = onHit;
            // StartShoot runs last because it reads the position and goal assigned just above.
            p.StartShoot();
            return p;
        }

        public static Projectile ShootPositioning(Entity owner, Vector2 destination, Vector2 shootPoint, Action<Entity, Projectile> onHit,
            Projectile _projectile, ProjectileParam projectileParam = ProjectileParam.Prefab)
        {
            Projectile p = projectileParam == ProjectileParam.Origin ? _projectile : 
                Instantiate(_projectile, LevelContainer.Projectiles);
            p.transform.position = shootPoint;
            p.Owner = owner;
            p.Destination = destination;
            p.OnHit = onHit;
            p.StartShoot();
            return p;
        }

        public static Projectile ShootDirection(Entity owner, Vector2 direction, float distance, Vector2 shootPoint, Action<Entity, Projectile> onHit,
            Projectile _projectile, ProjectileParam projectileParam = ProjectileParam.Prefab)
        {
            Projectile p = projectileParam == ProjectileParam.Origin ? _projectile : 
                Instantiate(_projectile, LevelContainer.Projectiles);
            p.transform.position = shootPoint;
            p.Owner = owner;
            p.Direction = direction;
            // distance replaces the default 15 as the lifetime range.
            p.LifeTimeDistance = distance;
            p.OnHit = onHit;
            p.StartShoot();
            return p;
        }

        protected virtual void OnTriggerEnter2D(Collider2D other)
        {
            // Only Physic projectiles hit on contact.
            if (hitMethod != ProjectileHitMethod.Physic) return;
            
            if (other.gameObject == Owner.gameObject) return;
            Entity entity = other.GetComponent<Entity>();
            if (entity == null) return;
            if (!Owner.ValidToTarget(entity)) return;
            
            // The struck entity becomes Target, so OnHitTarget reports it when there is no AOE.
            Target = entity;
            OnHitTarget();
        }

        protected void CallbackHit(Entity hitTarget)
        {
            OnHit?.Invoke(hitTarget, this);
        }

        protected void ReturnPool()
        {
            // Unity's null check returns early once the object is destroyed.
            if (gameObject == null) return;
            // OnCompleted fires before the object is destroyed; it is destroyed rather than
            // pooled.
            OnCompleted?.Invoke();
            Destroy(gameObject);
        }
    }
}
