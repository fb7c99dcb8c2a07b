/*
 * Builds the Steam news feed URL for an app id: French query parameters for French, English ones
 * for any other language.
 */
using UnityEngine;

namespace ZalviVan.FeedReader
{
	public class FeedReader
	{
		public static string GetRssUrl(int appId, SystemLanguage language)
			=> language == SystemLanguage.French
				? string.Format("https://store.steampowered.com/feeds/news/app/{0}/?cc=FR&l=french", appId)
				: string.Format("https://store.steampowered.com/feeds/news/app/{0}/?cc=EN&l=english", appId);
	}
}
