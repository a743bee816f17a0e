/*
 * One card slot in the panel. SetData binds a card, links that card back to this view, and fills
 * in the amount, name, cost and art. Both buttons only ask the panel to select the card. The panel
 * then calls RefreshSelectSignal and UpdateUsable to recolor the selection mark and toggle the
 * overlay and interaction.
 */
using Abilities;

using Cores;

using TMPro;

using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.UI;

namespace Cards
{
	public class CardView : MonoBehaviour
	{
		[SerializeField] CanvasGroup canvasGroup;
		[SerializeField] TMP_Text amountTxt;
		[SerializeField] TMP_Text nameTxt;
		[SerializeField] Image entityImg;
		[SerializeField] Button infoBtn;
		[SerializeField] Button useBtn;
		[SerializeField] GameObject overlay;

		[SerializeField] CurrencyView costView;

		[Header("Selection")]
		[SerializeField] Image selectedSignal;
		[SerializeField] Color selectedSignalColor = Color.cyan;
		[SerializeField] Color unSelectedSignalColor = Color.green;
		public Card Card { get; set; }

		private void Awake()
		{
			useBtn.onClick.AddListener(OnUse);
			infoBtn.onClick.AddListener(ShowInfo);
		}

		public void SetData(Card card)
		{
			Card = card;
			Card.View = this;

			UpdateAmount();
			nameTxt.SetText($"{Card.id}");
			costView.Set(Card.Config.cost);

			LoadArt();

			RefreshSelectSignal();
		}

		async void LoadArt()
		{
			// The art is an Addressables sprite keyed by "art_" plus the card id, and it loads
			// without blocking SetData.
			var artRef = $"art_{Card.id}";

			var sprite = await Addressables.LoadAssetAsync<Sprite>(artRef);

			entityImg.sprite = sprite;
		}

		void OnUse()
		{
			RequestSelect();
		}

		void ShowInfo()
		{
			RequestSelect();
		}

		public void RefreshSelectSignal()
		{
			if (CardPanel.Main.SelectedCard == Card)
			{
				OnSelect();
			}
			else
			{
				OnUnSelect();
			}
		}

		void RequestSelect()
		{
			CardPanel.Main.Select(Card);
		}

		public void OnSelect()
		{
			selectedSignal.color = selectedSignalColor;
		}

		public void OnUnSelect()
		{
			selectedSignal.color = unSelectedSignalColor;
		}

		public void UpdateAmount()
		{
			amountTxt.SetText($"{Card.amount}");
		}

		public void UpdateUsable()
		{
			// Views that were never bound to a card are skipped.
			if (Card == null) return;
			overlay.SetActive(!Card.CanUse);
			canvasGroup.interactable = Card.CanUse;
		}
	}
}
