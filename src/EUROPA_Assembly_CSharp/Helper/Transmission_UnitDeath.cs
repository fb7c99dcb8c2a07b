/*
 * Records a unit's death: who died, on which turn, in which phase, from what cause and in which
 * context. It round-trips through a dictionary for RPCs using the same keys as the damage record,
 * minus the hit value and death flag.
 */
using System;
using System.Collections.Generic;

public struct UnitDeathInfo
{
	public Guid		unitId;
	public GamePhaseType	phaseType;
	public UnitDamageCause	cause;
	public int		turn;
	public Guid		contextEntityId;
	
	#region Constructors

	public UnitDeathInfo(Unit unit, int turn, GamePhaseType phaseType, UnitDamageCause cause, Guid contextEntityId) {
		// A null unit gives Guid.Empty as the id.
		if (unit != null)
			this.unitId = unit.id;
		else
			this.unitId = Guid.Empty;
		this.turn = turn;
		this.phaseType = phaseType;
		this.cause = cause;
		this.contextEntityId = contextEntityId;
	}

	public UnitDeathInfo(Guid unitId, int turn, GamePhaseType phaseType, UnitDamageCause cause, Guid contextEntityId) {
		this.unitId = unitId;
		this.turn = turn;
		this.phaseType = phaseType;
		this.cause = cause;
		this.contextEntityId = contextEntityId;
	}

	#endregion


	#region Json methods for RPCs

	/// <summary>
	/// Converts the structure in a dictionnary.
	/// </summary>
	/// <returns>The dictionary.</returns>
	public Dictionary<string, object> toDictionary() {
		// Key names must match those read in fromDictionary.
		return new Dictionary<string, object>() {
			{ "phase", phaseType.ToString() },
			{ "cause", cause.ToString() },
			{ "id", unitId },
			{ "context", contextEntityId },
			{ "turn", turn },
		};
	}

	/// <summary>
	/// Extract the data from the dictionnary.
	/// </summary>
	/// <param name="dict">Dict.</param>
	public void fromDictionary(Dictionary<string, object> dict) {
		// Null or empty input leaves the struct unchanged; missing enum names fall back to None
		// and a missing unit id to Guid.Empty.
		if (DictionaryUtil.isNullOrEmpty(dict))
			return;

		turn = ParserUtil.GetInt32(dict, "turn");
		phaseType = EnumTypes.str2EnumType<GamePhaseType>(ParserUtil.GetString(dict, "phase"), GamePhaseType.None);
		cause = EnumTypes.str2EnumType<UnitDamageCause>(ParserUtil.GetString(dict, "cause"), UnitDamageCause.None);
		unitId = ParserUtil.GetGuid(dict, "id", Guid.Empty);
		contextEntityId = ParserUtil.GetGuid(dict, "context");
	}

	#endregion
}
