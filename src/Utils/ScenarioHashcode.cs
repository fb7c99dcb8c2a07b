using System.Collections.Generic;
using UnityEngine;
using Steamworks;

public struct ScenarioHashcode {

	public string hash { get; private set; }

	public string scenarioName { get; private set; }

	public string pathToFile { get; private set; }

	public ScenarioHashcode(string pathToFile, string scenarioName) {
		this.scenarioName = scenarioName;
		this.pathToFile = pathToFile;

		Dictionary<string, object> data = null;

		try {
			data = ParserUtil.Load(pathToFile);
		} catch {
			Debug.LogWarning("Can't load Scenario Hash file : " + pathToFile);
			hash = null;
		}

		if (data == null || !data.ContainsKey("hash")) {
			hash = null;
		}

		hash = data.GetString("hash");

	}

	/// <summary>
	/// True if the stored hash matches the plain name hash or the key-bound one; the first match
	/// also rewrites the file.
	/// </summary>
	public bool isValid() {
		if(pathToFile.isNullOrEmpty() || hash == null || scenarioName.isNullOrEmpty()) {
			return false;
		}

		string hashKey = string.Empty;


		// get the current correct hashkey
		hashKey = SteamWrapper.IsSteamInitialized ? SteamUser.GetSteamID().ToString() : string.Empty;

		// To steam or no-steam customers, try to open their default key if steam failed
		if (hashKey == string.Empty)
			hashKey = PlayerPrefs.GetString(SharedData.guardianPrefK);

		// Without a Steam ID or a stored pref key the key-bound hash cannot be built, so the check
		// fails.
		if (hashKey == string.Empty)
			return false;

		string hashK1 = SystemUtil.hash(scenarioName);
		string hashK2 = localScenarioHash(hashKey, scenarioName);

		// For the first revert to the default hashK1, then override it with new hashcode (hashK2) to enhance security
		if (hash == hashK1) {
			Dictionary<string, object> data = new Dictionary<string, object>();
			data.Add("hash", hashK2);

			// After this save, the file holds the key-bound hash, so the plain name hash no longer
			// matches it.
			ParserUtil.Save(data, pathToFile, true);

			return true;
		} else if(hash == hashK2) {
			return true;
		}

		return false;
	}

	public static string localScenarioHash(string hashKey, string scenarioName) {
		// The key wraps both sides of the name, e.g. key "k" and name "n" hash "knk".
		return SystemUtil.hash(string.Format("{0}{1}{2}",hashKey,scenarioName,hashKey));
	}
}
