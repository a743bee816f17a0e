/*
 * A singleton holding the battle UI's canvas, tip view and bars. It has helpers to turn canvas
 * interaction on and off and to show the day as current/total.
 */
using Cores;

using TMPro;

using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UX;

namespace Cards
{
	public class UIManager : MonoBehaviour
	{
		public static UIManager Main;

		public CanvasGroup canvas;
		public TipView tipView;
		public GameObject topBar;
		public GameObject botBar;

		public Button cancelBtn;
		public TMP_Text dayTxt;

		public static bool IsOverUI
		{
			get
			{
				// True when the pointer is over any UI object handled by the current EventSystem.
				if (EventSystem.current.IsPointerOverGameObject())
				{
					return true;
				}

				return false;
			}
		}

		private void Awake()
		{
			Main = this;
		}

		public void EnableInteractable()
		{
			canvas.interactable = true;
		}
		public void DisableInteractable()
		{
			canvas.interactable = false;
		}

		public void UpdateDayText()
		{
			dayTxt.SetText($"{TDGame.Battle.CurrentDay}/{TDGame.Battle.TotalDays}");
		}
	}
}
