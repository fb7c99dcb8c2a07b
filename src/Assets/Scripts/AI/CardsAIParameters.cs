/*
 * Holds the tuning values CardsAI uses for battle and per-phase card plays, and loads them from a
 * parsed key-value dictionary. The constructor leaves everything empty, so isValid is false until
 * a table and matching brackets exist; fromDictionary fills what it can, and isValid then checks
 * that table and brackets agree in size.
 */
using System;
using System.Collections.Generic;

public class CardsAIParameters
{
	/// <summary>
	/// Number of unit-count brackets; the table must be this many rows by this many columns.
	/// </summary>
	public int battlePlayProbabilitiesSize { get; set; }

	public int [, ] battlePlayProbabilities { get; set; }

	public List<IntRange> battlePlayProbabilitiesIndices;

	public int battleExtraBattleProbaDrop;

	public Dictionary<GamePhaseType, int> firstCardPlayProba;

	public Dictionary<GamePhaseType, int> extraCardProbaDrop;

	public CardsAIParameters ()
	{
		battlePlayProbabilitiesSize = 0;
		battlePlayProbabilities = null;
		battlePlayProbabilitiesIndices = null;

		battleExtraBattleProbaDrop = 0;

		firstCardPlayProba = null;
		extraCardProbaDrop = null;
	}

	public bool isValid  {
		get {
			if (battlePlayProbabilities == null || battlePlayProbabilitiesIndices == null)
			{
				return false;
			}

			// Length counts every element of the 2D array, so size 6 needs 36 entries and 6
			// brackets.
			if (battlePlayProbabilities.Length != Math.Pow (battlePlayProbabilitiesSize, 2))
			{
				return false;
			}

			if (battlePlayProbabilitiesIndices.Count != battlePlayProbabilitiesSize)
			{
				return false;
			}

			return true;
		}
	}

	/// <summary>
	/// Returns true for any non-empty dictionary even when parts fail, so callers check isValid;
	/// the two integers and the table are always reassigned with 0 or null as fallback, while
	/// absent index or phase-map keys leave those fields unchanged.
	/// </summary>
	public bool fromDictionary (Dictionary<string,object> dict) 
	{
		if (DictionaryUtil.isNullOrEmpty(dict)) {
			return false;
		}

		battlePlayProbabilitiesSize = ParserUtil.GetInt32 (dict, "battleProbaSize", 0);
		battleExtraBattleProbaDrop = ParserUtil.GetInt32 (dict, "extraCardBattleProba", 0);

		battlePlayProbabilities = ParserUtil.Get2DIntArray (dict, "battleProba", null);

		if (dict.ContainsKey ("battleProbaIndices")) {
			List<object> indices = dict ["battleProbaIndices"] as List<object>;

			if (!ListUtil.isNullOrEmpty(indices)) {
				bool isOk = true;

				battlePlayProbabilitiesIndices = new List<IntRange> ();

				foreach (object iro in indices) {
					IntRange ir = new IntRange ();

					// One unreadable bracket voids the whole list, leaving the field null.
					if (ir.fromDictionary (iro as Dictionary<string, object>)) {
						battlePlayProbabilitiesIndices.Add (ir);
						continue;
					}

					isOk = false;
					break;
				}

				if (!isOk) {
					battlePlayProbabilitiesIndices = null;
				}
			}
		}

		if (dict.ContainsKey ("firstCardProba")) {
			Dictionary<string, object> fcp = dict ["firstCardProba"] as Dictionary<string, object>;

			if (!DictionaryUtil.isNullOrEmpty (fcp)) { 
				bool isOk = true;

				firstCardPlayProba = new Dictionary<GamePhaseType, int> ();

				foreach (string key in fcp.Keys) {
					GamePhaseType pType = EnumTypes.str2EnumType<GamePhaseType> (key, GamePhaseType.None);

					// An unknown phase name voids the whole map; a duplicate phase or a value that
					// is not a boxed long is skipped.
					if (pType != GamePhaseType.None) {
						if (!firstCardPlayProba.ContainsKey (pType)) {
							try {
								long proba = (long) fcp [key];
								firstCardPlayProba.Add (pType, (int) proba);
							} catch {
								continue;
							}
						}

						continue;
					}

					isOk = false;
					break;
				}

				if (!isOk) {
					firstCardPlayProba = null;
				}
			}
		}

		// Same rules as firstCardProba, for the per-card drop.
		if (dict.ContainsKey ("extraCardProba")) {
			Dictionary<string, object> fcp = dict ["extraCardProba"] as Dictionary<string, object>;

			if (!DictionaryUtil.isNullOrEmpty (fcp)) {
				bool isOk = true;

				extraCardProbaDrop = new Dictionary<GamePhaseType, int> ();

				foreach (string key in fcp.Keys) {
					GamePhaseType pType = EnumTypes.str2EnumType<GamePhaseType> (key, GamePhaseType.None);

					if (pType != GamePhaseType.None) {
						if (!extraCardProbaDrop.ContainsKey (pType)) {
							try {
								long proba = (long) fcp [key];
								extraCardProbaDrop.Add (pType, (int) proba);
							} catch {
								continue;
							}
						}

						continue;
					}

					isOk = false;
					break;
				}

				if (!isOk) {
					extraCardProbaDrop = null;
				}
			}
		}

		return true;
	}
}
