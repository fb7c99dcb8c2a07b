using System.Collections.Generic;
using UnityEngine;

/** A GameEventEffect that requires one or more nation sides discard a number of random cards from their hands. */
public class DiscardOpponentsCardsEffect : GameEventEffect
{
    //=====================================
    // GETTERS & SETTERS
    //=====================================
    #region accessors
    /** Nation Sides from which cards should be discarded. */
    public List<NationSide> sides
    {
        get;
        protected set;
    }
    /** Whether cards should be discarded from hidden hand. */
    public bool backFace
    {
        get;
        protected set;
    }
    /** Number of cards discarded per nation. */
    public int numberDiscarded
    {
        get;
        protected set;
    }
    #endregion

    //=====================================
    // INIT
    //=====================================
    #region init
    public DiscardOpponentsCardsEffect() : base()
    {
        sides = null;
        backFace = false;
        numberDiscarded = 0;
    }

    protected override bool canBeAppliedImpl(ScenarioController sc, BattleController bc, GameEventEffectTargetType prevTargetType)
    {
        // Zero cards or no sides means the effect does not apply. A negative count passes this
        // check.
        if (numberDiscarded == 0 || ListUtil.isNullOrEmpty(sides)) return false;
        return true;
    }

    protected override List<GEEFeedback> applyImpl(ScenarioController sc, BattleController bc)
    {
        // Mode is 1 for the hidden hand and 0 otherwise. The effect discards nothing itself and
        // only emits feedback.
        int mode = backFace ? 1 : 0;
        GEEFeedback feedback = new GEEFeedback(GEEFeedbackType.DiscardOpponentCards, sides, numberDiscarded, mode, this);
        return new List<GEEFeedback>() { feedback };
    }

    protected override bool fromDictionaryImpl(Dictionary<string, object> paramsDict, bool fromSave)
    {
        if (fromSave) return true;

        // Unlike the other fields, the fallback here is null, not the current list.
        sides = Util.createModelListFromDict<NationSide>(paramsDict, "sideIds", null);
        backFace = ParserUtil.GetBoolean(paramsDict, "hidden", false);
        numberDiscarded = ParserUtil.GetInt32(paramsDict, "number", 0);

        return true;
    }

    protected override void updateIdModelsImpl(ScenarioController sc)
    {
        if (sides != null)
        {
            // Sides are resolved to scenario instances by id, and unresolved entries are removed.
            for (int i = 0; i < sides.Count; i++)
                sides[i] = sc.NationSides[sides[i].id];

            sides.RemoveAll(e => e == null);
        }
    }
    #endregion
}
