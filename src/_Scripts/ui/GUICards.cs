/*
 * Drives the card interface of the game screen. It mirrors the current card player's hand, draw
 * deck, active cards, the battle and siege played-card hands and the opponents' hand as CardsHand
 * views, and it routes draws, plays, discards, deck examination and opponent discards between
 * those views and the model. Battle and siege need their calls in order: configureForBattle, then
 * playBattleCards or playPursuitCards per side, then onBattleOver, and likewise for sieges,
 * because the configure step saves the hand's play anchor and the Over step puts it back. Most
 * steps are asynchronous: callbacks are kept in delegate fields and fired once by the next
 * animation or effect step. AI players take the same paths through timed pauses instead of clicks.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using DG.Tweening;
using CardsAnim;
using UnityEngine.UI;
using UnityEngine.Events;

public class GUICards : MonoBehaviour
{
	/// <summary>
	/// Seconds an AI-selected card waits at the select anchor before moving on to the play anchor,
	/// unless the user profile's auto-pass delay replaces it in moveToPlayZoneAIPre.
	/// </summary>
	private const float								AISelectedBeforePlayDur = 3f;
	/// <summary>
	/// Alpha given to the hand background when the nation's card back texture loads; a missing
	/// texture sets alpha 0 instead, so no stale image shows.
	/// </summary>
	private const float								PlayerHandBackAlpha = 0.33f;

	/// <summary>
	/// Views of the current card player's hand. In battles and sieges this is whichever side is
	/// playing, which can differ from the turn's player.
	/// </summary>
	public	CardsHand							  	playerHand;
	public	CardsHand							  	activeCards;
	public	CardsHand							  	deck;
	/// <summary>
	/// Per-role hands placed over the battle panel by configureForBattle. Active cards of each side
	/// move into them and go back to activeCards in onBattleOver.
	/// </summary>
	public	CardsHand								attackerPlayedCards;
	public	CardsHand								defenderPlayedCards;
	/// <summary>
	/// Siege counterparts of the battle hands, placed by configureForSiege; only active
	/// siege-modifier cards are moved into them.
	/// </summary>
	public	CardsHand								besiegerPlayedCards;
	public	CardsHand								besiegedPlayedCards;
	/// <summary>
	/// Filled by showOpponentsHand from the hands of other sides and emptied by clearOpponentsHand
	/// once its hide animation ends.
	/// </summary>
	public	CardsHand							  	opponentsHand;
	public	CanvasGroup								darkFilterCanvasGroup;
	public	Button									showCardsButton;
	public	RawImage								playerHandBackground;

	public	GameObject								playerHandGO;
	public 	GameObject								cancelAIPauseButton;
	public 	Image									playZoneBackground;
	public 	CanvasGroup								playZoneCanvasGroup;
	public	Image									battlePlayZoneBackground;
	public	CanvasGroup								battlePlayZoneCanvasGroup;
	public	Image									besiegerPlayZoneBackground;
	public	CanvasGroup								besiegerPlayZoneCanvasGroup;
	public	Image									besiegedPlayZoneBackground;
	public	CanvasGroup								besiegedPlayZoneCanvasGroup;
	public	AudioClip[]								clips;

	[SerializeField]
	public  UnitStackContainerView					unitSelectorView;
	[SerializeField]
	private GUICardTargetWindow						targetWindow;
	[SerializeField]
	public 	GUITextArrowButton						mainButton;			//draw, discard, turnover, return, forced...
	[SerializeField]
	private	GUITextArrowButton						bottomButton;		//opponents hand
	[SerializeField]
	private GUITextArrowButton						cardsPlayedButton;	//when available cards are done playing
	[SerializeField]
	private GUITextArrowButton						battleCardsPlayedButton;
	[SerializeField]
	private	GUITextArrowButton						forcedCardsButton;
	[SerializeField]
	private RectTransform							cardDestroyRoot;
	[SerializeField]
	private RectTransform							opponentHiddenDeckRoot;
	[SerializeField]
	private AudioClip								onCardDrawnClip;
	[SerializeField]
	private AudioClip								onCardPlayableClip;
	[SerializeField]
	private AudioClip								onCardPlayedClip;
	[SerializeField]
	private AudioClip								onCardDiscardedClip;
	[SerializeField]
	private AudioClip								onCardSelectedClip;
	[SerializeField]
	private AudioClip								onCardUnselectedClip;
	[SerializeField]
	private AudioClip								onCancelClip;
	private readonly float							fadeTime = 0.25f;

	/// <summary>
	/// Counter rather than a flag: each lockCardPlay(true) needs a matching lockCardPlay(false),
	/// and enableCardPlay does nothing while it is above zero. A card being resolved plus an open
	/// opponents' hand gives 2, and both must be released.
	/// </summary>
	private int										cardPlayLock;
	private Player									currentPlayer;
	private bool									battleMode;			//true to notify player cards out of battle
	private bool									siegeMode;			//true to notify player cards out of siege
	private bool									initialized;
	/// <summary>
	/// Set while a draw started by a card effect runs, so OnDrawnCardsCollected fires onCardsDrawn
	/// instead of opening normal play, and OnHandFold keeps the deck visible.
	/// </summary>
	private bool									drawCardsFromEffect;
	private bool									shuffleAfterDraw;	//used in case of draw choice effect
	private bool									shuffleAfterExamine;//used in case of look and shuffle effect
	private bool									examiningDeck;
	private bool									pauseOnAICardCollect;
	/// <summary>
	/// True while drawn cards wait for the human to collect them; Update lets Return or keypad
	/// Enter do the collect.
	/// </summary>
	private bool									waitForCardCollect;
	/// <summary>
	/// Draw settings kept between drawCards and the deck's show callback. The final value is
	/// clamped to the pool size and to the player's drawable or purchasable count.
	/// </summary>
	private int										numToDraw;
	private CardDeck								drawPool;
	private int										numToReorder;
	private bool									drawIsPurchase;
	private int										numToExamine;

	private	BattleController						curBattleCtrl;
	private	BattleRole								curBattleCardPlayerRole;
	private	BattleRole								curSiegeCardPlayerRole;
	
	private Vector3									normalPlayPosition;
	private Vector3									normalPlayScale;
	private Quaternion								normalPlayRotation;

	/// <summary>
	/// Shared queue of views to take out of play. It is filled by updateActiveCards, onCardApplied,
	/// the remove and deactivate from-effect methods and removeActiveCardsFromTempHand, and drained
	/// by deactivateCards, which removes each entry as it handles it.
	/// </summary>
	private List<CardView>							cardViewsToDeactivate;

	private GameEventEffect effectToDiceTest;
	private bool									handContainsPlayableCards;
	private List<CardView>							cardsToShake;
	private CommonDelegates.VoidDelegate			onShowOpponentsHandOver;
	private CommonDelegates.VoidDelegate 			onStopPlayingCards;
	private CommonDelegates.VoidDelegate 			onPlayerCardsDoneCallback;
	private CommonDelegates.CardDelegate 			onCardPlayed;
	private CommonDelegates.VoidDelegate			onCardsDrawn;
	private CommonDelegates.VoidDelegate			onDeckExamined;
	private CommonDelegates.VoidDelegate			onCardsDeactivatedCallback;
	private CommonDelegates.VoidDelegate			onActiveCardsUpdatedCallback;
	private CommonDelegates.VoidDelegate			pausedAIAction;			//action paused for AI play
	/// <summary>
	/// Counts deactivateEffects passes still running; onActiveCardsUpdated fires
	/// onActiveCardsUpdatedCallback only once this is back at zero. updateActiveCards resets it to
	/// 0 at every start.
	/// </summary>
	private uint									onActiveCardsUpdatedCallbackLock;
	private TweenCallback							onShakeCardsDone;
	private CardView								highlightedActiveCard;
	/// <summary>
	/// Guards loadPlayerCards so views are built once per load. clearPlayerHand resets it, so any
	/// switch of card player has to clear the hand before loading, or the old views stay.
	/// </summary>
	private bool									cardsLoadedForCurrentPlayer;
	private bool									isDragging;

	private Player									currentCardPlayer;	//may not be the same as current player in siege or battle

	//AI specific stuffs
	private Player 														besiegerPlayer;			//in case of siege
	private Player 														besiegedPlayer;
	/// <summary>
	/// One CardsAI per side that is not a local human, created by addCardsAI and looked up through
	/// currentAI for whoever is currentCardPlayer.
	/// </summary>
	private Dictionary<NationSide, CardsAI> 	cardsAIs;
	private Card													aiPlayedCard;			//card actually played by AI currently
	private CardView											aiPlayedCardView;		//card actually played by AI currently
	private List<NationSide>							sidesToDiscardAI; //cards to discard if discarding on other players' hand (ex: vae victis)
	private int														numOpponentsCardsToDiscardAI;
	private int 													cardsDiceValue; 		// dice value with modifiers and ties upgrades, set when dice are rolled for cards

	/// <summary>
	/// True while a play session is open (pre-phase, after a draw, battle, pursuit or siege);
	/// updatePlayZoneHighlight does nothing while it is false.
	/// </summary>
	public bool										isPlayingCards { get; private set; }
	/// <summary>
	/// True between startPrePhaseCardPlay and stopPrePhaseCardPlay; it changes which button
	/// enableCardPlay and validateDiscardCallback show.
	/// </summary>
	public bool										prePhaseCardPlay { get; private set; }
	/// <summary>
	/// Set from outside to end the current side's battle or siege plays once the card now being
	/// resolved is applied; OnCardAppliedActiveCardsUpdated clears both afterwards on every path.
	/// </summary>
	public bool										stopBattleCardPlayAfterCurrent { get; set; }
	public bool										stopSiegeCardPlayAfterCurrent { get; set; }
	
	//---------------------------------------------------------------------------
	// Unity CallBacks
	//---------------------------------------------------------------------------
	void Start()
	{
		init();
	}

	void Update()
	{
		// The shortcut only works in game with the debug console closed; it collects the drawn
		// cards as if the hand had been clicked, passing no specific card.
		if(GM.gameScene != null && !GM.gameScene.debugConsoleVisible() && MonoSingleton<GlobalManager>.Instance.inGame){
			if(Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter)) {
				if(waitForCardCollect) {
					playerHand.onCollectCard(null);
					waitForCardCollect = false;
				}
			}
		}
	}
	
	//---------------------------------------------------------------------------
	// Init
	//---------------------------------------------------------------------------
	protected void init()
	{
		// init may run from Start or from OnNewPhaseStarted, whichever comes first; the flag turns
		// the second call into a no-op.
		if(initialized)
			return;
		initialized = true;

		isPlayingCards 				= false;
		currentPlayer 				= GM.currentPlayer;

		deck.setInteractable(false);
		battleMode = false;
		siegeMode = false;
		// Builds views, with flipped set to false, for cards already active in the model when the
		// scene starts.
		addCardsToHand(activeCards, GM.cards.activeCards, false);
		cardsLoadedForCurrentPlayer = false;

		// Handlers are assigned, not added, so each of these hands reports to exactly one handler.
		playerHand.OnCardEvent 		= OnPlayerHandEvent;
		activeCards.OnCardEvent 	= OnActiveCardsEvent;
		deck.OnCardEvent 			= OnDeckEvent;
		aiPlayedCard				= null;
		aiPlayedCardView			= null;
		
		if(showCardsButton != null)
			showCardsButton.onClick.AddListener(switchPlayerHandFold);

		if(cardsPlayedButton != null) {
			// Both cards-played buttons start by ending a pre-phase session; playSiegeCards and
			// playBattleCards later reconfigure them with their own done handlers, and
			// startPrePhaseCardPlay replaces the listener.
			cardsPlayedButton.configure("CardsGUI_CardsPlayed", false, false, stopPrePhaseCardPlay);
			cardsPlayedButton.setGlowColor(new Color(0f, 0f, 0f, 0f));
		}

		if(battleCardsPlayedButton != null) {
			battleCardsPlayedButton.configure("CardsGUI_CardsPlayed", false, false, stopPrePhaseCardPlay);
			battleCardsPlayedButton.setGlowColor(new Color(0f, 0f, 0f, 0f));
		}

		// The forced-cards button opens the forced-cards alert when clicked, keeps a steady black
		// glow and does not flash.
		if(forcedCardsButton != null) {
			forcedCardsButton.configure("", false, true, MonoSingleton<AlertManager>.Instance.alertForcedCards);
			forcedCardsButton.setFlashing(false);			
			forcedCardsButton.setGlowColor(new Color(0f, 0f, 0f, 1f));
			forcedCardsButton.showGlow();
		}

		updatePlayerHandBackground();

		MonoSingleton<GEEFeedbackManager>.Instance.Init(unitSelectorView, mainButton, targetWindow);

		showPlayZoneBackground(false);

		ScenarioController sc = GM.sc;
		// Every player for whom isLocalHuman is false gets a CardsAI; addCardsAI skips sides that
		// already have one.
		for(int i = 0, iLen = sc.Players.count; i < iLen; i++) {
			if(!sc.isLocalHuman(sc.Players[i])) {
				addCardsAI(sc, sc.Players[i]);
			}
		}

		// The request manager may be absent, in which case the AI table is simply not passed on.
		GM.gameScene.requestManager?.setCardsAIs(cardsAIs);
	}

	public void addCardsAI(ScenarioController sc, Player player) {
		// Returns without change on null input or when the side already has an AI, so a second
		// call for the same player keeps the first instance.
		if(player == null || sc == null || (!DictionaryUtil.isNullOrEmpty(cardsAIs) && cardsAIs.ContainsKey(player.nationSide)))
			return;

		CardsAI cardsAI = new CardsAI(player, sc);
		if(cardsAIs == null) {
			cardsAIs = new Dictionary<NationSide, CardsAI>();
		}
		cardsAIs.Add(player.nationSide, cardsAI);
	}

	//---------------------------------------------------------------------------
	// API
	//---------------------------------------------------------------------------
	public void OnNewPhaseStarted(CommonDelegates.VoidDelegate callback) {
		// Entry point at each phase start. It reloads views when the turn's player changed,
		// decides whether the hand is shown, and re-evaluates active cards, firing callback when
		// that chain ends.
		if(!initialized) {
			init();
		}
		playerHand.setAllCardsNormal();

		Player player = GM.currentPlayer;
		if(player == null)
			return;

		// On a player change the old views are dropped and the background re-textured before
		// anything is loaded.
		if(currentPlayer != player)
		{
			currentPlayer = player; //phase handler deals with player change 
			clearPlayerHand();
			cardsLoadedForCurrentPlayer = false;
			updatePlayerHandBackground();
		}

		// Cards load only once the phase is past BeginTurn, and once per player; the deck view is
		// cleared first because loadPlayerCards appends views instead of replacing them.
		if(GM.phases.currentIsAfter(GamePhaseType.BeginTurn) && !cardsLoadedForCurrentPlayer)
		{
			//clear previous deck stuff
			clearDeck();

			currentCardPlayer = currentPlayer;
			loadPlayerCards();
		}

		// If pre-phase cards were already played in this phase, the session is closed at once; the
		// stop callback is cleared first so no earlier caller is notified again.
		if(GM.phases.prePhaseCardsPlayed) {
			onStopPlayingCards = null;
			stopPrePhaseCardPlay();
		}
		else
		if(GM.currentPhase.type != GamePhaseType.Battle && GM.currentPhase.type != GamePhaseType.Siege) {
			updatePlayableCards();
			updateCardNotifiers();
			if(!handContainsPlayableCards)
				playerHand.hide();
		}
		else
			playerHand.hide(); //hide player hand during battle

		// The callback runs once active cards are re-evaluated, which can take several effect and
		// animation passes.
		updateActiveCards(callback);
		updateDecks();
	}

	/// <summary>
	/// Shakes the view of each card the model lists as recently active, wherever the view sits. If
	/// any of them is in activeCards, that hand is shown first and the shake starts from its show
	/// callback; with no views at all, the callback fires at once.
	/// </summary>
	public void shakeRecentlyActiveCards(TweenCallback callback = null) {
		CardDeck recentlyActiveCards = GM.cards.recentlyActiveCards;
		onShakeCardsDone = callback;
		cardsToShake = new List<CardView>();

		bool hasToShowActive = false;
		for(int i = 0; i < recentlyActiveCards.count; i++) {
			CardView cv = getCardViewForCard(recentlyActiveCards[i]);
			if(cv != null) {
				cardsToShake.Add(cv);
				hasToShowActive |= activeCards.contains(cv);
			}
		}

		if(hasToShowActive) {
			activeCards.show(true, shakeRecentlyActiveCardsCallback);
		}
		else {
			if(cardsToShake.Count > 0) {
				shakeRecentlyActiveCardsCallback();
			}
			else 
			if(onShakeCardsDone != null) {
				onShakeCardsDone();
				onShakeCardsDone = null;
			}
		}
	}

	/// <summary>
	/// cardsToShake is set to null after one pass, so a late call only fires the pending callback.
	/// Clearing the model's recently-active list keeps the next call from shaking the same cards
	/// again.
	/// </summary>
	private void shakeRecentlyActiveCardsCallback() {
		if(cardsToShake != null)
		{
			for(int i = 0; i < cardsToShake.Count; i++) {
				CardsHand parentHand = cardsToShake[i].Owner;
				if(parentHand == null)
					continue;
				// Only the last view carries onShakeCardsDone, so it runs once after the whole
				// batch.
				if(i == cardsToShake.Count - 1) {
					parentHand.shake(cardsToShake[i], onShakeCardsDone);
				}
				else {
					parentHand.shake(cardsToShake[i]);
				}
			}
			cardsToShake = null;
			GM.cards.clearRecentlyActive();
		}
		else
		if(onShakeCardsDone != null) {
			onShakeCardsDone();
			onShakeCardsDone = null;
		}

	}

	/// <summary>
	/// Highlights the view of card in activeCards only, showing that hand if hidden; cards shown
	/// elsewhere are ignored. stopActiveCardHighlight puts the marker back to DEFAULT.
	/// </summary>
	public void highlightActiveCard(Card card) {
		if(card == null)
			return;
		CardView cv = getCardViewForCard(card, activeCards);
		if(cv == null)
			return;
		if(highlightedActiveCard != null) {
			highlightedActiveCard.SetNotifier(CardNotifierState.HIGHLIGHTED);
		}
		highlightedActiveCard = cv;
		highlightedActiveCard.SetNotifier(CardNotifierState.HIGHLIGHTED);
		if(activeCards.IsHidden) {
			activeCards.show(true);
		}
	}

	public void stopActiveCardHighlight() {
		if(highlightedActiveCard != null) {
			highlightedActiveCard.SetNotifier(CardNotifierState.DEFAULT);
			highlightedActiveCard = null;
		}
	}

	public void shakeHighlightedCard() {
		if(highlightedActiveCard != null) {
			activeCards.shake(highlightedActiveCard);
		}
	}

	//SIEGES
	//---------------------------------------------------------------------------
	public void configureForSiege(Player attackerPlayer, Player defenderPlayer, RectTransform attackerCardsRect, RectTransform defenderCardsRect, CommonDelegates.CardDelegate cardPlayedCallback) {
		// Enters siege mode. The two siege hands are placed over the given rects, the hand's play
		// anchor is saved for onSiegeOver, and active cards with a siege roll or structure
		// modifier move into their side's hand. Hand and deck views are cleared so playSiegeCards
		// can load whichever side plays.
		if(attackerPlayer == null || defenderPlayer == null || attackerCardsRect == null || defenderCardsRect == null)
			return;

		siegeMode 						= true;
		onCardPlayed					= cardPlayedCallback;

		besiegerPlayer = attackerPlayer;
		besiegedPlayer = defenderPlayer;

		if(besiegerPlayedCards != null) {
			besiegerPlayedCards.transform.position = attackerCardsRect.position;
			besiegerPlayedCards.show(false);
		}
		if(besiegedPlayedCards != null) {
			besiegedPlayedCards.transform.position = defenderCardsRect.position;
			besiegedPlayedCards.show(false);
		}

		// Saving the anchor here is needed: playSiegeCards overwrites it with the play zone
		// transform and onSiegeOver puts these values back.
		if(playerHand != null && playerHand.Placer.anchors.playAnchor != null) {
			RectTransform playerHandPlayAnchor = playerHand.Placer.anchors.playAnchor;
			normalPlayScale		= playerHandPlayAnchor.localScale;
			normalPlayPosition 	= playerHandPlayAnchor.position;
			normalPlayRotation	= playerHandPlayAnchor.rotation;
		}
		showPlayZoneBackground(false);

		//move cards in active card deck to siege cards hand
		List<CardView> cards = activeCards.toList();
		for(int i = 0; i < cards.Count; i++) {
			CardView cv = cards[i];
			Card card = getCard(cv);
			if(card == null)
				continue;
			
			// Only siege-modifier cards move; a modifier card of a third side keeps its place in
			// activeCards.
			if(card.HasEffect(GameEventEffectType.CE_SiegeRollModifier, true) 
			|| card.HasEffect(GameEventEffectType.CE_StructureSiegeModifier, true)) {

				if(card.Side == besiegerPlayer.nationSide) {
					besiegerPlayedCards.TakeCard<CSNormalHoverable>(activeCards, cv);
				}
				else if(card.Side == besiegedPlayer.nationSide) {
					besiegedPlayedCards.TakeCard<CSNormalHoverable>(activeCards, cv);
				}
				//otherwise don't touch
			}
		}
		activeCards.hide();

		//hide and clear player hand and deck
		clearPlayerHand();
		clearDeck();
	}

	/// <summary>
	/// Opens one side's siege plays. Role must be Attacker or Defender; Both and None return at
	/// once. The play anchor moves onto playZoneRect so played cards land there, that side's cards
	/// are loaded, and then either the AI picks a card or the human gets the done button, or the
	/// forced-cards button while forced plays are pending.
	/// </summary>
	public void playSiegeCards(BattleRole battleRole, RectTransform playZoneRect, CommonDelegates.VoidDelegate callback) {
		if(!siegeMode || playZoneRect == null || battleRole == BattleRole.Both || battleRole == BattleRole.None)
			return;
		isPlayingCards				= true;

		//no need to hide the player hand here since we're not directly coming from a phase handler setting normal plays
		if(battleRole == BattleRole.Attacker) {
			showBesiegerPlayZoneBackground(true);
			showBesiegedPlayZoneBackground(false);
		}
		else {
			showBesiegerPlayZoneBackground(false);
			showBesiegedPlayZoneBackground(true);
		}

		onPlayerCardsDoneCallback	= callback;

		if(playerHand != null && playerHand.Placer.anchors.playAnchor != null) {
			RectTransform playerHandPlayAnchor = playerHand.Placer.anchors.playAnchor;
			playerHandPlayAnchor.localScale = playZoneRect.localScale;
			playerHandPlayAnchor.position 	= playZoneRect.position;
			playerHandPlayAnchor.rotation 	= playZoneRect.rotation;
		}
		
		// Attacker maps to the besieger and any other accepted role to the besieged.
		Player battleRolePlayer			= battleRole == BattleRole.Attacker ? besiegerPlayer : besiegedPlayer; 
		currentCardPlayer 				= battleRolePlayer;

		// Loading works here only because configureForSiege or the previous side's
		// onSiegePlayerDoneCards cleared the hand and reset cardsLoadedForCurrentPlayer.
		loadPlayerCards();
		
		playerHand.show();
		curSiegeCardPlayerRole = battleRole;
		updatePlayableCards();
		if(handContainsPlayableCards && onCardPlayableClip != null) {
			MonoSingleton<SoundManager>.Instance.play(onCardPlayableClip, AudioType.SOUND_UI);
		}
		updateCardNotifiers();

		// A picked card is played after 0.25 s; an AI that picks nothing ends its plays after 0.5
		// s.
		if(currentCardPlayerIsAI) {
			cardsPlayedButton.show(false);
			currentAI.initSession(GM.currentPhase, null);
			aiPlayedCard = currentAI.selectCardToPlay();
			if(aiPlayedCard != null) {
				pauseBetweenAIActions(0.25f, playCardAI);
			}
			else {
				pauseBetweenAIActions(0.5f, onSiegePlayerDoneCards);
			}
		}
		else
		if(cardsPlayedButton != null){
			cardsPlayedButton.configure("", false, true, onSiegePlayerDoneCards);
			if(!GM.cards.hasForcedPlayCards(GM.sc)) {
				cardsPlayedButton.show();
			}
			else {
				if(forcedCardsButton != null) {
					forcedCardsButton.show();
				}
			}
		}
	}

	/// <summary>
	/// Closes one side's siege plays and hands control back through onPlayerCardsDoneCallback. Hand
	/// and deck views are cleared so the next side starts from an empty view. Does nothing outside
	/// siege mode.
	/// </summary>
	private void onSiegePlayerDoneCards() {
		if(!siegeMode)
			return;
		playerHand.hide();
		isPlayingCards = false;

		if(cardsPlayedButton != null) {
			cardsPlayedButton.show(false);
			cardsPlayedButton.removeAllListeners();
		}
		if(forcedCardsButton != null) {
			forcedCardsButton.show(false);
		}

		// The player, not the role, picks which zone to hide; the role field is reset just after.
		if(currentCardPlayer == besiegerPlayer) {
			showBesiegerPlayZoneBackground(false);
		}
		else if(currentCardPlayer == besiegedPlayer) {
			showBesiegedPlayZoneBackground(false);
		}

		currentCardPlayer 	= null;
		curSiegeCardPlayerRole 	= BattleRole.None;

		clearPlayerHand();
		clearDeck();

		if(onPlayerCardsDoneCallback != null) {
			onPlayerCardsDoneCallback();
		}
	}

	//deactivate active siege cards, reset player hand scale position and rotation
	public void onSiegeOver(CommonDelegates.VoidDelegate callback = null) {
		// Ends siege mode: reloads the turn's player's cards, moves still-active siege cards back
		// to activeCards, restores the saved play anchor, deactivates model effects and then the
		// queued views.
		ScenarioController sc = GM.sc;
		if(!siegeMode)
			return;

		// Must be reset before loading, since loadPlayerCards loads whoever this field names.
		currentCardPlayer = currentPlayer;
		loadPlayerCards();
		siegeMode = false;

		// Cleared first so only views queued by the two calls below are deactivated here.
		cardViewsToDeactivate?.Clear();

		// Only the second call carries the callback; when views are queued it is not passed on and
		// is handed to the deactivation below instead.
		removeActiveCardsFromTempHand(besiegerPlayedCards, besiegerPlayer);
		removeActiveCardsFromTempHand(besiegedPlayedCards, besiegedPlayer, callback);

		if(playerHand != null && playerHand.Placer.anchors.playAnchor != null) {
			RectTransform playerHandPlayAnchor = playerHand.Placer.anchors.playAnchor;
			playerHandPlayAnchor.localScale = normalPlayScale;
			playerHandPlayAnchor.position 	= normalPlayPosition;
			playerHandPlayAnchor.rotation 	= normalPlayRotation;
		}

		if(MonoSingleton<GameEventActivator>.Instance.hasEffectsToDeactivate) {
			MonoSingleton<GEEFeedbackManager>.Instance.ApplyFeedbackList(MonoSingleton<GameEventActivator>.Instance.DeactivateEffects(sc, null), null);
		}

		// When some views return to the turn's player's deck, the deck is shown first and
		// deactivation runs from its show callback so the cards have a visible place to go.
		if(cardViewsToDeactivate.Count > 0) {
			onCardsDeactivatedCallback = callback;
			if(cardsReturnToCurrentDeck())
				deck.show(true, deactivateCards);
			else
				deactivateCards();
		}
	}


	//BATTLES
	//---------------------------------------------------------------------------
	//configure for battle
	public void configureForBattle(BattleController _battleController, RectTransform playZoneRect, RectTransform attackerCardsRect, RectTransform defenderCardsRect, CommonDelegates.CardDelegate cardPlayedCallback)
	{
		// Enters battle mode much like configureForSiege, with these differences: every active
		// card of the attacker or defender moves into their battle hand, not only modifier cards;
		// the hands also copy the rect scales; and the play anchor is moved onto playZoneRect here
		// rather than per side.
		if(_battleController == null || playZoneRect == null || attackerCardsRect == null || defenderCardsRect == null)
			return;

		battleMode 						= true;
		curBattleCtrl 					= _battleController;
		onCardPlayed					= cardPlayedCallback;

		if(attackerPlayedCards != null) {
			attackerPlayedCards.transform.position = attackerCardsRect.position;
			attackerPlayedCards.transform.localScale = attackerCardsRect.localScale;
		}
		if(defenderPlayedCards != null) {
			defenderPlayedCards.transform.position = defenderCardsRect.position;
			defenderPlayedCards.transform.localScale = defenderCardsRect.localScale;
		}

		// The anchor is saved before being overwritten so onBattleOver can restore it.
		if(playerHand != null && playerHand.Placer.anchors.playAnchor != null) {
			RectTransform playerHandPlayAnchor = playerHand.Placer.anchors.playAnchor;
			normalPlayScale		= playerHandPlayAnchor.localScale;
			normalPlayPosition 	= playerHandPlayAnchor.position;
			normalPlayRotation	= playerHandPlayAnchor.rotation;

			playerHandPlayAnchor.localScale = playZoneRect.localScale;
			playerHandPlayAnchor.position 	= playZoneRect.position;
			playerHandPlayAnchor.rotation 	= playZoneRect.rotation;
		}

		if(attackerPlayedCards != null) {
			attackerPlayedCards.show(true);
		}
		if(defenderPlayedCards != null) {
			defenderPlayedCards.show(true);
		}

		//move cards in active card deck to battle cards hand
		List<CardView> cards = activeCards.toList();
		for(int i = 0; i < cards.Count; i++) {
			CardView cv = cards[i];
			Card card = getCard(cv);
			if(card == null)
				continue;
			if(card.Side == curBattleCtrl.Attacker.nationSide) {
				attackerPlayedCards.TakeCard<CSNormalHoverable>(activeCards, cv);
			}
			else if(card.Side == curBattleCtrl.Defender.nationSide) {
				defenderPlayedCards.TakeCard<CSNormalHoverable>(activeCards, cv);
			}
		}
		//active cards unchanged (except for applied effects markers on cards)
		showPlayZoneBackground(false);
		activeCards.hide();

		//hide and clear player hand
		clearPlayerHand();
		clearDeck();
	}
	
	//call sequentially attacker and defender play
	public void playBattleCards(BattleRole battleRole, CommonDelegates.VoidDelegate callback, Card aiCard)
	{
		// The AI's card is chosen by the caller and passed in as aiCard. Playability is computed
		// before views are loaded, so a side with nothing playable ends at once through
		// onBattlePlayerDoneCards and never gets its cards shown.
		if(!battleMode || battleRole == BattleRole.Both || battleRole == BattleRole.None)
			return;
		
		onPlayerCardsDoneCallback	= callback;
		curBattleCardPlayerRole 	= battleRole;
		Player battleRolePlayer		= battleRole == BattleRole.Attacker ? curBattleCtrl.Attacker : curBattleCtrl.Defender; 
		currentCardPlayer 			= battleRolePlayer;
		isPlayingCards				= true;

		showPlayerHandBackground(true);
		showBattlePlayZoneBackground(true);

		updatePlayableCards();
		if(handContainsPlayableCards){
			if(onCardPlayableClip != null) {
				MonoSingleton<SoundManager>.Instance.play(onCardPlayableClip, AudioType.SOUND_UI);
			}
			loadPlayerCards();
			updateCardNotifiers ();
			playerHand.show();

			// Picked card after 0.25 s, or the side's end after 0.25 s when aiCard is null.
			if(currentCardPlayerIsAI) {
				battleCardsPlayedButton.show(false);
				aiPlayedCard = aiCard; 
				if(aiPlayedCard != null) {
					pauseBetweenAIActions(0.25f, playCardAI);
				}
				else {
					pauseBetweenAIActions(0.25f, onBattlePlayerDoneCards);
				}
			}
			else 
			if(battleCardsPlayedButton != null){
				battleCardsPlayedButton.configure("", false, true, onBattlePlayerDoneCards);
				if(!GM.cards.hasForcedPlayCards(GM.sc)) {
					battleCardsPlayedButton.show();
				}
				else {
					if(forcedCardsButton != null) {
						forcedCardsButton.show();
					}
				}
			}
		}
		else {
			onBattlePlayerDoneCards();
		}
	}

	public void playPursuitCards(BattleRole battleRole, CommonDelegates.VoidDelegate callback) {
		// Same flow as playBattleCards, except that hand and deck are cleared first and the AI
		// chooses its own card through a session bound to the current battle.
		if(!battleMode || battleRole == BattleRole.None || battleRole == BattleRole.Both)
			return;

		showBattlePlayZoneBackground(true);

		onPlayerCardsDoneCallback 		= callback;
		clearPlayerHand();
		clearDeck();

		isPlayingCards					= true;
		curBattleCardPlayerRole 		= battleRole;
		Player battleRolePlayer			= battleRole == BattleRole.Attacker ? curBattleCtrl.Attacker : curBattleCtrl.Defender;
		currentCardPlayer = battleRolePlayer;
		updatePlayableCards();
		showPlayerHandBackground(true);

		if(handContainsPlayableCards && onCardPlayableClip != null) {
			MonoSingleton<SoundManager>.Instance.play(onCardPlayableClip, AudioType.SOUND_UI);
		}

		if(handContainsPlayableCards){
			loadPlayerCards();
			updateCardNotifiers();
			playerHand.show();

			if(currentCardPlayerIsAI) {
				battleCardsPlayedButton.show(false);
				currentAI.initSession(GM.currentPhase, curBattleCtrl);
				aiPlayedCard = currentAI.selectCardToPlay();
				if(aiPlayedCard != null) {
					pauseBetweenAIActions(0.25f, playCardAI);
				}
				else {
					pauseBetweenAIActions(0.5f, onBattlePlayerDoneCards);
				}
			}
			else
			if(battleCardsPlayedButton != null){
				battleCardsPlayedButton.configure("", false, true, onBattlePlayerDoneCards);
				if(!GM.cards.hasForcedPlayCards(GM.sc)) {
					battleCardsPlayedButton.show();
				}
				else {
					if(forcedCardsButton != null) {
						forcedCardsButton.show();
					}
				}
			}
		}
		else {
			onBattlePlayerDoneCards();
		}
	}

	/// <summary>
	/// Closes one side's battle plays: hides the hand and buttons, resets role and card player,
	/// clears hand and deck views, then calls onPlayerCardsDoneCallback. Does nothing outside
	/// battle mode.
	/// </summary>
	private void onBattlePlayerDoneCards()
	{
		if(!battleMode)
			return;

		playerHand.hide();

		if(battleCardsPlayedButton != null) {
			battleCardsPlayedButton.show(false);
			battleCardsPlayedButton.removeAllListeners();
		}
		if(forcedCardsButton != null) {
			forcedCardsButton.show(false);
		}

		showBattlePlayZoneBackground(false);
		showPlayerHandBackground(false);

		currentCardPlayer 	= null;
		curBattleCardPlayerRole 	= BattleRole.None;

		clearPlayerHand();
		isPlayingCards = false;
		
		clearDeck();

		if(onPlayerCardsDoneCallback != null) {
			onPlayerCardsDoneCallback();
		}

	}

	//deactivate active battle cards, reset player hand scale position and rotation
	public void onBattleOver(CommonDelegates.VoidDelegate callback = null) {
		// Mirror of onSiegeOver for battles. It also shows the hand background, and curBattleCtrl
		// is cleared only at the end because removeActiveCardsFromTempHand and DeactivateEffects
		// still read the controller.
		ScenarioController sc = GM.sc;
		if(!battleMode)
			return;

		currentCardPlayer = currentPlayer;

		showPlayerHandBackground(true);
		loadPlayerCards();

		battleMode = false;

		cardViewsToDeactivate?.Clear();

		removeActiveCardsFromTempHand(attackerPlayedCards, curBattleCtrl.Attacker);
		removeActiveCardsFromTempHand(defenderPlayedCards, curBattleCtrl.Defender, callback);

		if(playerHand != null && playerHand.Placer.anchors.playAnchor != null) {
			RectTransform playerHandPlayAnchor = playerHand.Placer.anchors.playAnchor;
			playerHandPlayAnchor.localScale = normalPlayScale;
			playerHandPlayAnchor.position 	= normalPlayPosition;
			playerHandPlayAnchor.rotation 	= normalPlayRotation;
		}

		BattleController battle = curBattleCtrl;
		if(MonoSingleton<GameEventActivator>.Instance.hasEffectsToDeactivate) {
			MonoSingleton<GEEFeedbackManager>.Instance.ApplyFeedbackList(MonoSingleton<GameEventActivator>.Instance.DeactivateEffects(sc, battle), null);
		}

		if(cardViewsToDeactivate.Count > 0) {
			onCardsDeactivatedCallback = callback;
			if(cardsReturnToCurrentDeck())
				deck.show(true, deactivateCards);
			else
				deactivateCards();
		}

		curBattleCtrl = null;
	}

	//DRAW CARDS
	//---------------------------------------------------------------------------
	//called from a card effect
	public void drawCards(int numToDraw, CommonDelegates.VoidDelegate callback, CardDeck drawPool = null, bool isPurchase = false) {
		// The callback is stored before the draw starts because onNoCardToDraw may fire it during
		// the call.
		onCardsDrawn = callback;
		drawCards(numToDraw, drawPool, isPurchase);
		drawCardsFromEffect = true;
	}

	//called from normal phase
	public void drawCards(int numToDraw, CardDeck drawPool = null, bool isPurchase = false)
	{
		// A count below 1 skips straight to the discard check through onNoCardToDraw.
		if(numToDraw < 1) {
			onNoCardToDraw();
			return;
		}

		if(drawPool != null && numToDraw > drawPool.count)
			numToDraw = drawPool.count;

		this.drawPool 				= drawPool;
		this.numToDraw 				= numToDraw;
		drawIsPurchase				= isPurchase;
		// The final count is the smaller of the request and what the player can draw or buy; e.g.
		// a request of 3 with 2 drawable cards draws 2. The pool clamp above runs first.
		this.numToDraw 				= isPurchase ? Math.Min(numToDraw, currentCardPlayer.deck.purchasableCount) : Math.Min(numToDraw, currentCardPlayer.deck.drawableCount);

		// With nothing to draw, a human sees an alert whose close continues through
		// onNoCardToDraw; an AI continues at once.
		if(this.numToDraw == 0) {
			if(!currentCardPlayerIsAI) {
				MonoSingleton<AlertManager>.Instance.alertCannotDrawCard(onNoCardToDraw);
				GM.gameScene.showNextPhaseButton(false);
			}
			else {
				onNoCardToDraw();
			}
			return;
		}

		// Hand and active cards hide and the dark filter blocks input while the deck opens; the
		// draw itself runs in the deck's show callback.
		playerHand.setAllCardsInactive();
		playerHand.hide();
		activeCards.hide();

		showDarkFilter(true);
		GM.gameScene.showNextPhaseButton(false);

		deck.show(false, drawCardsCallback);
	}
	public void onNoCardToDraw() {
		if(onCardsDrawn != null)
			onCardsDrawn();
		onStartDiscard();
	}

	/// <summary>
	/// Draws numToDraw cards from the model one at a time and moves the matching deck view into the
	/// hand in the wait-for-collect state. Humans collect by clicking or Enter. For an AI the last
	/// view's move triggers collectDrawnCardsAI. Cards with a revealed draw rule are shown face up
	/// even to an AI, which then waits 2.5 s before collecting.
	/// </summary>
	private void drawCardsCallback()
	{
		// Player decks are refreshed for the current turn and tension index before drawing.
		updateDecks();
		bool collectFlipped = !currentCardPlayerIsAI;

		for(int i = 0; i < numToDraw; i++) {
			Card card = currentCardPlayer.drawCard(drawPool, drawIsPurchase);
			if(card != null) {
				CardView crv = null;
				// Views are matched to model cards through the card reference on their
				// GUICardFront.
				for (int cv = 0; cv < deck.CardCount; cv++) {
					CardView cardView = deck.getCard (cv);
					GUICardFront cf = getCardFront (cardView);
					if(cf != null && cf.card == card) {
						crv = cardView;
						break;
					}
				}

				TweenCallback tween = null;
				if(currentCardPlayerIsAI && i == numToDraw - 1) {
					tween = collectDrawnCardsAI;
				}
				else {
					waitForCardCollect = true;
				}

				playerHand.TakeCard<CSWaitForCollect>(deck, crv, collectFlipped || card.revealedDrawRule, tween);

				if(currentCardPlayerIsAI && card.revealedDrawRule) {
					crv.FlipOnNextMove = true;
					pauseOnAICardCollect = true;
				}
			}
		}

		if(onCardDrawnClip != null) {
			MonoSingleton<SoundManager>.Instance.play(onCardDrawnClip, AudioType.SOUND_UI);
		}
	}

	//DRAW CERTAIN CARDS
	//---------------------------------------------------------------------------
	//draw cards from a filtered deck, the player gets to choose which cards he wants to draw
	public void drawChosenCards(int numToDraw, bool reshuffle, CommonDelegates.VoidDelegate callback, CardDeck drawPool = null) {
		// A zero count calls back at once. A human picks cards in the deck view and confirms with
		// mainButton; an AI picks through selectCardsToDraw once the deck is shown. reshuffle is
		// kept in shuffleAfterDraw and used by onValidateChooseDraw.
		if(numToDraw < 1) {
			if(callback != null) {
				callback();
			}
			return;
		}
		if(drawPool != null && numToDraw > drawPool.count)
			numToDraw = drawPool.count;

		shuffleAfterDraw			= reshuffle;

		this.drawPool 				= drawPool;
		this.numToDraw 				= numToDraw;

		drawCardsFromEffect 		= true;
		onCardsDrawn 				= callback;

		GM.gameScene.showNextPhaseButton(false);

		if(currentCardPlayerIsAI) {
			deck.setInteractable(false);
			deck.show(false, drawAIChosenCardsCallback);
		}
		else {
			showDarkFilter(true);

			mainButton.configure(string.Format(L.str("CardsGUI_DrawMessage"), this.numToDraw), true, false, onValidateChooseDraw);
			deck.setInteractable(true);
			deck.chooseDrawnCards(this.numToDraw, this.drawPool);
		}
	}

	/// <summary>
	/// AI side of a chosen draw: each selected card is drawn in the model, its deck view moves to
	/// the hand, and the last one triggers collectDrawnCardsAI.
	/// </summary>
	private void drawAIChosenCardsCallback() {
		if(currentAI == null)
			return;
		updateDecks();

		bool collectFlipped = !currentCardPlayerIsAI;

		// The AI chooses from the drawable part of its model deck, up to numToDraw cards.
		CardDeck cardsToDraw = currentAI.selectCardsToDraw(currentCardPlayer.deck.drawable(), this.numToDraw);
		if(cardsToDraw == null) { //very improbable
			collectDrawnCardsAI(); //collect empty hand
			return;
		}

		for(int i = 0, iLen = cardsToDraw.count; i < iLen; i++) {
			Card card = cardsToDraw[i];
			if(card != null) {
				currentCardPlayer.drawCard(card);

				CardView crv = null;
				for (int cv = 0; cv < deck.CardCount; cv++) {
					crv = deck.getCard (cv);
					GUICardFront cf = getCardFront (crv);
					if(cf != null && cf.card == card) {
						break;
					}
				}

				if(crv == null) {
					if(i == iLen - 1) {
						collectDrawnCardsAI();
					}
				}
				else {
					TweenCallback tween = null;
					if(i == iLen - 1) {
						tween = collectDrawnCardsAI;
					}
					playerHand.TakeCard<CSWaitForCollect>(deck, crv, collectFlipped, tween);
				}
			}
		}
	}

	//called when the player has chosen which cards he wants to draw, validates the choice and adds the cards to his hand
	private void onValidateChooseDraw() {
		// A null result from validateDrawChoice leaves everything as is, so the player can keep
		// choosing.
		List<CardView> cardsToDraw		= deck.validateDrawChoice();
		if(cardsToDraw != null) {
			for(int i = 0; i < cardsToDraw.Count; i++) {
				CardView crv = cardsToDraw[i];
				playerHand.addCard<CSNormalHoverable>(crv);
				GUICardFront gcf			= getCardFront(crv);
				if(gcf != null) {
					Card card					= gcf.card;
					if(card != null) {
						currentCardPlayer.drawCard(card);	
					}
				}
			}

			hideMainButton();			
			showDarkFilter(false);
			deck.setInteractable(false);
			deck.flip();

			//reshuffle?
			if(shuffleAfterDraw) {
				shuffleAfterDraw = false;
				currentCardPlayer.deck.shuffle();
				List<int> newOrder	= getHandOrderFromCardDeck(deck, currentCardPlayer.deck);
				deck.reorderCardsInState<CSWaitForDrawChoose>(newOrder, validateChooseDrawCallback);
			}
			else {
				validateChooseDrawCallback();
			}
		}
	}

	/// <summary>
	/// Final step of a chosen draw: fires onCardsDrawn once, clears the effect flag and puts the
	/// deck view away.
	/// </summary>
	private void validateChooseDrawCallback() {
		if(onCardsDrawn != null) {
			onCardsDrawn();
		}

		onCardsDrawn				= null;
		drawCardsFromEffect 		= false;

		deck.setAllCardsInactive();
		deck.hide();
	}


	//DRAW AND LOOK
	//---------------------------------------------------------------------------
	//use shuffleAfter to insert the cards back into the deck after the player has seen them
	//use reorder to allow the player to put cards (from top) back into the deck in a different order
	public void examineDeck(int numToExamine, bool shuffleAfter, bool reorder, CommonDelegates.VoidDelegate callback) {
		// With a count below 1 or an empty deck view the callback fires at once; a larger count is
		// clamped to the deck view size.
		if(numToExamine < 1 || deck.CardCount == 0) {
			if(callback != null) {
				callback();
			}
			return;
		}
		if(numToExamine > deck.CardCount)
			numToExamine			= deck.CardCount;
		onDeckExamined				= callback;

		// An AI does not look: with shuffle or reorder, the examined end of its model deck is
		// shuffled and the views reordered to match; otherwise it finishes at once.
		if(currentCardPlayerIsAI) {
			if(shuffleAfter || reorder) {
				currentCardPlayer.deck.shuffleEnd(numToExamine);
				List<int> newOrder	= getHandOrderFromCardDeck(deck, currentCardPlayer.deck);
				deck.reorderCards(newOrder, onDoneExamineDeckCallback);
			}
			else {
				shuffleAfterExamine = false;
				onDoneExamineDeckCallback();
			}
		}
		else {
			this.numToExamine			= numToExamine;
			shuffleAfterExamine 		= shuffleAfter;
			examiningDeck				= true;

			deck.setInteractable(true);
			
			// Reorder confirms through onValidateChooseReorder, which writes the view order back
			// to the model; plain looking ends through onDoneExamineDeck.
			if(reorder) {
				numToReorder			= numToExamine;
				mainButton.configure(L.str("CardsGUI_Done"), true, false, onValidateChooseReorder);
			}
			else {
				mainButton.configure(L.str("CardsGUI_Done"), true, true, onDoneExamineDeck);
			}
			deck.examineCards(numToExamine, reorder);
		}
	}

	/// <summary>
	/// Ends a look-only examination: flips back the examined views, optionally shuffles those cards
	/// in the model and reorders the views to match, then finishes through
	/// onDoneExamineDeckCallback.
	/// </summary>
	public void onDoneExamineDeck() {
		int numDrawables 		= deck.CardCount;
		deck.reorderable 		= false;
		deck.setInteractable(false);
		deck.stopExamineCards();

		//flip cards that have been looked at
		for(int i = 0; i < numToExamine && i < deck.CardCount; i++) {
			// Examined cards are the last numToExamine views; e.g. with 10 views and 3 examined,
			// indexes 9, 8 and 7 are flipped.
			deck[numDrawables - i - 1].Flip();
		}

		//insert back into draw deck
		if(shuffleAfterExamine) {
			currentCardPlayer.deck.shuffleEnd(numToExamine);
			List<int> newOrder	= getHandOrderFromCardDeck(deck, currentCardPlayer.deck);
			deck.reorderCardsInState<CSExamined>(newOrder, onDoneExamineDeckCallback);
		}
		else {
			onDoneExamineDeckCallback();
		}
		mainButton.configure("", false, false, null);
	}

	/// <summary>
	/// Final step of every examination: puts the deck away, fires onDeckExamined once and resets
	/// all examination state.
	/// </summary>
	public void onDoneExamineDeckCallback() {
		deck.setAllCardsInactive();
		deck.hide();
		if(onDeckExamined != null) {
			onDeckExamined();
		}
		onDeckExamined				= null;
		numToExamine				= 0;
		shuffleAfterExamine = false;
		examiningDeck				= false;
	}

	/// <summary>
	/// Order flows from views to the model here, the reverse of the shuffle path: for each model
	/// card, its view index is taken and reorder applies that list.
	/// </summary>
	private void onValidateChooseReorder() {
		List<CardView> validatedCards = deck.validateReorder();
		if(validatedCards == null)
			return;

		int numDrawables 		= deck.CardCount;

		//flip cards that have been looked at
		for(int i = 0; i < numToExamine && i < deck.CardCount; i++) {
			deck[numDrawables - i - 1].Flip();
		}
		
		//reorder
		List<int> newOrder		= getCardDeckOrderFromHand(currentCardPlayer.deck, deck);
		currentCardPlayer.deck.reorder(newOrder);
		mainButton.configure("", false, false, null);
		onDoneExamineDeckCallback();
	}

	//CARDS NOTIFICATION
	//---------------------------------------------------------------------------
	private void updatePlayableCards() {
		// Refreshes the model's playable flags for the current card player and caches whether any
		// is playable; curBattleCtrl is null outside battle.
		handContainsPlayableCards = GM.cards.updatePlayableCards(currentCardPlayer, GM.sc, curBattleCtrl, GM.currentPhase.type);
	}
	
	/// <summary>
	/// Sets each view's marker. A card is forbidden when unplayable or, while forced plays are
	/// pending, when it is not a play-on-draw card; highlighted when playable with no forced plays;
	/// forced-playable cards are also moved to the right end. Pending forced plays always open the
	/// hand. AI hands only get default markers.
	/// </summary>
	private void updateCardNotifiers()
	{ 
		if(currentCardPlayerIsAI) {
			playerHand.setNotifiers(CardNotifierState.DEFAULT);
		}
		else {
			bool forced				= GM.cards.hasForcedPlayCards(GM.sc);
			List<CardView> views 	= playerHand.toList();
			for(int i = 0; i < views.Count; i++) {
				CardView cv = views[i];
				GUICardFront cf			= getCardFront(cv);
				if(cf == null)
					continue;

				Card c					= cf.card;
				if(c != null) {
					if(!c.IsPlayable || (forced && !c.playedUponDrawRule)) {
						cv.SetNotifier(CardNotifierState.FORBIDDEN);
					}
					else if(c.IsPlayable && !forced) {
						cv.SetNotifier(CardNotifierState.HIGHLIGHTED);
					}
					else if(c.IsPlayable && forced) {
						cv.SetNotifier(CardNotifierState.PLAYABLE_FORCED);
						playerHand.moveToRight(cv);
					}
				}
			}

			if(forced) {
				playerHand.show();
			}
		}
	}

	//CARD PLAY
	//---------------------------------------------------------------------------
	private void lockCardPlay(bool locked) {
		if(locked)
			cardPlayLock++;
		else 
			cardPlayLock--;
	}

	/// <summary>
	/// With enable false: marks every card forbidden, clears the buttons and hides the zone of the
	/// current mode. With enable true: shows the forced button while forced plays are pending;
	/// otherwise shows the next-phase, cards-played or continue-discard button that fits. An AI
	/// then picks its next card or ends its session.
	/// </summary>
	private void enableCardPlay(bool enable)
	{
		if(cardPlayLock > 0)
			return;
		if(enable)
		{
			if(!GM.cards.hasForcedPlayCards(GM.sc)) {
				if(forcedCardsButton != null) {
					forcedCardsButton.show(false);
				}

				// A value below 1 means no discard is owed.
				if(currentCardPlayer.numCardsToDiscard(GM.currentScenario.allowExtraCardsAfterPurchase, GM.phases.currentPhaseType) < 1) {
					hideMainButton();
					if(!prePhaseCardPlay && !siegeMode && !battleMode) {
						if(GM.currentPhase.showNextPhaseButton)
							GM.gameScene.showNextPhaseButton(true);
					}
					else {
						if(battleCardsPlayedButton != null && battleMode && !currentCardPlayerIsAI) {
							battleCardsPlayedButton.setInteractable(true);
							battleCardsPlayedButton.show(true);
						}
						else
						if(cardsPlayedButton != null && !currentCardPlayerIsAI) {
							cardsPlayedButton.setInteractable(true);
							cardsPlayedButton.show(true);
						}
					}
				}
				else {
					// In the draw phase's pre-phase plays, excess cards are dealt with after the
					// session closes, so the cards-played button is offered instead of the discard
					// prompt.
					if(GM.currentPhase.type == GamePhaseType.DrawCard && prePhaseCardPlay) {
						if(cardsPlayedButton != null && !currentCardPlayerIsAI) {
							cardsPlayedButton.setInteractable(true);
							cardsPlayedButton.show(true);
						}
					}
					else
					if(mainButton != null && !currentCardPlayerIsAI) {
						mainButton.configure("CardsGUI_ContinueDiscard", true, true, onStartDiscard);
					}
				}
			}
			else {
				if(forcedCardsButton != null) {
					forcedCardsButton.show(true);
				}
			}

			// With no pick, battle and siege end the AI side's plays and other modes close the
			// pre-phase session; a pick shows the mode's zone and is played after 0.25 s.
			if(currentCardPlayerIsAI) {
				CardsAI cardsAI 		= currentAI;
				aiPlayedCard 			= cardsAI != null ? cardsAI.selectCardToPlay() : null;
				if(battleMode) {
					if(aiPlayedCard != null) {
						showBattlePlayZoneBackground(true);
					}
					else {
						onBattlePlayerDoneCards();
					}
				}
				else
				if(siegeMode) {
					if(aiPlayedCard != null) {
						if(currentCardPlayer == besiegerPlayer){
							showBesiegerPlayZoneBackground(true);
						}
						else if(currentCardPlayer == besiegedPlayer){
							showBesiegedPlayZoneBackground(true);
						}
					}
					else {
						onSiegePlayerDoneCards();
					}
				}
				else
				if(aiPlayedCard == null) {
					stopPrePhaseCardPlay();
				}
				else {
					showPlayZoneBackground(true);					
				}
				
				if(aiPlayedCard != null) {
					pauseBetweenAIActions(0.25f, playCardAI);
				}
			}
			else { 
				if(battleMode) {
					showBattlePlayZoneBackground(true);
				}
				else
				if(siegeMode) {
					if(currentCardPlayer == besiegerPlayer){
						showBesiegerPlayZoneBackground(true);
					}
					else if(currentCardPlayer == besiegedPlayer){
						showBesiegedPlayZoneBackground(true);
					}
				}
				else {
					showPlayZoneBackground(true);
				}
			}
		}
		else
		{
			playerHand.setNotifiers(CardNotifierState.FORBIDDEN);
			if(mainButton != null) {
				mainButton.configure("", false, false, null);				
			}
			if(cardsPlayedButton != null) {
				cardsPlayedButton.show(false);
			}
			if(battleCardsPlayedButton != null) {
				battleCardsPlayedButton.show(false);			
			}
			if(battleMode) {
				showBattlePlayZoneBackground(false);
			}
			else
			if(siegeMode) {
				showBesiegerPlayZoneBackground(false);
				showBesiegedPlayZoneBackground(false);
			}
			else
			showPlayZoneBackground(false);
		}
	}


	//---------------------------------------------------------------------------
	// CARD DISCARD
	//---------------------------------------------------------------------------
	//start purge of cards if player reached maximum numer of cards or drew too much
	public void onStartDiscard()
	{
		// Closes card play and checks the hand size. With no card player, or nothing to discard,
		// it hides the three views and offers the next phase; otherwise it starts the discard,
		// after 0.75 s for an AI.
		showPlayZoneBackground(false);

		isPlayingCards = false;
		
		if(currentCardPlayer == null) {
			playerHand.hide();
			activeCards.hide();
			deck.hide();
			if(GM.currentPhase.showNextPhaseButton)
				GM.gameScene.showNextPhaseButton(true);
			return;
		}

		int numcardsToDiscard 	= currentCardPlayer.numCardsToDiscard(GM.currentScenario.allowExtraCardsAfterPurchase, GM.phases.currentPhaseType);
		hideMainButton();

		// Map regions become interactive again now that play is over.
		GSM.map.setRegionInteractions(true, true);

		if(numcardsToDiscard > 0)
		{
			GM.gameScene.showNextPhaseButton(false);
			if(currentCardPlayerIsAI) {
				pauseBetweenAIActions(0.75f, initDiscard);
			}
			else {
				initDiscard();
			}
		}
		else
		{
			playerHand.hide();
			activeCards.hide();
			deck.hide();
			if(GM.currentPhase.showNextPhaseButton)
				GM.gameScene.showNextPhaseButton(true);
		}
	}

	//called from normal phase and from effects that requires discard cards
	private void initDiscard() {
		// The AI's choice starts from the callback handed to chooseDiscardCards; the human uses
		// mainButton, which shows the owed count and confirms through onValidateDiscard.
		TweenCallback callback = null;

		showDarkFilter(true);

		if(currentCardPlayerIsAI) {
			callback = discardCardsAIPre;
		}
		else
		if(mainButton != null) {
			mainButton.configure(string.Format(L.str("CardsGUI_DiscardMessage"), currentCardPlayer.numCardsToDiscard(GM.currentScenario.allowExtraCardsAfterPurchase, GM.phases.currentPhaseType)), true, false, onValidateDiscard);
		}

		playerHand.setNotifiers(CardNotifierState.DEFAULT);
		playerHand.chooseDiscardCards(currentCardPlayer.numCardsToDiscard(GM.currentScenario.allowExtraCardsAfterPurchase, GM.phases.currentPhaseType), callback);
	}
	
	//callback from end of discard of extra cards
	private void onValidateDiscard() {
		// Each chosen view is flipped, made inactive and put at index 0 of the deck view, while
		// its model card moves from the hand to index 0 of the model deck and loses its in-hand,
		// active and just-played flags. Only the last view's move carries validateDiscardCallback.
		List<CardView> views		= playerHand.validateDiscard(true);
		if(views != null)
		{
			hideMainButton();
			for(int i = 0; i < views.Count; i++) {
				CardView crv = views[i];
				if(crv == null)
					continue;

				crv.Flip();
				crv.CurrentState 			= new CSInactive(crv);
				crv.ClearNotifier();
				playerHand.removeCard(crv, false, true);
				if(i == views.Count - 1)
					deck.addCard(crv, 0, validateDiscardCallback);
				else 
					deck.addCard(crv, 0);
				GUICardFront gcf			= getCardFront(crv);
				if(gcf != null) {
					currentCardPlayer.cardsInHand.removeCard(gcf.card);
					currentCardPlayer.deck.addCard(gcf.card, 0);

					gcf.card.inHand 			= false;
					gcf.card.IsActive 			= false;
					gcf.card.JustPlayed 		= false;
				}
			}
			if(onCardDiscardedClip != null) {
				MonoSingleton<SoundManager>.Instance.play(onCardDiscardedClip, AudioType.SOUND_UI);
			}
		}
	}

	private void validateDiscardCallback() {
		showDarkFilter(false);
		deck.hide();
		playerHand.setAllCardsNormal();
		playerHand.setNotifiers(CardNotifierState.FORBIDDEN);
		playerHand.hide();

		// A human in pre-phase plays goes back to the cards-played button; otherwise the
		// next-phase button appears if the phase uses it.
		if(prePhaseCardPlay && !currentCardPlayerIsAI) {
			cardsPlayedButton.setInteractable(true);
			cardsPlayedButton.show();
		}
		else {
			if(GM.currentPhase.showNextPhaseButton)
				GM.gameScene.showNextPhaseButton(true);
		}
	}

	//CARDS CAN BE PLAYED AT ANY TIME DURING CERTAIN PHASE
	//---------------------------------------------------------------------------
	public void startPrePhaseCardPlay(CommonDelegates.VoidDelegate callback) {
		// Opens play during a phase: map regions stop taking input, the cards-played button ends
		// the session and callback runs on stop. Pending forced plays hide that button and show
		// the forced button. An AI picks at once, and no pick ends the session immediately.
		updatePlayableCards();
		if(handContainsPlayableCards && onCardPlayableClip != null) {
			MonoSingleton<SoundManager>.Instance.play(onCardPlayableClip, AudioType.SOUND_UI);
		}
		updateCardNotifiers();
		if(GSM.map != null) {
			GSM.map.setRegionInteractions(false, true);
		}

		isPlayingCards = true;
		prePhaseCardPlay = true;
		onStopPlayingCards = callback;
		if(cardsPlayedButton != null && !currentCardPlayerIsAI) {
			cardsPlayedButton.setInteractable(true);
			// Listeners are replaced so the button only stops this session.
			cardsPlayedButton.removeAllListeners();
			cardsPlayedButton.addListener(stopPrePhaseCardPlay);

			if(!currentCardPlayer.cardsInHand.hasForcedPlayCards) {
				cardsPlayedButton.show();
			}
			else {
				cardsPlayedButton.show(false);
			}
		}
		if(currentCardPlayer.cardsInHand.hasForcedPlayCards) {
			if(forcedCardsButton != null) {
				forcedCardsButton.show(true);
			}
		}

		if(currentCardPlayerIsAI && currentAI != null) {
			currentAI.initSession(GM.sc.Phases.current, null);
			aiPlayedCard = currentAI.selectCardToPlay();
			if(aiPlayedCard == null) {
				stopPrePhaseCardPlay();
			}
			else {
				pauseBetweenAIActions(0.25f, playCardAI);
			}
		}
		
		showPlayZoneBackground(true);
	}

	//clean stuff up and execute callback
	public void stopPrePhaseCardPlay() {
		prePhaseCardPlay 			= false;
		
		cardsPlayedButton.setInteractable(false);
		cardsPlayedButton.show(false);

		isPlayingCards 				= false;
		playerHand.hide();
		activeCards.hide();
		GSM.map.setRegionInteractions(true, true);
		playerHand.setNotifiers(CardNotifierState.FORBIDDEN);
		showPlayZoneBackground(false);

		// The callback is copied and cleared before being run, so a callback that opens a new
		// session can set onStopPlayingCards without it being wiped afterwards.
		CommonDelegates.VoidDelegate callback = onStopPlayingCards;
		onStopPlayingCards = null;

		if(callback != null) {
			callback();
		}
	}

	//REGULAR CARD TO EFFECT CALLS
	//---------------------------------------------------------------------------
	//calls to CardEventActivator
	private void playCard(Player	player, Card	card, CardView	cv)
	{
		// Plays card in the model and starts its effects. Ignored unless the player still holds
		// the card. Play is disabled and locked here; OnCardAppliedActiveCardsUpdated releases the
		// lock once the card's effects and the active-card pass are done.
		if(player == null || card == null || cv == null)
			return;

		if(!player.cardsInHand.contains(card))
			return;

		//snap other cards back to anchor
		playerHand.placeAllCards();

		GM.gameScene.showNextPhaseButton(false);
	
		GamePhaseType phaseType 	= GM.phases.currentPhaseType;
		cv.ClearNotifier();

		// Each play takes the next play order, and Init records turn, order, phase and
		// GM.currentPlayer, which is passed even when another side plays in battle or siege.
		int playOrder 				= GM.cards.nextPlayOrder();
		card.Init(true, GM.currentScenario.currentTurn, playOrder, phaseType, GM.currentPlayer);

		updateAchievements();

		player.playCard(card);

		bool cancellable			= card.autoCancellable;

		enableCardPlay(false);
		lockCardPlay(true);
	
		MonoSingleton<GameEventActivator>.Instance.ActivateEvent(card, curBattleCtrl, onCardApplied);
	}

	/// <summary>
	/// Callback of effect activation. A card left with no active effect is deactivated at once;
	/// then active cards are re-evaluated and play resumes in OnCardAppliedActiveCardsUpdated for
	/// the same card.
	/// </summary>
	private void onCardApplied(AbstractGameEvent evt) {
		if(evt == null || !(evt is Card))
			return;
		Card card = evt as Card; //card might have changed since

		if(!card.HasActiveEffect()) {
			CardView cv 			= getCardViewForCard(card);
			if(cv != null) {
				if(cardViewsToDeactivate == null) {
					cardViewsToDeactivate = new List<CardView>();
				}
				cardViewsToDeactivate.Add(cv);
				// This immediate deactivation has no follow-up; play continues through
				// updateActiveCards below.
				onCardsDeactivatedCallback = null;
				deactivateCards();
			}
		}
			
		activeCards.show(true);
		updateDecks();

		updateActiveCards( () => OnCardAppliedActiveCardsUpdated(card));
	}

	/// <summary>
	/// Releases the lock taken in playCard and decides what comes next. In battle or siege the card
	/// goes to onCardPlayed and the side ends when asked or when nothing is playable. Otherwise
	/// play continues, a discard starts, or pre-phase play closes.
	/// </summary>
	private void OnCardAppliedActiveCardsUpdated(Card card) {
		updatePlayableCards();
		updateCardNotifiers();
		lockCardPlay(false);

		if(battleMode) {
			if(onCardPlayed != null) {
				onCardPlayed(card);
			}
			if(stopBattleCardPlayAfterCurrent || !currentCardPlayer.hasPlayableCards) {
				stopBattleCardPlayAfterCurrent = false;
				onBattlePlayerDoneCards();
			}
			else {
				enableCardPlay(true);
			}
		}
		else
		if(siegeMode) {
			if(onCardPlayed != null) {
				onCardPlayed(card);
			}
			if(stopSiegeCardPlayAfterCurrent || !currentCardPlayer.hasPlayableCards) {
				stopSiegeCardPlayAfterCurrent = false;
				onSiegePlayerDoneCards();
			}
			else {
				enableCardPlay(true);
			}
		}
		else
		if(handContainsPlayableCards)
		{
			enableCardPlay(true);
		}
		else 
		{
			if(forcedCardsButton != null) {
				forcedCardsButton.show(false);
			}

			int numCardsToDiscard = currentCardPlayer.numCardsToDiscard(GM.currentScenario.allowExtraCardsAfterPurchase, GM.phases.currentPhaseType);
			
			showPlayZoneBackground(false);
			
			if(numCardsToDiscard > 0)
			{
				if(prePhaseCardPlay && GM.currentPhase.type == GamePhaseType.DrawCard) { // too much cards to discard in draw step (ex: vae victis), close pre phase drawing to discard cards
					stopPrePhaseCardPlay();
				}
				else {
					onStartDiscard();
				}
			}
			else
			{
				if(prePhaseCardPlay) {
					stopPrePhaseCardPlay();
				}
				else if(GM.currentPhase.showNextPhaseButton) {
					GM.gameScene.showNextPhaseButton(true);
				}
			}
		
		}

		// Both stop requests are cleared on every path, so a request never carries over to the
		// next card.
		stopSiegeCardPlayAfterCurrent = false;
		stopBattleCardPlayAfterCurrent = false;
	}

	/// <summary>
	/// Starts the re-evaluation chain. The model splits cards into ones to activate and ones to
	/// take out, and views of the latter join the queue. After any effect tests the chain
	/// deactivates views, then effects, then applies new effects, repeating while effects apply;
	/// callback fires at the end.
	/// </summary>
	public void updateActiveCards(CommonDelegates.VoidDelegate callback) {
		ScenarioController sc			= GM.sc;
		onActiveCardsUpdatedCallback	= callback;
		// Reset so an earlier unfinished chain cannot hold this one back.
		onActiveCardsUpdatedCallbackLock = 0;

		CardDeck cardsToActivate; // can be used but not empyt in foloow-up methods (orientations, autosets)
		CardDeck inactiveCards; //deactivated cards pool
		sc.Cards.updateActiveCards(sc, curBattleCtrl, out cardsToActivate, out inactiveCards);

		MonoSingleton<GameEventActivator>.Instance.SetEventsWithNewEffects(cardsToActivate.ToGameEvents());

		if(cardViewsToDeactivate == null) {
			cardViewsToDeactivate = new List<CardView>();
		}
		for(int i = 0, iLen = inactiveCards.count; i < iLen; i++) {
			CardView cv = getCardViewForCard(inactiveCards[i]);
			if(cv != null) {
				// AddUnique keeps a view that is already queued from being handled twice.
				cardViewsToDeactivate.AddUnique(cv);
			}
		}

		if(MonoSingleton<GameEventActivator>.Instance.hasEffectsToTest) {
			MonoSingleton<GameEventActivator>.Instance.TestEffectsContinuation(initDeactivateCards);
		}
		else {
			initDeactivateCards();
		}
	}

	/// <summary>
	/// Deactivates queued views first and then effects; with no views queued it goes straight to
	/// effect deactivation.
	/// </summary>
	private void initDeactivateCards() {
		ScenarioController sc			= GM.sc;
		if(cardViewsToDeactivate.Count > 0) {
			onCardsDeactivatedCallback = deactivateEffects;
			if(cardsReturnToCurrentDeck())
				deck.show(true, deactivateCards);
			else
				deactivateCards();
		}
		else {
			deactivateEffects();
		}
	}

	private void deactivateEffects() {
		// Raised once per pass and lowered by onActiveCardsUpdated.
		onActiveCardsUpdatedCallbackLock++;
		if(MonoSingleton<GameEventActivator>.Instance.hasEffectsToDeactivate) {
			MonoSingleton<GEEFeedbackManager>.Instance.ApplyFeedbackList(MonoSingleton<GameEventActivator>.Instance.DeactivateEffects(GM.sc, curBattleCtrl), applyNewEffectsForActiveCards);
		}
		else {
			applyNewEffectsForActiveCards();
		}
	}

	private void onActiveCardsUpdated() {
		if(onActiveCardsUpdatedCallbackLock > 0)
			onActiveCardsUpdatedCallbackLock--;
		
		if(onActiveCardsUpdatedCallbackLock == 0 && onActiveCardsUpdatedCallback != null) {
			CommonDelegates.VoidDelegate callback = onActiveCardsUpdatedCallback;
			onActiveCardsUpdatedCallback = null;
			if(callback != null) {
				callback();
			}
		}
	}

	private void applyNewEffectsForActiveCards() {
		if(MonoSingleton<GameEventActivator>.Instance.hasNewEffectForActiveEvents) {
			MonoSingleton<GameEventActivator>.Instance.ApplyNewEffectsForActiveEvents(onApplyingNewEffectsForActiveCardsOver);
		}
		else {
			onActiveCardsUpdated();
		}
	}

	private void onApplyingNewEffectsForActiveCardsOver(bool effectsActuallyApplied) {
		// When at least one effect applied, updateActiveCards runs again with the same callback,
		// since new effects may end other cards, and the lock is reset there. With none applied
		// the callback fires directly.
		updateDecks();
		updatePlayableCards();
		if(effectsActuallyApplied) { //if at least one effect have been applied on cards
			updateActiveCards(onActiveCardsUpdatedCallback); //go again to reassess cards to deactivate and continue (IMPORTANT TO KEEP LAST ACTIVE CARD SIZE, used by sc.cards.lastOfActiveBackup())
		}
		else {
			if(onActiveCardsUpdatedCallback != null) {
				onActiveCardsUpdatedCallback();
			}
		}
	}

	//CARDS INACTIVATION/DEACTIVATION
	//---------------------------------------------------------------------------
	//remove player's active cards from gui hand (battle and siege backup hands source)
	private void removeActiveCardsFromTempHand(CardsHand source, Player player, CommonDelegates.VoidDelegate callback = null) {
		// Asks the model which of the side's cards played this turn and phase end now and queues
		// their views from source. Active views move back to activeCards. With nothing queued the
		// callback rides on the last move, or fires at once when source is empty; with views
		// queued it is not used here.
		ScenarioController sc = GM.sc;
		if(source == null || player == null) {
			if(callback != null)
				callback();
			return;
		}
		
		CardDeck cardPlayed = sc.Cards.cardsPlayed(player.nationSide, sc.Current.currentTurn, sc.Phases.currentPhaseType, true);
		CardDeck cardsToDeactivate = sc.Cards.updateActiveCardsForNextPhase(cardPlayed, sc, curBattleCtrl);
		if(cardViewsToDeactivate == null) {
			cardViewsToDeactivate = new List<CardView>();
		}
		
		for(int i = 0; i < cardsToDeactivate.count; i++) {
			Card c 				= cardsToDeactivate[i];
			CardView cv			= getCardViewForCard(c, source);
			if(cv != null) {
				cardViewsToDeactivate.Add(cv);
			}
		}
		
		if(cardViewsToDeactivate.Count == 0) {
			if(source.CardCount > 0) {
				takeActiveCards(source, activeCards, callback);
			}
			else {
				if(callback != null)
					callback();
			}
		}
		else {
			takeActiveCards(source, activeCards);
		}

		source.hide();
	}

	/// <summary>
	/// Moves every view whose card is still active from source to destination. The callback is
	/// attached to the last such view, found with FindLastIndex, and fires at once when none is
	/// active.
	/// </summary>
	private void takeActiveCards(CardsHand source, CardsHand destination, CommonDelegates.VoidDelegate callback = null) {
		if(source == null || destination == null)
			return;

		int numCards			= source.CardCount;
		List<CardView> views = source.toList();
		int last				= views.FindLastIndex(v => getCard(v) != null && getCard(v).IsActive);
		if(last < 0 && callback != null)
			callback();
		for(int i = 0; i < numCards; i++) {
			CardView cv 			= views[i];
			Card card				= getCard(cv);
			if(card != null && card.IsActive) {
				if(i == last && callback != null)
					destination.TakeCard<CSNormalHoverable>(source, cv, false, () => { callback(); });
				else
					destination.TakeCard<CSNormalHoverable>(source, cv);
			}
		}
	}

	//plays a card's deactivate effects and removes the card if it is returned to top of the deck
	public void removeCardsFromEffect(List<Card> list, CommonDelegates.VoidDelegate callback = null) {
		// Views are searched first in the played-card hands of the current mode (or activeCards),
		// then in the player hand, where the card also loses its in-hand flag, then in every hand.
		// The callback fires once deactivateCards ends.
		onCardsDeactivatedCallback		= callback;

		if(list == null) {
			if(onCardsDeactivatedCallback != null) {
				onCardsDeactivatedCallback();
			}
			return;
		}

		if(cardViewsToDeactivate == null) {
			cardViewsToDeactivate = new List<CardView>();
		}

		for(int i = 0; i < list.Count; i++) {
			Card card				= list[i];
			CardView cv;

			if(battleMode) {
				cv 					= getCardViewForCard(card, attackerPlayedCards);
				if(cv == null) {
					cv 				= getCardViewForCard(card, defenderPlayedCards);
				}
			}
			else if(siegeMode) {
				cv 					= getCardViewForCard(card, besiegerPlayedCards);
				if(cv == null) {
					cv 				= getCardViewForCard(card, besiegedPlayedCards);
				}
			}
			else {
				cv					= getCardViewForCard(card, activeCards);
			}

			if(cv == null) {
				cv 					= getCardViewForCard(card, playerHand);
				if(cv != null) {
					card.inHand		= false;
				}
				else {
					cv 				= getCardViewForCard(card);
				}
			}

			if(cv != null) {
				if(cardViewsToDeactivate == null) {
					cardViewsToDeactivate = new List<CardView>();
				}
				cardViewsToDeactivate.Add(cv);
			}
		}

		if(cardsReturnToCurrentDeck())
			deck.show(true, deactivateCards);
		else
			deactivateCards();
	}

	//deactivates cards in play (active, battle or siege hands)
	public void deactivateCardsFromEffect(List<Card> list, CommonDelegates.VoidDelegate callback = null) {
		// Same flow as removeCardsFromEffect, but only the mode's played-card hands or activeCards
		// are searched, so cards in hand are left alone.
		onCardsDeactivatedCallback		= callback;

		if(list == null) {
			if(onCardsDeactivatedCallback != null) {
				onCardsDeactivatedCallback();
			}
			return;
		}

		if(cardViewsToDeactivate == null) {
			cardViewsToDeactivate = new List<CardView>();
		}

		for(int i = 0; i < list.Count; i++) {
			Card card				= list[i];
			CardView cv;

			if(battleMode) {
				cv 					= getCardViewForCard(card, attackerPlayedCards);
				if(cv == null) {
					cv 				= getCardViewForCard(card, defenderPlayedCards);
				}
			}
			else if(siegeMode) {
				cv 					= getCardViewForCard(card, besiegerPlayedCards);
				if(cv == null) {
					cv 				= getCardViewForCard(card, besiegedPlayedCards);
				}
			}
			else {
				cv					= getCardViewForCard(card, activeCards);
			}

			if(cv != null) {
				cardViewsToDeactivate.Add(cv);
			}
		}

		if(cardsReturnToCurrentDeck())
			deck.show(true, deactivateCards);
		else
			deactivateCards();
	}

	//CARD DEACTIVATION, DISCARD
	//---------------------------------------------------------------------------
	private void deactivateCards() {
		// Works on a snapshot because entries leave the shared list during the loop. A card still
		// in the game goes back face down, to the deck view when it belongs to currentCardPlayer,
		// otherwise flown to the hidden deck point and destroyed. Removed cards fly to the destroy
		// point. onCardsDeactivated is tied to the last entry, and touched hands re-place their
		// cards at the end.
		if(ListUtil.isNullOrEmpty(cardViewsToDeactivate)) {
			onCardsDeactivated();
			return;
		}

		List<CardsHand> handsToPlaceback = new List<CardsHand>();
		CardView[] cardViewsToProcess = cardViewsToDeactivate.ToArray();

		for(int i = 0; i < cardViewsToProcess.Length; i++) {
			CardView crv 			= cardViewsToProcess[i];			
			cardViewsToDeactivate.Remove(crv);

			CardsHand parentHand 	= crv.Owner;
			Card card				= getCard(crv);
			if(card == null || parentHand == null) {
				if(i == cardViewsToProcess.Length - 1)
					onCardsDeactivated();
				continue;
			}
			if(!handsToPlaceback.Contains(parentHand))
				handsToPlaceback.Add(parentHand);

			if(!card.isRemovedFromGame) {
				// The card's owner is looked up by side; only the current card player's deck is on
				// screen to take the view.
				Player cardPlayer = GM.players.with(card.Side);
				if(currentCardPlayer == cardPlayer) {
					crv.Flip();
					parentHand.removeCard(crv, false, false);
					deck.addCard(crv, 0);
					if(i == cardViewsToProcess.Length - 1)
						onCardsDeactivated();
				}
				else {
					if(i == cardViewsToProcess.Length - 1)
						crv.MoveAndDestroy(opponentHiddenDeckRoot.position, opponentHiddenDeckRoot.localScale, opponentHiddenDeckRoot.rotation, onCardsDeactivated);
					else
						crv.MoveAndDestroy(opponentHiddenDeckRoot.position, opponentHiddenDeckRoot.localScale, opponentHiddenDeckRoot.rotation);
					parentHand.removeCard(crv, false, false);
				}
			}
			else {
				if(i == cardViewsToProcess.Length - 1)
					removeCardFromGUI(crv, onCardsDeactivated);
				else
					removeCardFromGUI(crv);
				parentHand.removeCard(crv, false, true);
			}
		}
		for(int i = 0; i < handsToPlaceback.Count; i++) {
			handsToPlaceback[i].placeAllCards();
		}
	}

	/// <summary>
	/// True when any queued view's card stays in the game and belongs to the turn's player, so
	/// callers show the deck first and the cards have a visible place to go.
	/// </summary>
	private bool cardsReturnToCurrentDeck() {
		if(ListUtil.isNullOrEmpty(cardViewsToDeactivate))
			return false;
		for(int i = 0; i < cardViewsToDeactivate.Count; i++) {
			CardView crv 			= cardViewsToDeactivate[i];
			CardsHand parentHand 	= crv.Owner;
			Card card				= getCard(crv);
			if(card == null || parentHand == null) {
				continue;
			}
			if(!card.isRemovedFromGame && card.Side == GM.currentPlayer.nationSide) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// The view is made inactive first so it ignores input while it flies to the destroy point.
	/// </summary>
	private void removeCardFromGUI(CardView cv, TweenCallback callback = null) {
		if(cv == null)
			return;
		cv.CurrentState				= new CSInactive(cv);
		cv.MoveAndDestroy(cardDestroyRoot.transform.position, cardDestroyRoot.transform.localScale, cardDestroyRoot.transform.rotation, callback);
	}

	private void onCardsDeactivated() {

		if(onCardsDeactivatedCallback != null) {
			CommonDelegates.VoidDelegate callback = onCardsDeactivatedCallback;
			onCardsDeactivatedCallback = null;
			callback();
		}
	}

	//CARD ACTION CALLBACKS
	//---------------------------------------------------------------------------
	public void OnPlayerHandEvent(CARD_EVENT _type, CardView card)
	{
		// Routes player hand events to their handlers; events not listed are ignored.
		switch(_type) {
			case CARD_EVENT.SELECTED:{
				OnCardSelected(card);
				break;
			}
			case CARD_EVENT.UNSELECTED:{
				OnCardUnselected(card);
				break;
			}
			case CARD_EVENT.COLLECTED:{
				OnDrawnCardsCollected(card);
				break;
			}
			case CARD_EVENT.FORBIDEN_CLICKED:{
				OnForbiddenClicked(card);
				break;
			}
			case CARD_EVENT.PLAYED: {
				OnCardPlay(card);
				break;
			}
			case CARD_EVENT.CHOOSE_FOR_DISCARD: {
				OnCardChosenForDiscard();
				break;
			}
			case CARD_EVENT.UNCHOOSE_FOR_DISCARD: {
				OnCardUnchosenForDiscard(card);
				break;
			}
			case CARD_EVENT.HOVER: {
				OnHandHover(card);
				break;
			}
			case CARD_EVENT.UNHOVER: {
				OnHandUnhover(card);
				break;
			}

			case CARD_EVENT.UNFOLD: {
				OnHandUnfold();
				break;
			}
			case CARD_EVENT.FOLD: {
				OnHandFold();
				break;
			}

			case CARD_EVENT.START_DRAG: {
				OnCardStartDrag(card);
				break;
			}
			case CARD_EVENT.STOP_DRAG: {
				OnCardStopDrag(card);
				break;
			}
		}
	}

	private void OnCardStartDrag(CardView cv) {
		// Active cards stop reacting during a drag, and the dragged view stops blocking raycasts
		// so the drop target under it can be hit.
		if(cv == null)
			return;
		isDragging = true;
		activeCards.setAllCardsInactive();
		cv.BlockRaycast(false);
	}

	private void OnCardStopDrag(CardView cv) {
		if(cv == null)
			return;
		isDragging = false;
		activeCards.setAllCardsNormal();
		cv.BlockRaycast(true);
	}

	private void OnActiveCardsEvent(CARD_EVENT _type, CardView card) {
		// Hover and unhover over active cards are forwarded to the player hand as outside
		// interaction, except for AI players and, for unhover, during a drag.
		switch (_type) {
			case CARD_EVENT.HOVER:
				if(!currentCardPlayerIsAI)
					playerHand.notifyRecentInteractionExt();
				break;
			case CARD_EVENT.UNHOVER:
				if(!isDragging && !currentCardPlayerIsAI)
					playerHand.notifyEndInteractionExt();
				break;
		}
	}

	private void OnDeckEvent(CARD_EVENT _type, CardView card) {
		switch(_type) {
			case CARD_EVENT.CHOOSE_FOR_DRAW:
				OnCardChosenForDraw(card);
				break;
			case CARD_EVENT.UNCHOOSE_FOR_DRAW:
				OnCardUnchosenForDraw(card);
				break;
			case CARD_EVENT.START_DRAG:
				OnCardStartDrag(card);
				break;
			case CARD_EVENT.STOP_DRAG:
				OnCardStopDrag(card);
				break;
			case CARD_EVENT.CHOOSE_FOR_REORDER:
				OnCardChosenForReorder(card);
				break;
			case CARD_EVENT.UNCHOOSE_FOR_REORDER:
				OnCardUnchosenForReorder(card);
				break;
		}
	}

	//HOVER
	//---------------------------------------------------------------------------
	private void OnHandHover(CardView card) {
		// The zone glows when the hovered card is playable, in the forced colour for forced cards;
		// outside battle and siege the active cards are also shown.
		updatePlayZoneHighlight(card.NotifierState == CardNotifierState.HIGHLIGHTED || card.NotifierState == CardNotifierState.PLAYABLE_FORCED, card.NotifierState == CardNotifierState.PLAYABLE_FORCED);

		if(!battleMode  && !siegeMode)
			activeCards.show();
	}
	private void OnHandUnhover(CardView card) {
		if(card.CurrentState.GetType() != typeof(CSSelected)) { //otherwise card is reserved 
			updatePlayZoneHighlight(false);
		}
	}

	/// <summary>
	/// Unfold and fold only play sounds here, with fold also putting away active cards during
	/// activation, the deck and the zone glow.
	/// </summary>
	private void OnHandUnfold() {
		MonoSingleton<SoundManager>.Instance.play(onCardSelectedClip, AudioType.SOUND_UI);
	}

	private void OnHandFold() {
		MonoSingleton<SoundManager>.Instance.play(onCardUnselectedClip, AudioType.SOUND_UI);
		if(MonoSingleton<GameEventActivator>.Instance.isActivatingCard) {
			activeCards.hide();
		}

		// The deck stays visible while an effect draw or a deck examination runs.
		if(!drawCardsFromEffect && !examiningDeck) {
			deck.hide();
		}
		updatePlayZoneHighlight(false);
	}

	//CARD SELECTION, DRAW, PLAY, DISCARD, REORDER
	//---------------------------------------------------------------------------
	private void OnCardPlay(CardView cardView)
	{
		// The view moves into the played-card hand of the role now playing, or activeCards outside
		// battle and siege, before the model play starts, so effects that look up views find it
		// there.
		Card card = getCard(cardView);
		if(card == null)
			return;

		if(onCardPlayedClip != null) {
			MonoSingleton<SoundManager>.Instance.play(onCardPlayedClip, AudioType.SOUND_UI);
		}

		playerHand.removeCard(cardView, false, false);
		if(battleMode) {
			if(curBattleCardPlayerRole == BattleRole.Attacker) {
				attackerPlayedCards.addCard(cardView);
			}
			else {
				defenderPlayedCards.addCard(cardView);
			}
		}
		else 
		if(siegeMode) {
			if(curSiegeCardPlayerRole == BattleRole.Attacker) {
				besiegerPlayedCards.addCard(cardView);
			}
			else {
				besiegedPlayedCards.addCard(cardView);
			}
		}
		else {
			activeCards.addCard(cardView);
		}

		MonoSingleton<UserActionsManager>.Instance.onCardPlayed(card);
		playCard(currentCardPlayer, card, cardView);
	}

	private void OnForbiddenClicked(CardView c) {
	}

	private void OnCardSelected(CardView card) {
		// Selection glows the zone for playable cards but never in the forced colour, unlike
		// hover.
		updatePlayZoneHighlight(card.NotifierState == CardNotifierState.HIGHLIGHTED || card.NotifierState == CardNotifierState.PLAYABLE_FORCED, false);
		
		if(onCardSelectedClip != null) {
			MonoSingleton<SoundManager>.Instance.play(onCardSelectedClip, AudioType.SOUND_UI);
		}
	}

	private void OnCardUnselected(CardView card) {
		updatePlayZoneHighlight(false);

		if(onCardUnselectedClip != null) {
			MonoSingleton<SoundManager>.Instance.play(onCardUnselectedClip, AudioType.SOUND_UI);
		}
	}

	private void OnDrawnCardsCollected(CardView c) {
		// End of a draw. Effect draws only fire onCardsDrawn. Normal draws open play when
		// something is playable: the AI picks with the owed discard count in mind, and the human
		// gets a discard prompt or the next-phase button, neither while forced plays are pending.
		// With nothing playable it goes to the discard check.
		waitForCardCollect = false;
		updatePlayableCards();
		if(handContainsPlayableCards && onCardPlayableClip != null) {
			MonoSingleton<SoundManager>.Instance.play(onCardPlayableClip, AudioType.SOUND_UI);
		}
		if(onCardDrawnClip != null) {
			MonoSingleton<SoundManager>.Instance.play(onCardDrawnClip, AudioType.SOUND_UI);
		}
		updateCardNotifiers();
		showDarkFilter(false);
		playerHand.show();
		deck.hide();

		//called from the effect that chooses X cards to draw
		if(drawCardsFromEffect) {
			drawCardsFromEffect = false;
			if(onCardsDrawn != null) {
				onCardsDrawn();
				onCardsDrawn = null;
			}
		}
		//else end my turn or open normal play with new cards
		else {
			if(handContainsPlayableCards) {
				isPlayingCards = true;
				GSM.map.setRegionInteractions(false, true);
				showPlayZoneBackground(true);
				if(currentCardPlayerIsAI) {
					currentAI.initSession(GM.currentPhase, curBattleCtrl);
					aiPlayedCard = currentAI.selectCardToPlayAfterDraw(currentCardPlayer.numCardsToDiscard(GM.currentScenario.allowExtraCardsAfterPurchase, GM.phases.currentPhaseType));
					if(aiPlayedCard != null) {
						playCardAI();
					}
					else {
						onStartDiscard();
					}
				}
				else {
					bool forced = GM.cards.hasForcedPlayCards(GM.sc);
					bool discard = currentCardPlayer.numCardsToDiscard(GM.currentScenario.allowExtraCardsAfterPurchase, GM.phases.currentPhaseType) > 0;
					//if there are cards to discard, ask the user he wants to discard in "ContinueTurn" but only if there is no forced play cards because
					//in the latter case the user has to play those first
					if(discard) {
						if(!forced && mainButton != null) {
							mainButton.configure("CardsGUI_ContinueDiscard", true, true, onStartDiscard);
						}
					}
					else
					if(!forced && GM.currentPhase.showNextPhaseButton) {
						//else showNextPhase button is available
						GM.gameScene.showNextPhaseButton(true);
					}

					if(forcedCardsButton != null) {
						if(forced) {
							forcedCardsButton.show(true);
						}
						else {
							forcedCardsButton.show(false);
						}
					}
				}
			}
			else { //if no playable cards (no banner to play or no necessary and affordable card)
				onStartDiscard();
			}
		}
	}

	private void OnCardChosenForDraw(CardView cv) {
		// When exactly numToDraw cards are chosen the button turns into the confirm button;
		// otherwise it shows how many are left, e.g. 3 to draw with 1 chosen shows 2.
		int numChosen 		= deck.countChosenForDraw();
		if(onCardDrawnClip != null) {
			MonoSingleton<SoundManager>.Instance.play(onCardDrawnClip, AudioType.SOUND_UI);
		}
		if(numChosen == numToDraw && mainButton != null)
			mainButton.configure(L.str("CardsGUI_DoneChoosingDraw"), true, true, onValidateChooseDraw);
		else
			mainButton.configure(string.Format(L.str("CardsGUI_DrawMessage"), (numToDraw - numChosen)), true, false, onValidateChooseDraw);
	}

	private void OnCardUnchosenForDraw(CardView cv) {
		int numChosen 		= deck.countChosenForDraw();
		if(onCancelClip != null) {
			MonoSingleton<SoundManager>.Instance.play(onCancelClip, AudioType.SOUND_UI);
		}
		if(mainButton != null)
			mainButton.configure(string.Format(L.str("CardsGUI_DrawMessage"), (numToDraw - numChosen)), true, false, onValidateChooseDraw);	
	}

	private void OnCardChosenForReorder(CardView cv) {
		// Same counting for reorder: the confirm button appears when numToReorder cards are
		// chosen.
		int numChosen 		= deck.countChosenForReorder();
		if(onCardDrawnClip != null) {
			MonoSingleton<SoundManager>.Instance.play(onCardDrawnClip, AudioType.SOUND_UI);
		}
		if(numChosen == numToReorder && mainButton != null)
			mainButton.configure(L.str("CardsGUI_Done"), true, true, onValidateChooseReorder);
		else
			mainButton.configure(string.Format(L.str("CardsGUI_Done"), (numToReorder - numChosen)), true, false, onValidateChooseReorder);
	}

	private void OnCardUnchosenForReorder(CardView cv) {
		int numChosen 		= deck.countChosenForReorder();
		if(onCancelClip != null) {
			MonoSingleton<SoundManager>.Instance.play(onCancelClip, AudioType.SOUND_UI);
		}
		if(mainButton != null)
			mainButton.configure(string.Format(L.str("CardsGUI_Done"), (numToReorder - numChosen)), true, false, onValidateChooseReorder);	
	}

	private void OnCardChosenForDiscard() {
		if(onCardDiscardedClip != null) {
			MonoSingleton<SoundManager>.Instance.play(onCardDiscardedClip, AudioType.SOUND_UI);
		}
		// E.g. 2 owed with 2 chosen gives the done button, with its third flag off for an AI; 1
		// chosen shows 1 left.
		int numToDiscard 	= currentCardPlayer.numCardsToDiscard(GM.currentScenario.allowExtraCardsAfterPurchase, GM.phases.currentPhaseType);
		int numChosen 		= playerHand.countChosenForDiscard();
		
		if(numChosen == numToDiscard && mainButton != null)
			mainButton.configure(L.str("CardsGUI_DoneDiscarding"), true, !currentCardPlayerIsAI, onValidateDiscard);
		else
			mainButton.configure(string.Format(L.str("CardsGUI_DiscardMessage"), (numToDiscard - numChosen)), true, false, onValidateDiscard);
	}

	private void OnCardUnchosenForDiscard(CardView c) {
		if(onCancelClip != null) {
			MonoSingleton<SoundManager>.Instance.play(onCancelClip, AudioType.SOUND_UI);
		}
		int numChosen 		= playerHand.countChosenForDiscard();
		if(mainButton != null)
			mainButton.configure(string.Format(L.str("CardsGUI_DiscardMessage"), (currentCardPlayer.numCardsToDiscard(GM.currentScenario.allowExtraCardsAfterPurchase, GM.phases.currentPhaseType) - numChosen)), true, false, onValidateDiscard);
	}

	//OPPONENTS HAND
	//---------------------------------------------------------------------------
	public void discardOpponentCards(List<NationSide> list, int numToDiscard, bool backFace, CommonDelegates.VoidDelegate callback) {
		// Shows the listed sides' hands so the current card player can discard numToDiscard of
		// them; backFace sets the sign of the discard scale angle. The bottom button confirms. For
		// an AI the view is not interactive and its choice comes from discardOpponentsCardsAI
		// after the hand's choose callback.
		onShowOpponentsHandOver	= callback;

		if(list == null || opponentsHand == null)  {
			hideOpponentsHand();
		}

		if(backFace)
			opponentsHand.Placer.discardParam.scaleAngle = Math.Abs(opponentsHand.Placer.discardParam.scaleAngle);
		else
			opponentsHand.Placer.discardParam.scaleAngle = -Math.Abs(opponentsHand.Placer.discardParam.scaleAngle);

		if(bottomButton != null) {
			bottomButton.removeAllListeners();
			bottomButton.addListener(validateDiscardOpponentsHand);
		}

		if(currentCardPlayerIsAI) {
			showOpponentsHand(list, callback, false, false);
			sidesToDiscardAI = list;
			numOpponentsCardsToDiscardAI = numToDiscard;
			opponentsHand.setInteractable(false);
			opponentsHand.chooseDiscardCards(numToDiscard, discardOpponentsCardsAIPre);
		}
		else {
			showOpponentsHand(list, callback, backFace);
			sidesToDiscardAI = null;
			numOpponentsCardsToDiscardAI = 0;
			opponentsHand.setInteractable(true);
			opponentsHand.chooseDiscardCards(numToDiscard);
		}
	}

	private void validateDiscardOpponentsHand() {
		// Each chosen card goes back face down to index 0 of its owner's model deck and leaves the
		// hand; its view flies to the hidden deck point, and the last one hides the opponents'
		// hand when it arrives. Nothing chosen just hides the hand.
		ScenarioController sc = GM.sc;
		List<CardView> cardViews 	= opponentsHand.validateDiscard(false);
		opponentsHand.setAllCardsInactive();
		if(cardViews != null) {
			hideMainButton();
			for(int i = 0; i < cardViews.Count; i++) {
				CardView cv = cardViews[i];
				if(cv == null)
					continue;

				if(!cv.IsCardBackFace)
					cv.Flip();
				GUICardFront gcf		= getCardFront(cv);
				if(gcf != null) {
					Card card				= gcf.card;
					if(card != null) {
						Player p				= sc.Players.with(card.Side);
						if(p != null) {
							p.cardsInHand.removeCard(card);
							p.deck.addCard(card, 0);
						}
						gcf.card.inHand 		= false;
						gcf.card.IsActive 		= false;
						gcf.card.JustPlayed 	= false;

						if(i == cardViews.Count - 1)
							cv.MoveAndDestroy(opponentHiddenDeckRoot.transform.position, opponentHiddenDeckRoot.transform.localScale, opponentHiddenDeckRoot.transform.rotation, hideOpponentsHand);
						else
							cv.MoveAndDestroy(opponentHiddenDeckRoot.transform.position, opponentHiddenDeckRoot.transform.localScale, opponentHiddenDeckRoot.transform.rotation);

						opponentsHand.removeCard(cv, false, true);
					}
				}
			}
		}
		else {
			hideOpponentsHand();
		}
	}

	public void showOpponentsHand(List<NationSide> list, CommonDelegates.VoidDelegate callback, bool backFace = false, bool activateButton = true) {
		// Fills opponentsHand from each listed side except the current card player's, dims the
		// screen and locks card play; hideOpponentsHand undoes both. With no side left it hides
		// and calls back at once.
		onShowOpponentsHandOver	= callback;

		if(list == null || opponentsHand == null) {
			hideOpponentsHand();
			if(callback != null) {
				callback();
			}
			return;
		}

		List<NationSide> sides = new List<NationSide>(list);
		sides.RemoveAll((NationSide ns) => ns == currentCardPlayer.nationSide); // you don't want to see your hand
		if(sides.Count == 0) {
			hideOpponentsHand();
			if(callback != null) {
				callback();
			}
			return;
		}
	
		showDarkFilter(true);
		lockCardPlay(true);

		for(int i = 0; i < sides.Count; i++) {
			Player player 			= GM.players.with(sides[i]);
			if(player != null && player.cardsInHand != null) {
				addCardsToHand(opponentsHand, player.cardsInHand, backFace);
			}
		}
		opponentsHand.show();
		
		if(bottomButton != null) {
			bottomButton.addListener(hideOpponentsHand);
			// activateButton false leaves the button visible but not clickable;
			// discardOpponentsCardsAI enables it once the AI has chosen.
			bottomButton.setInteractable(activateButton);
			bottomButton.setText(L.str("CardsGUI_Done"));
			bottomButton.gameObject.SetActive(true);
		}
		playerHand.hide();
	}

	public void hideOpponentsHand()
	{
		if(opponentsHand != null) {
			opponentsHand.hide(clearOpponentsHand);
		}
		else if(onShowOpponentsHandOver != null)
			onShowOpponentsHandOver();

		showDarkFilter(false);

		if(bottomButton != null) {
			bottomButton.removeAllListeners();
			bottomButton.setInteractable(false);
			bottomButton.gameObject.SetActive(false);
		}
		lockCardPlay(false);
	}

	public void clearOpponentsHand() {
		if(opponentsHand != null)
			opponentsHand.removeAllCards(true);
		
		if(onShowOpponentsHandOver != null) {
			onShowOpponentsHandOver();
			onShowOpponentsHandOver = null;
		}
	}

	public void foldPlayerHand() {
		if(!playerHand.IsHidden) {
			switchPlayerHandFold();
		}
	}

	private void switchPlayerHandFold() {
		// Toggles the hand. In battle or siege it does nothing while no side is playing, and it
		// never folds during a discard or while drawn cards wait for collection.
		if(battleMode && curBattleCardPlayerRole == BattleRole.None)
			return;
		if(siegeMode && curSiegeCardPlayerRole == BattleRole.None)
			return;

		if(playerHand.IsHidden) {
			activeCards.show();
			playerHand.show();
		}
		else {
			if(playerHand.IsDiscarding || playerHand.IsWaitingForCollect)
				return;
			activeCards.hide();
			playerHand.setAllCardsNormal();
			playerHand.hide();
			updatePlayZoneHighlight(false);
			deck.hide();

			MonoSingleton<SoundManager>.Instance.play(onCardUnselectedClip, AudioType.SOUND_UI);
		}
	}

	//---------------------------------------------------------------------------
	// Background images
	//---------------------------------------------------------------------------
	private void updatePlayerHandBackground()
	{
		if(playerHandBackground != null) {
			// Uses the card player when set, else the turn's player, and loads that nation's card
			// back image.
			Player player	= currentCardPlayer != null ? currentCardPlayer : currentPlayer;
			Texture2D backImage 		= AM.LoadTexture(GM.currentScenario.pathToNationsGraphx(player?.nationSide?.mainNation?.cardBackImage));
			if(backImage != null) {
				playerHandBackground.texture 	= backImage;
				playerHandBackground.color 		= Colors.toAlphaColor(Color.white, PlayerHandBackAlpha);
			}
			else {
				playerHandBackground.color 		= Colors.toAlphaColor(Color.white, 0);
			}
		}
	}

	public void showPlayerHandBackground(bool state)	
	{
		if(state) {
			updatePlayerHandBackground();
		}
		if(playerHandGO != null)
			playerHandGO.SetActive(state);
	}

	private void showDarkFilter(bool show)	
	{
		if(darkFilterCanvasGroup == null) {
			return;
		}
		if(show)
		{
			darkFilterCanvasGroup.interactable 	= true;
			darkFilterCanvasGroup.blocksRaycasts= true;
			darkFilterCanvasGroup.DOFade(1, fadeTime);
		}
		else
		{
			darkFilterCanvasGroup.interactable 	= false;
			darkFilterCanvasGroup.blocksRaycasts= false;
			darkFilterCanvasGroup.DOFade(0, fadeTime);
		}
	}

	private void updatePlayZoneHighlight(bool highlight, bool forced = false) {
		// Picks the zone for the current mode and, in sieges, the besieger or besieged zone of the
		// current card player.
		if(!isPlayingCards)
			return;
		if(battleMode) {
			showBattlePlayZoneBackground(true, highlight, forced);
		}
		else
		if(siegeMode) {
			if(currentCardPlayer == besiegerPlayer) {
				showBesiegerPlayZoneBackground(true, highlight, forced);
			}
			else if(currentCardPlayer == besiegedPlayer) {
				showBesiegedPlayZoneBackground(true, highlight, forced);
			}
		}
		else
			showPlayZoneBackground(true, highlight, forced);
	}

	private void showPlayZoneBackground(bool _show, bool _highlighted = false, bool _forced = false)
	{
		if(playZoneBackground == null || playZoneCanvasGroup == null) {
			return;
		}
		if(_show)
		{
			playZoneCanvasGroup.DOFade(1, fadeTime);
			if(_highlighted) {
				Color color = _forced ? CardView.PlayableForcedNotifierColor : CardView.PlayableNotifierColor;
				color		= Colors.toAlphaColor(color, 0.75f);
				DOTween.To(()=> playZoneBackground.color, x=> playZoneBackground.color = x, color, fadeTime);
			}
			else {
				Color color = CardView.DefaultNotifierColor;
				color		= Colors.toAlphaColor(color, 0.66f);
				DOTween.To(()=> playZoneBackground.color, x=> playZoneBackground.color = x, color, fadeTime);
			}

			playZoneCanvasGroup.interactable = true;
			playZoneCanvasGroup.blocksRaycasts = true;
		}
		else
		{
			playZoneCanvasGroup.DOFade(0, fadeTime);
			playZoneCanvasGroup.interactable = false;
			playZoneCanvasGroup.blocksRaycasts = false;
		}
	}

	private void showBattlePlayZoneBackground(bool _show, bool _highlighted = false, bool _forced = false)
	{
		if(battlePlayZoneBackground == null || battlePlayZoneCanvasGroup == null) {
			return;
		}

		if(_show)
		{
			battlePlayZoneCanvasGroup.DOFade(1, fadeTime);
			if(_highlighted) {
				Color color = _forced ? CardView.PlayableForcedNotifierColor : CardView.PlayableNotifierColor;
				color		= Colors.toAlphaColor(color, 0.75f);
				DOTween.To(()=> battlePlayZoneBackground.color, x=> battlePlayZoneBackground.color = x, color, fadeTime);
			}
			else {
				Color color = CardView.DefaultNotifierColor;
				color		= Colors.toAlphaColor(color, 0.66f);
				DOTween.To(()=> battlePlayZoneBackground.color, x=> battlePlayZoneBackground.color = x, color, fadeTime);
			}

			battlePlayZoneCanvasGroup.interactable 	= true;
			battlePlayZoneCanvasGroup.blocksRaycasts= true;
		}
		else
		{
			battlePlayZoneCanvasGroup.DOFade(0, fadeTime);
			battlePlayZoneCanvasGroup.interactable 	= false;
			battlePlayZoneCanvasGroup.blocksRaycasts= false;
		}
	}

	private void showBesiegerPlayZoneBackground(bool _show, bool _highlighted = false, bool _forced = false)
	{
		if(besiegerPlayZoneBackground == null || besiegerPlayZoneCanvasGroup == null) {
			return;
		}

		if(_show)
		{
			besiegerPlayZoneCanvasGroup.DOFade(1, fadeTime);
			if(_highlighted) {
				Color color = _forced ? CardView.PlayableForcedNotifierColor : CardView.PlayableNotifierColor;
				color		= Colors.toAlphaColor(color, 0.75f);
				DOTween.To(()=> besiegerPlayZoneBackground.color, x=> besiegerPlayZoneBackground.color = x, color, fadeTime);
			}
			else {
				Color color = CardView.DefaultNotifierColor;
				color		= Colors.toAlphaColor(color, 0.66f);
				DOTween.To(()=> besiegerPlayZoneBackground.color, x=> besiegerPlayZoneBackground.color = x, color, fadeTime);
			}

			besiegerPlayZoneCanvasGroup.interactable 	= true;
			besiegerPlayZoneCanvasGroup.blocksRaycasts= true;
		}
		else
		{
			besiegerPlayZoneCanvasGroup.DOFade(0, fadeTime);
			besiegerPlayZoneCanvasGroup.interactable 	= false;
			besiegerPlayZoneCanvasGroup.blocksRaycasts= false;
		}
	}

	private void showBesiegedPlayZoneBackground(bool _show, bool _highlighted = false, bool _forced = false)
	{
		if(besiegedPlayZoneBackground == null || besiegedPlayZoneCanvasGroup == null) {
			return;
		}

		if(_show)
		{
			besiegedPlayZoneCanvasGroup.DOFade(1, fadeTime);
			if(_highlighted) {
				Color color = _forced ? CardView.PlayableForcedNotifierColor : CardView.PlayableNotifierColor;
				color		= Colors.toAlphaColor(color, 0.75f);
				DOTween.To(()=> besiegedPlayZoneBackground.color, x=> besiegedPlayZoneBackground.color = x, color, fadeTime);
			}
			else {
				Color color = CardView.DefaultNotifierColor;
				color		= Colors.toAlphaColor(color, 0.66f);
				DOTween.To(()=> besiegedPlayZoneBackground.color, x=> besiegedPlayZoneBackground.color = x, color, fadeTime);
			}

			besiegedPlayZoneCanvasGroup.interactable 	= true;
			besiegedPlayZoneCanvasGroup.blocksRaycasts= true;
		}
		else
		{
			besiegedPlayZoneCanvasGroup.DOFade(0, fadeTime);
			besiegedPlayZoneCanvasGroup.interactable 	= false;
			besiegedPlayZoneCanvasGroup.blocksRaycasts= false;
		}
	}


	//---------------------------------------------------------------------------
	// Utility
	//---------------------------------------------------------------------------
	private void hideMainButton() {
		if(mainButton != null) {
			mainButton.configure("", false, false, null);
		}
	}
	
	public CardsAI currentAI {
		get {
			// Null when there is no card player, no side or no AI for that side, so human sides
			// get null.
			if(currentCardPlayer == null || currentCardPlayer.nationSide == null || cardsAIs == null || !cardsAIs.ContainsKey(currentCardPlayer.nationSide))
				return null;
			return cardsAIs[currentCardPlayer.nationSide];
		}
	}

	public bool currentCardPlayerIsAI {
		get {
			// No card player counts as human.
			if(currentCardPlayer == null)
				return false;
			return !GM.sc.isLocalHuman(currentCardPlayer);
		}
	}

	public CardsAI getCardsAI(NationSide side) {
		if(side == null || cardsAIs == null || !cardsAIs.ContainsKey(side))
			return null;
		return cardsAIs[side];
	}

	public void playCardAI() {
		// Starts the AI play animation: open the hand if needed, move the card to the select
		// anchor, pause, move it to the play anchor, then drop it there. Ignored unless the picked
		// card is playable and still in the AI's hand.
		if(aiPlayedCard == null || !aiPlayedCard.IsPlayable || !currentCardPlayerIsAI || !currentCardPlayer.cardsInHand.contains(aiPlayedCard)) {
			return;
		}

		if(playerHand.IsHidden) {
			playerHand.show(false, moveToSelectZoneAIPre);
		}
		else {
			moveToSelectZoneAI();
		}
	}

	private void moveToSelectZoneAIPre() {
		pauseBetweenAIActions(0.5f, moveToSelectZoneAI);
	}

	private void moveToSelectZoneAI() {
		if(aiPlayedCard == null)
			return;
		CardView aicv = getCardViewForCard(aiPlayedCard, playerHand);
		if(aicv != null) {
			// The played and active hands stop taking input until dropOnPlayZoneAI ends the
			// action.
			startAIAction();
			aiPlayedCardView = aicv;

			aiPlayedCardView.CurrentState = new CSSelected(aiPlayedCardView);
			RectTransform selectAnchor	= playerHand.Placer.anchors.selectAnchor;
			aiPlayedCardView.SetDestination(selectAnchor.position, selectAnchor.localScale, selectAnchor.rotation, true, moveToPlayZoneAIPre);
			aiPlayedCardView.Flip();
			if(aiPlayedCard.playedUponDrawRule) {
				aiPlayedCardView.SetNotifier(CardNotifierState.PLAYABLE_FORCED);
			}
			else {
				aiPlayedCardView.SetNotifier(CardNotifierState.HIGHLIGHTED);
			}
		}
	}

	private void moveToPlayZoneAIPre() {
		if(aiPlayedCardView == null)
			return;

		if(cancelAIPauseButton != null) {
			cancelAIPauseButton.SetActive(true);
		}
		// The pause is the user's auto-pass delay when auto-pass is on, else
		// AISelectedBeforePlayDur; the cancel button can cut it short through cancelAIPause.
		pauseBetweenAIActions(GM.userProfile.aiAutoPass ? (float)GM.userProfile.aiAutoPassDelay : AISelectedBeforePlayDur, moveToPlayZoneAI);
	}

	private void moveToPlayZoneAI() {
		if(cancelAIPauseButton != null) {
			cancelAIPauseButton.SetActive(false);
		}
		if(aiPlayedCardView == null) {
			return;
		}
		RectTransform playAnchor	= playerHand.Placer.anchors.playAnchor;
		aiPlayedCardView.SetDestination(playAnchor.position, playAnchor.localScale, playAnchor.rotation, true, dropOnPlayZoneAI);
	}

	private void dropOnPlayZoneAI() {
		if(aiPlayedCardView == null)
			return;
		// Drops the card on the play anchor and gives input back to the other hands.
		aiPlayedCardView.OnDrop();
		endAIAction();
	}

	private void collectDrawnCardsAI() {
		// Set by drawCardsCallback when an AI drew a revealed card; the 2.5 s wait leaves it on
		// screen before collection.
		if(pauseOnAICardCollect) {
			pauseOnAICardCollect = false;
			pauseBetweenAIActions(2.5f, () => playerHand.onCollectCard());
		}
		else {
			playerHand.onCollectCard();
		}
	}

	private void discardCardsAIPre() {
		pauseBetweenAIActions(0.75f, discardCardsAI);
	}

	private void discardCardsAI() {
		if(currentAI == null)
			return;
		// The AI chooses its own cards to discard and each one is marked in the view; the last
		// one's callback waits 0.75 s and confirms through the same onValidateDiscard a human
		// uses.
		CardDeck discardedCards = currentAI.selectOwnCardsToDiscard(currentCardPlayer.cardsInHand, currentCardPlayer.numCardsToDiscard(GM.currentScenario.allowExtraCardsAfterPurchase, GM.phases.currentPhaseType));
		if(Util.isNullOrEmpty(discardedCards))
			return;
		TweenCallback callback = null;
		for(int i = 0; i < discardedCards.count; i++) {
			CardView cv = getCardViewForCard(discardedCards[i], playerHand);
			if(cv != null) {
				if(i == discardedCards.count - 1) {
					callback = validateDiscardAIPre;
				}
				playerHand.onCardChoosenForDiscard(cv, callback);
			}
		}
		if(onCardDiscardedClip != null) {
			MonoSingleton<SoundManager>.Instance.play(onCardDiscardedClip, AudioType.SOUND_UI);
		}
	}

	private void validateDiscardAIPre() {
		pauseBetweenAIActions(0.75f, validateDiscardAI);
	}

	private void validateDiscardAI() {
		onValidateDiscard();
	}


	private void discardOpponentsCardsAIPre() {
		pauseBetweenAIActions(0.75f, discardOpponentsCardsAI);
	}

	private void discardOpponentsCardsAI() {
		// Pools the listed sides' hands for the AI to choose from, marks the chosen views and
		// enables the bottom button so the discard can be confirmed.
		if(ListUtil.isNullOrEmpty(sidesToDiscardAI) || numOpponentsCardsToDiscardAI == 0) {
			return;
		}

		CardDeck handsToDiscardFrom = new CardDeck();
		for(int i = 0; i < sidesToDiscardAI.Count; i++) {
			Player player = GM.sc.Players.with(sidesToDiscardAI[i]);
			if(player != null) {
				handsToDiscardFrom.addCards(player.cardsInHand);
			}
		}

		CardDeck discardedCards = currentAI.selectOpponentsCardsToDiscard(handsToDiscardFrom, numOpponentsCardsToDiscardAI);
		if(discardedCards != null) {
			for(int i = 0; i < discardedCards.count; i++) {
				CardView cv = getCardViewForCard(discardedCards[i], opponentsHand);
				if(cv != null) {
					opponentsHand.onCardChoosenForDiscard(cv);
				}
			}
			if(onCardDiscardedClip != null) {
				MonoSingleton<SoundManager>.Instance.play(onCardDiscardedClip, AudioType.SOUND_UI);
			}
			bottomButton.setInteractable(true);
		}
	}

	private void pauseBetweenAIActions(float duration, CommonDelegates.VoidDelegate callback) {
		// Relies on MonoBehaviour.Invoke by method name, so the callback is resolved as a method
		// of this component; only the latest pause is kept for cancelAIPause.
		pausedAIAction = callback;
		Invoke(pausedAIAction.Method.Name, duration);
	}

	public void cancelAIPause() {
		// Cancels the pending invoke and runs the stored action at once.
		if(pausedAIAction == null)
			return;
		CancelInvoke(pausedAIAction.Method.Name);
		pausedAIAction();
	}

	private void startAIAction() {
		activeCards.setInteractable(false);
		besiegerPlayedCards.setInteractable(false);
		besiegedPlayedCards.setInteractable(false);
		attackerPlayedCards.setInteractable(false);
		defenderPlayedCards.setInteractable(false);
	}

	private void endAIAction() {
		activeCards.setInteractable(true);
		besiegerPlayedCards.setInteractable(true);
		besiegedPlayedCards.setInteractable(true);
		attackerPlayedCards.setInteractable(true);
		defenderPlayedCards.setInteractable(true);
	}

	public CardView getCardViewForCard(Card c) {
		// Searches seven hands in a fixed order and returns the first match; opponentsHand is not
		// searched.
		if(c == null) 
			return null;
		
		CardView cv = getCardViewForCard(c, playerHand);
		if(cv != null)
			return cv;

		cv = getCardViewForCard(c, activeCards);
		if(cv != null)
			return cv;

		cv = getCardViewForCard(c, deck);
		if(cv != null)
			return cv;

		cv = getCardViewForCard(c, attackerPlayedCards);
		if(cv != null)
			return cv;

		cv = getCardViewForCard(c, defenderPlayedCards);
		if(cv != null)
			return cv;

		cv = getCardViewForCard(c, besiegerPlayedCards);
		if(cv != null)
			return cv;

		cv = getCardViewForCard(c, besiegedPlayedCards);
		return cv;
	}

	public CardView getCardViewForCard(Card c, CardsHand hand) {
		if(c == null || hand == null)
			return null;

		for (int i = 0; i < hand.CardCount; i++) {
			CardView cv = hand[i];
			GUICardFront cf = getCardFront (cv);
			if(cf != null && cf.card == c) {
				return cv;
			}
		}
		return null;
	}

	public static GUICardFront getCardFront (CardView cv) {
		// Inactive children are included so hidden views still resolve to their card.
		return cv == null ? null : cv.GetComponentInChildren<GUICardFront> (true);
	}

	public static Card getCard (CardView cv) {
		GUICardFront f = getCardFront (cv); 
		return f == null ? null : f.card;
	}

	void	playClip(int i) {
		if(i > 0 && i < clips.Length)
			AudioSource.PlayClipAtPoint(clips[i],Camera.main.transform.position);
	}

	public void addCardsToHand(CardsHand hand, CardDeck cards, bool flipped) {

		// Builds count blank views in one call, then fills view i from card i; a card without a
		// side or main nation keeps a blank view.
		if(hand == null || cards == null || cards.count == 0)
			return;

		int count = cards.count;

		hand.instanciateCards(count, flipped);
		for(int i = 0; i < count; i++)
		{
			CardView cv 			= hand.getBlankCard(i);
			Card card				= cards[i];
			if(card.Side == null || card.Side.mainNation == null)
				continue;

			//card back
			string path				= GM.currentScenario.pathToNationsGraphx(card.Side.mainNation.cardBackImage);
			Texture2D backImage 	= MonoSingleton<AssetManager>.Instance.loadTexture(path);
			cv.SetBack(backImage);

			cv.gameObject.name = card.name;

			GUICardFront cardFront	= getCardFront(cv);
			if(cardFront != null) {
				cardFront.setCard(cards[i]);
			}
		}
	}

	private void clearPlayerHand() {
		playerHand.removeAllCards(true);
		cardsLoadedForCurrentPlayer = false;
	}

	private void loadPlayerCards() {
		// Loads hand and deck views for currentCardPlayer once; disabled or eliminated players get
		// nothing. The hand is built with flipped set only for an AI, and the deck always with
		// flipped set.
		if(cardsLoadedForCurrentPlayer || currentCardPlayer == null || currentCardPlayer.playerType == PlayerType.Disabled || currentCardPlayer.eliminated)
			return;

		bool collectFlipped				= currentCardPlayerIsAI;
		setHandType(playerHand, currentCardPlayer.playerType, GM.sc.isEmailHuman(currentCardPlayer));
		addCardsToHand(playerHand, currentCardPlayer.cardsInHand, collectFlipped); //flipped only at first
		
		addCardsToHand(deck, currentCardPlayer.deck, true);

		cardsLoadedForCurrentPlayer = true;
	}

	private void setHandType(CardsHand hand, PlayerType type, bool isEmailPlayer) {
		// Local humans get normal angles and an interactive hand; AI and email humans get inverted
		// angles and no interaction.
		if(hand == null || type == PlayerType.Disabled)
			return;

		bool nonInteractable = false;
		if(type == PlayerType.Human && !isEmailPlayer) {
			hand.Placer.invertAngles(false);
		}
		else {
			hand.Placer.invertAngles(true);
			nonInteractable = true;
		}

		hand.setInteractable(!nonInteractable);
	}

	public void clearDeck()	{
		deck.removeAllCards(true);
	}

	
	private void updateDecks() {
		ScenarioController sc = GM.sc;
		for(int i = 0; i < sc.Players.count; i++) {
			sc.Players[i].updateDeck(sc.Current.currentTurn, sc.Current.tensionIndex);
		}
	}

	private List<int> getHandOrderFromCardDeck(CardsHand hand, CardDeck cards) {
		// For each view position gives the model index of its card, -1 when no card; null when the
		// counts differ. E.g. views holding B, A with model order A, B gives [1, 0].
		if(cards == null || hand == null || cards.count != hand.CardCount)
			return null;
		List<int> order = new List<int>(hand.CardCount);
		for(int i = 0; i < hand.CardCount; i++) {
			CardView cv = hand.getCard(i);
			if(cv == null) {
				order.Add(-1);
			}
			else {
				GUICardFront cf	= getCardFront(cv);
				if(cf == null || cf.card == null) {
					order.Add(-1);
				}
				else {
					order.Add(cards.indexOf(cf.card));
				}
			}
		}
		return order;
	}

	private List<int> getCardDeckOrderFromHand(CardDeck cards, CardsHand hand) {
		// Reverse mapping: for each model position gives the view index of that card. E.g. model
		// A, B with views B, A gives [1, 0].
		if(cards == null || hand == null || cards.count != hand.CardCount)
			return null;
		List<int> order = new List<int>();
		for(int i = 0; i < cards.count; i++) {
			Card card = cards[i];
			if(card == null) {
				order.Add(-1);
			}
			else {
				CardView cv = getCardViewForCard(card, hand);
				if(cv == null) {
					order.Add(-1);
				}
				else {
					order.Add(hand.indexOf(cv));
				}
			}
		}
		return order;
	}

	private void updateAchievements() {
		// Only human plays count; each achievement is set when allCardsPlayedForSide holds for the
		// turn's side with 1 or 2.
		if(!ACHM.initialized)
			return;
		CardController cc = GM.cards;
		if(cc == null || currentCardPlayerIsAI)
			return;
		if (cc.allCardsPlayedForSide (GM.currentPlayer.nationSide, 1)) {
			ACHM.set (AchievementType.ACH_DEALER);
		}
		if (cc.allCardsPlayedForSide (GM.currentPlayer.nationSide, 2)) {
			ACHM.set (AchievementType.ACH_LAS_VEGAS);
		}
	}

	private void OnDestroy() {
		// Clears every stored callback field so nothing held here is run after the component is
		// destroyed.
		onShowOpponentsHandOver 	= null;
		onStopPlayingCards 			= null;
		onPlayerCardsDoneCallback	= null;
		onCardPlayed 				= null;
		onCardsDrawn 				= null;
		onDeckExamined 				= null;
		onCardsDeactivatedCallback 	= null;
		onActiveCardsUpdatedCallback= null;
		pausedAIAction 				= null;
	}
}
