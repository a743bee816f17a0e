/*
 * Runs one battle unit: it moves on a 2D nav agent, plays Animancer clips, picks targets from two
 * detectors, keeps stats as CharacterStat modifiers, and tracks health, shield, stuns, knock-ups,
 * move-prevention and hypnosis. Awake gathers components, decides whether an agent and animation
 * exist, and derives the team from the type. Start loads stats, builds the target filters, sizes
 * the detectors, configures the agent and then starts the behavior tree tasks, in that order.
 * OnEnable registers the unit with the battle once one exists. The shared stunSources and
 * movePreventSources lists decide when the unit stops steering as an agent and instead blocks
 * others as a carving obstacle.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BehaviorDesigner.Runtime;
using Cards;
using Cores;
using Cysharp.Threading.Tasks;
using Effects;
using Kryz.CharacterStats;
using Spawns;
using Specials;
using Traps;
using TMPro;
using UnityEngine.AI;
using UX;
using UnityEngine;
using AI.Actions;
using Animancer;

namespace Entities
{
	public class Entity : MonoBehaviour
	{
		#region Move

		/// <summary>
		/// RefAgent overwrites this with Agent.AgentSimulator. RefreshLikeObstacle toggles it and
		/// uses its radius and GameObject when it builds the obstacle.
		/// </summary>
		public NavMeshAgent simulator_Agent;
		public NavMeshObstacle simulator_Obstacle;

		public AgentType agentType => Config.agent;
		/// <summary>
		/// Set in Awake. It is null when the object has no NavMeshAgent2D, and UseAgent is then
		/// false.
		/// </summary>
		[field: NonSerialized] public NavMeshAgent2D Agent { get; private set; }
		
		private bool UseAgent { get; set; }
		
		public bool IsMoving { get; set; }
		
		/// <summary>
		/// Called from Start after LoadStats, so _moveSpeed already exists when SyncSpeedToAgent
		/// runs here.
		/// </summary>
		private void RefAgent()
		{
			if (!UseAgent) return;
			
			var typeID = agentType.ID();
			Agent.SetAgentType(typeID);
			simulator_Agent = Agent.AgentSimulator;
			CalculateAgentPriorityBase();
			SyncSpeedToAgent();
		}

		public void EnableAgent()
		{
			if (Agent)
				Agent.enabled = true;
		}

		public void DisableAgent()
		{
			if (Agent)
				Agent.enabled = false;
		}

		/// <summary>
		/// Two avoidance values are kept: one applied while moving and one while standing still.
		/// </summary>
		private int AgentPriorityBase { get; set; }
		private int AgentPriorityStand { get; set; }
		
		/// <summary>
		/// Worked values: a ground Hero gets 30 + 5 = 35 while moving and 45 while standing. A
		/// flying Monster gets 10 and 20. Any other ground type gets 55 and 65. Without an agent
		/// both values are 99, and no priority is pushed to the agent.
		/// </summary>
		private void CalculateAgentPriorityBase()
		{
			if (!UseAgent)
			{
				AgentPriorityBase = 99;
				AgentPriorityStand = 99;
				return;
			}
			
			var basePriority = type switch
			{
				EntityType.Hero => 30,
				EntityType.Monster => 10,
				_ => 50
			};

			AgentPriorityBase = basePriority;

			if (agentType != AgentType.Fly)
				AgentPriorityBase += 5;
			
			AgentPriorityStand = AgentPriorityBase + 10;

			// Entities start out standing, so the standing value is applied first.
			RefreshAgentPriority(false);
		}

		/// <summary>
		/// Dereferences Agent, so it is only valid when UseAgent is true. OnStartMove passes true
		/// and OnEndMove passes false.
		/// </summary>
		public void RefreshAgentPriority(bool moving)
		{
			Agent.avoidancePriority = moving ? AgentPriorityBase : AgentPriorityStand;
		}

		#endregion
		#region Keep Position

		private bool IsCurrentLikeObstacle { get; set; }

		/// <summary>
		/// The unit becomes an obstacle while any stun or move-prevent source exists. If the flag
		/// has not changed the call returns at once, so repeated calls cost nothing. One component
		/// is always switched off, then a frame passes, then the other is switched on, so the agent
		/// and the obstacle are never enabled in the same frame.
		/// </summary>
		private async UniTask RefreshLikeObstacle()
		{
			if (!IsAlive) return;
			if (simulator_Agent == null) return;

			var flag = stunSources.Any() || movePreventSources.Any();
			if (IsCurrentLikeObstacle == flag) return;

			IsCurrentLikeObstacle = flag;
			if (IsCurrentLikeObstacle)
			{
				simulator_Agent.enabled = false;

				await BattleTask.Yield();
				// If the unit died during the yield, the agent stays disabled and no obstacle is
				// enabled.
				if (!IsAlive) return;

				if (simulator_Obstacle == null)
				{
					// The obstacle is created lazily on first use, as a carving capsule with the
					// same radius as the agent.
					simulator_Obstacle = simulator_Agent.gameObject.AddComponent<NavMeshObstacle>();
					simulator_Obstacle.shape = NavMeshObstacleShape.Capsule;
					simulator_Obstacle.radius = simulator_Agent.radius;
					simulator_Obstacle.carving = true;
				}
				
				simulator_Obstacle.enabled = true;
			}
			else
			{
				if (simulator_Obstacle) simulator_Obstacle.enabled = false;

				await BattleTask.Yield();
				simulator_Agent.enabled = true;
			}
		}

		/// <summary>
		/// Without an agent the transform is set directly. The Vector2 converts to a Vector3 with z
		/// = 0.
		/// </summary>
		public void Teleport(Vector2 position)
		{
			if (UseAgent)
				Agent.Warp(position);
			else
				transform.position = position;
		}

		#endregion
		#region Animation

		public GameObject model;
		private Transform renderer;
		public Transform shadow;

		[SerializeField, Space] public ClipTransition idleClip;
		public ClipTransition _override_IdleClip;
		private bool useOverride_IdleClip;
		/// <summary>
		/// The override counts only when it is non-null and has a Clip. Assigning null makes
		/// PlayIdle fall back to idleClip.
		/// </summary>
		public ClipTransition Override_IdleClip
		{
			get => _override_IdleClip;
			set
			{
				_override_IdleClip = value;
				useOverride_IdleClip = value is not null && value.Clip != null;
			}
		}

		[SerializeField] public ClipTransition moveClip;

		public ClipTransition _override_MoveClip;
		private bool useOverride_MoveClip;
		/// <summary>
		/// Follows the same rule as the idle override and is read by PlayMove.
		/// </summary>
		public ClipTransition Override_MoveClip
		{
			get => _override_MoveClip;
			set
			{
				_override_MoveClip = value;
				useOverride_MoveClip = value is not null && value.Clip != null;
			}
		}
		
		[SerializeField] public ClipTransition attackClip;

		[SerializeField] public ClipTransition deathClip;

		[NonSerialized] public AnimancerComponent animancer;

		private bool UseAnimation;

		public Vector2 FootPosition => shadow.position;

		/// <summary>
		/// Does nothing when Awake found no AnimancerComponent or when the clip is null.
		/// </summary>
		public void Play(ClipTransition clip)
		{
			if (!UseAnimation) return;
			if (clip == null) return;

			animancer.Play(clip);
		}

		/// <summary>
		/// When the clip ends, Animancer's OnEnd callback returns the unit to its idle clip.
		/// </summary>
		private void PlayOneShot(ClipTransition clip)
		{
			if (!UseAnimation) return;
			if (clip == null) return;

			animancer.Play(clip).Events.OnEnd = PlayIdle;
		}

		public void PlayIdle()
		{
			if (useOverride_IdleClip)
				Play(Override_IdleClip);
			else
				Play(idleClip);
		}

		public void PlayMove()
		{
			if (useOverride_MoveClip)
				Play(Override_MoveClip);
			else
				Play(moveClip);
		}

		/// <summary>
		/// Speed is written onto the transition object itself, so the shared attackClip or the
		/// override keeps the current attack speed. For example, an attack speed of 1.5 plays the
		/// clip at 1.5x.
		/// </summary>
		public AnimancerState PlayAttack(ClipTransition overrideClip = null)
		{
			var clipState = overrideClip ?? attackClip;
			clipState.Speed = _attackSpeed.Value;
			return animancer.Play(clipState);
		}

		/// <summary>
		/// Plays a random death sound if any are set, then the death clip. After 2.5 seconds of
		/// battle time the object is destroyed through ReturnPool.
		/// </summary>
		public async UniTask PlayDeath()
		{
			if (deathClips.Any())
				audioSource.PlayOneShot(deathClips[UnityEngine.Random.Range(0, deathClips.Count)]);
			
			Play(deathClip);
			await BattleTask.Delay(2.5f);

			ReturnPool();
		}

		public void PlayStun()
		{
			animancer.Stop();
		}

		[HideInInspector] public LookDirection lookDirection = LookDirection.Right;

		/// <summary>
		/// Flips the model by setting its x scale to the enum's numeric value, so the values act as
		/// scale factors, like the -1 and 1 that LookRandom casts. Lookable equals Movable, so
		/// immobile types never flip.
		/// </summary>
		public void Look(LookDirection direction)
		{
			if (!Lookable) return;
			
			var scale = model.transform.localScale;
			scale.x = (float)direction;
			model.transform.localScale = scale;
		}

		public void LookRandom()
		{
			var randomLookDirection = (LookDirection)(UnityEngine.Random.Range(0, 2) == 0 ? -1 : 1);
			Look(randomLookDirection);
		}

		#endregion
		#region Behaviors

		public EntityState state;
		public BehaviorTree behavior;
		public BehaviorDesigner.Runtime.Tasks.Task moveToRequestPointTask;
		public BehaviorDesigner.Runtime.Tasks.Task attackTask;
		public BehaviorDesigner.Runtime.Tasks.Task seekTask;
		public BehaviorDesigner.Runtime.Tasks.Task movetoMainTowerTask;

		public bool Attackable { get; private set; }
		public bool Movable { get; private set; }
		public bool Seekable { get; private set; }
		public bool Lookable { get; private set; }

		public CustomBehavior attack { get; set; }
		public List<object> BlockingAttackSources = new List<object>();
		public List<object> BlockingSeekSources = new List<object>();

		/// <summary>
		/// Wires the detector events only for types that can attack or seek. It then looks up tree
		/// tasks by exact name, disables the ones this type cannot use, and enables the tree last
		/// so it starts with those tasks already off.
		/// </summary>
		private void InitBehaviors()
		{
			// 할 수 있는 결정 시스템
			Attackable = type.CanAttack();
			Movable = type.CanMove();
			Seekable = type.CanFindingTarget();
			Lookable = Movable;
			
			if (Attackable)
			{
				attackDetector.OnEnter += AttackDetector_OnEnter;
				attackDetector.OnExit += AttackDetector_OnExit;
			}

			if (Seekable)
			{
				findingDetector.OnEnter += FindingDetector_OnEnter;
				findingDetector.OnExit += FindingDetector_OnExit;
			}

			if (type == EntityType.Trap)
				trapBehaviors.InitEvents();
			
			// 임무 목록
			behavior = GetComponent<BehaviorTree>();
			
			moveToRequestPointTask = behavior.FindTaskWithName("Move to Requested Point");
			attackTask = behavior.FindTaskWithName("Attack");
			seekTask = behavior.FindTaskWithName("Seek");
			movetoMainTowerTask = behavior.FindTaskWithName("Move to Main Tower");

			// Only movable Heroes and Minions keep the Move to Requested Point task.
			if (!Movable || type is not (EntityType.Hero or EntityType.Minion))
				DisableTask(moveToRequestPointTask);
			
			if (!Attackable) DisableTask(attackTask);
			if (!Seekable) DisableTask(seekTask);
			// Only Monsters keep the Move to Main Tower task.
			if (type is not EntityType.Monster) DisableTask(movetoMainTowerTask);
			if (Skill == null) DisableTask(behavior.FindTaskWithName("Cast Skill"));
			
			behavior.EnableBehavior();
		}
		
		public void EnableTask(BehaviorDesigner.Runtime.Tasks.Task task)
		{
			 task.Disabled = false;
		}

		public void DisableTask(BehaviorDesigner.Runtime.Tasks.Task task)
		{
			task.Disabled = true;
		}

		#endregion
		#region Attack

		public EntityDetector attackDetector;

		public AttackType attackType => Config.atkType;
		/// <summary>
		/// Divides by attack speed. For example, an atkCooldown of 2 at attack speed 1.25 gives 1.6
		/// seconds.
		/// </summary>
		public float AttackCooldown => Config.atkCooldown / _attackSpeed.Value;
		public Vector2 attackRange => Config.atkRange;
		/// <summary>
		/// attackRange.x is the minimum and y the maximum. A minimum above 0 makes
		/// SyncAttackDetector use a ring instead of a plain radius.
		/// </summary>
		public bool UseAttackMinRange => attackRange.x > 0;
		public AttackableFilter attackable => Config.attackable;
		
		/// <summary>
		/// A target passes if any filter accepts it. CachedAttackable keeps each answer per target
		/// until it is cleared.
		/// </summary>
		public readonly List<Func<Entity, bool> > AttackableFilters = new List<Func<Entity, bool> >();
		private readonly Dictionary<Entity, bool> CachedAttackable = new Dictionary<Entity, bool>();

		public Entity AttackingTarget
		{
			get => _attackingTarget;
			set
			{
				if (_attackingTarget == value) return;
				
				_attackingTarget = value;
			}
		}
		public bool IsAttackCooldown { get; set; }
		
		public bool IsAttacking { get; set; }
		
		/// <summary>
		/// OnEnter picks a target only when none is held. OnExit reacts only when the current
		/// target is the one leaving.
		/// </summary>
		private void AttackDetector_OnEnter(Entity enterTarget)
		{
			if (!IsAlive) return;
			if (AttackingTarget != null) return;
			
			SetNewAttackingTarget();
		}

		private void AttackDetector_OnExit(Entity exitTarget)
		{
			if (!IsAlive) return;
			if (exitTarget != AttackingTarget) return;
			
			SetNewAttackingTarget();
		}
		
		/// <summary>
		/// Takes the first entry in the detector and also points SeekTarget at it, so seeking
		/// follows the attack target.
		/// </summary>
		private void SetNewAttackingTarget()
		{
			if (attackDetector.NoTarget)
			{
				AttackingTarget = null;
				return;
			}
			
			AttackingTarget = attackDetector.targets.First();
			SeekTarget = AttackingTarget;
		}

		/// <summary>
		/// With None the filter list stays empty, so every target fails the check. Worked case: a
		/// ground melee Enemy on Default gets IsBuildings and IsGroundUnit, so a flying unit passes
		/// neither filter. An attack type that is neither Ranged nor Melee, on a non-flying unit,
		/// gets only the building filter if it is an Enemy.
		/// </summary>
		public void BuildTargetFilters()
		{
			// 클리어
			AttackableFilters.Clear();
			CachedAttackable.Clear();
			
			// 공격 대상 필터링
			if (attackable == AttackableFilter.None) return;

			// 적군은 타워/트랩 등등 공격 대상으로 고려
			if (Team == EntityTeam.Enemy)
				AttackableFilters.Add(IsBuildings);

			switch (attackable)
			{
				// 설정 없음 우선
				case AttackableFilter.Default:
					if (attackType == AttackType.Ranged || agentType == AgentType.Fly)
					{
						AttackableFilters.Add(IsGroundUnit);
						AttackableFilters.Add(IsAirUnit);
					}
					else if (attackType == AttackType.Melee)
					{
						AttackableFilters.Add(IsGroundUnit);
					}
					break;
				// 모두 대상 범위
				case AttackableFilter.All:
					AttackableFilters.Add(IsGroundUnit);
					AttackableFilters.Add(IsAirUnit);
					break;
				// 지상 유닛만
				case AttackableFilter.OnlyGround:
					AttackableFilters.Add(IsGroundUnit);
					break;
				// 비행 유닛만
				case AttackableFilter.OnlyFly:
					AttackableFilters.Add(IsAirUnit);
					break;
			}
		}

		/// <summary>
		/// Allies are cached as false without running the filters. A cached answer is returned even
		/// after the target changes team, unless RemoveCachedTarget or BuildTargetFilters clears
		/// it.
		/// </summary>
		public bool ValidToTarget(Entity target)
		{
			if (CachedAttackable.ContainsKey(target)) return CachedAttackable[target];
			if (IsAlly(target))
			{
				CachedAttackable.Add(target, false);
				return false;
			}

			var isValid = AttackableFilters.Any(filter => filter(target));

			CachedAttackable.Add(target, isValid);

			return isValid;
		}

		public void RemoveCachedTarget(Entity entity)
		{
			if (!CachedAttackable.ContainsKey(entity)) return;
			CachedAttackable.Remove(entity);
		}

		public bool IsAlly(Entity entity) => Team == entity.Team;

		private bool IsBuildings(Entity entity) => entity.type is EntityType.Tower or EntityType.Special or EntityType.MainTower;
		public bool IsGroundUnit(Entity entity) => entity.IsGroundUnit();
		/// <summary>
		/// Water units count as ground units for targeting.
		/// </summary>
		public bool IsGroundUnit() => agentType is AgentType.Ground or AgentType.Water;
		public bool IsAirUnit(Entity entity) => entity.IsAirUnit();
		public bool IsAirUnit() => agentType is AgentType.Fly;
		/// <summary>
		/// Unlike IsBuildings, this also treats Trap as a building.
		/// </summary>
		public bool IsNotBuilding()
		{
			return type is not (EntityType.MainTower or EntityType.Tower or EntityType.Special or EntityType.Trap);
		}

		#endregion
		#region Death/Recall

		/// <summary>
		/// Refunds RecallReturn gold first, then starts a forced death.
		/// </summary>
		public void Recall()
		{
			Cores.TDGame.Battle.Gold += RecallReturn;
			OnStartDeath(true);
		} 
		
		public void RecallMinions()
		{
			
		} 
		
		public bool IsForceDeath { get; private set; }
		public System.Action<Entity> OnDeath;
		
		/// <summary>
		/// Writes _currentHP directly, so the CurrentHP setter and OnHealthChanged are bypassed.
		/// IsAlive turns false immediately.
		/// </summary>
		public async void OnStartDeath(bool forceDeath = false)
		{
			IsForceDeath = forceDeath;

			_currentHP = 0;
		}
		
		public void ReturnPool()
		{
			Destroy(gameObject);
		}

		#endregion
		#region Moving

		private MoveType _moveType;

		public MoveType moveType
		{
			get => _moveType;
			private set
			{
				_moveType = value;
			}
		}

		/// <summary>
		/// Request_MoveTo sets these two fields. ReleaseRequestMoveToPoint resets the destination
		/// to the current position and clears the flag.
		/// </summary>
		public Vector2 _moveToDestination;
		public bool _isRequestedMoveToDestination;
		
		private Entity _moveToTarget;

		/// <summary>
		/// Resumes the agent with the moving priority and re-rolls the random speed factor through
		/// SyncSpeedToAgent. It also records the frame the move began.
		/// </summary>
		private async UniTask OnStartMove()
		{
			Agent.isStopped = false;
			RefreshAgentPriority(true);
			
			SyncSpeedToAgent();
			PlayMove();
			
			startMoveFrame = Time.frameCount;
		}

		private int startMoveFrame;
		
		/// <summary>
		/// Skipped outside battle and when the simulator agent is off the NavMesh.
		/// </summary>
		private void OnEndMove()
		{
			if (!Cores.TDGame.InBattle) return;
			if (!simulator_Agent.isOnNavMesh) return;

			moveType = MoveType.Unset;
			Agent.isStopped = true;
			RefreshAgentPriority(false);
		}

		public bool ReachDistance()
		{
			// The transform position converts to Vector2, so z is ignored in the distance.
			return Vector2.Distance(transform.position, Agent.destination) <= Agent.stoppingDistance;
		}
		
		/// <summary>
		/// A follow target overrides the stored destination with that target's current position on
		/// every call.
		/// </summary>
		private void SyncAgentDestination()
		{
			if (_moveToTarget)
				_moveToDestination = _moveToTarget.transform.position;

			Agent.SetDestination(_moveToDestination);
		}

		public bool LimitChangingDirectionWhenFollowingCommander { get; set; }
		
		public void RefreshFlip()
		{
			// A zero x velocity keeps the current facing, so the unit does not flip while standing
			// or moving straight up or down.
			if (Agent.velocity.x == 0) return;
			
			// 이동 방향 보고 바라보는 방향 결정
			lookDirection = Agent.velocity.x > 0 ? LookDirection.Right : LookDirection.Left;
			Look(lookDirection);
		}

		public void Request_MoveTo(Vector2 destination)
		{
			_moveToDestination = destination;
			_isRequestedMoveToDestination = true;
		}

		public void ReleaseRequestMoveToPoint()
		{
			_moveToDestination = transform.position;
			_isRequestedMoveToDestination = false;
		}

		#endregion
		#region Seek

		public EntityDetector findingDetector;

		public float SeekRadius => Config.seekRange;

		public Entity SeekTarget { get; set; }

		private void FindingDetector_OnEnter(Entity enterTarget)
		{
			if (!IsAlive) return;
			if (SeekTarget != null) return;
			
			SetNewFindingTarget();
		}

		private void FindingDetector_OnExit(Entity exitTarget)
		{
			if (!IsAlive) return;
			if (exitTarget != SeekTarget) return;
			
			SetNewFindingTarget();
		}
		
		/// <summary>
		/// Each stun adds its own entry, so overlapping stuns expire on their own. The unit stays
		/// stunned while any entry remains.
		/// </summary>
		public readonly List<StunSource> stunSources = new List<StunSource>();
		public readonly List<object> movePreventSources = new List<object>();

		private void SetNewFindingTarget()
		{
			// Follows the same first-in-detector rule as SetNewAttackingTarget.
			SeekTarget = findingDetector.NoTarget ? null : findingDetector.targets.First();
		}
		
		#endregion
		#region Status

		/// <summary>
		/// Sentinel that marks _cost as not yet read from Config.
		/// </summary>
		private const int UnCalculated = -1;

		public Cards.CardConfig Config
		{
			get
			{
				// Loaded once by ID, then cached. OnValidate keeps ID equal to the GameObject
				// name.
				_config ??= CardsConfig.GetCard(ID);
				return _config;
			}
		}

		private Cards.CardConfig _config;

		private int _cost = UnCalculated;
		public int Cost
		{
			get
			{
				if (_cost == UnCalculated)
				{
					_cost = Config.cost;
				}
				return _cost;
			}
		}

		/// <summary>
		/// Recall rounds down and healing rounds up. With a factor of 0.5, a cost of 5 recalls for
		/// 2. A cost of 10 at 30% health lost heals for ceil(1.5) = 2.
		/// </summary>
		public int RecallReturn => Mathf.FloorToInt(Cost * Constant.RecallCostFactor);
		public int RecallMinionsReturn => RecallReturn;
		public int HealingCost => Mathf.CeilToInt(Cost * HealthLostPercent * Constant.HealingCostFactor);
		
		public RegionID SpawnRegionID { get; set; } = RegionID.cave_01;

		#endregion
		#region Entity types

		/// <summary>
		/// Must be set before Awake. A value not listed in Awake's team switch throws there.
		/// </summary>
		public EntityType type;

		public EntityTeam Team { get; private set; }
		public bool IsSummoned { get; set; }

		private Entity _attackingTarget;
		
		#endregion
		#region Stat

		public string ID;

		public CapsuleCollider2D hitBox;
		public HealthBar heathBar;
		[SerializeField] public TMP_Text labelTest;

		[NonSerialized] public Abilities.AbilityBase[] Abilities;
		[NonSerialized] public Abilities.SkillBase Skill;
		private AudioSource audioSource;

		private CharacterStat _maxHP;

		private CharacterStat _moveSpeed;
		private CharacterStat _attackSpeed;
		private CharacterStat _attackDamageMin;
		private CharacterStat _attackDamageMax;

		public readonly List<Effect> Effects = new List<Effect>();

		/// <summary>
		/// Attack speed starts at 1, so its modifiers act as a multiplier on clip speed and
		/// cooldown. Max HP is at least 1.
		/// </summary>
		private void LoadStats()
		{
			_moveSpeed = new CharacterStat(Config.moveSpeed);
			SyncSpeedToAgent();
			_attackSpeed = new CharacterStat(1);
			_attackDamageMin = new CharacterStat(Config.atkDamage.x);
			_attackDamageMax = new CharacterStat(Config.atkDamage.y);

			_maxHP = new CharacterStat(Mathf.Max(1, Config.hp));

			// Runs after _maxHP exists. Before that MaxHP reads 1, and the setter would clamp to
			// it.
			CurrentHP = MaxHP;
		}

		/// <summary>
		/// Effects with a positive duration are removed automatically when the timer ends. Others
		/// stay until RemoveEffect is called.
		/// </summary>
		public void AddEffect(Effect effect)
		{
			if (!effect.CanAdd(this)) return;

			Effects.Add(effect);
			effect.OnAdd(this);

			if (effect.duration > 0)
				ResolveEffect(effect).Forget();
		}

		public void RemoveEffect(Effect effect)
		{
			// List.Remove returns false when the effect is already gone, so OnRemove runs at most
			// once per add even if the timer fires after a manual removal.
			if (!Effects.Remove(effect)) return;
			effect.OnRemove(this);
		}

		private async UniTask ResolveEffect(Effect effect)
		{
			await BattleTask.Delay(effect.duration);
			RemoveEffect(effect);
		}

		/// <summary>
		/// Falls back to 1 before LoadStats has created _maxHP.
		/// </summary>
		public float MaxHP => _maxHP?.Value ?? 1;

		public void AddModify_MaxHP(StatModifier modifier)
		{
			var before = MaxHP;

			_maxHP.AddModifier(modifier);

			BindingHPMaxToCurrent(before);
		}

		public void RemoveModify_MaxHP(StatModifier modifier)
		{
			var before = MaxHP;

			_maxHP.RemoveModifier(modifier);

			BindingHPMaxToCurrent(before);
		}

		public void MaxHP_SetDirty()
		{
			var before = MaxHP;
			// Marking the stat dirty makes CharacterStat recompute its Value on the next read.
			_maxHP.isDirty = true; 

			BindingHPMaxToCurrent(before);
		}

		/// <summary>
		/// Shifts current HP by the change in max, so HP lost stays the same. Current 80 of 100
		/// becomes 100 of 120. Dropping max to 90 leaves 70. The setter clamps the result at 0.
		/// </summary>
		private void BindingHPMaxToCurrent(float oldMaxHP)
		{
			var diffMaxHP = MaxHP - oldMaxHP;
			CurrentHP += diffMaxHP;
		}

		public void AddModify_MoveSpeed(StatModifier modifier)
		{
			_moveSpeed.AddModifier(modifier);
			
			SyncSpeedToAgent();
		}
		
		public void RemoveModify_MoveSpeed(StatModifier modifier)
		{
			_moveSpeed.RemoveModifier(modifier);
			
			SyncSpeedToAgent();
		}

		/// <summary>
		/// Non-heroes get a new ±10% factor on each call. A base speed of 2 becomes anything from
		/// 1.8 to 2.2.
		/// </summary>
		public void SyncSpeedToAgent()
		{
			if (!UseAgent) return;
			
			// 이동 속도에 미세한 변치를 줘서 밀림 소지를 줄임.
			var metaSpeed = type == EntityType.Hero ? 1 : UnityEngine.Random.Range(0.9f, 1.1f);
			Agent.speed = _moveSpeed.Value * metaSpeed;
		}

		public float AttackSpeed => _attackSpeed.Value;
		
		public void AddModify_AttackSpeed(StatModifier modifier)
		{
			_attackSpeed.AddModifier(modifier);
		}

		public void RemoveModify_AttackSpeed(StatModifier modifier)
		{
			_attackSpeed.RemoveModifier(modifier);
		}

		public void AttackSpeed_SetDirty()
		{
			_attackSpeed.isDirty = true;
		}

		public Vector2 AttackDamageRange => new Vector2(_attackDamageMin.Value, _attackDamageMax.Value);
		public float AttackDamage 
		{
			get
			{
				var range = AttackDamageRange;
				// Each read rolls a new value. A flat +2 modifier on a 10–14 range makes it 12–16,
				// because both ends get the same modifier.
				return UnityEngine.Random.Range(range.x, range.y);
			}
		}

		public void AddModify_AttackDamage(StatModifier modifier)
		{
			_attackDamageMin.AddModifier(modifier);
			_attackDamageMax.AddModifier(modifier);
		}
		
		public void RemoveModify_AttackDamage(StatModifier modifier)
		{
			_attackDamageMin.RemoveModifier(modifier);
			_attackDamageMax.RemoveModifier(modifier);
		}

		public void AttackDamage_SetDirty()
		{
			_attackDamageMin.isDirty = true;
			_attackDamageMax.isDirty = true;
		}

		#endregion
		/// <summary>
		/// UseAgent and UseAnimation follow from whether the components exist. Every type except
		/// Monster is put on the Ally team.
		/// </summary>
		private void Awake()
		{
			hitBox = GetComponent<CapsuleCollider2D>();
			heathBar = GetComponentInChildren<HealthBar>();
			attack = GetComponent<Attack_Mono>();
			Abilities = GetComponents<Abilities.AbilityBase>();
			Skill = GetComponent<Abilities.SkillBase>();
			audioSource = GetComponent<AudioSource>();

			renderer = model.transform.GetChild(0);

			UseAgent = (Agent = GetComponent<NavMeshAgent2D>()) != null;
			UseAnimation = (animancer = GetComponentInChildren<AnimancerComponent>()) != null;

			trapBehaviors = GetComponent<AbstractTrap>();
			
			Team = type switch
			{
				EntityType.MainTower => EntityTeam.Ally,
				EntityType.Hero => EntityTeam.Ally,
				EntityType.Minion => EntityTeam.Ally,
				EntityType.Tower => EntityTeam.Ally,
				EntityType.Special => EntityTeam.Ally,
				EntityType.Trap => EntityTeam.Ally,
				EntityType.Spell => EntityTeam.Ally,
				EntityType.Monster => EntityTeam.Enemy,
				_ => throw new ArgumentOutOfRangeException()
			};
		}

		/// <summary>
		/// Stats load before RefAgent, because the agent speed sync reads _moveSpeed. Detectors are
		/// sized before InitBehaviors subscribes to them.
		/// </summary>
		private void Start()
		{
			LoadStats();
			
			BuildTargetFilters();
			
			SyncAttackDetector();
			
			SyncFindingDetector();

			RefAgent();
			InitBehaviors();
			
			foreach (var ability in Abilities)
				ability.OnAwake();
			if (Skill)
				Skill.LoadConfig();
		}

		/// <summary>
		/// Runs on every enable, so re-enabling registers with the battle again.
		/// </summary>
		private async void OnEnable()
		{
			NotifyAdd().Forget();
			if (type is EntityType.Hero or EntityType.Minion)
				LookRandom();
		}

		private async UniTask NotifyAdd()
		{
			// 전투가 시작될 때까지 대기 후 등록
			await BattleTask.WaitUntil(() => Cores.TDGame.Battle != null);
			Cores.TDGame.Battle.AddEntity(this);
		}
		
		private void OnDisable()
		{
		}
		
		/// <summary>
		/// For example, an attackRange.y of 3 and a target hit box 1 wide gives 3 − 1.25 = 1.75.
		/// The result never drops below DefaultReachedDistance.
		/// </summary>
		public float GetStopDistanceToAttack(Entity target)
		{
			return Mathf.Max(attackRange.y - target.hitBox.size.x * 1.25f, Constant.DefaultReachedDistance);
		}
		
		public void Look(Entity target)
		{
			if (target == null) return;
			Look(target.transform.position);
		}
		
		public void Look(Vector2 position)
		{
			// When x values are equal the unit faces Left.
			lookDirection = position.x > transform.position.x ? LookDirection.Right : LookDirection.Left;
			Look(lookDirection);
		}
		
		private void OnValidate()
		{
			if (ID != name)
				ID = name;
		}

		public void SyncAttackDetector()
		{
			if (!attackDetector) return;

			// With no minimum the detector uses a plain radius. Otherwise it checks the band
			// between the minimum and maximum range.
			if (!UseAttackMinRange)
				attackDetector.SetRadius(attackRange.y);
			else
				attackDetector.SetRange(attackRange.x, attackRange.y);
		}

		public void SyncFindingDetector()
		{
			if (!findingDetector) return;
			findingDetector.SetRadius(SeekRadius);
		}

		public bool IsStunning { get; private set; }
		public bool IsMovePrevent { get; private set; }
		/// <summary>
		/// Moves only the model, not the root. The model rises over knockUpDuration and falls over
		/// fallDuration along the ease curve. It snaps to the peak and then to the start point, and
		/// after one more frame clears isKnockedUp.
		/// </summary>
		private System.Collections.IEnumerator PerformKnockUpAndFall()
		{
			Vector3 originalPosition = model.transform.position;
			Vector3 peakPosition = originalPosition + new Vector3(0, knockUpHeight, 0);
			
			// 튕겨지는 높이로 이동
			float elapsedTime = 0;
			while (elapsedTime < knockUpDuration)
			{
				elapsedTime += Time.deltaTime;
				float fraction = knockUpCurve.Evaluate(elapsedTime / knockUpDuration);
				model.transform.position = Vector3.Lerp(originalPosition, peakPosition, fraction);
				yield return null;
			}
			
			model.transform.position = peakPosition;
			elapsedTime = 0;

			// 낙하 또는 이동
			while (elapsedTime < fallDuration)
			{
				elapsedTime += Time.deltaTime;
				float fraction = knockUpCurve.Evaluate(elapsedTime / fallDuration);
				model.transform.position = Vector3.Lerp(peakPosition, originalPosition, fraction);
				yield return null;
			}
			
			// 원위치
			model.transform.position = originalPosition;
			yield return null;
			
			isKnockedUp = false;
		}

		/// <summary>
		/// Dead units are ignored. The obstacle state is updated before IsStunning, and the expiry
		/// timer starts last.
		/// </summary>
		public async UniTask ApplyStun(float duration = 0.5f)
		{
			if (!IsAlive) return;

			var source = new StunSource { duration = duration };
			stunSources.Add(source);

			await RefreshLikeObstacle();
			IsStunning = stunSources.Any();
			
			ResolveStun(source).Forget();
		}

		/// <summary>
		/// After the stun's own duration, removes only this source and recomputes the obstacle
		/// state and IsStunning.
		/// </summary>
		private async UniTask ResolveStun(StunSource source)
		{
			await BattleTask.Delay(source.duration);

			stunSources.Remove(source);

			await RefreshLikeObstacle();

			IsStunning = stunSources.Any();
		}
		
		public bool isKnockedUp { get; private set; }
		public float knockUpHeight { get; private set; }
		public float knockUpDuration { get; private set; }
		public float fallDuration { get; private set; }
		private AnimationCurve knockUpCurve;
		
		/// <summary>
		/// Only ground units are marked. ApplyKnockUp does not set this flag itself.
		/// </summary>
		public void MarkKnockedUp()
		{
			if (!IsGroundUnit()) return;

			isKnockedUp = true;
		}
		
		/// <summary>
		/// Splits the time 60/40 between rising and falling. With knockDuration 1 and
		/// stunAfterDuration 0.5, the unit rises for 0.6 s, falls for 0.4 s, and is stunned for 1.5
		/// s.
		/// </summary>
		public void ApplyKnockUp(float knockDuration, float stunAfterDuration, float height)
		{
			if (!IsGroundUnit()) return;
			
			knockUpDuration = knockDuration * 0.6f;
			fallDuration = knockDuration * 0.4f;
			
			knockUpHeight = height;
			ApplyStun(knockDuration + stunAfterDuration).Forget();

			knockUpCurve ??= AnimationCurve.EaseInOut(0, 0, 1, 1);
			StartCoroutine(PerformKnockUpAndFall());
		}

		/// <summary>
		/// A source can be added more than once. Remove takes out one occurrence, so each add needs
		/// its own RemovePreventMove.
		/// </summary>
		public async UniTask AddPreventMove(object source)
		{
			if (!IsAlive) return;

			Debug.Log("Apply");
			movePreventSources.Add(source);

			await RefreshLikeObstacle();
			IsMovePrevent = movePreventSources.Any();
		}

		public async UniTask RemovePreventMove(object source)
		{
			if (!movePreventSources.Remove(source)) return;

			await RefreshLikeObstacle();
			IsMovePrevent = movePreventSources.Any();
		}
		
		public bool IsHypnotizing { get; set; }
		public bool IsFireworksShooting { get; set; }
		public bool IsHypnotized { get; private set; }

		public float ReachDistanceToSpawnRegion { get; private set; }
		public float ReachDistanceToCommander { get; set; }
		
		/// <summary>
		/// Runs at most once per unit. Switching to Ally drops the building filter on rebuild.
		/// Every battle entity's cached answer for this unit is cleared, so they re-evaluate it
		/// against its new team.
		/// </summary>
		public async UniTask ApplyHypnotize()
		{
			if (IsHypnotized) return;
			
			ReachDistanceToSpawnRegion = UnityEngine.Random.Range(2f, 3f);
			
			IsHypnotized = true;
			Team = EntityTeam.Ally;
			BuildTargetFilters();
			
			// 반영을 위한 off/on
			hitBox.enabled = false;
			if (attackDetector) attackDetector.gameObject.SetActive(false);
			if (findingDetector) findingDetector.gameObject.SetActive(false);
			Cores.TDGame.Battle.SwitchTeam(this);

			IsSummoned = true;

			foreach (var entity in Cores.TDGame.Battle.Entities)
				entity.RemoveCachedTarget(this);
			
			await BattleTask.Yield();
			hitBox.enabled = true;
			if (attackDetector) attackDetector.gameObject.SetActive(true);
			if (findingDetector) findingDetector.gameObject.SetActive(true);

			SetColor_Hypnotized();
		}


		private float _currentHP = 1;
		/// <summary>
		/// Clamps to the range 0 to MaxHP and raises OnHealthChanged on every set, even when the
		/// value does not change.
		/// </summary>
		public float CurrentHP
		{
			get => _currentHP;
			set
			{
				_currentHP = Mathf.Clamp(value, 0, MaxHP);
				OnHealthChanged?.Invoke(this);
			} 
		}

		public float HealthLost => MaxHP - CurrentHP;
		/// <summary>
		/// For example, 80 of 100 HP gives 0.2.
		/// </summary>
		public float HealthLostPercent => 1 - CurrentHP / MaxHP;
		public float Shield { get; private set; }
		public System.Action<Entity> OnHealthChanged;

		public void AddShield(int value)
		{
			Shield += value;
			OnHealthChanged?.Invoke(this);
		}

		public void ClearShield()
		{
			if (Shield == 0) return;
			
			Shield = 0;
			OnHealthChanged?.Invoke(this);
		}

		public bool IsAlive => CurrentHP > 0;
		
		public int LastIdleFrame { get; set; }

		public Abilities.ITakeDamageModifier TakeDamageModifier { get; set; }
		
		/// <summary>
		/// The modifier runs before the shield. With 30 damage against a 10 shield, the shield
		/// drops to 0 and HP loses 20.
		/// </summary>
		public void TakeDamage(float damage, Transform source = null)
		{
			if (TakeDamageModifier != null)
				damage = TakeDamageModifier.OnTakeDamage(damage, source);
			
			if (Shield > 0)
			{
				var shieldDamage = Mathf.Min(damage, Shield);
				damage -= shieldDamage;
				Shield -= shieldDamage;
			}
			
			CurrentHP -= damage;
		}

		public void Heal(float amount)
		{
			CurrentHP += amount;
		}

		public void HealPercent(float percent)
		{
			Heal(percent * MaxHP);
		}

		/// <summary>
		/// Gold is charged before healing, because HealingCost reads the HP lost at that moment and
		/// would be 0 after HealFull.
		/// </summary>
		public void HealByCost()
		{
			Cores.TDGame.Battle.Gold -= HealingCost;

			HealFull();
		}
		
		private void HealFull()
		{
			Heal(MaxHP);
		}

		#region Mouse

		private void OnMouseEnter()
		{
			// HoveringEntity is static and shared by all entities. The last one entered wins, and
			// any exit clears it.
			HoveringEntity = this;
		}

		private void OnMouseExit()
		{
			HoveringEntity = null;
		}
		
		public static Entity HoveringEntity;

		private void OnMouseUpAsButton()
		{
			Cores.SelectHandler.Main.SelectedEntity = this;
		}

		#endregion

		public List<AudioClip> deathClips;
		public SpecialBuff specialBuff;

		public void ActiveSpecialBuff()
		{
			if (specialBuff != null)
				specialBuff.OnActive();
		}

		public void DeactivateSpecialBuff()
		{
			if (specialBuff != null)
				specialBuff.OnDeactivate();
		}

		private AbstractTrap trapBehaviors;

		private SpriteRenderer[] spriteRenderers;
		private Color CurrentColor { get; set; } = Color.white;
		
		/// <summary>
		/// Skips the update when the color is unchanged. Sprite renderers are collected on the
		/// first call and that same set is reused afterward.
		/// </summary>
		public void SetColor(Color color)
		{
			if (CurrentColor == color) return;
			
			CurrentColor = color;
			if (spriteRenderers == null)
				spriteRenderers = model.GetComponentsInChildren<SpriteRenderer>();

			foreach (var spriteRenderer in spriteRenderers)
				spriteRenderer.color = CurrentColor;
		}

		private void SetColor_Hypnotized()
		{
			SetColor(new Color(255f / 255f, 45f / 255f, 152f / 255f, 1f));
		}
	}
}
