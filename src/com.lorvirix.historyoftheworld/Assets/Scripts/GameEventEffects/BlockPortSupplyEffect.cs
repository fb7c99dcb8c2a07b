/*
 * Puts one permanent, non-removable malus modificator on each target side when applied, and
 * records those sides in modifiedModels. The sides are read as id-only stubs, from sideIds in the
 * scenario data or from modifiedModels in a save. updateIdModelsImpl later swaps each stub for the
 * scenario's own NationSide, so it must run before the effect is applied or used after a load.
 */
using System.Collections.Generic;

/// <summary>
/// Game event effect that stops the supply of the target sides from passing from the sea to the land through ports
/// (PhaseSupply.canSupply tests the SideBlockPortSupply modificator of the side).
/// </summary>
public class BlockPortSupplyEffect : GameEventEffect
{
    public List<NationSide> targetSides { get; protected set; }

    public BlockPortSupplyEffect()
    {
        targetSides = null;
        possibleTargetTypes = new List<GameEventEffectTargetType>() { GameEventEffectTargetType.Side };
    }

    protected override bool canBeAppliedImpl(ScenarioController sc, BattleController bc, GameEventEffectTargetType prevTargetType)
    {
        // Needs at least one target side and a valid duration; without them the effect is not
        // applied.
        return !ListUtil.isNullOrEmpty(targetSides) && duration != null && duration.isValid;
    }

    protected override List<GEEFeedback> applyImpl(ScenarioController sc, BattleController bc)
    {
        Modificator mod = new Modificator(ModificatorEffectType.SideBlockPortSupply, ModificatorType.Malus, ModificatorDurationType.Permanent,
            getModificatorDesc("CardModificator_BlockPortSupply"), 0, GamePhaseType.None, this, false);
        // The same modificator instance is shared by every target side.
        mod.removable = false;
        for (int i = 0; i < targetSides.Count; i++)
            targetSides[i].AddModifier(mod);
        // A new list, so this record is unaffected if targetSides is changed later.
        modifiedModels = new List<NationSide>(targetSides);

        return new List<GEEFeedback>() { new GEEFeedback(GEEFeedbackType.SideBlockPortSupply, new List<NationSide>(targetSides), this) };
    }

    protected override bool fromDictionaryImpl(Dictionary<string, object> paramsDict, bool fromSave)
    {
        if (fromSave)
        {
            // The key is optional: without it, modifiedModels keeps its current value.
            if (paramsDict.ContainsKey("modifiedModels"))
                modifiedModels = Util.createModelListFromDict<NationSide>(paramsDict, "modifiedModels", null);
            return true;
        }
        targetSides = Util.createModelListFromDict<NationSide>(paramsDict, "sideIds", null);
        return true;
    }

    protected override void updateIdModelsImpl(ScenarioController sc)
    {
        if (targetSides != null)
        {
            for (int i = 0; i < targetSides.Count; i++)
                targetSides[i] = sc.NationSides[targetSides[i].id];
            targetSides.RemoveAll(e => e == null);
        }
        if (modifiedModels != null)
        {
            // Sides that the scenario lookup yields as null are left out of the rebuilt list.
            List<NationSide> sides = new List<NationSide>();
            for (int i = 0; i < modifiedModels.Count; i++)
            {
                NationSide side = sc.NationSides[((NationSide)modifiedModels[i]).id];
                if (side != null)
                    sides.Add(side);
            }
            modifiedModels = sides;
        }
    }
}
