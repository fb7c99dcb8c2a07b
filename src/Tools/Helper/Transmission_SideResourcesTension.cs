using System;
using System.Collections.Generic;

/// <summary>
/// Mutable struct, so addGold/addVP/addTI and the setters change only the copy they act on. A value
/// taken from a list must be written back.
/// </summary>
public struct SideResourcesTension 
{
	private SideResourcesTensionType	pType;
	private NationSide					pSide;
	private int							pVPChange;
	private int							pTIChange;
	private int							pGoldChange;
	// True if the change need to be summed to apply the modification one main time
	// Usefull in case of a constant modifier (like when we repatriate a unit during a turn)
	private bool						pApplyOnce;
	// Indicate if the modifier has been applied once (goiven with applyOnce)
	private bool						pApplied;

	public SideResourcesTensionType type {
		get { return pType; }
		set { pType = value; }
	}
	public NationSide side {
		get { return pSide; }
	}
	public int vpChange {
		get { return pVPChange; }
	}
	public int tiChange {
		get { return pTIChange; }
	}
	public int goldChange {
		get { return pGoldChange; }
	}
	public bool applyOnce {
		get { return pApplyOnce; }
		set { pApplyOnce = value; }
	}
	public bool applied {
		get { return pApplied; }
		set { pApplied = value; }
	}
	public SideResourcesTension(SideResourcesTensionType type) {
		this.pType = type;
		this.pSide = null;
		this.pGoldChange = 0;
		this.pVPChange = 0;
		this.pTIChange = 0;
		this.pApplyOnce = false;
		this.pApplied = false;
	}
	public SideResourcesTension(SideResourcesTensionType type, NationSide side, int goldChange, int vpChange, int tiChange, bool applyOnce = false, bool applied = false) {
		this.pType = type;
		this.pSide = side;
		this.pGoldChange = goldChange;
		this.pVPChange = vpChange;
		this.pTIChange = tiChange;
		this.pApplyOnce = applyOnce;
		this.pApplied = applied;
	}

	public void addGold(int gold) {
		this.pGoldChange += gold;
	}

	public void addVP(int vp) {
		this.pVPChange += vp;
	}

	public void addTI(int ti) {
		this.pTIChange += ti;
	}

	public void fromDictionary(Dictionary<string, object> parser) {
		if (parser == null)
			return;

		// Missing or unknown entries keep the current values.
		pType = EnumTypes.str2EnumType<SideResourcesTensionType>(ParserUtil.GetString(parser, "type"), pType);
		// Without "sideId" the current side's id is kept. A new NationSide is still created, even
		// for Guid.Empty, and updateIdModels later turns that into null.
		pSide = new NationSide(ParserUtil.GetGuid(parser, "sideId", (pSide != null ? pSide.id : Guid.Empty)));
		// Victory points travel under "pvChange", the same key toDictionary writes.
		pVPChange = ParserUtil.GetInt32(parser, "pvChange", pVPChange);
		pTIChange = ParserUtil.GetInt32(parser, "tiChange", pTIChange);
		pGoldChange = ParserUtil.GetInt32(parser, "goldChange", pGoldChange);
		pApplyOnce = ParserUtil.GetBoolean(parser, "applyOnce", pApplyOnce);
		pApplied = ParserUtil.GetBoolean(parser, "applied", pApplied);
	}

	public Dictionary<string, object> toDictionary() {
		Dictionary<string, object> dict = new Dictionary<string, object>();
		dict.Add("type", pType.ToString());

		// "sideId" is omitted when there is no side, and "applied" is written only when true. A
		// reader then keeps its own current values for both.
		if (pSide != null)
			dict.Add("sideId", side.id);

		dict.Add("pvChange", pVPChange);
		dict.Add("tiChange", pTIChange);
		dict.Add("goldChange", pGoldChange);
		dict.Add("applyOnce", applyOnce);

		if (pApplied)
			dict.Add("applied", true);

		return dict;
	}

	public void updateIdModels(ScenarioController sc) {
		// sc is dereferenced without a null check whenever a side id is set.
		if (pSide != null && pSide.id != Guid.Empty) {
			pSide = sc.NationSides[pSide.id];
		} else {
			pSide = null; // The tension is not attributed to a side
		}
	}

	/// <summary>
	/// Series all the exchange associated to each side as one exchange per side
	/// </summary>
	/// <returns>The by side.</returns>
	/// <param name="list">List.</param>
	public static List<SideResourcesTension> sumBySide(List<SideResourcesTension> list) {
		// Null or empty input gives null, not an empty list. Entries without a side are left out.
		if (ListUtil.isNullOrEmpty(list))
			return null;

		Dictionary<NationSide, int> vpBySide = new Dictionary<NationSide, int>();
		Dictionary<NationSide, int> tiBySide = new Dictionary<NationSide, int>();

		SideResourcesTension srt;
		for (int i = 0; i < list.Count; i++) {
			srt = list[i];

			// We didn't deal with generic tension 
			if (srt.side == null) {
				continue;
			}
			if (!vpBySide.ContainsKey(srt.side)) {
				vpBySide.Add(srt.side, 0);
			}
			vpBySide[srt.side] += srt.pGoldChange;

			if (!tiBySide.ContainsKey(srt.side)) {
				tiBySide.Add(srt.side, 0);
			}
			tiBySide[srt.side] += srt.vpChange;
		}

		List<SideResourcesTension> ret = new List<SideResourcesTension>();

		// One entry per side, each with type None, in the dictionary's enumeration order.
		foreach (NationSide key in vpBySide.Keys) {
			SideResourcesTension r = new SideResourcesTension(
				SideResourcesTensionType.None,
				key,
				vpBySide[key],
				tiBySide[key],
				0
			);
			ret.Add(r);
		}
		return ret;
	}

	/// <summary>
	/// Sum all TI changes made by others ressources
	/// </summary>
	/// <returns>The ti changes.</returns>
	/// <param name="list">List.</param>
	public static int sumTIChanges(List<SideResourcesTension> list) {
		// Null or empty input gives 0, and entries without a side add nothing.
		if (ListUtil.isNullOrEmpty (list))
			return 0;

		int ret = 0;
		SideResourcesTension srt;
		for (int i = 0; i < list.Count; i++) {
			srt = list [i];
			// We didn't deal with generic tension 
			if (srt.pSide == null) {
				continue;
			}
			ret += srt.tiChange;
		}
		return ret;
	}
}
