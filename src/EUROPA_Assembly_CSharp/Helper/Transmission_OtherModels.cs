/*
 * Reads a nation side id and a destination area name from a dictionary, with null input giving no
 * side and an empty area. updateIdModels later replaces the id-only side with the scenario's
 * NationSide.
 */
using System.Collections.Generic;

public struct SideDestinationArea
{
	public NationSide side;
	public readonly string area;

	public SideDestinationArea(Dictionary<string, object> dict)
	{
		if (dict == null)
		{
			this.side = null;
			this.area = string.Empty;
			return;
		}

		this.side = new NationSide(ParserUtil.GetGuid(dict, "sideId"));
		this.area = ParserUtil.GetString(dict, "destArea", string.Empty);
	}

	public void updateIdModels(ScenarioController sc)
	{
		if (sc == null)
			return;

		if (side != null)
			side = sc.NationSides[side.id];
	}
}
