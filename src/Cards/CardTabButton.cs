/*
 * A tab button that asks the card panel to switch to its entity type. The panel calls Refresh on
 * every switch, which disables the button for the current tab.
 */
using UnityEngine;
using UnityEngine.UI;

using Entities;
using Cores;

using UX;

namespace Cards
{
	public class CardTabButton : MonoBehaviour
	{
		public EntityType type;
		[SerializeField] Button button;
		[SerializeField] Image image;

		private void Awake()
		{
			button.onClick.AddListener(RequestSwitch);
		}

		void RequestSwitch()
		{
			CardPanel.Main.SwitchTab(type);
		}

		public void Refresh()
		{
			bool chosen = CardPanel.Main.CurrentTab == type;
			button.interactable = !chosen;
		}
	}
}
