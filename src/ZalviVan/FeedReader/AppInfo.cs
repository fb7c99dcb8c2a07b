using UnityEngine;

namespace ZalviVan.FeedReader
{
	[CreateAssetMenu()]
	public class AppInfo : ScriptableObject
	{
		public string appName;
		/// <summary>
		/// Used to build the Steam news address when feedUrl is empty.
		/// </summary>
		public int appId;
		public Texture2D defaultImage;
		/// <summary>Setting: where the feed is read instead of the app's Steam news (a local file:// URL or a local server).</summary>
		public string feedUrl;
	}
}
