// Stand-in for EnhancedScroller (EnhancedUI.EnhancedScroller): setting Delegate rebuilds the cells,
// asking the delegate for their number and for each cell, which it takes as copies of a prefab placed
// under the scroller ("Cell 0", "Cell 1", ...); the old cells go. No scrolling, nothing drawn.
using System.Collections.Generic;
using UnityEngine;

namespace EnhancedUI.EnhancedScroller
{
    public interface IEnhancedScrollerDelegate
    {
        int GetNumberOfCells(EnhancedScroller scroller);
        EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex);
    }

    public class EnhancedScrollerCellView : MonoBehaviour
    {
    }

    public class EnhancedScroller : MonoBehaviour
    {
        IEnhancedScrollerDelegate scrollerDelegate;
        readonly List<EnhancedScrollerCellView> cells = new();

        public IEnhancedScrollerDelegate Delegate
        {
            get => scrollerDelegate;
            set
            {
                scrollerDelegate = value;
                ReloadData();
            }
        }

        void ReloadData()
        {
            foreach (var cell in cells) Destroy(cell.gameObject);
            cells.Clear();
            for (var i = 0; i < (scrollerDelegate?.GetNumberOfCells(this) ?? 0); i++)
            {
                var cell = scrollerDelegate.GetCellView(this, i, i);
                cell.name = $"Cell {i}";
                cells.Add(cell);
            }
        }

        public EnhancedScrollerCellView GetCellView(EnhancedScrollerCellView cellPrefab)
        {
            var cell = Instantiate(cellPrefab, transform);
            cell.gameObject.SetActive(true);
            return cell;
        }
    }
}
