/*
 * Pairs a region with its state so a Region-to-RegionState dictionary can be flattened into an
 * array.
 */
using System.Collections.Generic;

public struct RegionStatePair
{
	public Region region;
	public RegionState state;

	public RegionStatePair(Region _region, RegionState _state)
	{
		this.region = _region;
		this.state = _state;
	}

	public static RegionStatePair[] ArrayFromDictionary(Dictionary<Region, RegionState> dict)
	{
		// A null dictionary gives null, not an empty array; element order follows the dictionary's
		// enumeration order.
		if (dict == null)
			return null;

		RegionStatePair[] ret = new RegionStatePair[dict.Count];
		RegionStatePair item;
		int idx = 0;
		foreach (KeyValuePair<Region, RegionState> kp in dict)
		{
			item = new RegionStatePair(kp.Key, kp.Value);
			ret[idx] = item;
			idx++;
		}

		return ret;
	}
}
