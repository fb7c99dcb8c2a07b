using System.Collections.Generic;
using System.Text;

/// <summary>
/// True when the card's side holds the configured role in the current battle.
/// </summary>
public class PlayerRoleCond : GameEventCondition
{

	public BattleRole role { get; protected set; }		//!< Battle Role for side to be checked in a battle

    public PlayerRoleCond()
	{
		// None matches neither branch of evaluate, so an unset or unknown role always gives false.
		role = BattleRole.None;
	}

	public override bool fromDictionary(Dictionary<string, object> parser)
	{
		if(parser == null)
		{
			return false;
		}

		base.fromDictionary(parser);

		role = EnumTypes.str2EnumType(
			ParserUtil.GetString(parser, "role", ""),
			BattleRole.None
			);

		return true;
	}

	public override void updateIdModels(ScenarioController sc)
	{
        // Nothing to do here
	}

	public override bool evaluate(NationSide cardSide, ScenarioController sc, BattleController bc)
	{
		if(bc == null)
		{
			return false;
		}

		// Get the sides for the battle
		NationSide atkSide = bc.Attacker?.nationSide;
		NationSide defSide = bc.Defender?.nationSide;

		// Select the battle roles according the card's side
		if(cardSide == atkSide)
		{
			return role == BattleRole.Attacker;
		}

		if(cardSide == defSide)
		{
			return role == BattleRole.Defender;
		}

		// The card side is neither attacker nor defender.
		return false;			// Not a battle for the side
	}		
}
