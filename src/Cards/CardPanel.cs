/*
 * A singleton card tray that keeps one card list per entity type and pages the current tab's list
 * into a fixed set of card views. SwitchTab picks the list and counts the pages, ViewPage fills
 * DisplayCards for one page, and ReloadCardUIs binds the views and then recalculates usability and
 * the tip. Selecting a card hands it at once to the entity placer for placing or casting. OnPlace
 * spends a copy and its gold, and ReturnCard gives a copy back by id and type.
 */
using System;
using System.Collections.Generic;
using Entities;
using UnityEngine;
using UX;
using TMPro;
using Cores;
using UnityEngine.UI;

namespace Cards
{
	public class CardPanel : MonoBehaviour
	{
		public static CardPanel Main;

		[SerializeField] List<CardView> cardViews = new();
		[Header("Tabs")]
		[SerializeField] List<CardTabButton> tabButtons;
		public EntityType CurrentTab { get; private set; }
		[SerializeField] TMP_Text pageTxt;
		bool CanNextPage => currentPage < maxPage;
		bool CanPreviousPage => currentPage > 1;
		[Space]
		[SerializeField] Button nextBtn;
		[SerializeField] Button previousBtn;
		public int currentPage = 0;
		public int maxPage = 0;

		[Space]
		public List<Card> SelectedCards = new();
		[Space]
		public List<Card> HeroCards = new();
		public List<Card> MinionCards = new();
		public List<Card> TowerCards = new();
		public List<Card> SpecialsCards = new();
		public List<Card> TrapCards = new();
		public List<Card> SpellCards = new();
		public List<Card> EnemiesCards = new();

		public List<Card> DisplayCards = new();
		public List<Card> _currentCards = new();
		readonly List<Card> _emptyCards = new();

		ErrorContext _errorContext;

		void ViewPage(int page)
		{
			currentPage = page;
			nextBtn.interactable = CanNextPage;
			previousBtn.interactable = CanPreviousPage;

			DisplayCards.Clear();
			for (int i = 0; i < cardViews.Count; i++)
			{
				// Pages are 1-based. With 5 views, page 2 covers indices 5-9, and indices past the
				// end of the list leave DisplayCards shorter than the view count.
				int index = (currentPage - 1) * cardViews.Count + i;
				if (index < _currentCards.Count)
				{
					DisplayCards.Add(_currentCards[index]);
				}
			}

			// An empty tab has maxPage 0, so the page label is left blank.
			pageTxt.SetText(maxPage > 0 ? $"{currentPage}/{maxPage}" : string.Empty);

			ReloadCardUIs();
		}

		void NextPage()
		{
			if (!CanNextPage) return;
			ViewPage(currentPage + 1);
		}
		void PreviousPage()
		{
			if (!CanPreviousPage) return;
			ViewPage(currentPage - 1);
		}

		/// <summary>
		/// Only the Hero tab is limited. At the battle's hero cap, it records the error context for
		/// the tip and returns false.
		/// </summary>
		public bool GetGeneralUsableConditionForCardGroup()
		{
			if (CurrentTab == EntityType.Hero && TDGame.Battle.ReachMaximumHeroesNumber)
			{
				_errorContext = ErrorContext.ReachMaximumNumberOfHeroes;
				return false;
			}
			return true;
		}

		public void SwitchTab(EntityType type)
		{
			// _currentCards starts as its own list, so the first switch always goes ahead, even to
			// the default tab.
			if (CurrentTab == type && _currentCards == GetCards(type)) return;
			CurrentTab = type;
			_currentCards = GetCards(CurrentTab);
			// For example, 12 cards over 5 views gives ceil(2.4) = 3 pages.
			maxPage = Mathf.CeilToInt((float)_currentCards.Count / cardViews.Count);
			foreach (var tabButton in tabButtons)
			{
				tabButton.Refresh();
			}
			ViewPage(1);
		}

		void ReloadCardUIs()
		{
			for (int i = 0; i < cardViews.Count; i++)
			{
				bool used = i < DisplayCards.Count;
				cardViews[i].gameObject.SetActive(used);
				if (used)
				{
					cardViews[i].SetData(DisplayCards[i]);
				}
			}

			RecalculateUsable();
		}

		private void Awake()
		{
			Main = this;

			nextBtn.onClick.AddListener(NextPage);
			previousBtn.onClick.AddListener(PreviousPage);
		}

		void ShowCommand()
		{
			ExecuteCommand();
		}

		void ExecuteCommand()
		{
			if (SelectedCard.type == EntityType.Spell)
			{
				EntityPlacer.Main.StartCast(SelectedCard);
			}
			else
			{
				EntityPlacer.Main.StartPlace(SelectedCard);
			}
			UnSelect();
			RecalculateUsable();
		}

		public void RecalculateUsable()
		{
			// anyOver is true when the whole group may be used, and false sends the recorded error
			// to the tip.
			bool anyOver = GetGeneralUsableConditionForCardGroup();

			// The tip is left as it is while the placer is busy.
			if (!EntityPlacer.Main.InProgress)
			{
				if (!anyOver)
				{
					UIManager.Main.tipView.Show(_errorContext);
				}
				else
				{
					UIManager.Main.tipView.Hide();
				}
			}

			// Only the cards on the current page get the group flag and a recalculation.
			foreach (var card in DisplayCards)
			{
				card.GeneralUsableCondition = anyOver;
				card.RecalculateUsable();
			}

			foreach (var view in cardViews)
			{
				view.UpdateUsable();
			}
		}

		void RefreshSelectSignal()
		{
			foreach (var view in cardViews)
			{
				view.RefreshSelectSignal();
			}
		}

		Card _selectedCard;
		public Card SelectedCard
		{
			get => _selectedCard;
			private set
			{
				_selectedCard = value;
				IsSelecting = _selectedCard != null;
			}
		}
		public bool IsSelecting { get; private set; }

		/// <summary>
		/// Re-selecting the current card does nothing. Any other selection starts placing or
		/// casting right away and then clears itself, so the selection is transient.
		/// </summary>
		public void Select(Card card)
		{
			if (SelectedCard == card)
			{
				return;
			}

			SelectedCard = card;
			RefreshSelectSignal();
			ShowCommand();
		}

		public void UnSelect()
		{
			SelectedCard = null;
			RefreshSelectSignal();

			SelectHandler.Main.StopFocusUIs();
		}

		/// <summary>
		/// card.View must already be set by CardView.SetData. This spends one copy and the config
		/// cost in gold, then refreshes usability so cards that can no longer be paid for are
		/// disabled.
		/// </summary>
		public void OnPlace(Card card)
		{
			card.amount--;
			card.View.UpdateAmount();
			TDGame.Battle.Gold -= card.Config.cost;

			Main.RecalculateUsable();
		}

		public void ReturnCard(Entity returnEntity)
		{
			ReturnCard(returnEntity.ID, returnEntity.type);
		}
		/// <summary>
		/// Adds one copy to the first card in that type's list with a matching id, then rebinds all
		/// views. An unknown id changes nothing.
		/// </summary>
		public void ReturnCard(string id, EntityType type)
		{
			foreach (var card in GetCards(type))
			{
				if (card.id == id)
				{
					card.amount++;
					ReloadCardUIs();
					return;
				}
			}
		}

		/// <summary>
		/// Types without a list of their own map to a shared empty list.
		/// </summary>
		List<Card> GetCards(EntityType type)
		{
			return type switch
			{
				EntityType.Hero => HeroCards,
				EntityType.Minion => MinionCards,
				EntityType.Tower => TowerCards,
				EntityType.Special => SpecialsCards,
				EntityType.Trap => TrapCards,
				EntityType.Spell => SpellCards,
				EntityType.Monster => EnemiesCards,
				_ => _emptyCards,
			};
		}
    }
}
