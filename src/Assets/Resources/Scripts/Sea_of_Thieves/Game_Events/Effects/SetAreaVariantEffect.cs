using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// Rolls one variant by weight and sets it on every region of the listed areas. variants maps a
/// variant number to its chance out of a 1..100 roll. Cancelling removes the modifiers this effect
/// added.
/// </summary>
public class SetAreaVariantEffect : GameEventEffect
{
	// Instance
	Dictionary<int, int> variants; // (variant, probabiliyt)
	List<string> areas;

	public SetAreaVariantEffect() : base()
	{
		this.variants = null;
		this.areas = null;
	}

	protected override bool canBeAppliedImpl(ScenarioController sc, BattleController bc, GameEventEffectTargetType prevTargetType)
	{
		return DictionaryUtil.isNotEmpty(this.variants)
			&& ListUtil.isNotEmpty(this.areas);
	}

	protected override List<GEEFeedback> applyImpl(ScenarioController sc, BattleController bc)
	{
		this.modifiedModels = new List<Region>();

		// Build the cumulative probability range of each variant
		int cumul = 0;
		Dictionary<int, IntRange> cumulRanges = new Dictionary<int, IntRange>();
		foreach (var pair in this.variants)
		{
			// Ranges follow dictionary order. Example: {2:30, 5:70} gives 2 the range 1..30 and 5
			// the range 31..100.
			cumulRanges[pair.Key] = new IntRange(cumul + 1, cumul + pair.Value);
			cumul += pair.Value;
		}

		// Attribute new variant
		int rand = SystemUtil.randomRange(1, 100);
		// A roll outside every range, such as when the weights sum to less than the roll, leaves
		// -1 and changes nothing.
		int newVariant = -1;
		foreach (var pair in cumulRanges)
		{
			if (pair.Value.contains(rand))
			{
				newVariant = pair.Key;
				break;
			}
		}

		// Do NOT assign a variant in case of error or wrong variant
		if (newVariant != -1)
		{
			// Apply the new variant to each region of each area
			for (int i = 0; i < this.areas.Count; i++)
			{
				RegionList allRegions = sc.Regions.regionsForArea(this.areas[i]);
				if (Util.isNullOrEmpty(allRegions))
					continue;

				for (int j = 0; j < allRegions.Count; j++)
				{
					Region region = allRegions[j];

					// A region listed in several areas is changed and recorded only once.
					if (!this.modifiedModels.Contains(region))
					{
						this.modifiedModels.Add(region);

						// Passing this as the source lets cancelImpl remove exactly these
						// modifiers.
						region.setVariantNumber(newVariant, this);

						// Signal the views to be updated
						RegionView view = sc.Regions.viewForRegion(region);
						// The texture is refreshed on the next frame, not immediately.
						if (view != null)
							view.updateTextureOnNextFrame();
					}
				}
			}
		}

		return new List<GEEFeedback>();
	}

	protected override List<GEEFeedback> cancelImpl(ScenarioController sc, BattleController bc)
	{
		if (ListUtil.isNotEmpty(this.modifiedModels))
		{
			List<Region> models = this.modifiedModels as List<Region>;
			if (ListUtil.isNotEmpty(models))
				for (int i = 0; i < models.Count; i++)
				{
					// Runs on each recorded region, then refreshes the variant once this effect's
					// modifiers are gone.
					Region region = models[i];

					// Remove the modifiers and update the variant
					region.RemoveModifiers(this);
					region.updateVariant();

					// Signal the views to be updated
					RegionView view = sc.Regions.viewForRegion(region);
					if (view != null)
						view.updateTextureOnNextFrame();
				}
		}

		return new List<GEEFeedback>();
	}

	protected override bool fromDictionaryImpl(Dictionary<string, object> paramsDict, bool fromSave)
	{
		// Parse all selection methods
		if (paramsDict.ContainsKey("variants"))
		{
			List<object> variantList = paramsDict["variants"] as List<object>;
			if (variantList != null)
			{
				this.variants = new Dictionary<int, int>();

				for (int i = 0; i < variantList.Count; i++)
				{
					Dictionary<string, object> var = variantList[i] as Dictionary<string, object>;
					if (var != null)
					{
						// Variant number check is performed at r-time
						int varNmb = ParserUtil.GetInt32(var, "number");
						// Variant numbers are not checked when parsing.
						int prob = ParserUtil.GetInt32(var, "proba");

						// A repeated number overwrites the earlier probability.
						this.variants[varNmb] = prob;
					}
				}
			}
		}

		// Keeps the current areas when the key is absent.
		this.areas = ParserUtil.GetStringList(paramsDict, "areas", this.areas);

		// Since there is no target selection, there is difference when loading from save
		if (fromSave && paramsDict.ContainsKey("modifiedModels"))
			this.modifiedModels = (List<Region>)Util.createModelListFromDict<Region>(paramsDict, "modifiedModels");

		return true;
	}

	protected override void updateIdModelsImpl(ScenarioController sc)
	{
		if (this.modifiedModels != null)
		{
			List<Region> updModels = new List<Region>();
			for (int i = 0; i < this.modifiedModels.Count; i++)
			{
				// Regions with no match are dropped.
				Region region = sc.Regions[(this.modifiedModels[i] as Region).id];
				if (region != null)
					updModels.Add(region);
			}
			this.modifiedModels = updModels;
		}
	}
}
