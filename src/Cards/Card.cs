/*
 * A runtime card that pairs a shared config with its own copy count. It is usable only when three
 * things hold: the group flag set by the panel, a positive amount, and enough battle gold to pay
 * the config cost.
 */
using System;
using Cores;
using TMPro;
using UnityEngine;

namespace Cards
{
	[Serializable]
	public class Card
	{
		public string id;
		public Entities.EntityType type;
		public CardConfig Config;
		public bool CanUse;

		public bool GeneralUsableCondition { get; set; } = true;
		public CardView View { get; set; }

		public int amount = 1;
		public Card(CardConfig config, Entities.EntityType type)
		{
			Config = config;
			id = config.id;
			this.type = type;
		}

		/// <summary>
		/// When GeneralUsableCondition and HaveCard are both true, this reads TDGame.Battle.Gold.
		/// For example, amount 1, gold 90 and cost 100 give CanUse false.
		/// </summary>
		public void RecalculateUsable()
		{
			CanUse = GeneralUsableCondition && HaveCard && EnoughCurrency;
		}

		bool EnoughCurrency => TDGame.Battle.Gold >= Config.cost;
		bool HaveCard => amount > 0;
	}
}
