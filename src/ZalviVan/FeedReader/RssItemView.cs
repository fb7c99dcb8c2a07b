/*
 * Cell view for one feed item: it shows the title, the app name with the long date in the
 * localized culture, and the image, and opens the item's link on click. Cells are recycled, so
 * Init unhooks the previous item's image event before hooking the new one.
 */
using EnhancedUI.EnhancedScroller;

using Sirenix.OdinInspector;

using UnityEngine;
using UnityEngine.UI;

namespace ZalviVan.FeedReader
{
	public class RssItemView : EnhancedScrollerCellView
	{
		[SerializeField] Button button;
		[SerializeField] RawImage image;
		[SerializeField] Text title;
		[SerializeField] Text date;
		RssItemViewData item;

		void Awake()
		{
			if (this.button != null)
				this.button.onClick.AddListener(OnClick);
		}

		public void Init(RssItemViewData d)
		{
			if (this.item is not null)
				this.item.OnImageLoaded -= UpdateImage;

			this.item = d;
			this.title.text = this.item.title;
			this.date.text = this.item.appName + " - " + this.item.pubDate.ToString("D", MonoSingleton<LocalizeManager>.Instance.currentCulture);

			if (d.image != null)
				this.image.texture = this.item.image;
			else
				this.item.OnImageLoaded += UpdateImage;
		}

		/// <summary>
		/// Ignores events from an item that this recycled cell no longer shows.
		/// </summary>
		void UpdateImage(RssItemViewData d)
		{
			if (d is null || (d != this.item))
				return;

			this.image.texture = d.image;
		}

		void OnClick()
		{
			if (this.item is not null && this.item.link.isNotEmpty())
				Application.OpenURL(this.item.link);
		}
	}
}
