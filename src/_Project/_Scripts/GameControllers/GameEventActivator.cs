/*
 * Runs game event effects as a chain of callbacks. Each effect is pulled from its event with
 * GetNextEffect and, if it is a card effect, may first have to pass a dice roll. It is then
 * initialised, its selection requests are answered (by the player, or by random picks during
 * Battle and Siege), it is applied, and its feedback is played before the next effect is pulled.
 * ActivateEvent, ApplyNewEffectsForActiveEvents and ApplySingleEffect all enter this chain. Fields
 * such as currentEvent, currentEffect and selectionRequests hold the chain's position, so starting
 * a second chain while one waits on a callback overwrites it. Separate queues hold effects waiting
 * for deactivation or for a continuation dice test.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public class GameEventActivator : MonoSingleton<GameEventActivator>
{
	/// <summary>
	/// Invoked with the finished event when an event started by ActivateEvent runs out of effects;
	/// the queued new-effects pass never invokes it.
	/// </summary>
	private CommonDelegates.GameEventDelegate onEventActivated;
	/// <summary>
	/// Receives newEffectsApplied when the queued pass ends: true if at least one effect was
	/// applied during it.
	/// </summary>
	private CommonDelegates.BoolDelegate onAllNewEffectsForActiveEventsApplied;
	/// <summary>
	/// One-shot: OnEffectApplied clears this field before invoking it.
	/// </summary>
	private CommonDelegates.VoidDelegate onSingleEffectAppliedCallback;
	private CommonDelegates.VoidDelegate onAllEffectsTestedCallback;
	private AbstractGameEvent currentEvent;
	private Player currentEventPlayer;
	private GameEventEffect currentEffect;
	private List<AbstractGameEvent> eventsWithNewEffects;
	/// <summary>
	/// Position in eventsWithNewEffects; -1 means no event has started, and
	/// ApplyNewEffectsForNextEvent increments before reading, so the first event read is index 0.
	/// </summary>
	private int eventsWithNewEffectsIndex = -1;
	/// <summary>
	/// While set, the end of each event moves on to the next queued event instead of invoking
	/// onEventActivated.
	/// </summary>
	private bool applyingNewEffects;
	/// <summary>
	/// While set, OnEffectApplied returns to onSingleEffectAppliedCallback instead of pulling
	/// another effect.
	/// </summary>
	private bool applyingSingleEffect;
	private bool newEffectsApplied;
	/// <summary>
	/// The effect applied just before currentEffect; its targets are passed to the next effect's
	/// init.
	/// </summary>
	private GameEventEffect previousEffect;
	private GameEventEffect testedEffect;
	private List<UserSelectionRequest> selectionRequests;
	private List<GEEFeedback> effectFeedback;
	/// <summary>
	/// Null until AddEffectsToDeactivate first adds something; DeactivateEffects sets it back to
	/// null once drained.
	/// </summary>
	private List<GameEventEffect> effectsToDeactivate;
	private List<GameEventEffect> effectsToTest;
	private BattleController battleController;


	/// <summary>
	/// Both pending queues start as null and are created on first use by their Add methods.
	/// </summary>
	protected override void OnSingletonAwake()
	{
		base.OnSingletonAwake();

		effectsToDeactivate = null;
		effectsToTest = null;
	}

	/// <summary>
	/// Keeps the caller's list itself, not a copy, and rewinds the index so the next pass starts at
	/// the first event.
	/// </summary>
	public void SetEventsWithNewEffects(List<AbstractGameEvent> list)
	{
		eventsWithNewEffects = list;
		eventsWithNewEffectsIndex = -1;
	}

	/// <summary>
	/// Throws on a null event. Otherwise it records the acting player, the battle and the callback,
	/// then starts pulling effects; the callback fires once GetNextEffect returns null.
	/// </summary>
	public void ActivateEvent(AbstractGameEvent evt, BattleController currentBattle, CommonDelegates.GameEventDelegate callback)
	{
		currentEvent = evt ?? throw new ArgumentNullException(nameof(evt));
		currentEventPlayer = GM.players.with(evt.Side);
		battleController = currentBattle;
		onEventActivated = callback;
		ApplyNextEffect();
	}

	/// <summary>
	/// Deactivation is not run here: the effects returned by evt.Deactivate are only queued until
	/// DeactivateEffects is called.
	/// </summary>
	public void DeactivateEvent(AbstractGameEvent evt)
	{
		if (evt == null)
		{
			return;
		}

		AddEffectsToDeactivate(evt.Deactivate());
	}

	/// <summary>
	/// Both flags drop to false once OnEventLastEffectApplied clears currentEvent.
	/// </summary>
	public bool isActivatingEvent { get { return currentEvent is ScenarioEvent; } }
	public bool isActivatingCard { get { return currentEvent is Card; } }
	public bool hasNewEffectForActiveEvents { get { return eventsWithNewEffects.isNotEmpty(); } }
	public bool hasEffectsToDeactivate { get { return effectsToDeactivate.isNotEmpty(); } }
	public bool hasEffectsToTest { get { return effectsToTest.isNotEmpty(); } }

	/// <summary>
	/// Bypasses the event's GetNextEffect loop. A null effect returns at once and the callback is
	/// never invoked. The player comes from the effect's own event side, so an effect with no event
	/// passes a null side.
	/// </summary>
	public void ApplySingleEffect(GameEventEffect effect, CommonDelegates.VoidDelegate callback)
	{
		if (effect == null)
		{
			return;
		}

		applyingSingleEffect = true;
		currentEffect = effect;
		currentEventPlayer = GM.players.with(effect.evt?.Side);
		onSingleEffectAppliedCallback = callback;
		ApplyCurrentEffect();
	}

	/// <summary>
	/// Only card effects marked onDiceRoll go through the dice gate; every other effect goes
	/// straight to init.
	/// </summary>
	private void ApplyCurrentEffect()
	{
		if (currentEffect == null)
		{
			ApplyNextEffect();

			return;
		}

		if (currentEffect.onDiceRoll && currentEffect.evt is Card)
		{
			RollDiceBeforeEffect();

			return;
		}

		ApplyCurrentEffectCallback();
	}

	/// <summary>
	/// A null request list goes straight to OnEffectApplied, so apply is not called on that path.
	/// An empty list still reaches apply through ApplyEffectWithSelectionsDone. A non-empty list
	/// waits on the player or on random picks.
	/// </summary>
	private void ApplyCurrentEffectCallback()
	{
		// This is null for an event's first effect, because the end of the previous event clears
		// both currentEffect and previousEffect.
		var previousTargets = previousEffect?.targets;

		selectionRequests = currentEffect.init(previousTargets);

		if (selectionRequests == null)
		{
			// ACTIVATE EFFECT WITHOUT USER SELECTION
			OnEffectApplied();
		}
		else if (selectionRequests.Count == 0)
		{
			// ALL SELECTION REQUESTS HANDLED (BUT EMPTY)
			ApplyEffectWithSelectionsDone();
		}
		else
		{
			// NEXT SELECTION REQUEST
			HandleSelectionRequests();
		}
	}

	/// <summary>
	/// Walks the list given to SetEventsWithNewEffects. With nothing queued, the callback receives
	/// false immediately and is not stored.
	/// </summary>
	public void ApplyNewEffectsForActiveEvents(CommonDelegates.BoolDelegate callback)
	{
		if (eventsWithNewEffects == null || eventsWithNewEffects.Count == 0)
		{
			// No event have added effects since last turn
			callback?.Invoke(false);
			return;
		}

		onAllNewEffectsForActiveEventsApplied = callback;

		applyingNewEffects = true;
		newEffectsApplied = false;

		eventsWithNewEffectsIndex = -1;
		ApplyNewEffectsForNextEvent();
	}

	private void ApplyNewEffectsForNextEvent()
	{
		// Ends the pass after the last event. For example, with 3 events the index runs 0, 1, 2;
		// on the call after event 2 finishes, 2 >= 2 holds. The pass state is cleared before the
		// callback runs, and newEffectsApplied is reset only after the callback has read it.
		if (eventsWithNewEffects == null ||
		    !applyingNewEffects ||
		    eventsWithNewEffectsIndex >= eventsWithNewEffects.Count - 1)
		{
			applyingNewEffects = false;
			eventsWithNewEffects = null;
			eventsWithNewEffectsIndex = -1;

			onAllNewEffectsForActiveEventsApplied?.Invoke(newEffectsApplied);
			
			newEffectsApplied = false;
			return;
		}

		eventsWithNewEffectsIndex++;
		currentEvent = eventsWithNewEffects[eventsWithNewEffectsIndex];
		// Each queued event is re-initialised with the current turn and phase before its effects
		// are pulled.
		currentEvent.Init(false, GM.currentScenario.currentTurn, 0, GM.currentPhase.type, null);
		ApplyNextEffect();
	}

	/// <summary>
	/// Clears the per-effect state, shifts currentEffect into previousEffect, then pulls the next
	/// effect. With no current event it simply stops, and no callback runs.
	/// </summary>
	private void ApplyNextEffect()
	{
		var sc = GM.sc;

		// Clearing the flag here keeps a stale single-effect mode from diverting the completion of
		// the next effect.
		applyingSingleEffect = false;

		effectFeedback = null;
		selectionRequests = null;

		previousEffect = currentEffect;

		if (currentEvent == null)
		{
			currentEffect = null;
			return;
		}

		currentEffect = currentEvent.GetNextEffect(sc, battleController);

		if (currentEffect == null)
		{
			// ALL EFFECTS APPLIED
			OnEventLastEffectApplied();

			return;
		}

		ApplyCurrentEffect();
	}

	/// <summary>
	/// Throws if called without pending requests. Outside Battle and Siege, the request manager
	/// collects the player's choices and calls ApplyEffectWithSelectionsDone when they are done. In
	/// those two phases every request is filled randomly and the effect continues synchronously.
	/// </summary>
	private void HandleSelectionRequests()
	{
		if (selectionRequests == null || selectionRequests.Count == 0)
		{
			throw new Exception("handleSelectionRequests should not be called if there is no current UserSelectionRequest");
		}

		if (GM.currentPhase.type != GamePhaseType.Battle && GM.currentPhase.type != GamePhaseType.Siege)
		{
			var requestManager = GM.gameScene.requestManager;

			requestManager.init(
				selectionRequests,
				ApplyEffectWithSelectionsDone,
				GSM.guiCards.mainButton,
				GSM.guiCards.unitSelectorView);
			requestManager.start();
		}
		else
		{
			foreach (var r in selectionRequests)
			{
				// Null entries in the request list are skipped by the null-conditional call.
				r?.selectRandomItems(r.maxSelectedItems);
			}

			ApplyEffectWithSelectionsDone();
		}
	}

	/// <summary>
	/// Lets the effect finish its selections (only if there were requests), then applies it. During
	/// the queued pass it marks that something was applied and, for cards, records and shakes the
	/// recently active cards. Feedback, if any, is played first, and OnEffectApplied runs when it
	/// ends.
	/// </summary>
	private void ApplyEffectWithSelectionsDone()
	{
		if (currentEffect == null)
		{
			OnEffectApplied();

			return;
		}

		if (selectionRequests is { Count: > 0 })
		{
			currentEffect.onSelectionsComplete();
		}

		effectFeedback = currentEffect.apply(GM.sc, battleController);

		if (applyingNewEffects)
		{
			newEffectsApplied = true;
			if (currentEvent is Card card)
			{
				GM.cards.addToRecentlyActive(card);
				GSM.guiCards.shakeRecentlyActiveCards();
			}
		}

		if (effectFeedback.isNullOrEmpty())
		{
			OnEffectApplied();
			return;
		}

		GEEFeedbackManager.Instance.ApplyFeedbackList(effectFeedback, OnEffectApplied);
	}

	/// <summary>
	/// Rolls a value with randomRange(0, DiceMaxValue) and stores it in the shared dice window
	/// data. The window is shown only for a card effect of the local human player whose card is
	/// found; closing it continues the chain. In every other case the chain continues at once with
	/// the same stored value.
	/// </summary>
	private void RollDiceBeforeEffect()
	{
		if (currentEffect == null)
		{
			ApplyNextEffect();

			return;
		}

		if (!currentEffect.onDiceRoll)
		{
			ApplyCurrentEffectCallback();

			return;
		}

		GM.gameScene.diceWindowData.diceValue = SystemUtil.randomRange(0, GM.sc.DiceMaxValue);

		// In case of advanced card effect application, display the dice test result
		if (currentEffect.evt is Card && GM.sc.isLocalHuman(currentEventPlayer))
		{
			var card = GM.cards.cardWithEffect(currentEffect);

			if (card != null)
			{
				GM.gameScene.diceWindowData.evt = card;
				GM.gameScene.diceWindowData.title = L.str("CardsGUI_EffectApplicationTest");

				string key;
				// This chooses only the message, using inclusive bounds. For example, with minDice
				// 3 and maxDice 6, a roll of 5 shows the success text and a roll of 2 the fail
				// text. The real outcome comes from setDiceResult in the callback.
				if (GM.gameScene.diceWindowData.diceValue >= currentEffect.minDice &&
					GM.gameScene.diceWindowData.diceValue <= currentEffect.maxDice)
				{
					key = "CardsGUI_EffectApplicationTest_Success";
				}
				else
				{
					key = "CardsGUI_EffectApplicationTest_Fail";
				}

				GM.gameScene.diceWindowData.message = L.str(key);
				// Clears any result handler left on the shared window data by an earlier window.
				GM.gameScene.diceWindowData.onResultDisplayed = null;
				GM.gameScene.diceWindowData.onWindowClosed = RollDiceBeforeEffectCallback;

				MonoSingleton<GlobalManager>.Instance.showCardDiceWindow();
			}
			else
			{
				RollDiceBeforeEffectCallback();
			}
		}
		else
		{
			RollDiceBeforeEffectCallback();
		}
	}

	private void RollDiceBeforeEffectCallback()
	{
		if (currentEffect == null)
		{
			ApplyNextEffect();
			return;
		}

		if (!currentEffect.onDiceRoll)
		{
			ApplyCurrentEffectCallback();
		}
	
		// The stored roll decides the effect: on success it goes on to init and selections; on
		// failure it is skipped and the chain moves on through OnEffectApplied.
		currentEffect.setDiceResult(GM.gameScene.diceWindowData.diceValue);

		if (currentEffect.activationDiceRollSuccess)
		{
			ApplyCurrentEffectCallback();
		}
		else
		{
			OnEffectApplied();
		}
	}

	/// <summary>
	/// In single mode the callback is copied to a local and the field is cleared before the call,
	/// so a callback that starts another ApplySingleEffect keeps its new callback.
	/// </summary>
	private void OnEffectApplied()
	{
		if (applyingSingleEffect)
		{
			applyingSingleEffect = false;
			currentEffect = null;
			if (onSingleEffectAppliedCallback != null)
			{
				var moveCallBack = onSingleEffectAppliedCallback;
				onSingleEffectAppliedCallback = null;
				moveCallBack();
			}
		}
		else
		{
			ApplyNextEffect();
		}
	}

	private void OnEventLastEffectApplied()
	{
		// The event is kept in a local because the fields are cleared before anyone is notified.
		var evt = currentEvent;

		effectFeedback = null;
		selectionRequests = null;

		currentEvent = null;
		currentEffect = null;
		currentEventPlayer = null;
		previousEffect = null;

		// During the queued pass, the end of an event advances to the next queued event instead of
		// notifying onEventActivated.
		if (applyingNewEffects)
		{
			ApplyNewEffectsForNextEvent();
			return;
		}

		onEventActivated?.Invoke(evt);
	}

	/// <summary>
	/// Calls deactivate on each queued effect in insertion order and joins their feedback, which
	/// the caller then plays. A null scenario returns an empty list and leaves the queue in place.
	/// </summary>
	public List<GEEFeedback> DeactivateEffects(ScenarioController sc, BattleController bc)
	{
		var fbs = new List<GEEFeedback>();

		if (effectsToDeactivate.isNullOrEmpty() || sc == null)
		{
			return fbs;
		}

		for (int i = 0; i < effectsToDeactivate.Count; ++i)
		{
			var fb = effectsToDeactivate[i].deactivate(sc, bc);
			if (!fb.isNullOrEmpty())
			{
				fbs.AddRange(fb);
			}
		}

		effectsToDeactivate = null;
		return fbs;
	}

	/// <summary>
	/// Null or empty input is ignored, so the queue stays null if it was never created.
	/// </summary>
	public void AddEffectsToDeactivate(List<GameEventEffect> effects)
	{
		if (effects.isNullOrEmpty())
		{
			return;
		}

		effectsToDeactivate ??= new List<GameEventEffect>();

		effectsToDeactivate.AddRangeUnique(effects);
	}

	public void AddEffectsToTest(List<GameEventEffect> effects)
	{
		if (effects.isNullOrEmpty())
		{
			return;
		}

		effectsToTest ??= new List<GameEventEffect>();

		effectsToTest.AddRangeUnique(effects);
	}

	/// <summary>
	/// The callback is stored before the check, so with nothing to test it is still invoked,
	/// synchronously.
	/// </summary>
	public void TestEffectsContinuation(CommonDelegates.VoidDelegate callback)
	{
		onAllEffectsTestedCallback = callback;

		if (effectsToTest.isNullOrEmpty())
		{
			OnAllEffectsTested();
		}
		else
		{
			DisplayNextEffectDiceTest();
		}
	}

	/// <summary>
	/// Shows one queued effect per dice window; closing the window shows the next one. When no
	/// effect is left, OnAllEffectsTested runs.
	/// </summary>
	private void DisplayNextEffectDiceTest()
	{
		testedEffect = ConfigureNextEventToDiceTest();
		if (testedEffect == null)
		{
			OnAllEffectsTested();
		}
		else
		{
			if (testedEffect.duration.diceRollSuccess)
			{
				GM.gameScene.diceWindowData.onWindowClosed = DisplayNextEffectDiceTest;
			}
			else
			{
				GM.gameScene.diceWindowData.onWindowClosed = OnEffectDiceTestFail;
			}

			MonoSingleton<GlobalManager>.Instance.showCardDiceWindow();
		}
	}

	private void OnEffectDiceTestFail()
	{
		DisplayNextEffectDiceTest();
	}

	/// <summary>
	/// The list is emptied but kept, and the callback is cleared before it runs, so it fires only
	/// once.
	/// </summary>
	private void OnAllEffectsTested()
	{
		if (effectsToTest.isNotEmpty())
		{
			effectsToTest.Clear();
		}

		if (onAllEffectsTestedCallback != null)
		{
			var cb = onAllEffectsTestedCallback;
			onAllEffectsTestedCallback = null;
			cb();
		}
	}

	/// <summary>
	/// Drops null entries and takes effects from the front of the queue, first in first out. No new
	/// roll is made: the window shows the stored duration.testDice and a continue or over message
	/// based on duration.diceRollSuccess. An effect with no event returns null, which
	/// DisplayNextEffectDiceTest treats as the end of the pass even if entries remain.
	/// </summary>
	private GameEventEffect ConfigureNextEventToDiceTest()
	{
		if (effectsToTest == null)
		{
			return null;
		}

		effectsToTest.RemoveAll(e => e == null);

		if (effectsToTest.Count == 0)
		{
			return null;
		}

		if (effectsToTest.isNullOrEmpty())
		{
			return null;
		}

		GameEventEffect e1 = null;

		while (e1 == null && effectsToTest.Count > 0)
		{
			e1 = effectsToTest[0];
			effectsToTest.Remove(e1);
		}

		if (e1 == null || e1.evt == null)
		{
			return null;
		}

		GM.gameScene.diceWindowData.evt = e1.evt;
		GM.gameScene.diceWindowData.title = L.str("CardsGUI_EffectContinueTest");
		GM.gameScene.diceWindowData.diceValue = e1.duration.testDice;
		GM.gameScene.diceWindowData.message = L.str(e1.duration.diceRollSuccess
			? "CardsGUI_EffectContinueTest_Continue"
			: "CardsGUI_EffectContinueTest_Over");
		GM.gameScene.diceWindowData.onResultDisplayed = null;

		return e1;
	}

	/// <summary>
	/// Clears the chain state and every callback; the deactivation and test queues are left as they
	/// are.
	/// </summary>
	public void Reset()
	{
		applyingNewEffects = false;
		applyingSingleEffect = false;

		battleController = null;
		eventsWithNewEffects = null;
		eventsWithNewEffectsIndex = -1;
		currentEffect = null;
		currentEvent = null;
		currentEventPlayer = null;
		effectFeedback = null;
		newEffectsApplied = false;

		onAllEffectsTestedCallback = null;
		onAllNewEffectsForActiveEventsApplied = null;
		onEventActivated = null;
		onSingleEffectAppliedCallback = null;
		previousEffect = null;
		selectionRequests = null;
	}
}
