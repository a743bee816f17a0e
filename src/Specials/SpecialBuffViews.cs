/*
 * Feeds the scroller one cell per buff entry in the current battle, giving every cell the same
 * size and binding each one to its entry's buff. Other code reaches this instance through the
 * static Main, which Awake sets.
 */
using Cores;
using EnhancedUI.EnhancedScroller;
using UnityEngine;

namespace Specials
{
    public class SpecialBuffViews : MonoBehaviour, IEnhancedScrollerDelegate
    {
        public static SpecialBuffViews Main;

        [SerializeField] private EnhancedScroller scroller;
        [SerializeField] private SpecialBuffView cellPrefab;

        [SerializeField] private float size = 100;

        void Awake()
        {
            Main = this;
        }

        public void Reload()
        {
            scroller.Delegate = this;
        }

        public int GetNumberOfCells(EnhancedScroller scroller)
        {
            // Outside a battle there is no buff list to read, so the scroller gets zero cells.
            if (!TDGame.InBattle) return 0;

            return TDGame.Battle.Specials.Count;
        }

        public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
        {
            return size;
        }

        public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
        {
            // The scroller is asked for a view of the prefab and may hand back a recycled one, so
            // Binding replaces whatever buff the view showed before.
            var cellView = (SpecialBuffView)scroller.GetCellView(cellPrefab);
            cellView.Binding(TDGame.Battle.Specials[dataIndex].specialBuff);
            return cellView;
        }
    }
}
