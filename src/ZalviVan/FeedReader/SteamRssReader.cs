/*
 * Parses an RSS document into an RssChannel. It reads the channel's title, link and description,
 * and creates one RssItem per item element with its title, link, guid, publication date,
 * description, and the enclosure URL as the image. All parsing happens in the constructor, which
 * walks from rss to channel to the channel's children. XML that fails to load leaves rowNews with
 * an empty item list.
 */
using System.Globalization;
using System.IO;
using System.Xml;

namespace ZalviVan.FeedReader
{
	public class SteamRssReader
	{
		/// <summary>
		/// Format of RSS pubDate values, which FeedReaderGUI also uses to store the last seen date.
		/// zzz writes the offset as sign, hours and minutes separated by a colon.
		/// </summary>
		public const string DateFormat = "ddd, dd MMM yyyy HH:mm:ss zzz";
		XmlReader rssReader;
		XmlDocument rssDoc;

		public RssChannel rowNews;
		XmlNode nodeRss;
		XmlNode nodeChannel;
		XmlNode nodeItem;

		public SteamRssReader(TextReader reader)
		{
			this.rowNews = new()
			{
				items = new()
			};

			this.rssReader = XmlReader.Create(reader);
			this.rssDoc = new();

			try
			{
				this.rssDoc.Load(this.rssReader);
			}
			catch (System.Exception)
			{
				// On a load failure the constructor returns with rowNews already holding an empty,
				// non-null items list, which callers read without a null test.
				return;
			}

			if (this.rssDoc is not null)
				for (int i = 0; i < this.rssDoc.ChildNodes.Count; i++)
					if (this.rssDoc.ChildNodes[i].Name == "rss")
						this.nodeRss = this.rssDoc.ChildNodes[i];

			if (this.nodeRss is not null)
				for (int i = 0; i < this.nodeRss.ChildNodes.Count; i++)
					if (this.nodeRss.ChildNodes[i].Name == "channel")
						this.nodeChannel = this.nodeRss.ChildNodes[i];

			if (this.nodeChannel?["title"] is not null)
				this.rowNews.title = this.nodeChannel["title"].InnerText;
			if (this.nodeChannel?["link"] is not null)
				this.rowNews.link = this.nodeChannel["link"].InnerText;
			if (this.nodeChannel?["description"] is not null)
				this.rowNews.description = this.nodeChannel["description"].InnerText;

			if (this.nodeChannel is not null)
			{
				for (int i = 0; i < this.nodeChannel.ChildNodes.Count; i++)
				{
					if (this.nodeChannel.ChildNodes[i].Name == "item")
					{
						this.nodeItem = this.nodeChannel.ChildNodes[i];
						RssItem item = new();

						if (this.nodeItem["title"] is not null)
							item.title = this.nodeItem["title"].InnerText;
						if (this.nodeItem["link"] is not null)
							item.link = this.nodeItem["link"].InnerText;
						if (this.nodeItem["guid"] is not null)
							item.guid = this.nodeItem["guid"].InnerText;
						if (this.nodeItem["pubDate"] is not null)
							item.pubDate = System.DateTime.ParseExact(this.nodeItem["pubDate"].InnerText, DateFormat, CultureInfo.InvariantCulture);
						if (this.nodeItem["description"] is not null)
							item.description = this.nodeItem["description"].InnerText;
						if (this.nodeItem["enclosure"] is not null)
							item.image = this.nodeItem["enclosure"].GetAttribute("url");

						this.rowNews.items.Add(item);
					}
				}
			}
		}

		public override string ToString()
			=> $"Title={this.rowNews.title}";
	}
}
