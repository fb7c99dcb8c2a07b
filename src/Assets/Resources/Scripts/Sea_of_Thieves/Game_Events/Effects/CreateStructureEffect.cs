/*
 * Places a given structure onto the structure anchor of one region. canBeAppliedImpl and initImpl
 * share the same eligibility rule: a selected region with an anchor, no structure yet and, when
 * destMustBeControlled is set, the event's side. initImpl either picks the only eligible region
 * directly or queues a one-region selection request, and onSelectionsCompleteImpl reads the chosen
 * region back. applyImpl then places the structure in destinationRegion. The structure is parsed
 * as an id only and swapped for the scenario's instance by updateIdModelsImpl.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CreateStructureEffect : GameEventEffect
{
	// Instance
	public Structure structure { get; protected set; }
	/// <summary>
	/// When true, a candidate region's nationSide must equal the event's side.
	/// </summary>
	public bool destMustBeControlled { get; protected set; }

	/// <summary>
	/// Set by initImpl when only one region is eligible, otherwise by onSelectionsCompleteImpl;
	/// applyImpl reads it without a null check.
	/// </summary>
	Region destinationRegion;
	RegionSelectionRequest regionRequest;

	public CreateStructureEffect() : base()
	{
		this.structure = null;
		this.destMustBeControlled = false;
		this.regionRequest = null;
	}

	protected override bool canBeAppliedImpl(ScenarioController sc, BattleController bc, GameEventEffectTargetType prevTargetType)
	{
		if (sc == null || this.structure == null || this.regionSelection == null)
			return false;

		// Reject if the structure already exists at a region
		if (sc.Regions.withStructure(this.structure) != null)
			return false;

		// Filter selected region, only keeping the eligible ones
		RegionList iniRegions = this.regionSelection.regions();
		// Rejects when the selection yields no regions at all.
		if (!iniRegions)
			return false;

		// Returns true at the first eligible region; this test must stay identical to the filter
		// in initImpl, or an effect could pass here and then offer an empty choice.
		for (int i = 0; i < iniRegions; i++)
		{
			Region r = iniRegions[i];
			if (r != null && r.anchors.anchorStructure() != null && r.structure == null)
			{
				if (this.destMustBeControlled == false || this.evt.Side == r.nationSide)
					return true;
			}
		}
		return false;
	}

	protected override List<UserSelectionRequest> initImpl(IList previousTargets)
	{
		// 1- SELECTION REQUESTS

		this.regionRequest = null;

		RegionList selList = new RegionList();
		RegionList iniRegions = this.regionSelection.regions();
		Region r;
		for (int i = 0; i < iniRegions; i++)
		{
			r = iniRegions[i];
			if (r != null && r.anchors.anchorStructure() != null && r.structure == null)
			{
				if (this.destMustBeControlled == false || this.evt.Side == r.nationSide)
					selList += r;
			}
		}

		// Performs request or af destination is unique
		if (selList == 1)
			this.destinationRegion = selList[0];
		else
		{
			// Asks for exactly one region (minimum and maximum both 1), chosen by the event's
			// side, with the structure's name in the message.
			this.regionRequest = new RegionSelectionRequest(this, selList, this.evt.Side, 1, 1,
			this.getRequestMessage("CardsGUI_SelectRegionForStructure", this.structure.name));
			this.selectionRequests.Add(this.regionRequest);
		}

		return this.selectionRequests;
	}

	protected override bool onSelectionsCompleteImpl()
	{

		// Only the first selected item is used, since the request allows one.
		if (this.regionRequest.hasEnoughItems)
		{
			this.destinationRegion = this.regionRequest.getSelection()[0] as Region;
			return true;
		}

		return false;
	}

	protected override List<GEEFeedback> applyImpl(ScenarioController sc, BattleController bc)
	{
		// 1- Settle the structure
		RegionAnchorStructure anchor = this.destinationRegion.anchors.anchorStructure();
		// The structure is placed and the anchor enabled, then the structure's nation is
		// overwritten with the destination region's nation.
		anchor.structure = this.structure;
		anchor.enabled = true;
		// Ensure the nation matches
		this.structure.Nation = this.destinationRegion.nation;

		// 2- Add feedback for the GUI
		List<Structure> wrapperList = new List<Structure>() { this.structure };
		GEEFeedback feedback = new GEEFeedback(GEEFeedbackType.CreateStructure, wrapperList, this);
		return new List<GEEFeedback>() { feedback };
	}

	protected override bool fromDictionaryImpl(Dictionary<string, object> paramsDict, bool fromSave)
	{
		// Nothing is read from the dictionary when loading from a save.
		if (fromSave)
		{
			return true;
		}

		// If not loading from save...
		this.structure = new Structure(ParserUtil.GetGuid(paramsDict, "structId", new Guid()));
		this.destMustBeControlled = ParserUtil.GetBoolean(paramsDict, "destMustBeControlled");
		return true;
	}

	protected override void updateIdModelsImpl(ScenarioController sc)
	{
		if (this.structure != null)
			this.structure = sc.Structures[this.structure.id];
	}
}
