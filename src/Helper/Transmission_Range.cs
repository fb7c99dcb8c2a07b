using System;
using System.Collections.Generic;

/// <summary>
/// Integer range with both ends included.
/// </summary>
public struct IntRange {
	int min;
	int max;
	
	/**
	 * Constructor.
	 * @param min the lower boundaries for the range (included).
	 * @param max the upper boundaries for the range (included).
	 */
	public IntRange(int min, int max) {
		this.min = min;
		// A max below min is raised to min, so IntRange(5, 2) contains only 5.
		this.max = Math.Max(min, max);
	}
	
	/**
	 * tells if an integer is included into a range.
	 * @param i the integer to test 
	 * @return true if the integer is included into the range.
	 */
	public bool contains(int i) {
		return (min <= i && i <= max);
	}

	#region JSON methods
	public Dictionary<string, object> toDictionary() {
		Dictionary<string, object> ret = new Dictionary<string, object>();
		ret.Add("boundaries", new List<int>() { min, max });
		return ret;
	}

	/// <summary>
	/// Exactly two boundaries are required. With any other count the range keeps its values and
	/// false is returned.
	/// </summary>
	public bool fromDictionary(Dictionary<string, object> dict) {
		List<int> boundaries = ParserUtil.GetIntList(dict, "boundaries");
		if (boundaries != null && boundaries.Count == 2) {
			min = boundaries[0];
			max = boundaries[1];
			return true;
		}
		return false;
	}

	public override string ToString ()
	{
		return string.Format ("({0}, {1})", min, max);
	}
	#endregion
}
