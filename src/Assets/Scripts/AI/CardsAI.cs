/*
 * Picks which cards an AI player plays, draws and discards, and which targets a played card then
 * selects. A session starts with initSession, which stores the phase and battle controller and
 * empties playedCards. Each later select call chooses from the hand and records the chosen card in
 * playedCards; that count lowers the odds of further plays in the same phase and caps sieges at
 * two. Play choices go from forced cards, to any card near the top play priority, to a phase rule
 * that mostly rolls against a percentage. Cards requested through mindRequestCardToPlay are played
 * first by the common rule and steer the later unit, region and stack selections.
 */
using System;
using System.Collections.Generic;

public class CardsAI 
{
	// ==============================
	// Constants
	// ==============================

	private const int CARD_CONDITION_PLAY_PRIORITY_BONUS = 10;
	/// <summary>
	/// Added to discard priority for each card condition other than a turn limit, while the
	/// play-side bonus above adds 10 for every condition of any kind.
	/// </summary>
	private const int CARD_CONDITION_DISCARD_PRIORITY_BONUS = 100;

	/// <summary>
	/// Scales both maxima into thresholds: 100 × 0.9 = 90 for play priority and 10000 × 0.9 = 9000
	/// for discard priority.
	/// </summary>
	private const float PRIORITY_THRESHOLD_TOLERANCE = 0.9f;

	/// <summary>
	/// Also the numerator of the turn-urgency bonus, so a card due in apt turns gains 100 / apt.
	/// </summary>
	private const int MAX_PLAY_PRIORITY = 100;
	/// <summary>
	/// Returned for cards that should surely go, which with the 0.9 tolerance always counts as a
	/// sure discard.
	/// </summary>
	private const int MAX_DISCARD_PRIORITY = 10000;

	private const int POSITIVE_VALENCE_DISCARD_PRIORITY_BONUS = -1000;
	private const int RETREAT_STRENGTH_RATIO = 3;
	private const int RETREAT_STRENGTH_MORAL_MULTIPLICATOR = 10;

	/// <summary>
	/// Turns the chosen card's play priority into extra percentage points; 60 × 0.33 = 19.8
	/// truncates to +19.
	/// </summary>
	private const float	PRIORITY_TO_PROBA_RATIO = 0.33f;


	// ==============================
	// Fields
	// ==============================

	private Phase currentPhase;

	/// <summary>
	/// Owner of the hand; the public calls return null when it is unset, as after the parameterless
	/// constructor.
	/// </summary>
	private Player cardPlayer;
	/// <summary>
	/// Cards chosen during the current session; its count lowers later play odds, and the select
	/// methods read it to find targets requested for those cards.
	/// </summary>
	private CardDeck playedCards;

	/// <summary>
	/// Set per session; battle decisions return null without it.
	/// </summary>
	private BattleController battleCtrl;

	private ScenarioController scenCtrl;

	/// <summary>
	/// Maps a card the AI mind wants played to its target stack; an entry is removed once a
	/// matching selectable item is chosen for that card.
	/// </summary>
	protected Dictionary<Card, UnitStack> mindRequests;

	private CardsAIParameters parameters;


	// ==============================
	// Properties
	// ==============================

	private GamePhaseType currentPhaseType 
	{
		// Reports GamePhaseType.None before any session, so the phase-keyed parameter lookups find
		// no entry.
		get { 
			if (currentPhase == null) {
				return GamePhaseType.None;
			}

			return currentPhase.type; 
		}
	}

	// ==============================
	// Setup
	// ==============================

	public CardsAI (Player p, ScenarioController sc) : this()
	{
		// The parameterless constructor runs first, so the defaults exist before this instance
		// registers with the player's AI mind, which needs p to be non-null.
		cardPlayer = p;
		scenCtrl = sc;

		cardPlayer.aiMind.registerCardsAI (this);
	}

	public CardsAI ()
	{
		currentPhase = null;

		cardPlayer = null;
		playedCards = new CardDeck();

		battleCtrl = null;
		scenCtrl = null;

		mindRequests = new Dictionary<Card, UnitStack> ();

		parameters = new CardsAIParameters ();
		// Six unit-count brackets, giving the 6 × 6 table below.
		parameters.battlePlayProbabilitiesSize = 6;

		// Percent chance to play a battle card: the row is the opponent's bracket and the column
		// the own side's, so 4 enemy units against 8 own units reads row 1, column 3, giving 45.
		parameters.battlePlayProbabilities = new int[,]
		{
			{ 20, 35, 30, 25, 20, 15 },
			{ 25, 65, 55, 45, 35, 25 },
			{ 25, 55, 95, 75, 55, 35 },
			{ 20, 45, 75, 95, 75, 65 },
			{ 20, 35, 65, 75, 100, 95 },
			{ 15, 20, 25, 65, 85, 100 }
		};

		// Unit-count brackets, in order, for the table's rows and columns;
		// getBattleProbabilityIndice returns the position of the first bracket holding a count.
		parameters.battlePlayProbabilitiesIndices = new List<IntRange>
		{
			new IntRange(1, 2),
			new IntRange(3, 4),
			new IntRange(5, 6),
			new IntRange(7, 10),
			new IntRange(11, 15),
			new IntRange(16, int.MaxValue)
		};

		// Starting percent chance for the first card in each non-battle phase; Battle has no entry
		// because it uses the table above.
		parameters.firstCardPlayProba = new Dictionary<GamePhaseType, int>
		{
			{GamePhaseType.DrawCard, 67},
			{GamePhaseType.Reinforcements, 67},
			{GamePhaseType.Income, 67},
			{GamePhaseType.Maintenance, 67},
			{GamePhaseType.Purchase, 67},
			{GamePhaseType.Supply, 67},
			{GamePhaseType.AerialMovement, 67},
			{GamePhaseType.NavalMovement, 67},
			{GamePhaseType.LandMovement, 67},
			{GamePhaseType.Siege, 67},
			{GamePhaseType.AerialBackMovement, 67},
			{GamePhaseType.AerialDefenseMovement, 67},
			{GamePhaseType.UnitDelivery, 67},
			{GamePhaseType.EndTurn, 67}
		};

		// Percentage points taken off per card already played this session, Battle included.
		parameters.extraCardProbaDrop = new Dictionary<GamePhaseType, int>
		{
			{GamePhaseType.DrawCard, 10},
			{GamePhaseType.Reinforcements, 10},
			{GamePhaseType.Income, 10},
			{GamePhaseType.Maintenance, 10},
			{GamePhaseType.Purchase, 10},
			{GamePhaseType.Supply, 10},
			{GamePhaseType.AerialMovement, 10},
			{GamePhaseType.NavalMovement, 10},
			{GamePhaseType.LandMovement, 10},
			{GamePhaseType.Siege, 10},
			{GamePhaseType.AerialBackMovement, 10},
			{GamePhaseType.AerialDefenseMovement, 10},
			{GamePhaseType.UnitDelivery, 10},
			{GamePhaseType.EndTurn, 10},
			{GamePhaseType.Battle, 10}
		};

		// Points taken off a battle play for each battle the statistics report for this turn,
		// current player and domain.
		parameters.battleExtraBattleProbaDrop = 5;
	}

	/// <summary>
	/// Must run before each phase's selections: a null phase refuses the session, otherwise the
	/// phase and battle controller are stored and playedCards is emptied so drops and the siege cap
	/// count from zero.
	/// </summary>
	public bool initSession (Phase curPhase, BattleController bc)
	{
		if (curPhase == null) {
			return false;
		}
			
		currentPhase = curPhase;
		battleCtrl = bc;

		if (playedCards != null) {
			playedCards.clear ();
		} else {
			playedCards = new CardDeck ();
		}

		return true;
	}

	// ==============================
	// Getters
	// ==============================

	public CardDeck getCardsInHand ()
	{
		// Returns null when no player is attached.
		if (cardPlayer == null) {
			return null;
		}

		return cardPlayer.cardsInHand;
	}

	// ==============================
	// Main API
	// ==============================

	public Card selectCardToPlay ()
	{
		if (cardPlayer == null) {
			return null;
		}

		return selectCardToPlay (cardPlayer.cardsInHand);
	}

	/// <summary>
	/// A positive count of cards to discard makes the AI more willing to play its best card; see
	/// the private overload.
	/// </summary>
	public Card selectCardToPlayAfterDraw (int numCardsToDiscard)
	{
		if (cardPlayer == null) {
			return null;
		}

		return selectCardToPlayAfterDraw (cardPlayer.cardsInHand, numCardsToDiscard);
	}

	public void mindRequestCardToPlay (Card card, UnitStack stackTarget)
	{
		// A UnitStack built from stackTarget is stored, and a second request for the same card
		// replaces the first.
		mindRequests [card] = new UnitStack (stackTarget);
	}

	// ==============================
	// Play cards
	// ==============================

	private Card selectCardToPlay (CardDeck cards) 
	{
		CardDeck playableCards;
		Card cardToPlay = null;

		// Conditions
		if (cards == null || currentPhase == null || cardPlayer == null) {
			return null;
		}

		// Forced cards skip every random rule: the best-priority forced card is picked with no
		// roll.
		if (cards.hasForcedPlayCards) {
			playableCards = cards.forcedPlayCards;
			cardToPlay = highestPlayPriorityCard (playableCards);
		} else {
			playableCards = cards.withPlayability(true);

			if (Util.isNullOrEmpty(playableCards)) {
				return null;
			}
			
			// Highest priority card (All conditions are met)
			if (containsMaxPlayPriority(playableCards)) {
				cardToPlay = highestPlayPriorityCard(playableCards);
			}

			// Other cases
			else {
				cardToPlay = decidePlayCard(playableCards);
			}
		}

		// Card played
		if (cardToPlay != null) {
			// Recording the choice feeds the per-session drop, the siege cap and the later target
			// selections.
			playedCards.addCard (cardToPlay);
		}

		return cardToPlay;
	}

	private Card selectCardToPlayAfterDraw (CardDeck cards, int numCardsToDiscard) {
		// Playable cards
		CardDeck playableCards = cards.withPlayability (true);

		if (Util.isNullOrEmpty (playableCards)) {
			return null;
		}

		// Conditions
		if (cards == null || currentPhase == null || scenCtrl == null || cardPlayer == null) {
			return null;
		}

		if (cards.hasForcedPlayCards) {
			playableCards = cards.forcedPlayCards;
			Card c = highestPlayPriorityCard (playableCards);

			if (c != null) {
				playedCards.addCard (c);
			}

			return c;
		}

		// True when discarding is due and the whole hand, not just the playable cards, holds a
		// card at 9000 or more discard priority.
		bool containsCardToPlayInPlace = (numCardsToDiscard > 0 && containsMaxDiscardPriority (cards, scenCtrl.CurrentTurn));

		// Playable cards whose discard priority reaches 9000 are left out, so a card marked for
		// discarding is not spent as a play.
		playableCards = removeHighestDiscardPriorities (playableCards);

		if (playableCards.count == 0) {
			return null;
		}

		// Highest priority card (All conditions are met)
		if (containsMaxPlayPriority (playableCards) || (numCardsToDiscard > 0 && !containsCardToPlayInPlace))
		{
			Card c = highestPlayPriorityCard (playableCards);

			if (c != null) {
				playedCards.addCard (c);
			}

			return c;
		}

		return null;
	}

	// ==============================
	// Play logic
	// ==============================

	private Card decidePlayCard (CardDeck playableCards)
	{
		if (Util.isNullOrEmpty (playableCards)) {
			return null;
		}

		// Routes by phase; phases without a case, such as GamePhaseType.None, play nothing.
		switch (currentPhase.type) {
			// Battle
			case GamePhaseType.Battle:
				{
					return (decidePlayCardBattle (playableCards));
				}

			// Siege
			case GamePhaseType.Siege:
				{
					return (decidePlayCardSiege (playableCards));
				}

			// Reinforcements
			case GamePhaseType.Reinforcements:
				{
					return (decidePlayCardReinforcement (playableCards));
				}

			// UnitsDelivery
			case GamePhaseType.UnitDelivery:
				{
					return (decidePlayCardUnitDelivery (playableCards));
				}

			// Economic Phases
			case GamePhaseType.Income:
			case GamePhaseType.Maintenance:
				{
					return (decidePlayCardEcoPhases (playableCards));
				}
				
			// Supply
			case GamePhaseType.Supply:
				{
					return (decidePlayCardSupply (playableCards));
				}

			// Purchase
			case GamePhaseType.Purchase:
				{
					return (decidePlayCardPurchase (playableCards));
				}

				// Movement Phases
			case GamePhaseType.AerialBackMovement:
			case GamePhaseType.AerialDefenseMovement:
			case GamePhaseType.AerialMovement:
			case GamePhaseType.LandMovement:
			case GamePhaseType.NavalMovement:
				{
					return (decidePlayCardMovementPhases (playableCards));
				}

			// Draw card
			case GamePhaseType.DrawCard:
				{
					return (decidePlayCardDrawCard (playableCards));
				}
				
			// End Turn
			case GamePhaseType.EndTurn:
				{
					return (decidePlayCardEndTurn (playableCards));
				}
				
			default:
				{
					return null;
				}
		}
	}

	// -----------------
	// EndTurn
	// -----------------
	private Card decidePlayCardEndTurn (CardDeck playableCards)
	{
		// At or above the nation's hand limit the best card is played without a roll; below it the
		// common random rule decides.
		int nbCardsInHand = cardPlayer.cardsInHand.count;

		// Using all cards
		if (nbCardsInHand >= cardPlayer.nationSide.maxCardsInHand) {
			return highestPlayPriorityCard (playableCards);
		}

		// Common decision
		return decidePlayCardCommon (playableCards);
	}

	// -----------------
	// Draw card
	// -----------------
	private Card decidePlayCardDrawCard (CardDeck playableCards)
	{
		// Same hand-limit rule as the end-turn phase.
		int nbCardsInHand = cardPlayer.cardsInHand.count;

		// Using all cards
		if (nbCardsInHand >= cardPlayer.nationSide.maxCardsInHand) {
			return highestPlayPriorityCard (playableCards);
		}

		// Common decision
		return decidePlayCardCommon (playableCards);
	}

	// -----------------
	// Siege
	// -----------------
	private Card decidePlayCardSiege (CardDeck playableCards) 
	{
		// At most two cards per siege session, counted from playedCards, which initSession resets.
		if (playedCards.count >= 2) {
			return null;
		}

		int nbCardsInHand = cardPlayer.cardsInHand.count;

		// Using all cards
		if (nbCardsInHand >= cardPlayer.nationSide.maxCardsInHand) {
			return highestPlayPriorityCard (playableCards);
		}

		// Common decision
		return decidePlayCardCommon (playableCards);
	}

	// -----------------
	// Battle
	// -----------------

	private Card decidePlayCardBattle (CardDeck deck)
	{
		// Conditions
		if (battleCtrl == null || deck == null) {
			return null;
		}

		CardDeck playableCards = new CardDeck (deck).withPlayability (true);

		if (playableCards.count == 0) {
			return null;
		}

		// A player not taking part in this battle plays nothing.
		BattleRole battleRole = battleCtrl.BattleRoleFor (cardPlayer);

		if (battleRole == BattleRole.None) {
			return null;
		}

		BattleRole oppBattleRole = LocalTypes.oppositeBattleRole (battleRole);

		// us1 holds the opponent's combat units and us2 the own side's; their counts pick the
		// probability table's row and column.
		UnitStack us1 = battleCtrl.CombatUnits (oppBattleRole, false, false);
		UnitStack us2 = battleCtrl.CombatUnits (battleRole, false, false);

		// Order in battle
		if (battleCtrl.SideShootsFirst (battleRole)) {
			// Cards which change the order in battle
			CardDeck psfCards = playableCards.withEffect (GameEventEffectType.CE_SideShootsFirst, false);

			// Removing from playable
			playableCards.removeCards (psfCards);

			// When this side already shoots first, cards granting first shot are withheld, and an
			// empty remainder means no play.
			if (playableCards.count == 0) {
				return null;
			}
		}

		// -------------
		// Retreat cards
		// -------------
		CardDeck retreats = playableCards.withEffect (GameEventEffectType.CE_Retreat, false);

		// Cards are available
		if (!Util.isNullOrEmpty(retreats)) {
			// Only if retreat is decided and is defender
			if (battleRole == BattleRole.Defender && PhaseBattleAI.decideRetreat(battleCtrl, cardPlayer)) {
				// A defender that has decided to retreat plays its best retreat card at once, with
				// no roll.
				return highestPlayPriorityCard (retreats);
			}
		}

		// Removing from playable
		playableCards.removeCards (retreats);

		// Retreat cards are otherwise removed, so when only retreat cards remained nothing is
		// played.
		if (playableCards.count == 0) {
			return null;
		}

		// -------------
		// Pursuit cards
		// -------------
		if (battleCtrl.CanPlayPursuitCards) {
			// Looser
			if (battleCtrl.LooserPlayer == cardPlayer) {
				// Retaining cancel pursuit cards
				CardDeck cancelPurCards = playableCards.withEffect (GameEventEffectType.CE_CancelPursuit, false);

				// The loser prefers cancelling the pursuit: if any cancel card exists, only those
				// remain candidates.
				if (!Util.isNullOrEmpty(cancelPurCards)) {
					playableCards = cancelPurCards;
				} 

				// Else retaining modifiers
				else {
					// Retaining others effect cards
					CardDeck pursuitCards = playableCards.withEffect (GameEventEffectType.CE_PursuitModifier, false);
					// Otherwise only pursuit modifiers that hurt the opponent and give it no bonus
					// are kept; every other card is dropped while pursuit cards can be played.
					CardDeck toUseCards = new CardDeck ();

					// Comparing sides and tolerance bewteen sides
					for (int i = 0; i < pursuitCards.count; i++) {
						bool bonusForOpp = false;
						bool malusForOpp = false;

						Card card = pursuitCards [i];

						if (card != null) {
							List<GameEventEffect> effects = card.GetEffectsToApply ();

							if (effects != null) {
								for (int e = 0; e < effects.Count; e++) {
									PursuitModifierEffect pme = effects [e] as PursuitModifierEffect;

									if (pme != null) {
										if (pme.isBonusForSide (CardPlaySide.SideOpponent)) {
											// A single bonus for the opponent rules the card out,
											// so the scan stops.
											bonusForOpp = true;
											break;
										} else if (pme.isMalusForSide (CardPlaySide.SideOpponent)) {
											malusForOpp = true;
										}
									}
								}

								if (!bonusForOpp && malusForOpp) {
									toUseCards.addCard (card);
								}
							}
						}
					}

					playableCards = toUseCards;
				}
			} 

			// Else the winner
			else {
				// Pursuit modifiers without cancel pursuit cards
				CardDeck pursuitCards = playableCards.withoutEffect (GameEventEffectType.CE_CancelPursuit, false).withEffect (GameEventEffectType.CE_PursuitModifier, false);

				// Keeping others cards
				CardDeck toUseCards = new CardDeck ();

				// Comparing sides and tolerance bewteen sides
				for (int i = 0; i < pursuitCards.count; i++) {
					// The winner keeps only pursuit modifiers without a cancel effect that give
					// itself a bonus and no malus.
					bool bonusForMe = false;
					bool malusForMe = false;

					Card card = pursuitCards[i];

					if (card != null) {
						List<GameEventEffect> effects = card.GetEffectsToApply ();

						if (effects != null) {
							for (int e = 0; e < effects.Count; e++) {
								PursuitModifierEffect pme = effects [e] as PursuitModifierEffect;

								if (pme != null) {
									if (pme.isBonusForSide (CardPlaySide.SideSelf)) {
										bonusForMe = true;
									} else if (pme.isMalusForSide (CardPlaySide.SideSelf)) {
										malusForMe = true;
										// A malus for this side rules the card out whatever else
										// it carries.
										break;
									}
								}
							}
						}

						if (!malusForMe && bonusForMe) {
							toUseCards.addCard (card);
						}
					}
				}

				playableCards = toUseCards;
			}
		}

		if (playableCards.count == 0) {
			return null;
		}

		// Computing probability
		int p_us1 = getBattleProbabilityIndice (us1.count);
		int p_us2 = getBattleProbabilityIndice (us2.count);

		int playProbability = 0;

		try {
			// Out-of-range indices, such as -1 for a unit count outside every bracket, throw here
			// and the catch plays no card.
			playProbability = parameters.battlePlayProbabilities [p_us1, p_us2];
		} catch {
			return null;
		}

		// Drop for cards played in the same phase
		int dropCardPlayed = 0;

		if (parameters.extraCardProbaDrop.ContainsKey (GamePhaseType.Battle)) {
			dropCardPlayed = parameters.extraCardProbaDrop [GamePhaseType.Battle];
		}

		// Each card already played this session costs 10 points with the default parameters.
		playProbability -= dropCardPlayed * playedCards.count;

		// Drop for battle already taking place
		List<StatisticBattle> battles = MonoSingleton<StatisticManager>.Instance.statisticBattle (scenCtrl.CurrentTurn, scenCtrl.Players.current, battleCtrl.Domain);
		int numBattles = (battles == null) ? 0 : battles.Count;

		// Each battle already recorded costs battleExtraBattleProbaDrop points, 5 by default.
		playProbability -= parameters.battleExtraBattleProbaDrop * numBattles;

		// Highest priority card
		Card cardToPlay = highestPlayPriorityCard(playableCards);

		if (cardToPlay != null) {
			// Correction coef
			playProbability += (int) (this.cardPlayPriority(cardToPlay) * PRIORITY_TO_PROBA_RATIO);

			// With defaults, 4 enemy and 8 own units give 45, one card already played makes 35,
			// two recorded battles make 25, and a card of priority 60 adds 19 for 44; a roll above
			// 44 cancels the play.
			if (SystemUtil.randomRange(1, 100) > playProbability) {
				cardToPlay = null;
			}
		}

		return cardToPlay;
	}

	// -----------------
	// Economic phases
	// -----------------
	private Card decidePlayCardEcoPhases (CardDeck playableCards) 
	{
		int nbCardsInHand = cardPlayer.cardsInHand.count;

		// Using all cards
		if (nbCardsInHand >= cardPlayer.nationSide.maxCardsInHand) {
			return highestPlayPriorityCard (playableCards);
		}

		// Common decision
		return decidePlayCardCommon (playableCards);
	}

	// -----------------
	// Purchase
	// -----------------
	private Card decidePlayCardPurchase (CardDeck playableCards) 
	{
		int nbCardsInHand = cardPlayer.cardsInHand.count;

		// Using all cards
		if (nbCardsInHand >= cardPlayer.nationSide.maxCardsInHand) {
			return highestPlayPriorityCard (playableCards);
		}

		// Common decision
		return decidePlayCardCommon (playableCards);
	}

	// -----------------
	// Reinforcement
	// -----------------
	private Card decidePlayCardReinforcement (CardDeck playableCards) 
	{
		int nbCardsInHand = cardPlayer.cardsInHand.count;

		// Using all cards
		if (nbCardsInHand >= cardPlayer.nationSide.maxCardsInHand) {
			return highestPlayPriorityCard (playableCards);
		}

		// Common decision
		return decidePlayCardCommon (playableCards);
	}

	// -----------------
	// UnitDelivery
	// -----------------
	private Card decidePlayCardUnitDelivery (CardDeck playableCards) 
	{
		int nbCardsInHand = cardPlayer.cardsInHand.count;

		// Using all cards
		if (nbCardsInHand >= cardPlayer.nationSide.maxCardsInHand) {
			return highestPlayPriorityCard (playableCards);
		}

		// Common decision
		return decidePlayCardCommon (playableCards);
	}

	// -----------------
	// Supply
	// -----------------
	private Card decidePlayCardSupply (CardDeck playableCards) 
	{
		int nbCardsInHand = cardPlayer.cardsInHand.count;

		// Using all cards
		if (nbCardsInHand >= cardPlayer.nationSide.maxCardsInHand) {
			return highestPlayPriorityCard (playableCards);
		}

		// Common decision
		return decidePlayCardCommon (playableCards);
	}

	// -----------------
	// Movement
	// -----------------
	private Card decidePlayCardMovementPhases (CardDeck playableCards) 
	{
		int nbCardsInHand = cardPlayer.cardsInHand.count;

		// Using all cards
		if (nbCardsInHand >= cardPlayer.nationSide.maxCardsInHand) {
			return highestPlayPriorityCard (playableCards);
		}

		// Common decision
		return decidePlayCardCommon (playableCards);
	}

	private Card decidePlayCardCommon (CardDeck playableCards)
	{
		// ------------------------------
		// Checking mind requests
		// ------------------------------
		foreach (Card card in playableCards) {
			// A card the AI mind asked for is played with no roll; requests for cards outside the
			// playable set stay stored.
			if (mindRequests.ContainsKey (card)) {
				return card;
			}
		}

		// ------------------------------
		// Random play
		// ------------------------------
		int playProbability = 0;

		// Phases missing from the map start at 0, leaving only the priority bonus as the chance.
		if (parameters.firstCardPlayProba.ContainsKey (currentPhaseType)) {
			playProbability = parameters.firstCardPlayProba [currentPhaseType];
		}

		if (parameters.extraCardProbaDrop.ContainsKey (currentPhaseType)) {
			playProbability -= playedCards.count * parameters.extraCardProbaDrop [currentPhaseType];
		}
		
		// Highest priority card
		Card cardToPlay = highestPlayPriorityCard(playableCards);

		if (cardToPlay != null) {
			// Correction coef
			playProbability += (int) (this.cardPlayPriority(cardToPlay) * PRIORITY_TO_PROBA_RATIO);

			// After two cards this phase the chance is 67 − 20 = 47, and a priority-30 card adds 9
			// (9.9 truncated) for 56; a roll above 56 plays nothing.
			if (SystemUtil.randomRange(1, 100) > playProbability) {
				cardToPlay = null;
			}
		}

		return cardToPlay;
	}

	/// <summary>
	/// Returns the position of the first bracket containing numUnits, or -1 when none does.
	/// </summary>
	private int getBattleProbabilityIndice (int numUnits)
	{
		for (int i = 0; i < parameters.battlePlayProbabilitiesIndices.Count; i++) {
			if (parameters.battlePlayProbabilitiesIndices [i].contains (numUnits)) {
				return i;
			}
		}

		return -1;
	}

	// -----------------
	// Priority
	// -----------------
	private Card highestPlayPriorityCard (CardDeck cards)
	{
		if (Util.isNullOrEmpty (cards)) {
			return null;
		}

		// Starting at Int32.MinValue means even a card scored at that floor is collected when
		// nothing scores higher.
		int priority = Int32.MinValue;
		CardDeck hpc = new CardDeck ();

		Card c;
		int p;

		for (int i = 0; i < cards.count; i++) {
			c = cards [i];

			// Unplayable cards are skipped, so a deck holding only those yields null.
			if (c.IsPlayable) {
				p = cardPlayPriority (c);

				if (p > priority) {
					hpc.clear ();
					hpc.addCard (c);
					priority = p;

				} else if (p == priority) {
					hpc.addCard (c);
				}
			}
		}

		if (hpc.count == 0) {
			return null;
		}
			
		// Ties are broken at random among all cards sharing the top score.
		int rnd = SystemUtil.randomRange (0, hpc.count - 1);

		return hpc[rnd];
	}

	/// <summary>
	/// At turn 3, AIPriority 20 plus a latest play turn of 5 (apt 3, +33), plus two conditions
	/// (+20) of which a TurnNumberCond ending on turn 4 adds 100 / 2 = 50, gives 123.
	/// </summary>
	protected int cardPlayPriority (Card c)
	{
        int apt;
		int priority = 0;

		// --------------------
		// Conditions
		// --------------------
		if (c == null || !c.IsPlayable) {
			// Null or unplayable cards score the floor, ranking below any card with a real score.
			return Int32.MinValue;
		}

		// Main priority
		priority += c.AIPriority;

		if (c.aiLatestPlayTurn > 0) {
			apt = c.aiLatestPlayTurn - scenCtrl.CurrentTurn + 1;

			// Once the latest play turn is reached or passed, the bonus stays at its full 100.
			if (apt <= 0) {
				apt = 1;
			}

			priority += MAX_PLAY_PRIORITY / apt;
		}

		// Others conditions
		if (!ListUtil.isNullOrEmpty(c.Conditions)) {
			int numCond = (c.Conditions.Count);
			priority += numCond * CARD_CONDITION_PLAY_PRIORITY_BONUS;

			for (int i = 0; i < c.Conditions.Count; i ++) {
				GameEventCondition gec = c.Conditions [i];

				if (gec is TurnNumberCond) {
					apt = ((TurnNumberCond) gec).lastTurn - scenCtrl.CurrentTurn + 1;

					// A turn condition past its last turn drops the score to Int32.MinValue.
					if (apt < 1) {
						priority = Int32.MinValue;
					} else {
						priority += MAX_PLAY_PRIORITY / apt;
					}
				}
			}
		}

		return priority;
	}

	protected bool containsMaxPlayPriority (CardDeck playableCards)
	{
		if (Util.isNullOrEmpty (playableCards)) {
			return false;
		}

		int max_priority = MAX_PLAY_PRIORITY;

		for (int i = 0; i < playableCards.count; i++) {
			// Any single card at 90 or above makes this true.
			if (cardPlayPriority (playableCards [i]) >= max_priority * PRIORITY_THRESHOLD_TOLERANCE) {
				return true;
			}
		}

		return false;
	}

	protected Card cardToPlayAfterDraw (CardDeck playableCards)
	{
		// Picks a random playable card whose latest play turn is the current turn, by shuffling
		// and taking the first match; null when there is none.
		if (playableCards == null) {
			return null;
		}
		
		List<Card> pc = playableCards.withPlayability (true).ToList ();

		ListUtil.shuffle (pc);

		for (int i = 0; i < pc.Count; i++) {
			Card c = pc [i];

			if (c != null && c.aiLatestPlayTurn == scenCtrl.CurrentTurn) {
				return c;
			}
		}

		return null;
	}

	// ==============================
	// Draw logic
	// ==============================
	public CardDeck selectCardsToDraw (CardDeck deck, int numToDraw)
	{
		// Drawing nothing or from no deck returns an empty deck, and asking for at least the whole
		// deck returns all of it.
		if (numToDraw == 0 || deck == null) {
			return new CardDeck();
		}

		if (numToDraw >= deck.count) {
			return new CardDeck(deck);
		}

		List<Card> cards = deck.ToList ();

		// Shuffling before the descending sort keeps cards of equal AIPriority from always being
		// drawn in deck order.
		ListUtil.shuffle (cards);
		cards.Sort (delegate(Card c1, Card c2) {
			return cardDrawPriority(c2).CompareTo(cardDrawPriority (c1));
		});

		return new CardDeck( ListUtil.firstItems (cards, numToDraw) );
	}

	protected int cardDrawPriority (Card c)
	{
		if (c == null) {
			return Int32.MinValue;
		}
		
		// Draw priority is the card's AIPriority alone.
		int priority = c.AIPriority;
		
		return priority;
	}

	// ==============================
	// Cards to discard for AI player
	// ==============================
	public CardDeck selectOwnCardsToDiscard (CardDeck cards, int numToDiscard)
	{
		CardDeck deck = null;

		// Returns null, not an empty deck, when there is no scenario controller, no cards or
		// nothing to discard.
		if (scenCtrl == null || Util.isNullOrEmpty(cards) || numToDiscard < 1) {
			return deck;
		}

		// Only this nation's cards are candidates, and those with the highest discard priority go
		// first.
		List<Card> c = cards.withSide (cardPlayer.nationSide).ToList ();

		ListUtil.shuffle (c);

		c.Sort (delegate(Card c1, Card c2) {
			return cardDiscardPriority(c2, scenCtrl.CurrentTurn).CompareTo(cardDiscardPriority (c1, scenCtrl.CurrentTurn));
		});


		List<Card> cToDiscard = ListUtil.firstItems(c, numToDiscard);

		if (cToDiscard != null) {
			deck = new CardDeck (cToDiscard);
		}

		return deck;
	}

	// ========================================
	// Cards to discard from opponent for AI player
	// ========================================
	public CardDeck selectOpponentsCardsToDiscard (CardDeck cards, int numToDiscard)
	{
		CardDeck deck = null;

		// Same null result as for own discards on empty or invalid input.
		if (scenCtrl == null || Util.isNullOrEmpty(cards) || numToDiscard < 1) {
			return deck;
		}

		// Only other sides' cards are candidates, ordered by their play priority, so the opponent
		// loses its strongest cards first.
		List<Card> c = cards.withoutSide (cardPlayer.nationSide).ToList ();

		ListUtil.shuffle (c);

		c.Sort (delegate(Card c1, Card c2) {
			return cardDiscardPriorityOpponent(c2).CompareTo(cardDiscardPriorityOpponent (c1));
		});


		List<Card> cToDiscard = ListUtil.firstItems(c, numToDiscard);

		if (cToDiscard != null) {
			deck = new CardDeck (cToDiscard);
		}

		return deck;
	}

	/// <summary>
	/// Static so callers without an instance can ask whether a hand holds a sure discard, at the
	/// 9000 threshold.
	/// </summary>
	public static bool containsMaxDiscardPriority (CardDeck cards, int currentTurn)
	{
		return (numMaxDiscardPriority(cards, currentTurn) > 0);
	}

	/// <summary>
	/// Counts cards at 9000 or more discard priority; a null or empty deck counts 0.
	/// </summary>
	public static int numMaxDiscardPriority (CardDeck cards, int currentTurn)
	{
		if (Util.isNullOrEmpty (cards)) {
			return 0;
		}

		int numCards = 0;
		int max_priority = MAX_DISCARD_PRIORITY;

		for (int i = 0; i < cards.count; i++) {
			if ( cardDiscardPriority (cards [i], currentTurn) >= max_priority * PRIORITY_THRESHOLD_TOLERANCE ) {
				numCards ++;
			}
		}

		return numCards;
	}

	/// <summary>
	/// Higher means discard sooner: no effect, Always, or a passed TurnNumberCond give 10000, Never
	/// gives Int32.MinValue, otherwise each non-turn condition adds 100 and AIPriority is
	/// subtracted, so two such conditions and AIPriority 30 give 170.
	/// </summary>
	public static int cardDiscardPriority (Card c, int currentTurn)
	{
		int priority = 0;

		// --------------------
		// Conditions
		// --------------------
		if (c == null || currentTurn < 0) {
			// A null card or a negative turn yields the floor.
			return Int32.MinValue;
		}

		// Always discard if it has no effect
		if (c.HasNoEffect || c.aiDiscardMode == CardAIDiscardMode.Always) {
			return MAX_DISCARD_PRIORITY;
		} else if (c.aiDiscardMode == CardAIDiscardMode.Never) {
			return Int32.MinValue;
		}

		// Others conditions
		if (!ListUtil.isNullOrEmpty(c.Conditions)) {
			for (int i = 0; i < c.Conditions.Count; i ++) {
				GameEventCondition gec = c.Conditions [i];

				if (gec is TurnNumberCond) {
					int lastTurn = ((TurnNumberCond) gec).lastTurn;

					// A card whose last allowed turn is already behind is a sure discard.
					if (lastTurn < currentTurn) {
						return MAX_DISCARD_PRIORITY;
					}
				} else {
					priority += CARD_CONDITION_DISCARD_PRIORITY_BONUS;
				}
			}
		}

		// Main priority
		priority -= c.AIPriority;

		return priority;
	}

	private int cardDiscardPriorityOpponent (Card c)
	{
		// Own-side cards rank lowest when choosing from the opponent's cards.
		if (c == null || cardPlayer.nationSide == c.Side) {
			return Int32.MinValue;
		}

		return cardPlayPriority (c);
	}

	protected CardDeck removeHighestDiscardPriorities (CardDeck cards)
	{
		CardDeck cd = new CardDeck ();

		if (!Util.isNullOrEmpty(cards)) {
			for (int i = 0; i < cards.count; i++) {
				Card c = cards [i];

				// MAX_DISCARD_PRIORITY - 1000 is 9000, the same cut-off as the 0.9 tolerance.
				if (c != null && cardDiscardPriority (c, scenCtrl.CurrentTurn) < (MAX_DISCARD_PRIORITY - 1000)) {
					cd.addCard (c);	
				}
			}
		}

		return cd;
	}

	// ==============================
	// Select units for cards
	// ==============================
	public void selectUnits (UnitSelectionRequest request)
	{
		if (request == null) {
			return;
		}
		
		// For each played card with a mind request, every selectable unit in the requested stack
		// is selected before selectRandomItems runs with the request's maximum.
		foreach (Card card in playedCards) {
			UnitStack stack = null;

			if (mindRequests.TryGetValue (card, out stack)) {
				foreach (Unit u in request.getSelectableItems() as List<Unit>) {
					if (stack.contains (u, false)) {
						request.selectItem (u);
						// The request is removed on the first match, but the loop still selects
						// the other units of that stack.
						mindRequests.Remove (card);
					}
				}
			}
		}

		request.selectRandomItems (request.maxSelectedItems);
	}

	// ==============================
	// Select regions for cards
	// ==============================
	public void selectRegions (RegionSelectionRequest request)
	{
		if (request == null) {
			return;
		}

		foreach (Card card in playedCards) {
			UnitStack stack = null;

			if (mindRequests.TryGetValue (card, out stack)) {
				foreach (Region r in request.getSelectableItems() as List<Region>) {
					// A region matches when it contains the requested stack.
					if (r.contains (stack, false, false)) {
						request.selectItem (r);
						mindRequests.Remove (card);
					}
				}
			}
		}

		request.selectRandomItems (request.maxSelectedItems);
	}

	// ==============================
	// Select stacks for cards
	// ==============================
	public void selectStacks (StackSelectionRequest request)
	{
		if (request == null) {
			return;
		}

		foreach (Card card in playedCards) {
			UnitStack stack = null;

			if (mindRequests.TryGetValue (card, out stack)) {
				foreach (UnitStackList s in request.getSelectableItems() as List<UnitStackList>) {
					// A stack list matches when it contains the requested stack.
					if (s.contains (stack, false)) {
						request.selectItem (s);
						mindRequests.Remove (card);
					}
				}
			}
		}

		request.selectRandomItems (request.maxSelectedItems);
	}

	// ==============================
	// Select structures for cards
	// ==============================
	public void selectStructures (StructureSelectionRequest request)
	{
		if (request == null) {
			return;
		}

		// Structures have no requested targets, so they are picked at random.
		request.selectRandomItems (request.maxSelectedItems);
	}
}
