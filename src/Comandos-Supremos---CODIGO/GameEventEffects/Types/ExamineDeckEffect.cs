using System.Collections.Generic;
using UnityEngine;

/** A GameEventEffect that enables player to examine top cards from his own deck (discard + deck). */
public class ExamineDeckEffect : GameEventEffect
{
    //=====================================
    // GETTERS & SETTERS
    //=====================================
    #region accessors
    /** How many cards player can view. */
    public int numberCards { get; protected set; }
    /** If true, cards are shuffled after being viewed. Default = false. */
    public bool shuffleAfter { get; protected set; }
    /** If true, cards are kept in same order, and player is allowed to change that. Default = false. */
    public bool playerCanReorder { get; protected set; }
    #endregion

    //=====================================
    // INIT
    //=====================================
    #region init
    public ExamineDeckEffect() : base()
    {
        numberCards = 0;
        shuffleAfter = false;
        playerCanReorder = false;
    }

    protected override bool canBeAppliedImpl(ScenarioController sc, BattleController bc, GameEventEffectTargetType prevTargetType)
    {
        // A zero count means the effect does not apply. Negative counts pass.
        if (numberCards == 0) return false;
        return true;
    }

    protected override List<GEEFeedback> applyImpl(ScenarioController sc, BattleController bc)
    {
        GEEFeedback feedback;
        // Shuffle takes precedence. If both flags are set, playerCanReorder is ignored.
        if (shuffleAfter)
        {
            feedback = new GEEFeedback(GEEFeedbackType.ExamineDeckShuffle, numberCards, this);
        }
        else if (playerCanReorder)
        {
            feedback = new GEEFeedback(GEEFeedbackType.ExamineDeckReorder, numberCards, this);
        }
        else
        {
            feedback = new GEEFeedback(GEEFeedbackType.ExamineDeck, numberCards, this);
        }
        return new List<GEEFeedback>() { feedback };
    }

    protected override bool fromDictionaryImpl(Dictionary<string, object> paramsDict, bool fromSave)
    {
        if (fromSave) return true;

        numberCards = ParserUtil.GetInt32(paramsDict, "numCards", 0);
        // The key is read exactly as "suffleAfter", and data must use that spelling.
        shuffleAfter = ParserUtil.GetBoolean(paramsDict, "suffleAfter", false);
        playerCanReorder = ParserUtil.GetBoolean(paramsDict, "canReorder", false);

        return true;
    }
    #endregion
}
