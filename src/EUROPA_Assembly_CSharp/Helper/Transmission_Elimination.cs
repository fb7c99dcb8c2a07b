/*
 * Accumulates and transmits the gold and victory points a nation side gains from eliminating
 * units. Add merges gains from the same side. toDictionary and fromDictionary carry the data as a
 * side id plus two integers. updateIdModels then swaps the id-only side built on reading for the
 * scenario's real NationSide. The resources accessor never returns null, handing back an empty
 * BasicResources when none is held.
 */
using System;
using System.Collections.Generic;

public struct UnitEliminationGains
{
	private NationSide pSide;
	private BasicResources pResources;

	#region accessors
	public NationSide side { get { return pSide; } }

	public BasicResources resources {
		get { return (pResources != null ? pResources : new BasicResources()); }
	}
	#endregion

	#region constructor
	public UnitEliminationGains(NationSide side, BasicResources resources = null) {
		this.pSide = side;
		this.pResources = resources;
	}

	public UnitEliminationGains Add(UnitEliminationGains ueg) {
		// Gains merge only when the incoming side is set and this side is either unset or equal to
		// it; otherwise this struct comes back unchanged.
		if (ueg.side != null && (pSide == null || ueg.side == pSide)) {
			if (pSide == null)
				pSide = ueg.side;

			if (pResources == null)
				pResources = new BasicResources();

			pResources.gold += ueg.pResources.gold;
			pResources.victoryPoints += ueg.pResources.victoryPoints;
		}
		return this;
	}
	#endregion

	#region JSON methods
	public Dictionary<string, object> toDictionary() {
		Dictionary<string, object> dict = new Dictionary<string, object>();
		dict.Add("goldGain", (pResources != null ? pResources.gold : 0));
		dict.Add("vpGain", (pResources != null ? pResources.victoryPoints : 0));
		// A missing side is sent as Guid.Empty.
		dict.Add("sideId", (pSide != null ? pSide.id : Guid.Empty));
		return dict;
	}

	public bool fromDictionary(Dictionary<string, object> dict) {
		if (dict == null)
			return false;

		int gold = ParserUtil.GetInt32(dict, "goldGain");
		int vp = ParserUtil.GetInt32(dict, "vpGain");

		pResources = new BasicResources(gold, vp);
		// The side built here carries only its id; updateIdModels must run afterwards to replace
		// it with the scenario's NationSide.
		pSide = new NationSide(ParserUtil.GetGuid(dict, "sideId"));
		return true;
	}

	public void updateIdModels(ScenarioController sc) {
		if (sc == null)
			return;

		if (pSide != null)
			pSide = sc.NationSides[pSide.id];
	}

	public override string ToString ()
	{
		return string.Format ("[UnitEliminationGains: side={0}, resources={1}]", side, resources);
	}
	#endregion
}
