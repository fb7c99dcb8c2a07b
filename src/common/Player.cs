using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;


    /// <summary>
    /// A participant in the game. Most score and card-limit values come from the attached nation
    /// side and fall back to defaults when none is set.
    /// </summary>
    public class Player : CoreModel
    {
        #region PUBLIC PROPERTIES 
        public NationSide nationSide { get; set; }

        public bool neutral
        {
            get
            {
                // A player with no nation side is never neutral.
                return (nationSide != null) ? nationSide.neutral : false;
            }
        }

        public int cardsInHandMaxCount 
        {
            get
            {
                // A player with no nation side gets the shared default hand limit.
                return (nationSide != null) ? nationSide.maxCardsInHand : SharedData.maxCardsInHandDefault; 
            }
        }

        public string matchIdentifier { get; set; }

        public PlayerType playerType { get; set; }

        public bool isComputer
        {
            get
            {
                return playerType == PlayerType.Computer;
            }
        }

        public bool isHuman
        {
            get
            {
                return playerType == PlayerType.Human;
            }
        }

        public bool playing { get; set; }

        public bool eliminated { get; private set; }

        public bool hasLost { get; private set; }

        public bool hasWon { get; private set; }

        public bool hasOutcome
        {
            get
            {
                return hasWon || hasLost;
            }
        }

        public AI_Mind aiMind { get; private set; }
        #endregion

        #region CONSTRUCTOR
        public Player() : this(Guid.NewGuid())
        { }
        #endregion

        /// <summary>
        /// The setter writes the base name. The getter prefers the side's display name and falls
        /// back to that name when the side has none.
        /// </summary>
        public string DisplayName { get => (nationSide != null) ? (nationSide.DisplayName ?? name) : name; private set => name = value; }

        public bool hasFOW { get => (nationSide != null) && (nationSide.fowType != FOWType.None); }

        public readonly CardDeck cardsInHand = new CardDeck();

        public readonly CardDeck deck = new CardDeck();

        public Player(Guid id) : base(id)
        {
            playerType = PlayerType.Human;
            // Gives every new player a distinct name built from its id, e.g. "Player_" followed by
            // the Guid text.
            DisplayName = string.Format("Player_{0}", id);
            playing = false;
            eliminated = false;
            hasLost = false;
            hasWon = false;
            nationSide = null;
            matchIdentifier = string.Empty;
        }

        public void initAI()
        {
            aiMind = new AI_Mind();
        }

        public int victoryPoints 
        {
            get 
            {
                // Reads 0 without a side, and writes are dropped. This means addVictoryPoints and
                // removeVictoryPoints do nothing for a player with no side.
                return (nationSide != null) ? nationSide.victoryPoints : 0; 
            } 
            
            set 
            {
                if (nationSide != null) 
                {  
                    nationSide.victoryPoints = value; 
                } 
            }
        }

        public int treasury 
        { 
            get
            { 
                // Reads 0 without a side, and writes are dropped, so addTreasury does nothing
                // until a side is set.
                return (nationSide != null) ? nationSide.treasury : 0; 
            }

            set 
            {
                if (nationSide != null) 
                { 
                    nationSide.treasury = value; 
                } 
            }
        }

        public BasicResources resources
        {
            get
            {
                // Returns a new BasicResources built from the side's resources. Returns null when
                // either the side or its resources are missing.
                return (nationSide != null) && (nationSide.resources != null) ? new BasicResources(nationSide.resources) : null;
            }
        }

        public bool hasPlayableCards
        {
            get
            {
                if (cardsInHand == null)
                {
                    return false;
                }
                return cardsInHand.hasPlayableCards;
            }
        }

        public bool hasPlayableCardWithEffect(GameEventEffectType effectType)
        {
            if (cardsInHand == null || !cardsInHand.hasPlayableCards)
            {
                return false;
            }
            return cardsInHand.withEffect(effectType).withPlayability(true).count > 0;
        }

        public bool hasCardWithEffect(GameEventEffectType effectType)
        {
            // This also returns false when the hand holds cards with the effect but none of them
            // are playable.
            if (cardsInHand == null || !cardsInHand.hasPlayableCards)
            {
                return false;
            }
            return cardsInHand.withEffect(effectType).count > 0;
        }

        public void addVictoryPoints(int vp) { victoryPoints += vp; }

        public void removeVictoryPoints(int vp) { victoryPoints -= vp; }

        public void addTreasury(int treasury) { this.treasury += treasury; }

        #region OWNERSHIP
        public bool owns(Region region)
        {
            if (region == null || nationSide == null) { return false; }

            // A region matches on the side itself. Structures, units and nations instead match
            // when their nation belongs to this side.
            return nationSide == region.nationSide;
        }

        public bool owns(Structure structure)
        {
            if (structure == null || nationSide == null) { return false; }

            return nationSide.contains(structure.Nation);
        }

        public bool owns(UnitStack units)
        {
            if (Util.isNullOrEmpty(units) || nationSide == null) { return false; }

            return nationSide.owns(units);
        }

        public bool owns(Unit unit)
        {
            if (unit == null || nationSide == null) { return false; }

            return nationSide.contains(unit.Nation);
        }

        public bool owns(Nation nation)
        {
            if (nation == null || nationSide == null) { return false; }

            return nationSide.contains(nation);
        }
        #endregion

        #region CARDS
        public void addCardInHand(Card card)
        {
            cardsInHand.addCard(card);
        }

        public void addCardsInHand(CardDeck cards)
        {
            if (cards == null) { return; }

            cardsInHand.addCards(cards);
        }

        public void addCardsInDeck(CardDeck cards)
        {
            if (cards == null) { return; }

            deck.addCards(cards);
        }

        /// <summary>
        /// Set valid deck cards for drawing.
        /// </summary>
        public void updateDeck(int currentTurn, int tensionIndex)
        {
            // Set which cards in deck are valid for drawing
            for (int idx = 0; idx < deck.count; idx++)
            {
                // The checks run in order, and the first failing one leaves canBeDrawn false and
                // moves to the next card.
                Card deckCard = deck[idx];

                // Set if card may be drawn by turn basis if draw is forced on this turn
                if (deckCard.forceDrawOnTurn && currentTurn != deckCard.forcedDrawTurn)
                {
                    // A card forced onto another turn is undrawable this turn, whatever its other
                    // conditions say.
                    deckCard.canBeDrawn = false;
                    continue;
                }

                // Set if card may be drawn only if user has digitally removed the card before
                if (deckCard.isRemovedFromGame)
                {
                    // This check comes before the reset below, so a removed card can never become
                    // drawable again.
                    deckCard.canBeDrawn = false;
                    continue;
                }

                // Start fresh loop to be sure all cards are drawn if other option checks are not set
                deckCard.canBeDrawn = true;

                // Set if card may be drawn by check the draw conditions set by other cards
                if (deckCard.drawIfOtherCards && deckCard.neededCards != null)
                {
                    // Count the number of conditions that are met when checking all of the needed cards that were met
                    int numOfSatisfiedConditions = 0;

                    // Loop through the needed cards in the card condition
                    for (int neededCardIndex = 0; neededCardIndex < deckCard.neededCards.Count; neededCardIndex++)
                    {
                        // Check the lastplay turn value again the needed card is valid
                        if (deckCard.neededCards[neededCardIndex].LastPlayTurn >= 0)
                        {
                            // A needed card counts as met when its LastPlayTurn is zero or above.
                            numOfSatisfiedConditions++;
                        }
                    }

                    // Examine the combination rules for determining draw eligibility
                    switch (deckCard.neededCardsOp)
                    {
                        case ConditionOptionsOperator.AllOptions:
                            {
                                // All the conditions must have been met
                                if (numOfSatisfiedConditions != deckCard.neededCards.Count)
                                {
                                    deckCard.canBeDrawn = false;
                                    // Inside the switch, continue applies to the enclosing for
                                    // loop. This skips the remaining checks for this card.
                                    continue;
                                }
                                break;
                            }
                        case ConditionOptionsOperator.AnyOption:
                            {
                                // Any of the conditions must have been met
                                if (numOfSatisfiedConditions == 0)
                                {
                                    deckCard.canBeDrawn = false;
                                    continue;
                                }
                                break;
                            }
                        case ConditionOptionsOperator.InRange:
                            {
                                // Only a range of condition satisfaction is allowed to count toward draw eligibility
                                if (numOfSatisfiedConditions < deckCard.minCardsNeeded || numOfSatisfiedConditions > deckCard.maxCardsNeeded)
                                {
                                    deckCard.canBeDrawn = false;
                                    continue;
                                }
                                break;
                            }
                        case ConditionOptionsOperator.NoneOption:
                            {
                                // None of the conditions must have been met
                                if (numOfSatisfiedConditions > 0)
                                {
                                    deckCard.canBeDrawn = false;
                                    continue;
                                }
                                break;
                            }
                        // An unrecognised operator leaves the card drawable.
                        default: break;
                    }
                }

                // Set if card may be drawn by check the draw conditions set by specific game events
                if (deckCard.drawIfEventsOccurred && deckCard.neededEvents != null)
                {
                    // Count the number of conditions that are met when checking all of the needed events that were met
                    int numOfSatisfiedConditions = 0;

                    // Loop through the needed events in the card condition
                    for (int neededEventIndex = 0; neededEventIndex < deckCard.neededEvents.Count; neededEventIndex++)
                    {
                        // Check the lastplay turn value again the needed card is valid
                        if (deckCard.neededEvents[neededEventIndex].LastPlayTurn >= 0)
                        {
                            // A needed event counts as met when its LastPlayTurn is zero or above.
                            numOfSatisfiedConditions++;
                        }
                    }

                    // Examine the combination rules for determining draw eligibility
                    switch (deckCard.neededEventsOp)
                    {
                        case ConditionOptionsOperator.AllOptions:
                            {
                                // All the conditions must have been met
                                if (numOfSatisfiedConditions != deckCard.neededEvents.Count)
                                {
                                    deckCard.canBeDrawn = false;
                                    continue;
                                }
                                break;
                            }
                        case ConditionOptionsOperator.AnyOption:
                            {
                                // Any of the conditions must have been met
                                if (numOfSatisfiedConditions == 0)
                                {
                                    deckCard.canBeDrawn = false;
                                    continue;
                                }
                                break;
                            }
                        case ConditionOptionsOperator.InRange:
                            {
                                // Only a range of condition satisfaction is allowed to count toward draw eligibility
                                if (numOfSatisfiedConditions < deckCard.minEventsNeeded || numOfSatisfiedConditions > deckCard.maxEventsNeeded)
                                {
                                    deckCard.canBeDrawn = false;
                                    continue;
                                }
                                break;
                            }
                        case ConditionOptionsOperator.NoneOption:
                            {
                                // None of the conditions must have been met
                                if (numOfSatisfiedConditions > 0)
                                {
                                    deckCard.canBeDrawn = false;
                                    continue;
                                }
                                break;
                            }
                        // An unrecognised operator leaves the card drawable.
                        default: break;
                    }

                }

                // Set if card may be drawn if current game turn is outside of range set for those cards
                if (deckCard.inDeckDuringTurnRange)
                {
                    // Check if the turn is out of the range, a last turn of zero means no end of range
                    if (currentTurn < deckCard.firstTurn || (deckCard.lastTurn != 0 && currentTurn > deckCard.lastTurn))
                    {
                        deckCard.canBeDrawn = false;
                        continue;
                    }
                }

                // Set if card may be drawn if current game tension index is outside of range set for those cards
                if (deckCard.inDeckIfTIInRange)
                {
                    int ti = tensionIndex;

                    // Check if the tension index is out of the range
                    if (ti < deckCard.minTI || ti > deckCard.maxTI)
                    {
                        deckCard.canBeDrawn = false;
                        continue;
                    }
                }
            }
        }

        /// <summary>
        /// Draws one card from the deck into the hand, or returns null when nothing qualifies.
        /// Forced-draw cards take priority over the normal scan.
        /// </summary>
        public Card drawCard(CardDeck drawPool, bool isPurchase)
        {
            Card drawnCard = null;

            // Reduce the deck to the ones only in the drawpool if possible
            CardDeck validDeck = new CardDeck(deck);
            // A null pool means the whole deck is eligible. The copy is only used for choosing,
            // and removal happens on the real deck.
            if (drawPool != null) { validDeck = validDeck.commonCards(drawPool); }

            // Deck must have cards to draw
            if (validDeck.count > 0)
            {
                // Check to draw any cards that are forced to draw first
                CardDeck forcedDrawDeck = validDeck.forcedDrawCards;
                if (forcedDrawDeck.count > 0)
                {
                    // This is picked at random among forced cards. The branch does not check
                    // canBeDrawn or canBePurchased.
                    int forcedRandomCardIndex = SystemUtil.randomRange(0, forcedDrawDeck.count - 1);
                    drawnCard = forcedDrawDeck[forcedRandomCardIndex];
                }

                // If no forced card was selected, use the normal drawing procedure
                if (drawnCard == null)
                {
                    // count is an offset from the end: 1 selects the last card. The scan moves
                    // toward index 0, where deactivateCard puts returned cards, so those are tried
                    // last.
                    int count = 1;
                    while (count <= validDeck.count)
                    {
                        Card deckCard = validDeck[validDeck.count - count];

                        // Only a card that can be drawn should be grabbed for play
                        if (deckCard.canBeDrawn)
                        {
                            // If card is just being purchased check the purchasable flag too
                            if (!isPurchase || deckCard.canBePurchased)
                            {
                                // The first available drawable card breaks the loop
                                drawnCard = deckCard;
                                break;
                            }
                        }

                        // Increment loop check
                        count++;
                    }
                }

                // Add dealt card to players hand
                if (drawnCard != null)
                {
                    // Mark the card as in inhand and available
                    cardsInHand.addCard(drawnCard);
                    // The card is moved, not copied: it leaves the deck and joins the hand.
                    deck.removeCard(drawnCard);
                    drawnCard.inHand = true;
                }
            }

            // Card is available
            return drawnCard;
        }

        public void drawCard(Card c)
        {
            // A manual draw is ignored unless the card is still in the deck and currently
            // drawable. The purchasable flag is not checked.
            if (c == null || !deck.contains(c) || !c.canBeDrawn)
            {
                return;
            }

            // Mark the card as in inhand and available
            cardsInHand.addCard(c);
            deck.removeCard(c);
            c.inHand = true;
        }

        public void removeCardInHand(Card card)
        {
            cardsInHand.removeCard(card);
        }

        public int cardsInHandCount
        {
            get
            {
                return cardsInHand.count;
            }
        }

        public int totalCardsInDeckCount
        {
            get
            {
                return deck.count;
            }
        }

        public int numCardsToDiscard(bool allowExtraCardsAfterPurchase, GamePhaseType currentPhase)
        {
            // Returns 0 outside the draw-card phase when extra cards after a purchase are allowed.
            if (allowExtraCardsAfterPurchase && currentPhase != GamePhaseType.DrawCard) { return 0; }

            // Tutorial cards do not count. The result is negative when the hand is under the
            // limit, e.g. 3 cards with a limit of 5 gives -2.
            return cardsInHand.withoutTutorial().count - cardsInHandMaxCount;
        }

        public void playCard(Card card)
        {
            if (card == null)
            {
                return;
            }

            // Check if the card is in the hand
            if (cardsInHand.contains(card))
            {
                // A card not in the hand is ignored.
                removeCardInHand(card);
            }
        }

        public void deactivateCard(Card card, bool removeFromGame)
        {
            // Entry validation
            if (card == null || nationSide != card.Side || !card.IsActive)
            {
                return;
            }

            // If card is not to be removed from game, add it back to the deck
            if (!removeFromGame)
            {
                // Index 0 is the bottom, which drawCard's scan reaches last.
                deck.addCard(card, 0); // Put the card at the bottom of the deck
                return;
            }

            // For card removal, just set the model instance flag
            card.isRemovedFromGame = true;
        }

        #endregion        

        #region Player Response States
        public void reset()
        {
            eliminated = false;
            hasLost = false;
            hasWon = false;
            playing = false;
        }

        public void eliminate()
        {
            eliminated = true;
            // Elimination always counts as a loss.
            hasLost = true;
            hasWon = false;
        }

        public void setLost()
        {
            hasLost = true;
            hasWon = false;
        }

        public void setWon()
        {
            hasWon = true;
            hasLost = false;
        }

        public void resetWinState()
        {
            // Only clears the win. An existing loss is kept.
            hasWon = false;
        }
        #endregion        

        #region Logging        
        public string log()
        {
            // Init string builder value
            StringBuilder log = new StringBuilder();

            // Build out log
            log.AppendFormat("\nID ................................ {0}", id.ToString());
            // Requires a nation side, because it is read here without a null check.
            log.AppendFormat("\nNationSide ........................ {0}", nationSide.DisplayName.str());
            log.AppendFormat("\nCards In Hand Count ............... {0}", cardsInHandCount);
            log.AppendFormat("\nCards In Hand Max Count ........... {0}", cardsInHandMaxCount);
            log.AppendFormat("\nDrawable Cards In Deck Count ...... {0}", deck.drawableCount);
            log.AppendFormat("\nPurchasable Cards In Deck Count ... {0}", deck.purchasableCount);
            log.AppendFormat("\nEliminated ........................ {0}", eliminated);
            log.AppendFormat("\nHas Lost .......................... {0}", hasLost);
            log.AppendFormat("\nHas Playable Cards ................ {0}", hasPlayableCards);
            log.AppendFormat("\nHas Won ........................... {0}", hasWon);
            log.AppendFormat("\nName .............................. {0}", DisplayName);
            log.AppendFormat("\nPlayer Type ....................... {0}", playerType.ToString());
            log.AppendFormat("\nPlaying ........................... {0}", playing);
            log.AppendFormat("\nTotal Cards In Deck Count ......... {0}", totalCardsInDeckCount);
            log.AppendFormat("\nTreasury .......................... {0}", treasury);
            log.AppendFormat("\nVictory Points .................... {0}", victoryPoints);
            log.AppendFormat("\nMatch identifier .................. {0}", matchIdentifier);

            // All done
            return log.ToString();
        }
        #endregion

        #region Data load save loadout
        public override Dictionary<string, object> toDictionary()
        {
            // Init dict
            Dictionary<string, object> dict = base.toDictionary();

            // Add serialization fields
            dict["nationSideId"] = nationSide.id.ToString();
            dict["playerType"] = playerType.enumType2Int();

            // These flags are only written when true. A missing key on load means false for a new
            // player.
            if (eliminated) { dict["eliminated"] = eliminated; }
            if (hasLost) { dict["hasLost"] = hasLost; }
            if (hasWon) { dict["hasWon"] = hasWon; }
            if (playing) { dict["playing"] = playing; }
            // This is stored under a different key from the property name, and fromDictionary
            // reads the same key.
            if (!TextUtil.isNullOrEmpty(matchIdentifier)) { dict["playerMatchIdentifier"] = matchIdentifier; }

            // Return dict with added data
            return dict;
        }

        public override bool fromDictionary(Dictionary<string, object> parser, bool fromSave)
        {
            if (parser is null)
            {
                return false;
            }

           // The base result is not checked, so loading carries on whatever it returns.
           base.fromDictionary(parser, fromSave);

            // This is a fresh NationSide built from the stored id alone, not an existing instance.
            nationSide = new NationSide(
                ParserUtil.GetGuid(parser, "nationSideId", new Guid())
            );

            // The player type is stored as its integer value and converted back to the enum here.
            playerType = ParserUtil.GetInt32(parser, "playerType", playerType.enumType2Int()).int2EnumType<PlayerType>();
            eliminated = ParserUtil.GetBoolean(parser, "eliminated", eliminated);
            hasLost = ParserUtil.GetBoolean(parser, "hasLost", hasLost);
            hasWon = ParserUtil.GetBoolean(parser, "hasWon", hasWon);
            // Unlike the other flags, playing falls back to false rather than its current value.
            playing = ParserUtil.GetBoolean(parser, "playing", false);
            matchIdentifier = ParserUtil.GetString(parser, "playerMatchIdentifier", matchIdentifier);

            return true;
        }
        #endregion
    }
