using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace PELSARAEngine
{
	/// <summary>
	/// The engine layer's log: hands messages on to the Unity console.
	/// </summary>
	public static class Debugger
	{
		public static void Log(object message)
		{
			Debug.Log(message);
		}

		public static void LogWarning(object message)
		{
			Debug.LogWarning(message);
		}

		public static void LogError(object message)
		{
			Debug.LogError(message);
		}

		/// <summary>Logs every entry of the dictionary, one "key: value" line each.</summary>
		public static void Dictionary<K, V>(Dictionary<K, V> dict)
		{
			// A null dictionary logs one line and returns, instead of throwing when Count is read.
			if (dict == null)
			{
				Debug.Log("null dictionary");
				return;
			}
			// Built into one string so the whole dictionary appears as a single console message.
			var sb = new StringBuilder();
			sb.AppendLine(string.Format("Dictionary ({0} entries)", dict.Count));
			foreach (KeyValuePair<K, V> entry in dict)
			{
				sb.AppendLine(string.Format("{0}: {1}", entry.Key, entry.Value));
			}
			Debug.Log(sb.ToString());
		}
	}
}
