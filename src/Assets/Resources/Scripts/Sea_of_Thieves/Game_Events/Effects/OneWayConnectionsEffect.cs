/*
 * Puts a permanent, non-removable modifier on every directed connection of the regions in a named
 * area. Enable yields a ToggleOneWay modifier, any other action a ToggleTwoWays one.
 * canBeAppliedImpl requires an area, an action other than None, a valid duration and at least one
 * region in the area. The touched connections are kept in modifiedModels, restored from saves and
 * remapped to scenario instances by updateIdModelsImpl.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class OneWayConnectionsEffect : GameEventEffect
{
	// Instance
	public EnableAction action { get; protected set; }
	public string area { get; protected set; }

	public OneWayConnectionsEffect()
	{
		this.action = EnableAction.None;
		this.area = string.Empty;
	}

	// Returns false if cannot currently be applied for game state reasons, although they may become applicable in the future
	protected override bool canBeAppliedImpl(ScenarioController sc, BattleController bc, GameEventEffectTargetType prevTargetType)
	{
		// Reject if no area was provided
		if (TextUtil.isNullOrEmpty(this.area) || action == EnableAction.None || duration == null || !duration.isValid)
			return false;

		// Find the regions within the specified area, reject if there are none
		if (!sc.Regions.regionsForArea(this.area))
			return false;

		return true;
	}

	protected override List<GEEFeedback> applyImpl(ScenarioController sc, BattleController bc)
	{
		if (sc == null)
			return null;

		RegionList regions = sc.Regions.regionsForArea(this.area);
		List<RegionConnection> modifiedConnections = new List<RegionConnection>();
		// modifiedModels points to the same list, so the connections added in the loop below are
		// visible through it.
		this.modifiedModels = modifiedConnections;

		bool enable = this.action == EnableAction.Enable ? true : false;
		ModificatorEffectType modType = enable ? ModificatorEffectType.ToggleOneWay : ModificatorEffectType.ToggleTwoWays;
		// A single modifier object is created and added to every matching connection, always as
		// Permanent.
		Modificator modifier = new Modificator(modType, ModificatorType.Alteration, ModificatorDurationType.Permanent, getModificatorDesc("CardModificator_OneWayConnections"),
			0, GamePhaseType.None, this);
		modifier.removable = false;

		for (int i = 0; i < regions; i++)
		{
			Region region = regions[i];

			if (region == null)
				continue;

			RegionConnection[] connections = region.connections;

			if (connections != null)
				for (int j = 0; j < connections.Length; j++)
				{
					RegionConnection conn = connections[j];
					// Connections whose direction is None are left untouched and not recorded.
					if (conn != null && conn.connectionDirection != ConnectionDirectionType.None)
					{
						conn.AddModifier(modifier);
						modifiedConnections.Add(conn);
					}
				}
		}

		// The integer argument carries the action: 1 for enable, 0 otherwise.
		GEEFeedback feedback = new GEEFeedback(GEEFeedbackType.OneWayDirection, this.modifiedModels, enable ? 1 : 0, this);
		return new List<GEEFeedback>() { feedback };
	}

	protected override bool fromDictionaryImpl(Dictionary<string, object> paramsDict, bool fromSave)
	{
		if (fromSave)
		{
			// A save restores only modifiedModels; action and area are read only from non-save
			// data.
			if (paramsDict.ContainsKey("modifiedModels"))
				this.modifiedModels = (List<RegionConnection>)Util.createModelListFromDict<RegionConnection>(paramsDict, "modifiedModels");
		}
		else
		{
			// No need to do anything, since there is no target selection
			this.action = EnumTypes.str2EnumType<EnableAction>(
				ParserUtil.GetString(paramsDict, "action"), EnableAction.None);
			this.area = ParserUtil.GetString(paramsDict, "area");
		}
		return true;
	}

	protected override void updateIdModelsImpl(ScenarioController sc)
	{
		if (this.modifiedModels != null)
		{
			List<RegionConnection> updModels = new List<RegionConnection>();
			for (int i = 0; i < this.modifiedModels.Count; i++)
			{
				// Each saved connection is looked up by id; ids not found in the scenario are
				// dropped.
				RegionConnection connection = sc.RegionsConnections[(this.modifiedModels[i] as RegionConnection).id];
				if (connection != null)
					updModels.Add(connection);
			}
			this.modifiedModels = updModels;
		}
	}
}
