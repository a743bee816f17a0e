using System;
using Entities;
using UnityEngine;

namespace Maps
{
    /// <summary>
    /// Per-entity state shared between behaviours. Data fields hold the current request or target,
    /// and each Action is a hook assigned and invoked elsewhere.
    /// </summary>
    public class StateMachine
    {
        //MoveToPoint
        public Vector2 RequestedPoint = default;   //Saving the point to move.
        public Action Request_MoveToPoint;
        
        //MoveToTarget
        public Entity RequestedTarget = null;      //Saving the target to move.
        public Action Request_MoveToTarget;
        public Action RequestedTarget_OnDie;
        
        //FindingTargets
        public Entity FindingTarget = null;        //The target is being detected.
        /// <summary>
        /// This flag is stored apart from FindingTarget, so both must be set and cleared together.
        /// </summary>
        public bool HaveFindingTarget = false;
        public Action FindingDetector_OnEnter;
        public Action FindingDetector_OnExit;
        public Action FindingTarget_OnDie;
        
        //FindingCommandTarget
        public Entity Commander = null;         //The entity is reporting to
        public bool HaveCommander = false;            //Does it have a reporting target?
        public bool IsTooFarCommander = false;         //Check whether the entity currently has a reporting target but is too far away
        public Action Commander_OnTooFar;      //Action to be taken if too far away from reporting target.
        public Action Commander_OnDie;         //Action to be taken if the reporting target dies.
            
        //FindingMainTower
        public Entity MainTower = null;         //The main target
        public bool HaveMainTower = false;            //does it have the main target?
        
        //CanAttack
        public Entity AttackTarget = null;      //Targets that can attack
        /// <summary>
        /// The same pairing applies here: AttackTarget and this flag must change together.
        /// </summary>
        public bool HaveAttackTarget = false;         //Is there a target that can attack?
        public bool IsAttackCooldown = false;          //Attack speed cooldown status
        public Action AttackDetector_OnEnter;  //Actions when the attack range detector is in
        public Action AttackDetector_OnExit;   //Actions when the attack range detector is out
        public Action AttackTarget_OnDie;      //Actions when the target that can attack dies
        public Action AttackCooldown_Completed;      //Whenever the operation is ready to attack.
        
        //Living
        public bool IsAlive;            //Alive status
        /// <summary>
        /// IsAlive above has no initializer, so every new instance starts as not alive.
        /// </summary>
        public Action OnDie;
        
        //Stunned
        public bool IsStunned = false;         //Stunned status
        public Action OnStun;
    }
}
