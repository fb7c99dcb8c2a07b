/*
 * Models one card as an AbstractGameEvent with text-area layout bounds, draw and purchase rules,
 * AI hints and a place in the game. That place rests on three flags: inHand and isRemovedFromGame
 * are stored, IsActive comes from the base, and inDeck is true when none of them holds.
 * fromDictionary loads the full definition only when not reading a save; from a save it loads just
 * the runtime flags. toDictionary writes those flags plus a deck position counted from the bottom,
 * the convention CardController.initialDeckFor uses to rebuild the deck. UpdateIdModels later
 * swaps the needed-card and needed-event placeholders for scenario objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

public class Card : AbstractGameEvent
{
    //TextArea Card Title
    public int titleXMin
    {
        get;
        protected set;
    }
    public int titleXMax
    {
        get;
        protected set;
    }
    public int titleYMin
    {
        get;
        protected set;
    }
    public int titleYMax
    {
        get;
        protected set;
    }

    //TextArea Card Description
    public int descXMin
    {
        get;
        protected set;
    }
    public int descXMax
    {
        get;
        protected set;
    }
    public int descYMin
    {
        get;
        protected set;
    }
    public int descYMax
    {
        get;
        protected set;
    }

    public bool redTitle
    {
        get;
        protected set;
    }
    public string stamp
    {
        get;
        protected set;
    }
    public string anonTitle
    {
        get;
        private set;
    } = string.Empty;
    public string anonDesc
    {
        get;
        private set;
    } = string.Empty;
    public string anonStamp
    {
        get;
        protected set;
    } = string.Empty;
    public string conditionDescription
    {
        get;
        protected set;
    }
    public string alternativeEffectDescription
    {
        get;
        protected set;
    }
    public bool forceDrawOnTurn
    {
        get;
        protected set;
    }
    public bool neverDrawRule
    {
        get;
        protected set;
    }
    public bool playedUponDrawRule
    {
        get;
        protected set;
    }
    public bool revealedDrawRule
    {
        get;
        protected set;
    }
    public bool cannotBeBought
    {
        get;
        protected set;
    }
    public int forcedDrawTurn
    {
        get;
        protected set;
    }
    public bool autoCancellable
    {
        get;
        protected set;
    }
    public bool inDeckDuringTurnRange
    {
        get;
        protected set;
    }
    public int firstTurn
    {
        get;
        protected set;
    }
    public int lastTurn
    {
        get;
        protected set;
    }
    public bool inDeckIfTIInRange
    {
        get;
        protected set;
    }
    public int minTI
    {
        get;
        protected set;
    }
    public int maxTI
    {
        get;
        protected set;
    }
    public bool drawIfOtherCards
    {
        get;
        protected set;
    }
    public List<Card> neededCards
    {
        get;
        protected set;
    }
    public ConditionOptionsOperator neededCardsOp
    {
        get;
        protected set;
    }
    public int minCardsNeeded
    {
        get;
        protected set;
    }
    public int maxCardsNeeded
    {
        get;
        protected set;
    }
    public bool drawIfEventsOccurred
    {
        get;
        protected set;
    }
    public List<ScenarioEvent> neededEvents
    {
        get;
        protected set;
    }
    public ConditionOptionsOperator neededEventsOp
    {
        get;
        protected set;
    }
    public int minEventsNeeded
    {
        get;
        protected set;
    }
    public int maxEventsNeeded
    {
        get;
        protected set;
    }
    public CardMainUsage mainUsage
    {
        get;
        protected set;
    }
    public CardDiscardMode discardMode
    {
        get;
        protected set;
    }
    /// <summary>
    /// Public field that fromDictionary reads but never sets; when true, the card goes into the
    /// hand whatever inHandAtStart says.
    /// </summary>
    public bool allCardsInHand;
    public int initialDeckPosition
    {
        get;
        protected set;
    }
    public CardDeckPosition entersDeckAt
    {
        get;
        protected set;
    }
    public int aiLatestPlayTurn
    {
        get;
        protected set;
    }
    public CardAIDiscardMode aiDiscardMode
    {
        get;
        protected set;
    }
    public bool anonCard
    {
        get;
        private set;
    }
    /// <summary>
    /// Set by fromDictionary and cleared by Init when the card is played; UpdatePlayableState,
    /// inDeck and CardController.initialCardsFor all read it.
    /// </summary>
    public bool inHand
    {
        get;
        set;
    }
    /// <summary>
    /// True only when the card is not removed, not active and not in hand;
    /// CardController.initialDeckFor builds a side's draw deck from these cards.
    /// </summary>
    public bool inDeck
    {
        get
        {
            return !isRemovedFromGame && !this.IsActive && !this.inHand;
        }
    }
    public bool canBeDrawn
    {
        get;
        set;
    }
    /// <summary>
    /// Drawable and not marked notBuyable; forceDrawOnTurn sets cannotBeBought, so forced-draw
    /// cards are never purchasable.
    /// </summary>
    public bool canBePurchased
    {
        get
        {
            return canBeDrawn && !cannotBeBought;
        }
    }
    /// <summary>
    /// Written as removedFromGame and read back only when loading a save.
    /// </summary>
    public bool isRemovedFromGame
    {
        get;
        set;
    }

    /// <summary>
    /// The defaults leave every condition open: turns 1 to 999, TI -999 to 999, needed counts 0 to
    /// 999, and the AllOptions operator.
    /// </summary>
    public Card(Guid id)
        : base (id)
    {
        alternativeEffectDescription = "";
        cannotBeBought = false;
        conditionDescription = "";
        discardMode = CardDiscardMode.None;
        drawIfOtherCards = false;
        drawIfEventsOccurred = false;
        firstTurn = 1;
        inDeckDuringTurnRange = false;
        inDeckIfTIInRange = false;
        inHand = false;
        initialDeckPosition = 0;
        lastTurn = 999;
        mainUsage = CardMainUsage.None;
        maxCardsNeeded = 999;
        maxEventsNeeded = 999;
        maxTI = 999;
        minCardsNeeded = 0;
        minEventsNeeded = 0;
        minTI = -999;
        neededCards = null;
        neededCardsOp = ConditionOptionsOperator.AllOptions;
        neededEvents = null;
        neededEventsOp = ConditionOptionsOperator.AllOptions;
        neverDrawRule = false;
        playedUponDrawRule = false;
        redTitle = false;
        revealedDrawRule = false;
        stamp = "";
        isRemovedFromGame = false;
        canBeDrawn = false;
        aiDiscardMode = CardAIDiscardMode.Neutral;
        aiLatestPlayTurn = 0;
        forceDrawOnTurn = false;
        forcedDrawTurn = 0;
        // These layout bounds stay in place unless a non-save fromDictionary reads the title and
        // desc keys.
        titleXMin = 10;
        titleXMax = 90;
        titleYMin = 70;
        titleYMax = 85;
        descXMin = 10;
        descXMax = 90;
        descYMin = 15;
        descYMax = 50;
    }
    /// <summary>
    /// Creates a card with a fresh random id.
    /// </summary>
    public Card() : this(Guid.NewGuid())
    {
    }

    /// <summary>
    /// Clears EffectsToApply and IsPlayable first, so a card outside the hand reports unplayable
    /// with no leftover effects; only hand cards go on to the base check.
    /// </summary>
    public override bool UpdatePlayableState(ScenarioController sc, BattleController bc, GamePhaseType phaseType, bool ignoreCurrentPlayer)
    {
        this.EffectsToApply = null;
        this.IsPlayable = false;

        // Cards in the hand that have not been played yet must be checked for standard card effects
        if (!inHand)
        {
            return false;
        }

        return base.UpdatePlayableState(sc, bc, phaseType, ignoreCurrentPlayer);
    }

    /// <summary>
    /// A card initialised as just played has left the hand.
    /// </summary>
    public override void Init(bool justPlayed, int curTurnNumber, int playOrder, GamePhaseType phase, Player currentPlayer)
    {
        base.Init(justPlayed, curTurnNumber, playOrder, phase, currentPlayer);

        if(justPlayed)
        {
            inHand = false;
        }
    }
    /// <summary>
    /// Extends the base dictionary with the runtime flags that a save load reads back and, for a
    /// card still in its side's deck, its deck position.
    /// </summary>
    public override Dictionary<string, object> toDictionary()
    {
        Dictionary<string, object> writeDict = base.toDictionary();

        writeDict["canBeDrawn"] = canBeDrawn; // if can be drawn or is already in hand
        writeDict["removedFromGame"] = isRemovedFromGame;
        // inHand is written under inHandAtStart, the same key a definition uses, so fromDictionary
        // restores it on both paths.
        writeDict["inHandAtStart"] = inHand;

        if(inDeck)
        {
            Player p = GM.players.with(this.Side);
            if(p != null)
            {
                CardDeck deck = p.deck;
                if(deck != null)
                {
                    // Position i is checked against deck[count - i], so the last element is
                    // position 1, matching the n - position mapping in
                    // CardController.initialDeckFor. Setting i past count ends the loop. A card
                    // that is not found keeps 0, which initialDeckFor treats as having no fixed
                    // position.
                    int cardIndex = 0; // index from the bottom
                    for (int i = 1; i <= deck.count; i++)
                    {
                        if (deck[deck.count - i] == this)
                        {
                            cardIndex = i;
                            i = deck.count + 1;
                        }
                    }
                    writeDict["deckPosition"] = cardIndex;
                }
            }
        }

        return writeDict;
    }

    /// <summary>
    /// Loads deckPosition and the in-hand flag every time. Definition fields are read only when not
    /// from a save, and from a save only canBeDrawn and removedFromGame change. Returns false only
    /// for a null parser.
    /// </summary>
    public override bool fromDictionary(Dictionary<string, object> parser, bool fromSave)
    {
        if (parser == null)
        {
            return false;
        }

        base.fromDictionary(parser, fromSave);

        // A missing key gives 0, which means no fixed deck position.
        initialDeckPosition = ParserUtil.GetInt32(parser, "deckPosition", 0);

        // allCardsInHand overrides the stored inHandAtStart value; otherwise a missing key keeps
        // the current inHand.
        if(allCardsInHand)
        {
            inHand = true;
        }
        else
        {
            inHand = ParserUtil.GetBoolean(parser, "inHandAtStart", inHand);
        }

        if (!fromSave)
        {
            // Strips the CMU_ prefix before parsing, so text with and without it maps to the same
            // CardMainUsage, with None as the default.
            mainUsage = EnumTypes.str2EnumType<CardMainUsage>(ParserUtil.GetString(parser, "mainUsage", "").Replace("CMU_", ""), CardMainUsage.None);

            entersDeckAt = EnumTypes.str2EnumType<CardDeckPosition>(ParserUtil.GetString(parser, "arrivesAt", ""), CardDeckPosition.None);
            // A missing discardMode here defaults to DiscNormal, unlike the constructor's None.
            discardMode = EnumTypes.str2EnumType<CardDiscardMode>(ParserUtil.GetString(parser, "discardMode", ""), CardDiscardMode.DiscNormal);

            alternativeEffectDescription = ParserUtil.GetString(parser, "alternativeEffectDescription", "");
            conditionDescription = ParserUtil.GetString(parser, "conditionDescription", "");
            stamp = ParserUtil.GetString(parser, "stampImage", "");

            drawIfOtherCards = ParserUtil.GetBoolean(parser, "drawIfOtherCards", drawIfOtherCards);
            drawIfEventsOccurred = ParserUtil.GetBoolean(parser, "drawIfEventsHappened", drawIfEventsOccurred);
            inDeckDuringTurnRange = ParserUtil.GetBoolean(parser, "inDeckDuringTurnRange", false);
            inDeckIfTIInRange = ParserUtil.GetBoolean(parser, "inDeckIfTIInRange", false);
            neverDrawRule = ParserUtil.GetBoolean(parser, "neverDrawRule", false);
            cannotBeBought = ParserUtil.GetBoolean(parser, "notBuyable", false);

            // A debug setting turns off forced play for every card loaded while it is on.
            if(SharedData.debugMode && SharedData.debugNoForcedCards)
            {
                playedUponDrawRule = false;
            }
            else
            {
                playedUponDrawRule = ParserUtil.GetBoolean(parser, "playedUponDrawRule", false);
            }

            redTitle = ParserUtil.GetBoolean(parser, "redTitle", false);
            revealedDrawRule = ParserUtil.GetBoolean(parser, "revealedDrawRule", false);
            autoCancellable = ParserUtil.GetBoolean(parser, "autoCancellable", false);

            forceDrawOnTurn = ParserUtil.GetBoolean(parser, "forceDrawOnTurn", false);
            // A forced-draw card ignores neverDrawRule and turn-range placement and cannot be
            // bought, whatever the data says.
            if (forceDrawOnTurn)
            {
                forcedDrawTurn = ParserUtil.GetInt32(parser, "forcedDrawTurn", 0);
                neverDrawRule = false;
                cannotBeBought = true;
                inDeckDuringTurnRange = false;
            }

            aiLatestPlayTurn = ParserUtil.GetInt32(parser, "aiLatestPlayTurn", 0);

            aiDiscardMode = EnumTypes.str2EnumType<CardAIDiscardMode>(ParserUtil.GetString(parser, "aiDiscardMode", ""), CardAIDiscardMode.Neutral);

            // Each range is read only when its flag is set, and a missing bound then becomes 0
            // rather than the constructor's wide default; the same holds for the turn range below.
            if (inDeckIfTIInRange)
            {
                minTI = ParserUtil.GetInt32(parser, "minTI", 0);
                maxTI = ParserUtil.GetInt32(parser, "maxTI", 0);
            }

            if (inDeckDuringTurnRange)
            {
                firstTurn = ParserUtil.GetInt32(parser, "firstTurn", 0);
                lastTurn = ParserUtil.GetInt32(parser, "lastTurn", 0);
            }

            // neededCards takes the list that createModelListFromDict returns, and UpdateIdModels
            // later swaps its entries for scenario cards; min and max counts are read only for the
            // InRange operator.
            if (drawIfOtherCards)
            {

                neededCards = Util.createModelListFromDict<Card>(parser, "neededCards", neededCards);
                neededCardsOp = EnumTypes.str2EnumType<ConditionOptionsOperator>(ParserUtil.GetString(parser, "neededCardsOp", ""), ConditionOptionsOperator.AllOptions);

                if(neededCardsOp == ConditionOptionsOperator.InRange)
                {
                    minCardsNeeded = ParserUtil.GetInt32(parser, "minCardsNeeded", 0);
                    maxCardsNeeded = ParserUtil.GetInt32(parser, "maxCardsNeeded", 0);
                }
            }

            if (drawIfEventsOccurred)
            {
                neededEvents = Util.createModelListFromDict<ScenarioEvent>(parser, "neededEvents", neededEvents);
                neededEventsOp = EnumTypes.str2EnumType<ConditionOptionsOperator>(ParserUtil.GetString(parser, "neededEventsOp", ""), ConditionOptionsOperator.AllOptions);
                if (neededEventsOp == ConditionOptionsOperator.InRange)
                {
                    minEventsNeeded = ParserUtil.GetInt32(parser, "minEventsNeeded", 0);
                    maxEventsNeeded = ParserUtil.GetInt32(parser, "maxEventsNeeded", 0);
                }
            }

            // Card Title
            titleXMax = ParserUtil.GetInt32(parser, "titleXMax", titleXMax);
            titleXMin = ParserUtil.GetInt32(parser, "titleXMin", titleXMin);
            titleYMax = ParserUtil.GetInt32(parser, "titleYMax", titleYMax);
            titleYMin = ParserUtil.GetInt32(parser, "titleYMin", titleYMin);

            // Card Description
            descXMax = ParserUtil.GetInt32(parser, "descXMax", descXMax);
            descXMin = ParserUtil.GetInt32(parser, "descXMin", descXMin);
            descYMax = ParserUtil.GetInt32(parser, "descYMax", descYMax);
            descYMin = ParserUtil.GetInt32(parser, "descYMin", descYMin);

            // Anonymization for Card Events
            anonCard = ParserUtil.GetBoolean(parser, "anonymizedCard", anonCard);
            // Anonymized text and picture are read only for a card flagged anonymized; otherwise
            // they keep their earlier values, which are empty on a new card.
            if (anonCard)
            {
                anonDesc = ParserUtil.GetString(parser, "anonymizedDescription", anonDesc);
                anonTitle = ParserUtil.GetString(parser, "anonymizedTitle", anonTitle);
                anonStamp = ParserUtil.GetString(parser, "anonymizedPicture", anonStamp);
            }
        }
        else
        {

            // From a save only these runtime flags change; the definition loaded earlier stays as
            // it was.
            canBeDrawn = ParserUtil.GetBoolean(parser, "canBeDrawn", canBeDrawn);
            isRemovedFromGame = ParserUtil.GetBoolean(parser, "removedFromGame", isRemovedFromGame);
        }

        return true;
    }

    /// <summary>
    /// Replaces each needed card and event with the object that sc.Cards or sc.Events returns for
    /// its id, so later checks work on the scenario's own objects; a null list is left alone.
    /// </summary>
    public override void UpdateIdModels(ScenarioController sc)
    {
        base.UpdateIdModels(sc);

        if(this.neededCards != null)
        {
            for (int i = 0; i < neededCards.Count; i++)
            {
                neededCards[i] = sc.Cards[neededCards[i].id];
            }
        }
        if (this.neededEvents != null)
        {
            for (int i = 0; i < neededEvents.Count; ++i)
            {
                neededEvents[i] = sc.Events[neededEvents[i].id];
            }
        }
    }
}
