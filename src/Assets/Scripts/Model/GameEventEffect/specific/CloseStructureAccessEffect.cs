/*
 * Attaches one permanent, non-removable malus modifier, which closes structure access for a
 * configured list of nation sides, to each targeted structure. canBeAppliedImpl checks the setup
 * and fills possibleTargets from the structure selection, so it must run before initImpl. initImpl
 * then takes every candidate, issues a structure selection request to the event's side, or draws
 * targets at random, and onSelectionsCompleteImpl copies the user's pick into targets. applyImpl
 * records the structures in modifiedModels, which cancelImpl and saves use, and updateIdModelsImpl
 * swaps loaded entries for the scenario's models by id.
 */
using System.Collections.Generic;
using System;
using System.Collections;


public class CloseStructureAccessEffect : GameEventEffect
{
	/// <summary>
	/// Sides named in the modifier as a Guid list; filled from the "sideIds" key of a scenario
	/// definition only, never from a save.
	/// </summary>
	public List<NationSide> targetSides
	{
		get; protected set;
	}
	/// <summary>
	/// Null unless initImpl took the user-choice path; onSelectionsCompleteImpl reports false while
	/// it is null or short of items.
	/// </summary>
	protected StructureSelectionRequest structureRequest;

	public CloseStructureAccessEffect() : base()
	{
		this.targetSides = null;
		this.possibleTargetTypes = new List<GameEventEffectTargetType>()
		{ GameEventEffectTargetType.Structures };
	}

	protected override bool canBeAppliedImpl(ScenarioController sc, BattleController bc, GameEventEffectTargetType prevTargetType)
	{
		// A missing or invalid duration or target choice, an empty side list, or a structure list
		// that tests false makes the effect inapplicable before any candidates are computed.
		if (this.duration == null || !this.duration.isValid || ListUtil.isNullOrEmpty(this.targetSides) ||
			this.targetChoice == null || !this.targetChoice.isValid || this.structureSelection == null ||
			!this.structureSelection.structures())
		{
			return false;
		}
		this.possibleTargets = this.structureSelection.structures().toList;
		return true;
	}

	protected override List<UserSelectionRequest> initImpl(IList previousTargets)
	{
		if (!this.targetChoice.needsChoice(this.possibleTargets.Count))
		{
			this.targets = this.possibleTargets;
		}
		else if (this.targetChoiceType == ChoiceType.UserChoice)
		{
			// possibleTargets was built from toList, so the cast recovers the structure list; the
			// event's own side does the choosing within the min and max counts.
			this.structureRequest = new StructureSelectionRequest(this, new StructureList(this.possibleTargets as List<Structure>),
				this.evt.Side,
				this.targetChoice.minNumber, this.targetChoice.maxNumber,
				this.getRequestMessage("CardsGUI_SelectTargetStructures"));
			this.selectionRequests.Add(this.structureRequest);
		}
		else
		{
			this.targets = this.targetChoice.selectRandomItems(this.possibleTargets as List<Structure>);
		}
		return this.selectionRequests;
	}

	protected override bool onSelectionsCompleteImpl()
	{
		if (this.structureRequest != null && this.structureRequest.hasEnoughItems)
		{
			this.targets = structureRequest.getSelection();
			return true;
		}
		return false;
	}

	protected override List<GEEFeedback> applyImpl(ScenarioController sc, BattleController bc)
	{
		if (ListUtil.isNullOrEmpty(this.targets))
		{
			return null;
		}
		// Copied so the recorded structures stay fixed for cancelImpl and saving even if targets
		// changes later.
		this.modifiedModels = new List<Structure>(this.targets as List<Structure>);
		// One modifier instance is shared by every target; the target sides are passed as their
		// Guids.
		Modificator mod = new Modificator(ModificatorEffectType.StructureCloseAccess, ModificatorType.Malus,
			ModificatorDurationType.Permanent, this.getModificatorDesc("CardModificator_CloseStructureAccess"),
			Util.coreModelsToGuidList(this.targetSides), GamePhaseType.None, this, false);
		mod.removable = false;
		for (int i = 0; i < this.targets.Count; i++)
		{
			Structure str = this.targets[i] as Structure;
			if (str != null)
			{
				str.AddModifier(mod);
			}
		}

		// Value 1 marks the closure as applied; cancelImpl reports the same feedback type with 0
		// over modifiedModels.
		GEEFeedback feedback = new GEEFeedback(GEEFeedbackType.StructureCloseAccess, this.targets, 1, this);
		return new List<GEEFeedback>() { feedback };
	}

	protected override bool fromDictionaryImpl(Dictionary<String, object> paramsDict, bool fromSave)
	{
		if (paramsDict == null)
		{
			return false;
		}
		if (fromSave)
		{
			if (paramsDict.ContainsKey("modifiedModels"))
			{
				this.modifiedModels = Util.createModelListFromDict<Structure>(paramsDict, "modifiedModels");
			}
		}
		else
		{
			this.targetSides = Util.createModelListFromDict<NationSide>(paramsDict, "sideIds", this.targetSides);
		}
		return true;
	}

	protected override void updateIdModelsImpl(ScenarioController sc)
	{
		if (this.targetSides != null)
		{
			for (int i = 0; i < this.targetSides.Count; i++)
			{
				// Replaces each side in place with the scenario's side of the same id.
				this.targetSides[i] = sc.NationSides[this.targetSides[i].id];
			}
		}
		if (this.modifiedModels != null)
		{
			List<Structure> checkedModels = new List<Structure>();
			for (int i = 0; i < this.modifiedModels.Count; i++)
			{
				// Entries whose id no longer resolves to a structure are dropped.
				Structure model = sc.Structures[(this.modifiedModels[i] as Structure).id];
				if (model != null)
				{
					checkedModels.Add(model);
				}
			}
			this.modifiedModels = checkedModels;
		}
	}

	/// <summary>
	/// Only produces feedback; the modifiers added in applyImpl are not touched here.
	/// </summary>
	protected override List<GEEFeedback> cancelImpl(ScenarioController sc, BattleController bc)
	{
		List<GEEFeedback> feedbacks = new List<GEEFeedback>();
		GEEFeedback feedback = new GEEFeedback(GEEFeedbackType.StructureCloseAccess, this.modifiedModels, 0, this);
		feedbacks.Add(feedback);
		return feedbacks;
	}
}
