using System;

namespace ZalviVan.FeedReader
{
	/// <summary>One &lt;item&gt; of an RSS channel.</summary>
	public class RssItem
	{
		public string title;
		public string link;
		public string guid;
		/// <summary>
		/// Stays DateTime.MinValue when the item has no pubDate.
		/// </summary>
		public DateTime pubDate;
		public string description;
		public string image;		//!< url of the item's enclosure
	}
}
