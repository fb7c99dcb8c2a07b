/*
 * Display data for one feed item. NotifyImageLoaded stores a downloaded texture and tells
 * listening views to refresh.
 */
using System;

using UnityEngine;

namespace ZalviVan.FeedReader
{
	public class RssItemViewData
	{
		public string title;
		public DateTime pubDate;
		public string link;
		public Texture2D image;
		public string appName;
		public event Action<RssItemViewData> OnImageLoaded;

		public void NotifyImageLoaded(Texture2D texture)
		{
			if (texture != null)
				this.image = texture;

			this.OnImageLoaded?.Invoke(this);
		}
	}
}
