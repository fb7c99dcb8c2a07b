using System;
using System.Collections.Generic;

/// <summary>
/// Passes only on the turns listed.
/// </summary>
public class TurnListCond : GameEventCondition
{

	// Turns in which the card may be played
    public List<int> turns { get; private set; }		

	public TurnListCond()
	{
		this.turns = null;
	}

	public override bool fromDictionary(Dictionary<string, object> parser)
	{
		if(parser == null)
		{
			return false;
		}

		base.fromDictionary(parser);

        // Turns
        turns = ParserUtil.GetIntList(parser, "turns", turns);

		return true;
	}

	public override bool evaluate(NationSide cardSide, ScenarioController sc, BattleController bc)
	{
		// A null or empty list fails on every turn.
		if(ListUtil.isNullOrEmpty(turns))
		{
			return false;			// Card can be played no turn
		}

		return turns.Contains(sc.CurrentTurn);	
	}	
}
