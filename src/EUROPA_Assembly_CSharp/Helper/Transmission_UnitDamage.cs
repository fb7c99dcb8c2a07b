/*
 * Records one damage event on a unit and converts it to and from a string-keyed dictionary for
 * RPCs. It holds the unit id, game phase, cause, hit amount, turn, whether the unit died and a
 * related entity id. Enums travel as their member names and ids as Guids.
 */
using System;
using System.Collections.Generic;

public struct UnitDamageInfo
{
	public Guid		unitId;
	public GamePhaseType	phaseType;
	public UnitDamageCause	cause;
	public int		hitValue;
	public int		turn;
	public bool		death;
	public Guid		contextEntityId;
	
	#region Constructors

	public UnitDamageInfo(Unit unit, int turn, GamePhaseType phaseType, UnitDamageCause cause, Guid contextEntityId, int hitValue, bool killed) {
		// A null unit is stored as Guid.Empty rather than throwing.
		if (unit != null)
			this.unitId = unit.id;
		else
			this.unitId = Guid.Empty;
		this.turn = turn;
		this.phaseType = phaseType;
		this.cause = cause;
		this.hitValue = hitValue;
		this.death = killed;
		this.contextEntityId = contextEntityId;
	}

	public UnitDamageInfo(Guid unitId, int turn, GamePhaseType phaseType, UnitDamageCause cause, Guid contextEntityId, int hitValue, bool killed) {
		this.unitId = unitId;
		this.turn = turn;
		this.phaseType = phaseType;
		this.cause = cause;
		this.hitValue = hitValue;
		this.death = killed;
		this.contextEntityId = contextEntityId;
	}

	#endregion


	#region Json methods for RPCs

	/// <summary>
	/// Converts the structure in a dictionnary.
	/// </summary>
	/// <returns>The dictionary.</returns>
	public Dictionary<string, object> toDictionary() {
		// Keys here must match those read in fromDictionary; phase and cause are sent as member
		// names.
		return new Dictionary<string, object>() {
			{ "phase", phaseType.ToString() },
			{ "cause", cause.ToString() },
			{ "id", unitId },
			{ "death", death },
			{ "val", hitValue },
			{ "context", contextEntityId },
			{ "turn", turn },
		};
	}

	/// <summary>
	/// Extract the data from the dictionnary.
	/// </summary>
	/// <param name="dict">Dict.</param>
	public void fromDictionary(Dictionary<string, object> dict) {
		// A null or empty dictionary leaves every field as it was.
		if (DictionaryUtil.isNullOrEmpty(dict))
			return;

		// Unknown or missing enum names fall back to None.
		phaseType = EnumTypes.str2EnumType<GamePhaseType>(ParserUtil.GetString(dict, "phase"), GamePhaseType.None);
		cause = EnumTypes.str2EnumType<UnitDamageCause>(ParserUtil.GetString(dict, "cause"), UnitDamageCause.None);
		unitId = ParserUtil.GetGuid(dict, "id", Guid.Empty);
		// A missing hit value reads as -1 and a missing death flag as false; context and turn use
		// the parser's own defaults.
		hitValue = ParserUtil.GetInt32(dict, "val", -1);
		death = ParserUtil.GetBoolean(dict, "death", false);
		contextEntityId = ParserUtil.GetGuid(dict, "context");
		turn = ParserUtil.GetInt32(dict, "turn");
	}

	#endregion
}
