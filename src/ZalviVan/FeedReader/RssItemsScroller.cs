/*
 * Acts as the data source for the enhanced scroller. It keeps its own copy of the item list,
 * reports one fixed-height cell per item and fills recycled RssItemView cells on request. SetItems
 * must be followed by UpdateDisplay for the scroller to reload.
 */
using System.Collections.Generic;

using EnhancedUI.EnhancedScroller;

using UnityEngine;

namespace ZalviVan.FeedReader
{
	public class RssItemsScroller : MonoBehaviour, IEnhancedScrollerDelegate
	{
		readonly List<RssItemViewData> items = new();
		[SerializeField] EnhancedScroller itemScroller;
		[SerializeField] RssItemView itemViewPrefab;
		[SerializeField] float cellHeight = 230;

		void Awake()
		{
			this.itemScroller.Delegate = this;
		}

		public void SetItems(List<RssItemViewData> list)
		{
			// Copies the list instead of keeping the caller's reference; a null list leaves the
			// copy empty.
			this.items.Clear();

			if (list is not null)
				this.items.AddRange(list);
		}

		public void UpdateDisplay()
			=> this.itemScroller.ReloadData();

		public int GetNumberOfCells(EnhancedScroller scroller)
			=> this.items.Count;

		public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
			=> this.cellHeight;

		public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
		{
			var cellView = this.itemScroller.GetCellView(this.itemViewPrefab) as RssItemView;
			cellView.Init(this.items[dataIndex]);

			return cellView;
		}
	}
}
