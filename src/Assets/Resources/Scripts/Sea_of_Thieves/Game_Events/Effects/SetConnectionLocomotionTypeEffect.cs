/*
 * Permanently sets the locomotion type of the connection joining region1 and region2. The
 * constructor fixes no target type and a permanent duration. canBeAppliedImpl finds and caches the
 * connection, and applyImpl uses only that cache, so it must run first. applyImpl adds a
 * non-removable SetLocomotionType modifier carrying newType and records the connection in
 * modifiedModels. Regions are parsed as ids and resolved to scenario instances in
 * updateIdModelsImpl.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

public class SetConnectionLocomotionTypeEffect : GameEventEffect
{
	// Instance
	public Region region1 { get; protected set; }
	public Region region2 { get; protected set; }
	public LocomotionType newType { get; protected set; }

	RegionConnection connection;

	public SetConnectionLocomotionTypeEffect() : base()
	{
		this.region1 = null;
		this.region2 = null;
		this.newType = LocomotionType.None;
		this.connection = null;
		this.possibleTargetTypes = new List<GameEventEffectTargetType>() { GameEventEffectTargetType.None };
		this.duration = new GameEventEffectDuration(GameEventEffectDurationType.Permanent);
	}

	protected override bool canBeAppliedImpl(ScenarioController sc, BattleController bc, GameEventEffectTargetType prevTargetType)
	{
		if (sc == null || this.region1 == null || this.region2 == null)
			return false;
		// Only region1's connections are searched.
		var connectionList = this.region1.connections.ToList();
		// No need to check for region validity since the same list comes from the two regions
		if (connectionList != null)
			this.connection = connectionList.FirstOrDefault((RegionConnection c) => c.regionA == this.region2 || c.regionB == this.region2);

		// Without a match the cache stays null and applyImpl returns null.
		if (this.connection == null)
			return false;

		return true;
	}

	protected override List<GEEFeedback> applyImpl(ScenarioController sc, BattleController bc)
	{
		// Reject if connection does not exist
		if (this.connection == null)
			return null;

		// Mark as modiifed
		this.modifiedModels = new List<RegionConnection>() { this.connection};

		// Add a modifier
		List<string> easilyRetrievedInfo = new List<string>() { this.newType.ToString() };
		// newType reaches the modifier as its enum name in a one-item string list.
		Modificator modifier = new Modificator(ModificatorEffectType.SetLocomotionType, ModificatorType.Alteration, ModificatorDurationType.Permanent,
			getModificatorDesc("CardModificator_SetLocomotionType"), easilyRetrievedInfo, GamePhaseType.None, this);
		modifier.removable = false;
		this.connection.AddModifier(modifier);

		// Add a feedback
		GEEFeedback feedback = new GEEFeedback(GEEFeedbackType.SetLocomotionType, new List<RegionConnection>() { this.connection }, this);
		return new List<GEEFeedback>() { feedback };
	}

	protected override bool fromDictionaryImpl(Dictionary<string, object> paramsDict, bool fromSave)
	{
		if (fromSave)
		{
			if (paramsDict.ContainsKey("modifiedModels"))
				this.modifiedModels = (List<RegionConnection>)Util.createModelListFromDict<RegionConnection>(paramsDict, "modifiedModels");
		}
		else
		{
			// Regions hold only their ids here until updateIdModelsImpl resolves them.
			this.region1 = new Region(ParserUtil.GetGuid(paramsDict, "region1Id"));
			this.region2 = new Region(ParserUtil.GetGuid(paramsDict, "region2Id"));
			// None is passed as the default value.
			this.newType = EnumTypes.str2EnumType<LocomotionType>(
				ParserUtil.GetString(paramsDict, "newType"), LocomotionType.None);
		}
		return true;
	}

	protected override void updateIdModelsImpl(ScenarioController sc)
	{
		// Replaces the id-only regions with the scenario's instances.
		if (this.region1 != null)
			this.region1 = sc.Regions[region1.id];
		if (this.region2 != null)
			this.region2 = sc.Regions[region2.id];

		if (this.modifiedModels != null)
		{
			List<RegionConnection> updModels = new List<RegionConnection>();
			for (int i = 0; i < this.modifiedModels.Count; i++)
			{
				// Saved connections not found by id are dropped.
				RegionConnection connection = sc.RegionsConnections[(this.modifiedModels[i] as RegionConnection).id];
				if (connection != null)
					updModels.Add(connection);
			}
			this.modifiedModels = updModels;
		}
	}
}
