/*
 * Holds the stats of each card kind, with one subclass per kind. The marker interfaces on a
 * subclass decide which default stats the base constructor fills in, and those are the values a
 * new config starts with. While a battle is running, the Sync methods push changed ranges or speed
 * into the live battle. Keyed custom values hold extra numbers that are looked up by string.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using Cores;
using Entities;

namespace Cards
{
	[Serializable]
	public class CustomData
	{
		public string key;
		public float value;
		public string note;
	}

	[Serializable]
	public class CardConfig
	{
		public string id;
		public int cost;
		public int hp;
		public AgentType agent = AgentType.Static;
		public AttackType atkType = AttackType.None;
		public float moveSpeed;

		public AttackableFilter attackable;
		public Vector2 atkDamage;
		public float atkCooldown;
		public Vector2 atkRange;

		public float seekRange;
		public List<CustomData> customs = new();

		static readonly List<string> HaveCustoms = new()
		{
			"trap_001",
		};

		/// <summary>
		/// The `this is` tests see the runtime subclass even inside the base constructor. For
		/// example, Config_TowerCard gets cost 100, hp 300, Ranged attack, damage 25-35 and range
		/// 0-2, but no agent, move speed or seek range. Config_MonsterCard, being INoCost, keeps
		/// cost 0, and Config_SpellCard gets only cost 100.
		/// </summary>
		public CardConfig()
		{
			if (!DisableCost)
			{
				cost = 100;
			}
			if (!DisableHp)
			{
				hp = 300;
			}
			if (!DisableAgent)
			{
				agent = AgentType.Ground;
				moveSpeed = 1f;
			}
			if (!DisableAttack)
			{
				atkType = AttackType.Melee;
				// Of the attacking kinds, only tower configs are switched from melee to ranged.
				if (this is Config_TowerCard)
				{
					atkType = AttackType.Ranged;
				}

				atkDamage = new Vector2(25f, 35f);
				atkCooldown = 0.15f;
				atkRange = new Vector2(0f, 2f);
			}

			if (!DisableFinding)
			{
				seekRange = 3f;
			}
		}

		/// <summary>
		/// Outside a battle this does nothing; inside one, the battle re-syncs its agents.
		/// </summary>
		public void SyncMoveSpeed()
		{
			if (!TDGame.InBattle) return;
			TDGame.Battle.SyncAgent();
		}
		public void SyncAttackRange()
		{
			if (!Application.isPlaying) return;
			if (!TDGame.InBattle) return;
			TDGame.Battle.SyncAttackRange();
		}
		public void SyncFindingRange()
		{
			if (!Application.isPlaying) return;
			if (!TDGame.InBattle) return;
			TDGame.Battle.SyncFindingRange();
		}
		bool DisableCost => id == "main_tower" || this is INoCost;
		bool DisableHp => this is not IHaveHP;
		bool DisableAgent => this is not IMovable;
		bool DisableAttack => this is not ICanAttack;
		bool DisableFinding => this is not ICanFindTarget;
		bool DisableAttackFilter => DisableAttack && this is not Config_TrapCard;
		
		/// <summary>
		/// Returns the value of the first entry whose key matches. List.Find yields null when no
		/// entry matches, so an absent key throws NullReferenceException here.
		/// </summary>
		public float CustomValue(string key)
		{
			return customs.Find(custom => custom.key == key).value;
		}
	}

	[Serializable]
	public class Config_HeroCard : CardConfig, IHaveHP, IMovable, ICanAttack, ICanFindTarget
	{
		public Config_HeroCard()
		{
			id = "hero_";
		}
	}

	[Serializable]
	public class Config_MinionCard : CardConfig, IHaveHP, IMovable, ICanAttack, ICanFindTarget
	{
		public Config_MinionCard()
		{
			id = "minion_";
		}
	}

	[Serializable]
	public class Config_MonsterCard : CardConfig, INoCost, IHaveHP, IMovable, ICanAttack, ICanFindTarget
	{
		public Config_MonsterCard()
		{
			id = "enemy_";
		}
	}

	[Serializable]
	public class Config_TowerCard : CardConfig, IHaveHP, ICanAttack
	{
		public Config_TowerCard()
		{
			id = "tower_";
		}
	}

	[Serializable]
	public class Config_SpecialCard : CardConfig, IHaveHP
	{
		public Config_SpecialCard()
		{
			id = "special_";
		}
	}

	[Serializable]
	public class Config_TrapCard : CardConfig, ICanFindTarget
	{
		public Config_TrapCard()
		{
			id = "trap_";
		}
	}

	[Serializable]
	public class Config_SpellCard : CardConfig
	{
		public Config_SpellCard()
		{
			id = "spell_";
		}
	}
}
