/*
 * Holds a scenario's whole card collection in one CardDeck and answers queries over it: lookups by
 * index, id or effect, filtered decks by side, turn, phase or activation state, and built starting
 * hands and draw decks. During play it re-checks active cards and deactivates the ones that fail
 * through the owning Player and GameEventActivator. It also recomputes which hand cards are
 * playable. Phase and turn changes reach each card only after init gets a non-null
 * ScenarioController. fromDictionary merges saved card data and advances the play-order counter
 * used by nextPlayOrder; updateIdModels then lets each card resolve its id references.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Linq;

public class CardController : CoreController
{
    /// <summary>
    /// Last value handed out by nextPlayOrder; fromDictionary raises it to the highest
    /// LastActivationOrder it reads, so new activations sort after loaded ones.
    /// </summary>
    private int playOrder = 0;

    protected CardDeck cards
    {
        get;
        set;
    }

    /// <summary>
    /// Kept apart from cards: addToRecentlyActive adds to it without duplicates and only
    /// clearRecentlyActive empties it, so reset leaves it untouched.
    /// </summary>
    public CardDeck recentlyActiveCards
    {
        get;
        protected set;
    }


    public CardController() : base()
    {
        this.cards = new CardDeck();
        this.recentlyActiveCards = new CardDeck();
    }

    /// <summary>
    /// Subscribes onPhaseChanged and onTurnChanged to the scenario's events; with a null sc only
    /// the base initialisation runs and cards never hear of phase or turn changes.
    /// </summary>
    public override void init(ScenarioController sc)
    {
        base.init(sc);
        if (sc != null)
        {
            sc.OnCurrentPhaseChangedEvent += onPhaseChanged;
            sc.OnTurnChangedEvent += onTurnChanged;
        }
    }

    public int count
    {
        get
        {
            return cards.count;
        }
    }

    public List<Card> toList
    {
        get
        {
            return cards.ToList();
        }
    }


    public CardDeck toDeck
    {
        get
        {
            return new CardDeck(cards);
        }
    }


    public Card[] toArray
    {
        get
        {
            return cards.ToArray();
        }
    }


    public bool contains(Card card)
    {
        return cards.contains(card);
    }


    /// <summary>
    /// Out-of-range indexes, including any index on an empty collection, give null instead of
    /// throwing.
    /// </summary>
    public Card this[int index]
    {
        get
        {
            if (index < 0 || index >= this.count)
            {
                return null;
            }
            return cards[index];
        }
    }

    /// <summary>
    /// Linear scan by id; the first match in collection order wins and an unknown id gives null.
    /// </summary>
    public Card this[Guid cardId]
    {
        get
        {
            for (int i = 0, n = this.count; i < n; i++)
            {
                if (cards[i].id == cardId)
                {
                    return cards[i];
                }
            }
            return null;
        }
    }

    /// <summary>
    /// Matches the given effect object with List.Contains, checking AltEffects before MainEffects;
    /// a null effect gives null at once.
    /// </summary>
    public Card cardWithEffect(GameEventEffect effect)
    {
        if (effect == null)
        {
            return null;
        }

        for (int i = 0, n = this.count; i < n; i++)
        {
            if (cards[i].AltEffects.Contains(effect) || cards[i].MainEffects.Contains(effect))
            {
                return cards[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Returns the first card, in collection order, that owns an effect with this id, searching
    /// MainEffects before AltEffects; the effect comes back through the out parameter, which is
    /// null when nothing matches. Null cards, null effect lists and null entries are skipped.
    /// </summary>
    public Card cardWithEffectId(Guid id, out GameEventEffect effect)
    {

        for (int i = 0; i < this.cards.count; i++)
        {
            Card card = this[i];
            if (card != null)
            {
                if (card.MainEffects != null)
                {
                    for (int j = 0; j < card.MainEffects.Count; j++)
                    {
                        GameEventEffect eff = card.MainEffects[j];
                        if (eff != null && eff.id == id)
                        {
                            effect = eff;
                            return card;
                        }
                    }
                }
                if (card.AltEffects != null)
                {
                    for (int j = 0; j < card.AltEffects.Count; j++)
                    {
                        GameEventEffect eff = card.AltEffects[j];
                        if (eff != null && eff.id == id)
                        {
                            effect = eff;
                            return card;
                        }
                    }
                }
            }
        }

        effect = null;
        return null;
    }

    /// <summary>
    /// Same search as cardWithEffectId, returning only the effect.
    /// </summary>
    public GameEventEffect cardEffectWithId(Guid id)
    {

        for (int i = 0; i < this.cards.count; i++)
        {
            Card card = this[i];
            if (card != null)
            {
                if (card.MainEffects != null)
                {
                    for (int j = 0; j < card.MainEffects.Count; j++)
                    {
                        GameEventEffect eff = card.MainEffects[j];
                        if (eff != null && eff.id == id)
                        {
                            return eff;
                        }
                    }
                }
                if (card.AltEffects != null)
                {
                    for (int j = 0; j < card.AltEffects.Count; j++)
                    {
                        GameEventEffect eff = card.AltEffects[j];
                        if (eff != null && eff.id == id)
                        {
                            return eff;
                        }
                    }
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Built fresh on every read from the non-null active cards, sorted ascending by
    /// LastActivationOrder so index 0 is the earliest activated. Example: orders 7, 2, 5 come out
    /// as 2, 5, 7.
    /// </summary>
    public CardDeck activeCards
    {
        get
        {
            List<Card> activeCards = new List<Card>();
            if (cards != null)
            {
                for (int i = 0; i < cards.count; i++)
                {
                    Card card = cards[i];
                    if (card != null && card.IsActive)
                    {
                        activeCards.Add(card);
                    }
                }
            }
            activeCards.Sort(delegate (Card c1, Card c2) { return c1.LastActivationOrder.CompareTo(c2.LastActivationOrder); });
            return new CardDeck(activeCards);
        }
    }

    /// <summary>
    /// Gives false when the side has no cards; otherwise true only when each non-null card has
    /// PlayCounter of at least numberOfTimes. Example: with numberOfTimes 2, counters 2 and 3 give
    /// true, while 2 and 1 give false.
    /// </summary>
    public bool allCardsPlayedForSide(NationSide side, int numberOfTimes)
    {

        CardDeck sideCards = cardsFor(side);
        if (Util.isNullOrEmpty(sideCards))
        {
            return false;
        }

        for (int i = 0; i < sideCards.count; i++)
        {
            Card card = sideCards[i];
            if (card != null && card.PlayCounter < numberOfTimes)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Re-checks every active card with StaysActive. Cards that fail are returned in
    /// deactivatedCards and, when their side has a Player, are deactivated there and in
    /// GameEventActivator. Cards that stay and still have effects to apply go to
    /// cardsWithNewEffects.
    /// </summary>
    public void updateActiveCards(ScenarioController sc, BattleController bc, out CardDeck cardsWithNewEffects, out CardDeck deactivatedCards)
    {
        cardsWithNewEffects = new CardDeck();
        deactivatedCards = new CardDeck();

        List<GameEventEffect> effectsToDeactivate = null;
        List<GameEventEffect> effectsToTest = null;

        // activeCards is rebuilt on each access; walking from the top index down visits the most
        // recently activated cards first.
        for (int i = activeCards.count - 1; i >= 0; i--)
        {
            Card card = activeCards[i];
            if (card != null && card.IsActive)
            {
                // Both effect lists start null and are passed by ref so StaysActive can create and
                // fill them; they collect results from every card and are handed to
                // GameEventActivator after the loop.
                if (!card.StaysActive(sc, bc, ref effectsToDeactivate, ref effectsToTest))
                {
                    deactivatedCards.addCard(card);
                    Player p = sc.Players.with(card.Side);
                    // A card already flagged removed counts as leaving the game, and so does a
                    // card with the one-shot discard mode.
                    bool removedFromGame = card.isRemovedFromGame || card.discardMode == CardDiscardMode.DiscOneShot;
                    // A card whose side has no Player is still reported as deactivated, but
                    // nothing is called on it.
                    if (p != null)
                    {
                        p.deactivateCard(card, removedFromGame);
                        MonoSingleton<GameEventActivator>.Instance.DeactivateEvent(card);
                    }
                }
                else if (card.HasEffectsToApply(sc, bc))
                {
                    cardsWithNewEffects.addCard(card);
                }
            }
        }
        MonoSingleton<GameEventActivator>.Instance.AddEffectsToDeactivate(effectsToDeactivate);
        MonoSingleton<GameEventActivator>.Instance.AddEffectsToTest(effectsToTest);
    }

    /// <summary>
    /// Phase-change counterpart of updateActiveCards that tests only the given cards with
    /// staysActiveOnNextPhase and returns those it deactivated; a null inCards gives an empty deck.
    /// </summary>
    public CardDeck updateActiveCardsForNextPhase(CardDeck inCards, ScenarioController sc, BattleController bc)
    {
        CardDeck deactivatedCards = new CardDeck();

        if (inCards == null)
        {
            return deactivatedCards;
        }

        List<GameEventEffect> effectsToDeactivate = null;

        for (int i = 0; i < inCards.count; i++)
        {
            Card card = inCards[i];
            if (card != null && card.IsActive && !card.staysActiveOnNextPhase(sc, bc, ref effectsToDeactivate))
            {
                deactivatedCards.addCard(card);
                Player p = sc.Players.with(card.Side);
                bool removedFromGame = card.isRemovedFromGame || card.discardMode == CardDiscardMode.DiscOneShot;
                if (p != null)
                {
                    p.deactivateCard(card, removedFromGame);
                    MonoSingleton<GameEventActivator>.Instance.DeactivateEvent(card);
                }
            }
        }
        MonoSingleton<GameEventActivator>.Instance.AddEffectsToDeactivate(effectsToDeactivate);
        return deactivatedCards;
    }

    /// <summary>
    /// Ignores null and cards that contains already reports, so each card is held once.
    /// </summary>
    public void addCard(Card card)
    {
        if (card == null || this.cards.contains(card))
        {
            return;
        }
        this.cards.addCard(card);
    }

    public void removeCard(Card card)
    {
        if (cards != null)
        {
            cards.removeCard(card);
        }
    }

    /// <summary>
    /// Empties only the main collection; playOrder and recentlyActiveCards are kept.
    /// </summary>
    public override void reset()
    {
        this.cards.clear();
    }

    public void clearRecentlyActive()
    {
        this.recentlyActiveCards.clear();
    }

    public void addToRecentlyActive(Card c)
    {
        if (c != null && !this.recentlyActiveCards.contains(c))
        {
            this.recentlyActiveCards.addCard(c);
        }
    }

    /// <summary>
    /// Collects the side's cards last played on this turn and phase whose IsActive equals active;
    /// with justPlayed set, only active cards with JustPlayed are kept. A null side or collection
    /// gives null rather than an empty deck.
    /// </summary>
    public CardDeck cardsPlayed(NationSide side, int turn, GamePhaseType phaseType, bool active, bool justPlayed = false)
    {
        if (side == null || cards == null)
        {
            return null;
        }
        CardDeck pCards = new CardDeck();
        Card card;

        // justPlayed needs IsActive to be true, so a request for inactive just-played cards can
        // only be empty and the scan is skipped.
        if (!active && justPlayed)
        {
            return pCards;
        }

        for (int i = 0; i < this.cards.count; i++)
        {
            card = this.cards[i];
            if (card.Side == side && card.LastPlayTurn == turn && card.PhaseLastPlayed == phaseType && card.IsActive == active)
            {
                if (!justPlayed || (card.IsActive && card.JustPlayed))
                {
                    pCards.addCard(card);
                }
            }
        }
        return pCards;
    }

    /// <summary>
    /// PlayTurns and PlayTurnsCurrentPlayer are read as parallel lists up to the shorter one. A
    /// card matches when one pair holds this turn and this player, and break keeps it from being
    /// added twice.
    /// </summary>
    public CardDeck cardsPlayed(int turn, Player currentPlayer) // used for moving ones for specific turn
    {
        if (currentPlayer == null)
        {
            return null;
        }
        CardDeck pCards = new CardDeck();
        Card card;

        for (int i = 0; i < this.cards.count; i++)
        {
            card = this.cards[i];
            if (card != null && card.PlayTurns != null && card.PlayTurnsCurrentPlayer != null)
            {
                for (int j = 0; j < card.PlayTurns.Count && j < card.PlayTurnsCurrentPlayer.Count; j++)
                {
                    if (card.PlayTurns[j] == turn && card.PlayTurnsCurrentPlayer[j] == currentPlayer)
                    {
                        pCards.addCard(card);
                        break;
                    }
                }
            }
        }
        return pCards;
    }

    protected void onPhaseChanged()
    {
        for (int i = 0, n = this.count; i < n; i++)
        {
            this[i].OnPhaseChanged();
        }
    }

    protected void onTurnChanged()
    {
        for (int i = 0, n = this.count; i < n; i++)
        {
            this[i].OnTurnChanged();
        }
    }

    /// <summary>
    /// Returns a new deck of this side's cards in collection order; null only when the collection
    /// itself is null.
    /// </summary>
    public CardDeck cardsFor(NationSide nationSide)
    {

        if (cards == null)
        {
            return null;
        }
        CardDeck cardsForNation = new CardDeck();
        for (int i = 0, n = this.count; i < n; i++)
        {
            if (cards[i].Side == nationSide)
            {
                cardsForNation.addCard(cards[i]);
            }
        }
        return cardsForNation;
    }

    /// <summary>
    /// Increments before returning, so a fresh controller returns 1 first, and a loaded one returns
    /// one past the highest LastActivationOrder it read.
    /// </summary>
    public int nextPlayOrder()
    {
        playOrder = playOrder + 1;
        return playOrder;
    }

    /// <summary>
    /// Starting hand for the side: cards in hand that are neither removed from the game nor active.
    /// </summary>
    public CardDeck initialCardsFor(NationSide nationSide)
    {
        if (this.cards == null)
        {
            return null;
        }
        CardDeck initialCards = new CardDeck();
        for (int i = 0; i < count; i++)
        {
            Card card = this.cards[i];
            if (card.Side == nationSide && card.inHand && !card.isRemovedFromGame && !card.IsActive)
            {
                initialCards.addCard(card);
            }
        }
        return initialCards;
    }

    /// <summary>
    /// Builds the side's draw deck from its inDeck cards, keeping each initialDeckPosition where it
    /// can and placing the rest at random.
    /// </summary>
    public CardDeck initialDeckFor(NationSide nationSide)
    {

        if (cards == null)
        {
            return null;
        }
        CardDeck unsortedDeck = new CardDeck();
        for (int i = 0; i < this.count; i++)
        {
            Card card = this.cards[i];
            if (card.Side == nationSide && card.inDeck)
            {
                unsortedDeck.addCard(card);
            }
        }

        int n = unsortedDeck.count;
        Card[] deck = new Card[n];
        CardDeck cardsWithoutPosition = new CardDeck();
        // Sort all cards which have a predefined deck position
        // Cards with the same deck position or out of bounds will be placed in the randomPositionDeck randomly afterwards
        for (int i = 0; i < n; i++)
        {
            Card card = unsortedDeck[i];
            int deckPos = card.initialDeckPosition; // Index is from top (position 1) to bottom (position n)
            // Position p lands at array index n - p, so the top card (position 1) is the last
            // element. Example with n = 5: position 1 goes to index 4 and position 5 to index 0; a
            // second card asking for position 1, or a card with 0 or 6, goes to
            // cardsWithoutPosition.
            if (deckPos > 0 && deckPos <= n && deck[n - deckPos] == null)
            {
                deck[n - deckPos] = card;
            }
            else
            {
                cardsWithoutPosition.addCard(card);
            }
        }

        // Each card either filled one slot or joined cardsWithoutPosition, so the number of empty
        // slots equals that list's count. Each empty slot takes a random card, which is then
        // removed from the list.
        for (int i = 0; i < n; i++)
        {
            if (deck[i] == null)
            {
                int pos = SystemUtil.randomRange(0, cardsWithoutPosition.count - 1);
                Card randomcard = cardsWithoutPosition[pos];
                deck[i] = randomcard;
                cardsWithoutPosition.removeCard(randomcard);
            }
        }
        return new CardDeck(deck.ToList());
    }

    /// <summary>
    /// Recomputes IsPlayable for each card in the player's hand for this phase. Returns true if any
    /// card is playable and stores that result on the Phase as hasPlayableCards. A null sc or
    /// player, phase None or a null hand give false without touching the Phase.
    /// </summary>
    public bool updatePlayableCards(Player player, ScenarioController sc, BattleController bc, GamePhaseType phaseType)
    {

        if (sc == null || player == null || phaseType == GamePhaseType.None)
        {
            return false;
        }
        bool ret = false;
        BattleController battleController = null;
        // Only the battle phase gets a BattleController: bc when given, otherwise one that
        // TryCreateBattleController builds from the last battle region and assaulted fortress. In
        // other phases null is passed on even when bc is given.
        if (phaseType == GamePhaseType.Battle)
        {
            if (bc == null)
            {
                BattleController.TryCreateBattleController(sc.Regions.lastBattleRegion, GM.currentSide, out battleController, sc.Regions.lastAssaultedFortress);
            }
            else
            {
                battleController = bc;
            }

        }

        // Under the ForbidCardPlay modifier, every hand card is set unplayable except those with
        // playedUponDrawRule, which are still evaluated normally.
        bool forbidCardPlay = false;
        if (player.nationSide.GetModifiers().hasEffect(ModificatorEffectType.ForbidCardPlay))
        {
            forbidCardPlay = true;
        }
        CardDeck pCards = player.cardsInHand;
        if (pCards == null)
        {
            return false;
        }
        for (int i = 0; i < pCards.count; i++)
        {
            Card c = pCards[i];
            if (forbidCardPlay && !c.playedUponDrawRule)
            {
                c.SetPlayableState(false);
            }
            else if (c.UpdatePlayableState(sc, battleController, phaseType, true))
            {
                ret = true;
            }
        }

        Phase phase = sc.Phases.getPhase(phaseType);
        if (phase != null)
        {
            phase.hasPlayableCards = ret;
        }
        return ret;
    }

    /// <summary>
    /// Reads IsPlayable as last computed, for example by updatePlayableCards, and returns true when
    /// the current player holds a playable card with playedUponDrawRule.
    /// </summary>
    public bool hasForcedPlayCards(ScenarioController sc)
    {
        if (sc == null)
        {
            return false;
        }
        CardDeck hand = sc.Players.current.cardsInHand;

        if (hand == null)
        {
            return false;
        }

        for (int i = 0; i < hand.count; i++)
        {
            Card c = hand[i];
            if (c.IsPlayable && c.playedUponDrawRule)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Searches every other player's hand for playable cards that carry a CancelCardsEffect which
    /// lists card and can be applied now, then picks one at random; null when none qualify. The
    /// UpdatePlayableState call also refreshes those cards' playable state. A card with several
    /// matching effects is added once per effect, so it is more likely to be picked.
    /// </summary>
    public Card getCancellingCard(Player player, Card card, BattleController battleController)
    {
        PlayerController Players = GM.players;
        ScenarioController curScenario = GM.sc;

        if (card == null || player == null)
        {
            return null;
        }

        List<Card> possibleCancellingCards = new List<Card>();

        for (int i = 0; i < Players.count; i++)
        {
            Player currentPlayer = Players[i];

            if (currentPlayer != player)
            {
                CardDeck pCards = currentPlayer.cardsInHand;
                for (int j = 0; j < pCards.count; j++)
                {
                    Card c = pCards[j];
                    if (c.UpdatePlayableState(GM.sc, battleController, true))
                    {
                        List<GameEventEffect> effects = c.GetEffectsToApply();
                        if (effects != null)
                        {
                            for (int k = 0; k < effects.Count; k++)
                            {
                                CancelCardsEffect ccEffect = effects[k] as CancelCardsEffect;
                                if (ccEffect != null && ccEffect.canceledCards != null && ccEffect.canceledCards.Contains(card) && ccEffect.canBeApplied(curScenario, battleController, GameEventEffectTargetType.None, false, false))
                                {
                                    possibleCancellingCards.Add(c);
                                }
                            }
                        }
                    }
                }
            }
        }

        if (possibleCancellingCards.Count == 0)
        {
            return null;
        }

        // return a random card which can cancel it
        int index = SystemUtil.randomRange(0, possibleCancellingCards.Count - 1);
        return possibleCancellingCards[index];
    }

    /// <summary>
    /// Writes each card's own dictionary under the key cards, in collection order; fromDictionary
    /// reads the same key.
    /// </summary>
    public override Dictionary<string, object> toDictionary()
    {
        Dictionary<string, object> retDict = new Dictionary<string, object>();

        List<object> scenEventArray = new List<object>();
        for (int i = 0, n = this.count; i < n; i++)
        {
            scenEventArray.Add(this.cards[i].toDictionary());
        }
        retDict["cards"] = scenEventArray;
        scenEventArray = null;
        return retDict;
    }

    /// <summary>
    /// Merges a cards list into the collection. Entries with an empty id are skipped and known ids
    /// update the existing card. Unknown ids are parsed but added only when not loading a save. A
    /// null parser or a missing cards key gives false.
    /// </summary>
    public override bool fromDictionary(Dictionary<string, object> parser, bool fromSave)
    {
        if (parser == null)
        {
            return false;
        }

        List<object> scenEventArray;
        if (parser.ContainsKey("cards"))
        {
            scenEventArray = parser["cards"] as List<object>;
        }
        else
        {
            return false;
        }
        foreach (Dictionary<string, object> cardDict in scenEventArray)
        {
            Guid id = CoreModel.idFromDictionary(cardDict);
            if (id == Guid.Empty)
            {
                continue;
            }
            Card c = this[id];
            bool addCard = (c == null);
            if (addCard)
            {
                c = new Card(id);
            }
            c.fromDictionary(cardDict, fromSave);
            if (addCard)
            {
                // When loading a save, a card not already in the collection is parsed and then
                // dropped, and playOrder is not raised for it.
                if (fromSave)
                {
                    continue;
                }
                this.addCard(c);
            }

            // Keeps nextPlayOrder ahead of every loaded card: if playOrder was lower and cards
            // with orders 3 and 8 are loaded, the next call returns 9.
            if (c.LastActivationOrder > playOrder)
            {
                playOrder = c.LastActivationOrder;
            }
        }
        scenEventArray = null;
        return true;
    }

    /// <summary>
    /// Lets each card swap its id-only references for scenario objects; fromSave is not used here.
    /// </summary>
    public override void updateIdModels(ScenarioController sc, bool fromSave)
    {
        for (int i = 0, n = this.count; i < n; i++)
        {
            this[i].UpdateIdModels(sc);
        }
    }
}
