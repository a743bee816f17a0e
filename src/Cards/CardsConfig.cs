/*
 * An asset that lists card configs by kind. Init copies every list into a static id lookup, and
 * GetCard reads from it.
 */
using System.Collections.Generic;
using Abilities;
using Entities;
using UnityEngine;

namespace Cards
{
	[CreateAssetMenu(menuName = "Create CardConfigs", fileName = "CardConfigs")]
	public class CardsConfig : ScriptableObject
	{
		/// <summary>
		/// The dictionary is static, so all instances share it. Dictionary.Add throws on a repeated
		/// id, including the ids added by an earlier Init call.
		/// </summary>
		static Dictionary<string, CardConfig> Configs = new();

		public List<Config_HeroCard> heroes;
		[Space]
		public List<Config_MinionCard> minions;
		[Space]
		public List<Config_MonsterCard> monsters;
		[Space]
		public List<Config_TowerCard> towers;
		[Space]
		public List<Config_SpecialCard> specials;
		[Space]
		public List<Config_TrapCard> traps;
		[Space]
		public List<Config_SpellCard> spells;

		public void Init()
		{
			heroes.ForEach((c) => { Configs.Add(c.id, c); });
			minions.ForEach((c) => { Configs.Add(c.id, c); });
			monsters.ForEach((c) => { Configs.Add(c.id, c); });
			towers.ForEach((c) => { Configs.Add(c.id, c); });
			specials.ForEach((c) => { Configs.Add(c.id, c); });
			traps.ForEach((c) => { Configs.Add(c.id, c); });
			spells.ForEach((c) => { Configs.Add(c.id, c); });
		}

		public static CardConfig GetCard(string id)
		{
			// Throws KeyNotFoundException for an id that Init never added.
			return Configs[id];
		}
	}
}
