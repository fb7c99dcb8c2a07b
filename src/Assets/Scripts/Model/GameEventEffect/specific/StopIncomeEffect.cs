/*
 * Holds the setup for stopping one nation side's income, optionally limited to a map zone; both
 * are read from a scenario definition and then re-resolved against the scenario's models by id.
 */
using System.Collections.Generic;
using System;


public class StopIncomeEffect : GameEventEffect
{
	public NationSide targetSide
	{
		get; protected set;
	}
	public bool restrictedToZone
	{
		get; protected set;
	}
	public MapZone restrictionZone
	{
		get; protected set;
	}

	public StopIncomeEffect() : base()
	{
		this.targetSide = null;
		this.restrictionZone = null;
		this.restrictedToZone = false;
	}

	protected override bool fromDictionaryImpl(Dictionary<String, object> paramsDict, bool fromSave)
	{
		// Saves carry nothing for this effect, so loading one returns at once.
		if (fromSave)
		{
			return true;
		}
		// Built from the "sideId" Guid alone; updateIdModelsImpl later replaces it with the
		// scenario's side of that id.
		this.targetSide = new NationSide(ParserUtil.GetGuid(paramsDict, "sideId"));
		this.restrictedToZone = ParserUtil.GetBoolean(paramsDict, "restrZone", false);
		// The zone is parsed only when the flag and the "zone" key are both present.
		if (this.restrictedToZone && paramsDict.ContainsKey("zone"))
		{
			this.restrictionZone = new MapZone();
			this.restrictionZone.fromDictionary(ParserUtil.GetGeneric<Dictionary<String, object>>(paramsDict, "zone"));
		}
		return true;
	}

	protected override void updateIdModelsImpl(ScenarioController sc)
	{
		if (this.targetSide != null)
		{
			this.targetSide = sc.NationSides[this.targetSide.id];
		}
		if (this.restrictionZone != null)
		{
			this.restrictionZone.updateIdModels(sc);
		}
	}
}
