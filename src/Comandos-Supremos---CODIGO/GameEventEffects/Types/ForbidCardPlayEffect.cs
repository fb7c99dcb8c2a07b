/*
 * Blocks card play for the listed nation sides by attaching one shared, non-removable
 * ForbidCardPlay malus to each of them. The sides that received it are recorded in modifiedModels.
 * fromDictionaryImpl reads targetSides from scenario data, or only modifiedModels from a save.
 * updateIdModelsImpl then re-resolves both lists against the scenario by id.
 */
using System.Collections.Generic;
using UnityEngine;

/** A GameEventEffect that prevents target nation sides from playing cards. */
public class ForbidCardPlayEffect : GameEventEffect
{
    //=====================================
    // GETTERS & SETTERS
    //=====================================
    #region accessors
    /** Nation Sides whose play will be forbidden, conversely other sides will be able to play cards during phase. */
    public List<NationSide> targetSides
    {
        get;
        protected set;
    }
    #endregion

    //=====================================
    // INIT
    //=====================================
    #region init
    public ForbidCardPlayEffect() : base()
    {
        targetSides = null;
        canBeAppliedInBattle = true;
    }

    protected override bool canBeAppliedImpl(ScenarioController sc, BattleController bc, GameEventEffectTargetType prevTargetType)
    {
        // Needs at least one target side and a valid duration.
        if (ListUtil.isNullOrEmpty(targetSides) || duration == null || !duration.isValid) return false;
        if(duration.type == GameEventEffectDurationType.ThisBattle)
        {
            // A ThisBattle duration needs a running battle that still allows non-pursuit cards.
            if (bc == null || !bc.CanPlayNonPursuitCards) return false;
        }
        return true;
    }

    protected override List<GEEFeedback> applyImpl(ScenarioController sc, BattleController bc)
    {
        // A single Modificator instance is shared by every target side.
        Modificator mod = new Modificator(ModificatorEffectType.ForbidCardPlay, ModificatorType.Malus,
                ModificatorDurationType.Permanent, getModificatorDesc("CardModificator_ForbidCardPlay"), 0, GamePhaseType.None, this, false);
        mod.removable = false;
        for (int i = 0; i < targetSides.Count; i++)
        {
            targetSides[i].AddModifier(mod);
        }
        // Copies the list, so later changes to targetSides do not alter the recorded sides.
        modifiedModels = new List<NationSide>(targetSides);

        return new List<GEEFeedback>();
    }

    protected override bool fromDictionaryImpl(Dictionary<string, object> paramsDict, bool fromSave)
    {
        if (fromSave)
        {
            // A save restores only the sides that were already modified. targetSides keeps its
            // constructor value of null.
            if(paramsDict.ContainsKey("modifiedModels"))
            {
                modifiedModels = Util.createModelListFromDict<NationSide>(paramsDict, "modifiedModels", null);
            }
        }
        else
        {
            // The current targetSides is passed as the fallback for when the key is absent.
            targetSides = Util.createModelListFromDict<NationSide>(paramsDict, "targetSides", targetSides);
            
        }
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
        if(modifiedModels != null)
        {
            // Builds a fresh list and skips sides the scenario no longer resolves, instead of
            // replacing entries in place.
            var modifiedSides = new List<NationSide>();
            for (int i = 0; i < modifiedModels.Count; i++)
            {
                NationSide side = sc.NationSides[((NationSide)modifiedModels[i]).id];
                if (side != null)
                    modifiedSides.Add(side);
            }
            modifiedModels = modifiedSides;
        }
    }
    #endregion
}
