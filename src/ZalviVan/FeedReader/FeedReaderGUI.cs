/*
 * Downloads one RSS feed per configured app, merges the items into one list sorted newest first
 * and passes it to the scroller. Awake restores the newest publication date seen in earlier
 * sessions from PlayerPrefs. After each feed is read, the newest merged item is compared with that
 * date, and OnNewFeedItemReceived fires when it is later. OnEnable starts one download coroutine
 * per feed and counts them; OnItemsReceived fires when that count returns to zero. Item images
 * load in separate coroutines and reach views through RssItemViewData's event.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

using UnityEngine;
using UnityEngine.Networking;

namespace ZalviVan.FeedReader
{
	public class FeedReaderGUI : MonoBehaviour
	{
		[SerializeField] List<AppInfo> feeds = new();
		List<RssItemViewData> items = new();
		[SerializeField] RssItemsScroller scroller;
		const string lastItemPubDatePrefsKey = "ZalviVan.FeedReader.LastItemDate";
		DateTime lastItemPubDate;
		/// <summary>
		/// When set, Awake resets the saved date and OnFeedRead never saves a new one, so every
		/// session treats the feeds as new.
		/// </summary>
		[SerializeField] private bool testingAlwaysNew;
		/// <summary>
		/// Counts downloads still pending. OnEnable increments it once per feed, and it is
		/// decremented when each request finishes, whether or not the request failed.
		/// </summary>
		private int feedsToReceive = 0;

		public event Action OnNewFeedItemReceived;
		public event Action OnItemsReceived;

		void Awake()
		{
			var lastDateSaved = PlayerPrefs.GetString(lastItemPubDatePrefsKey);

			try
			{
				// A missing or malformed saved value makes ParseExact throw, and the fallback to
				// DateTime's default lets any item count as newer.
				this.lastItemPubDate = DateTime.ParseExact(lastDateSaved, SteamRssReader.DateFormat, CultureInfo.InvariantCulture);
			}
			catch (Exception)
			{
				this.lastItemPubDate = default;
			}

			if (testingAlwaysNew)
			{
				this.lastItemPubDate = default;
				PlayerPrefs.SetString(lastItemPubDatePrefsKey, this.lastItemPubDate.ToString(SteamRssReader.DateFormat));
			}
		}

		void OnEnable()
		{
			this.items = new();
			this.feedsToReceive = 0;
			foreach (var feed in this.feeds)
			{
				this.feedsToReceive++;
				StartCoroutine(GetFeedData(feed));
			}
		}

		IEnumerator GetFeedData(AppInfo appInfo)
		{
			// An empty feedUrl falls back to the Steam news URL that FeedReader.GetRssUrl builds
			// from the app id.
			UnityWebRequest www = UnityWebRequest.Get(appInfo.feedUrl.isNullOrEmpty() ? FeedReader.GetRssUrl(appInfo.appId, L.currentLocale) : appInfo.feedUrl);
			yield return www.SendWebRequest();
			this.feedsToReceive -= 1;

			if (www.result == UnityWebRequest.Result.ConnectionError || www.result == UnityWebRequest.Result.ProtocolError)
			{
				Debug.Log(www.error);
			}
			else
			{
				SteamRssReader rssReader = new(new StringReader(www.downloadHandler.text));
				OnFeedRead(rssReader, appInfo);
			}

			if (feedsToReceive == 0)
				OnItemsReceived?.Invoke();
		}

		void OnFeedRead(SteamRssReader reader, AppInfo appInfo)
		{
			if (reader.rowNews.items.isNotEmpty())
			{
				foreach (RssItem item in reader.rowNews.items)
				{
					RssItemViewData itemData = new()
					{
						appName = appInfo.appName,
						link = item.link,
						pubDate = item.pubDate,
						title = item.title
					};

					if (item.image.isNullOrEmpty())
						itemData.image = appInfo.defaultImage;
					else
						StartCoroutine(GetRssItemImage(itemData, item.image));

					this.items.Add(itemData);
				}

				// The list is re-sorted after each feed is merged, so items[0] is the newest item
				// across every feed received so far.
				this.items = this.items.OrderByDescending(item => item.pubDate).ToList();
				this.scroller.SetItems(this.items);
				this.scroller.UpdateDisplay();

				if (this.items[0].pubDate > this.lastItemPubDate)
				{
					this.lastItemPubDate = this.items[0].pubDate;

					if (!this.testingAlwaysNew)
						PlayerPrefs.SetString(lastItemPubDatePrefsKey, this.lastItemPubDate.ToString(SteamRssReader.DateFormat));

					this.OnNewFeedItemReceived?.Invoke();
				}
			}
		}

		IEnumerator GetRssItemImage(RssItemViewData item, string imageUrl)
		{
			var www = UnityWebRequestTexture.GetTexture(imageUrl);
			yield return www.SendWebRequest();

			if (www.result == UnityWebRequest.Result.ConnectionError || www.result == UnityWebRequest.Result.ProtocolError)
			{
				Debug.Log(www.error);
				yield break;
			}
			else
			{
				var texture = ((DownloadHandlerTexture)www.downloadHandler).texture;

				if (texture != null)
					item.NotifyImageLoaded(texture);
			}
		}
	}
}
