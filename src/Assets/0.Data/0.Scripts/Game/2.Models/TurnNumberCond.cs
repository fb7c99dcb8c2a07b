using System.Collections.Generic;

/// <summary>
/// Passes when the current turn lies within firstTurn..lastTurn, inclusive.
/// </summary>
public class TurnNumberCond : GameEventCondition
{

	public int firstTurn { get; protected set; }	//!< First turn of the range in which the card may be played
	public int lastTurn { get; protected set; }		//!< Last turn of the range in which the card may be played

    public TurnNumberCond()
	{
		firstTurn = 0;
		lastTurn = 0;
	}

	public override bool fromDictionary(Dictionary<string, object> parser)
	{
		if(parser == null)
		{
			return false;
		}

		base.fromDictionary(parser);

		// Missing keys give 0..0, which matches only turn 0.
		firstTurn = ParserUtil.GetInt32(parser, "firstTurn", 0);
		lastTurn = ParserUtil.GetInt32(parser, "lastTurn", 0);

		return true;
	}

	public override void updateIdModels(ScenarioController sc)
	{
        // Nothing to do here
	}

	public override bool evaluate(NationSide cardSide, ScenarioController sc, BattleController bc)
	{
		return sc.Current.currentTurn >= firstTurn && sc.Current.currentTurn <= lastTurn;
	}		
}
