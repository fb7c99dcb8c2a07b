using System.Collections.Generic;

/// <summary>
/// Per-source breakdown of a nation's gold income, with one multiplier applied to the total.
/// </summary>
public struct StatisticIncomeDetails
{
	#region private attributes

	// Base income in treasure indicates gold incoming due to scenario start or to give some gold to nation
	// Depreciated since nation have all their income in the scenario description
	private int					pBaseTreasury;
	
	// Gold earned from all the structures of the nation
	private int					pStructuresIncome;

	// Gold earned from regional development
	private int					pRegionsIncome;

	// Gold earned from points awarded in scenario or operations
	private int					pCardsIncome;

	// Gold earned from points awarded in scenario or operations
	private int					pScenarioIncome;

	// Multiplier of all incoming income
	private float				pMultiplier;

	// Indicate if the income were the actual treasury or is a just theoric income
	private bool				pIsActualValue;

	#endregion


	#region Accessor
	/// <summary>
	/// Base income in treasure indicates gold incoming due to scenario start or to give some gold to nation
	/// </summary>
	/// <value>The base treasury.</value>
	public int			baseTreasury		{ get { return pBaseTreasury; } }

	/// <summary>
	/// Gold earned from all the structures of the nation
	/// </summary>
	/// <value>The structures value.</value>
	public int			structuresIncome	{ get { return pStructuresIncome; } }

	/// <summary>
	/// Gold earned from regional development
	/// </summary>
	/// <value>The regions value.</value>
	public int			regionsIncome		{ get { return pRegionsIncome; } }

	/// <summary>
	/// Gold earned from points awarded in scenario or operations
	/// </summary>
	/// <value>The cards value.</value>
	public int			cardsIncome			{ get { return pCardsIncome; } }

	/// <summary>
	/// Gold earned from points awarded in scenario or operations
	/// </summary>
	/// <value>The scenario value.</value>
	public int			scenarioIncome		{ get { return pScenarioIncome; } }

	/// <summary>
	/// Multiplier of all incoming income
	/// </summary>
	/// <value>The multiplier.</value>
	public float		multiplier				{ 
		get { return pMultiplier; } 
	}

	/// <summary>
	/// Indicate if the income were the actual treasury or is a just theoric income
	/// </summary>
	/// <value>True if actual the value..</value>
	public bool			isActualValue			{ 
		get { return pIsActualValue; } 
	}
	
	#endregion
	
	#region Methods
	
	/// <summary>
	/// baseTreasury is left out of the total. The four sources are summed, scaled, and truncated
	/// toward zero, so sources totalling 7 with multiplier 1.5 give 10.
	/// </summary>
	public int value() {
		return (int)(pMultiplier * (structuresIncome + regionsIncome + cardsIncome + scenarioIncome));
	}

	public StatisticIncomeDetails(int baseTreasury, int structuresIncome, int regionsIncome, int cardsIncome, int scenarioIncome, float multiplier, bool actualValue) {
		this.pBaseTreasury = baseTreasury;
		this.pStructuresIncome = structuresIncome;
		this.pCardsIncome = cardsIncome;
		this.pRegionsIncome = regionsIncome;
		this.pScenarioIncome = scenarioIncome;
		this.pMultiplier = multiplier;
		this.pIsActualValue = actualValue;
	}

	public void fromDictionary(Dictionary<string, object> dict) {
		if (dict == null)
			return;

		pBaseTreasury = ParserUtil.GetInt32(dict, "baseTreasury");
		// A missing multiplier reads as 1, so absent data leaves income unscaled. The other fields
		// take ParserUtil's own defaults.
		pMultiplier = ParserUtil.GetFloat(dict, "multiplier", 1f);

		pCardsIncome = ParserUtil.GetInt32(dict, "cards");
		pIsActualValue = ParserUtil.GetBoolean(dict, "actual");
		pRegionsIncome = ParserUtil.GetInt32(dict, "regions");
		pScenarioIncome = ParserUtil.GetInt32(dict, "scenario");
		pStructuresIncome = ParserUtil.GetInt32(dict, "structures");
	}

	/// <summary>
	/// These keys must stay in step with the ones read in fromDictionary.
	/// </summary>
	public Dictionary<string, object> toDictionary() {
		Dictionary<string, object> ret = new Dictionary<string, object>();
		ret.Add("baseTreasury", baseTreasury);
		ret.Add("structures", structuresIncome);
		ret.Add("regions", regionsIncome);
		ret.Add("cards", cardsIncome);
		ret.Add("scenario", scenarioIncome);
		ret.Add("multiplier", multiplier);
		ret.Add("actual", isActualValue);
		return ret;
	}
	#endregion
}
