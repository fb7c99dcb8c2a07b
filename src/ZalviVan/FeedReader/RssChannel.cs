using System.Collections.Generic;

namespace ZalviVan.FeedReader
{
	/// <summary>An RSS &lt;channel&gt;: its header and its items.</summary>
	public class RssChannel
	{
		public string title;
		public string link;
		public string description;
		/// <summary>
		/// Never null when built by SteamRssReader, which creates it empty.
		/// </summary>
		public List<RssItem> items;
	}
}
