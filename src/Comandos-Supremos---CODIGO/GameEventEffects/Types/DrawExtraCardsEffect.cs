using System.Collections.Generic;
using UnityEngine;

/** A GameEventEffect that enables player to draw one or more cards from a pool of cards. */
public class DrawExtraCardsEffect : GameEventEffect
{
    //=====================================
    // GETTERS & SETTERS
    //=====================================
    #region accessors
    /** The deck that contains cards player can draw. */
    public CardDeck pool
    {
        get;
        protected set;
    }
    /** The cards of pool that player can actually draw. */
    public CardDeck actualPool
    {
        get;
        protected set;
    }
    /** How many cards player can draw each time this effect is triggered. */
    public int numberToDraw { get; protected set; }
    /** If true, player can choose which card to draw. Otherwise cards are drawn at random. Default = false. */
    public bool chooseCards { get; protected set; }
    /** If true, pool cards are shuffled back into deck after drawing. Default = false. */
    public bool shuffleAfterDraw { get; protected set; }
		
    #endregion

    //=====================================
    // INIT
    //=====================================
    #region init
    public DrawExtraCardsEffect() : base()
    {
        numberToDraw = 0;
        chooseCards = false;
        shuffleAfterDraw = false;
        pool = null;
        actualPool = null;
    }

    protected override bool canBeAppliedImpl(ScenarioController sc, BattleController bc, GameEventEffectTargetType prevTargetType)
    {
        // Zero cards to draw, or no configured pool, means the effect does not apply.
        if (numberToDraw == 0 || pool == null) return false;
        Player p = sc.Players.current;
        // Side effect: actualPool is recomputed on every check from the current player's drawable
        // cards that are also in pool.
        actualPool = p.deck.drawable().commonCards(pool);
        // At least one pool card must be drawable right now.
        return actualPool.count > 0;
    }

    protected override List<GEEFeedback> applyImpl(ScenarioController sc, BattleController bc)
    {
        GEEFeedback feedback;
        if (chooseCards)
        {
            // The shuffle flag (1 or 0) is sent only in choose mode. The random draw ignores
            // shuffleAfterDraw.
            int shuffle = shuffleAfterDraw ? 1 : 0;
            feedback = new GEEFeedback(GEEFeedbackType.DrawChosenCards, numberToDraw, shuffle, this);
        } else
        {
            feedback = new GEEFeedback(GEEFeedbackType.DrawCards, numberToDraw, this);
        }
        return new List<GEEFeedback>() { feedback };
    }

    protected override bool fromDictionaryImpl(Dictionary<string, object> paramsDict, bool fromSave)
    {
        if (fromSave) return true;

        numberToDraw = ParserUtil.GetInt32(paramsDict, "numToDraw", 0);
        chooseCards = ParserUtil.GetBoolean(paramsDict, "choose", false);
        shuffleAfterDraw = ParserUtil.GetBoolean(paramsDict, "shuffleAfter", false);
        List<Card> cards = Util.createModelListFromDict<Card>(paramsDict, "pool", null);
        // pool stays null when "pool" is missing, so canBeAppliedImpl then returns false.
        if (cards != null) pool = new CardDeck(cards);

        return true;
    }

    protected override void updateIdModelsImpl(ScenarioController sc)
    {
        // Resolves the pool's cards to scenario instances.
        if (pool != null) pool.updateIdModels(sc);
    }
    #endregion
}
