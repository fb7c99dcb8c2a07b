using System;
using System.Collections.Generic;

/// <summary>
/// True when the battle opponent of the card's side is one of the listed sides.
/// </summary>
public class OpponentIdentityCond : GameEventCondition
{

	public List<NationSide> sides { get; protected set; }	//!< List of NationSides to be evaluated

	public OpponentIdentityCond()
	{
		sides = new List<NationSide>();
	}

	public override bool fromDictionary(Dictionary<string, object> parser)
	{
		if(parser == null)
		{
			return false;
		}

		base.fromDictionary(parser);

		List<Guid> sideIds = ParserUtil.GetGuidList(parser, "sideIds");	// No default, this should have sides
		if(sideIds != null)
		{
			for(int i = 0; i < sideIds.Count; ++i)
			{
				// Id-only entries are resolved to scenario sides in updateIdModels.
				this.sides.Add(new NationSide(sideIds[i]));
			}
		}

		return true;
	}

	public override void updateIdModels(ScenarioController sc)
	{
		for (int i = 0; i < sides.Count; ++i)
		{
			sides[i] = sc.NationSides[sides[i].id];
		}

		sides.RemoveAll(e => e == null);
	}

	public override bool evaluate(NationSide cardSide, ScenarioController sc, BattleController bc)
	{
		// Not a battle scenario
		if (bc == null)
		{
			return false;
		}

		// Get the sides for the battle
		NationSide atkSide = bc.Attacker?.nationSide;
		NationSide defSide = bc.Defender?.nationSide;

		// Get the opponent side
		NationSide eventOpponent;
		// The opponent is whichever battle side the card side is not; a side outside the battle
		// gives false.
		if(cardSide == atkSide)
		{
			eventOpponent = defSide;
		}
		else if(cardSide == defSide)
		{
			eventOpponent = atkSide;
		}
		else
		{
			return false;							// Not a battle
		}

		// Check if the event opponent's side is among the ones this condition recognizes
		return sides.Contains(eventOpponent);
	}		
}
