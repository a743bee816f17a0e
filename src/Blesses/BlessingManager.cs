/*
 * Runs the blessing choice. StartSelect shows the panel with the reroll cost and draws up to
 * RollCount distinct blessings at random from the configured list, which the scroller then
 * displays through this class's delegate methods. A reroll spends gold only when the battle has
 * enough, then draws again. Picking a blessing hides the panel and applies its effect, while
 * skipping only hides it.
 */
using System.Collections.Generic;
using EnhancedUI.EnhancedScroller;
using Cores;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Blesses
{
    public class BlessingManager : MonoBehaviour, IEnhancedScrollerDelegate
    {
        /// <summary>
        /// Static handle set in Awake; the last instance to wake replaces any earlier one.
        /// </summary>
        public static BlessingManager Main;
 
        [SerializeField] private GameObject panel;

        [Space, SerializeField] private EnhancedScroller scroller;
        [SerializeField] private BlessOption cellPrefab;
        [SerializeField] private float cellSize = 300;
        [Space, SerializeField] private Button reRollButton;
        [SerializeField] private TMP_Text rollCostText;
        [SerializeField] private Button skipButton;
        
        [Space, SerializeField] private List<Blessing> allBlessings;
        private readonly List<Blessing> currentBlessings = new();

        /// <summary>
        /// Blessings offered per roll. Fewer are shown when allBlessings is shorter.
        /// </summary>
        private int RollCount = 3;

        void Awake()
        {
            Main = this;
            
            reRollButton.onClick.AddListener(ReRoll);
            skipButton.onClick.AddListener(OnSkip);
        }

        public void StartSelect()
        {
            rollCostText.SetText($"{Constant.ReRollCost}");
            Show();
            Roll();
        }

        private void ReRoll()
        {
            Debug.Log("ReRoll");
            // Without enough gold nothing changes. For example, 40 gold against a cost of 50
            // leaves both gold and the offers as they are.
            if (TDGame.Battle.Gold < Constant.ReRollCost) return;
            TDGame.Battle.Gold -= Constant.ReRollCost; 
            Roll();
        }
 
        private void Roll() 
        {
            currentBlessings.Clear();
            // Picks are drawn from a shrinking copy, so no blessing repeats within a roll. For
            // example, 5 blessings and RollCount 3 yield 3 distinct picks.
            List<Blessing> pool = new List<Blessing>(allBlessings); 

            for (int i = 0; i < RollCount && pool.Count > 0; i++)
            {
                int rand = Random.Range(0, pool.Count);
                currentBlessings.Add(pool[rand]);
                pool.RemoveAt(rand);
            }
            
            // Set after currentBlessings is filled, so the scroller reads the new picks through
            // the delegate methods below.
            scroller.Delegate = this;
        }
        
        public void OnBlessingSelected(Blessing selectedBlessing)
        {
            Hide();
            selectedBlessing.ApplyEffect();
            Debug.Log("Selected blessing: " + selectedBlessing.blessingName);
        }
        
        private void OnSkip()
        {
            Hide();
            Debug.Log("Player skipped blessings.");
        }

        private void Show()
        {
            panel.SetActive(true);
        }

        private void Hide()
        {
            panel.SetActive(false);
        }

        #region SCROLLER_FUNCS

        public int GetNumberOfCells(EnhancedScroller scroller)
        {
            return currentBlessings.Count;
        }

        public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
        {
            return cellSize;
        }

        public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
        {
            // Uses the scroller field rather than the parameter. The cell is linked to this
            // manager before SetData so its button can report back.
            BlessOption cellView = (BlessOption)this.scroller.GetCellView(cellPrefab);
            cellView.Manager = this;
            cellView.SetData(currentBlessings[dataIndex]);
            return cellView;
        }

        #endregion
    }
}
