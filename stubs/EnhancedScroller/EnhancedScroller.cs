// Stand-in for EnhancedScroller (EnhancedUI): a list view that asks its delegate for its cells; cells are instantiated, not drawn.
using System.Collections.Generic;
using UnityEngine;

namespace EnhancedUI
{
	public class SmallList<T> : List<T> { }
}

namespace EnhancedUI.EnhancedScroller
{
	public interface IEnhancedScrollerDelegate
	{
		int GetNumberOfCells(EnhancedScroller scroller);
		float GetCellViewSize(EnhancedScroller scroller, int dataIndex);
		EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex);
	}

	public class EnhancedScrollerCellView : MonoBehaviour
	{
		public int dataIndex;
		public int cellIndex;
	}

	public class EnhancedScroller : MonoBehaviour
	{
		readonly List<EnhancedScrollerCellView> pCells = new List<EnhancedScrollerCellView>();
		public IEnhancedScrollerDelegate Delegate { get; set; }

		/// <summary>Rebuilds the cells from the delegate.</summary>
		public void ReloadData(float scrollPositionFactor = 0f)
		{
			foreach (var c in pCells) if (c != null) Destroy(c.gameObject);
			pCells.Clear();
			if (Delegate == null) return;
			int n = Delegate.GetNumberOfCells(this);
			for (int i = 0; i < n; i++)
			{
				// This stub requests every cell at once, with cell index equal to data index, and
				// ignores scrollPositionFactor, while EnhancedScroller creates only the visible
				// cells and recycles them.
				var cell = Delegate.GetCellView(this, i, i);
				if (cell == null) continue;
				cell.dataIndex = i;
				cell.cellIndex = i;
				pCells.Add(cell);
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
