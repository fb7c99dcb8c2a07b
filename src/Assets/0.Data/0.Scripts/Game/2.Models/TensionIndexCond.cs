using System;
using System.Collections.Generic;

/// <summary>
/// True when the scenario uses the tension index and its value lies within minTI..maxTI, inclusive.
/// </summary>
public class TensionIndexCond : GameEventCondition
{

	public int minTI { get; protected set; }		//!< Min. within the TI range this condition expects
	public int maxTI { get; protected set; }		//!< Max. within the TI range this condition expects

    public TensionIndexCond()
	{
        maxTI = 0;
		minTI = 0;
	}

	public override bool fromDictionary(Dictionary<string, object> parser)
	{
		if(parser == null)
		{
			return false;
		}

		base.fromDictionary(parser);

		// Missing keys give 0..0, which matches only an index of exactly 0.
		minTI = ParserUtil.GetInt32(parser, "minTI", 0);
		maxTI = ParserUtil.GetInt32(parser, "maxTI", 0);

		return true;
	}

	public override void updateIdModels(ScenarioController sc)
	{
        // Nothing to do here
	}

	public override bool evaluate(NationSide cardSide, ScenarioController sc, BattleController bc)
	{
		// Check Scenario supports Tension Index mechanic
		if (!sc.Current.usesTensionIndex)
		{
			return false;
		}

		return sc.Current.tensionIndex >= minTI && sc.Current.tensionIndex <= maxTI;
	}
}
