/*
 * A scroller cell that shows one blessing's icon, name, description and cost, and reports that
 * blessing to its manager when its button is pressed.
 */
using EnhancedUI.EnhancedScroller;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Blesses
{
    public class BlessOption : EnhancedScrollerCellView
    {
        /// <summary>
        /// Must be set before the button is pressed, because OnSelect calls it; the manager assigns
        /// it before SetData.
        /// </summary>
        public BlessingManager Manager { get; set; }
        public Blessing blessing { get; set; }

        [SerializeField] private Image icon;
        [SerializeField] private TMP_Text titleText;
        [SerializeField] private TMP_Text descriptionText;
        [SerializeField] private TMP_Text costText;
        [SerializeField] private Button selectButton;


        private void Awake()
        {
            // The listener is added once per cell instance. A recycled cell keeps it and only
            // receives new data through SetData.
            selectButton.onClick.AddListener(OnSelect);
        }

        public void SetData(Blessing data)
        {
            blessing = data;
            icon.sprite = blessing.icon;
            titleText.SetText(blessing.blessingName);
            descriptionText.SetText(blessing.description);
            costText.SetText($"{blessing.cost}");
        }

        private void OnSelect()
        {
            Manager.OnBlessingSelected(blessing);
        }
    }
}
