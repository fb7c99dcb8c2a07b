/*
 * Holds the scenario's events and runs their processing for each game phase as a chain of
 * callbacks. OnNewPhaseStarted stores a completion callback and the battle, and
 * ProcessActiveEvents then checks every active event and passes deactivations, effects to test and
 * new effects to the GameEventActivator singleton. The chain goes on through OnAllEffectsTested,
 * OnAllEffectsDeactivated and OnActiveEventsProcessed, then activates activable events one at a
 * time, rebuilding that list after each activation, and finally calls the stored callback.
 * fromDictionary fills the event array, and updateIdModels must run after it to build the per-side
 * arrays that EventsForPlayer reads.
 */
using System;
using System.Collections.Generic;
using CommonDelegates;
using UnityEngine;
using System.Linq;

public class ScenarioEventController : CoreController {

    /// <summary>
    /// Null after reset, and Count then reports 0, so the loops that run up to Count do nothing.
    /// </summary>
    private ScenarioEvent[] pEvents;

    public int Count {
        get { return (pEvents != null) ? pEvents.Length : 0; }
    }

    /// <summary>
    /// Completion callback for the phase now being processed; it is cleared just before it is
    /// invoked.
    /// </summary>
    private CommonDelegates.VoidDelegate onNewPhaseProcessed;
    /// <summary>
    /// Built by updateIdModels and keyed by event side; events whose Side is null are not in it.
    /// </summary>
    private Dictionary<NationSide, ScenarioEvent[]> playerEvents;

    /// <summary>
    /// Rebuilt by UpdateActivableEvents, sorted by descending AIPriority and consumed from the
    /// front by ProcessActivableEvents.
    /// </summary>
    private List<ScenarioEvent>     activableEvents;
    private List<ScenarioEvent>     eventsWithNewEffects;
    private List<ScenarioEvent>     deactivatedEvents;

    /// <summary>
    /// Set by OnNewPhaseStarted and cleared on every phase or turn change; it is passed to every
    /// event check in the chain.
    /// </summary>
    private BattleController currentBattle;

    public override void init(ScenarioController sc) {
		base.init (sc);
        // With a null controller no handlers are attached, so events never receive phase or turn
        // notifications.
        if (sc != null) {
            sc.OnCurrentPhaseChangedEvent += OnPhaseChanged;
            sc.OnTurnChangedEvent += OnTurnChanged;
        }
    }

    public override void reset() {
        pEvents = null;
    }

    public ScenarioEvent this[int index] {
        get {
            if (index < 0 || index >= Count) {
                throw new ArgumentOutOfRangeException("index");
            }
            return pEvents[index];
        }
    }

    /// <summary>
    /// Linear search that skips null entries and returns the first event with a matching id, or
    /// null when none matches.
    /// </summary>
    public ScenarioEvent this[Guid id] {
        get {
            int n = Count;
            for (int i = 0; i < n; ++i) {
                ScenarioEvent evt = pEvents[i];
                if (evt != null && evt.id == id) {
                    return evt;
                }
            }
            return null;
        }
    }

    public ScenarioEvent[] ToArray {
        get { return pEvents.ToArray(); }
    }

    /// <summary>
    /// Returns the first event whose GetEffect finds the id and gives that effect through the out
    /// parameter; when nothing matches, both the effect and the result are null.
    /// </summary>
    public ScenarioEvent EventWithEffectId(Guid effectId, out GameEventEffect effect) {
        var n = Count;
        for (int i = 0; i < n; ++i) {
            ScenarioEvent evt = pEvents[i];
            GameEventEffect ef = evt?.GetEffect(effectId);
            if (ef != null) {
                effect = ef;
                return evt;
            }
        }
        effect = null;
        return null;
    }

    public ScenarioEvent EventWithEffect(GameEventEffect effect) {
        return (effect != null) ? EventWithEffectId(effect.id, out _) : null;
    }

    public List<ScenarioEvent> EventsWithEffect(GameEventEffectType type, bool onlyActive) {
        var ret = new List<ScenarioEvent>();
        for (int i = 0; i < Count; ++i) {
            ScenarioEvent e = pEvents[i];
            if (e != null && e.HasEffect(type, onlyActive)) {
                ret.Add(e);
            }
        }
        return ret;
    }

    /// <summary>
    /// Activation counter. NextEventNumber pre-increments it, so the first activation gets 1, and
    /// fromDictionary raises it to the highest LastActivationOrder loaded so that numbering carries
    /// on after a load.
    /// </summary>
    int pNumberActivatedEvents;

    int NextEventNumber() {
        return ++pNumberActivatedEvents;
    }

    /// <summary>
    /// Returns nonzero only in the BeginTurn, DrawCard and Summary phases. It counts listed events
    /// of another side whose first play turn is the previous turn or later. With currentTurn 5: t=5
    /// is counted, t=3 is not, and t=4 is counted unless the player who played it plays before the
    /// current player.
    /// </summary>
    public int CountMissedEvents() {
        int n = Count;
        int missed = 0;
        switch (GM.currentPhase.type) {
            case GamePhaseType.BeginTurn:
            case GamePhaseType.DrawCard:
            case GamePhaseType.Summary: {
                for (int i = 0; i < n; i++) {
                    ScenarioEvent evt = this[i];
                    
                    if (evt.notListed) continue;

                    if (evt.Side == null) continue;
                    if (evt.Side == GM.currentSide) continue;
                    if (ListUtil.isNullOrEmpty(evt.PlayTurns)) continue;
                    int t = evt.PlayTurns[0];
                    if (t >= GM.currentScenario.currentTurn - 1) {
                        Player p = evt.PlayTurnsCurrentPlayer[0];
                        // A play from the previous turn by a player ordered before the current one
                        // has already been seen in turn order, so it is not missed.
                        if (t == GM.currentScenario.currentTurn - 1 && GM.sc.playsBefore(p, GM.currentPlayer)) {
                            continue;
                        }
                        missed++;
                    }
                }
                return missed;
            }
        }
        return 0;
    }



    private void OnPhaseChanged() {
        int n = Count;
        for (int i = 0; i < n; ++i) {
            this[i].OnPhaseChanged();
        }
        // A battle set for the old phase must not leak into the next one.
        currentBattle = null;
    }

    private void OnTurnChanged() {
        int n = Count;
        for (int i = 0; i < n; ++i) {
            this[i].OnTurnChanged();
        }
        currentBattle = null;
    }

    /// <summary>
    /// Callback called when scenario controller send us a new phase change signal
    /// </summary>
    public void OnNewPhaseStarted(CommonDelegates.VoidDelegate callback, BattleController bc = null) {
        
        onNewPhaseProcessed = callback;
        currentBattle = bc;

        // Process this new phase
        ProcessActiveEvents();
    }

    /// <summary>
    /// Start processing active events
    /// </summary>
    void ProcessActiveEvents() {

        // A new list on every run, so effects gathered in an earlier phase are not handed over
        // again.
        eventsWithNewEffects = new List<ScenarioEvent>();

        int currentTurn = GM.currentScenario.currentTurn;

        // Start by handling active events : check if there are still active and fire their new effetcs
        List<ScenarioEvent> activeEvents        = GetActiveEvents();

        List<GameEventEffect>       effectsToDeactivate = null;
        List<GameEventEffect>       effectsToTest       = null;

        GamePhaseType currentPhase = GM.phases.currentPhaseType;
        // Walks the active events in reverse array order, so deactivation calls reach the
        // activator in that order.
        for (int i = activeEvents.Count - 1; i >= 0; --i) {
            ScenarioEvent e = activeEvents[i];
            if (e == null)  continue;
            if (!e.IsActive) continue;      // not really active anymore

            // check if the event was alread processed this phase
            if (e.LastPlayTurn == currentTurn && e.PhaseLastPlayed == currentPhase) {
                continue;
            }

            // Check is the event will stay active
            if (e.StaysActive(GM.sc, currentBattle, ref effectsToDeactivate, ref effectsToTest)) {
                // event stays active, but does it provides any new effect ?
                if (e.HasEffectsToApply(GM.sc, currentBattle)) {
                    // This event can be used to provide new effects
                    eventsWithNewEffects.Add(e);
                }
            } else {
                // event is not valid anymore
                MonoSingleton<GameEventActivator>.Instance.DeactivateEvent(e);
            }
        }

        MonoSingleton<GameEventActivator>.Instance.AddEffectsToDeactivate(effectsToDeactivate);
        MonoSingleton<GameEventActivator>.Instance.AddEffectsToTest(effectsToTest);

        MonoSingleton<GameEventActivator>.Instance.SetEventsWithNewEffects(eventsWithNewEffects.CastList<ScenarioEvent, AbstractGameEvent>());

        // Effect tests can finish later through the continuation, so the rest of the chain always
        // goes on from OnAllEffectsTested, whether it is called back or called directly.
        if (MonoSingleton<GameEventActivator>.Instance.hasEffectsToTest) {
            /// Process changes
            /// once all are checked, we need to deactivate all the desactivated effects and activate all the new ones
            MonoSingleton<GameEventActivator>.Instance.TestEffectsContinuation(OnAllEffectsTested);
        } else {
            OnAllEffectsTested();
        }
    }

    void OnAllEffectsTested() {
        if (MonoSingleton<GameEventActivator>.Instance.hasEffectsToDeactivate) {
            // Deactivation feedback is played first, and the chain continues from its completion
            // callback.
            MonoSingleton<GEEFeedbackManager>.Instance.ApplyFeedbackList(MonoSingleton<GameEventActivator>.Instance.DeactivateEffects(GM.sc, currentBattle), OnAllEffectsDeactivated);
            return;
        }

        OnAllEffectsDeactivated();
    }

    void OnAllEffectsDeactivated() {
        if (MonoSingleton<GameEventActivator>.Instance.hasNewEffectForActiveEvents) {
            MonoSingleton<GameEventActivator>.Instance.ApplyNewEffectsForActiveEvents(OnActiveEventsProcessed);
            return;
        }
        OnActiveEventsProcessed(false);
    }

    void OnActiveEventsProcessed(bool newEffectsApplied) {
        // Activable events are computed only after the active ones have been settled, so the state
        // they are checked against is current.
        UpdateActivableEvents(GM.currentPlayer, currentBattle, GM.currentPhase.type);
        ProcessActivableEvents();
    }

    /// <summary>
    /// Activates the highest-priority candidate and waits for OnEventActivated, which rebuilds the
    /// list and calls this again. The loop ends, and the phase completes, only when a rebuild
    /// leaves the list empty.
    /// </summary>
    void ProcessActivableEvents() {
        if (activableEvents.isNotEmpty()) {
            ScenarioEvent e = activableEvents[0];
            activableEvents.RemoveAt(0);
            // Set event activation
            e.Init(true, GM.currentScenario.currentTurn, NextEventNumber(), GM.currentPhase.type, GM.currentPlayer);
            MonoSingleton<GameEventActivator>.Instance.ActivateEvent(e, currentBattle, OnEventActivated);
            return;
        }

        // no more activable events
        OnNewPhaseProcessed();
    }

    void OnEventActivated(AbstractGameEvent evt) {

        // For any other event type the chain does not continue from this callback.
        if (!(evt is ScenarioEvent)) {
            return;
        }

        // update the activable events since the activated event could have change the game state...
        UpdateActivableEvents(GM.currentPlayer, currentBattle, GM.currentPhase.type);
        ProcessActivableEvents();
    }



    /// <summary>
    /// Update the list of activable events
    /// </summary>
    public bool UpdateActivableEvents(Player player, BattleController bc, GamePhaseType phaseType) {
        ScenarioController sc = GM.sc;
        // Reset first, so the list is empty after every early false return.
        activableEvents = new List<ScenarioEvent>();
    
        if (sc == null || player == null || phaseType == GamePhaseType.None) {
            return false;
        }

        bool hasActivableEvents = false;

        BattleController testBc = null;
        // if Battle phase test battle events, during tests, the sc will be the pre-simulation of the battle
        if (phaseType == GamePhaseType.Battle) {
            // Without a live battle, a test battle is built from the last battle region and the
            // last assaulted fortress; testBc is whatever that Try call outputs.
            if (bc == null) {
                BattleController.TryCreateBattleController(sc.Regions.lastBattleRegion, GM.currentSide, out testBc, sc.Regions.lastAssaultedFortress);
            } else {
                testBc = bc;
            }
        }

        // get the list of authorized event for this player
        ScenarioEvent[] events = EventsForPlayer(player);
        // EventsForPlayer returns null when there is no player, no side map or no entry for the
        // player's side.
        if (events.isNullOrEmpty()) {
            return false;
        }

        for (int i = 0; i < events.Length; i++) {
            ScenarioEvent GameEvent = events[i];

            // events that are still active will be processed later
            if (GameEvent.IsActive) continue;

            // Event that are not available for this phase are not activables
            if (!GameEvent.recurrent && GameEvent.PlayOrders.isNotEmpty()) continue;

            if (GameEvent.UpdatePlayableState(sc, testBc, phaseType, true)) {
                hasActivableEvents = true;
                activableEvents.Add(GameEvent);
            }
        }

        // OrderByDescending is stable, so ties keep array order: priorities 1, 3a, 3b become 3a,
        // 3b, 1.
        activableEvents = activableEvents.OrderByDescending(e => e.AIPriority).ToList();

        return hasActivableEvents;
    }

    void OnNewPhaseProcessed() {
        if (onNewPhaseProcessed != null) {
            // Clearing the field before invoking means a callback that starts a new phase can
            // store its own callback without it being wiped afterwards.
            VoidDelegate saveDel = onNewPhaseProcessed;
            onNewPhaseProcessed = null;
            saveDel();
        }
    }

    ScenarioEvent[] EventsForPlayer(Player p) {
        if (p == null || playerEvents.isNullOrEmpty() || !playerEvents.ContainsKey(p.nationSide)) {
            return null;
        }
        return playerEvents[p.nationSide];
    }

    List<ScenarioEvent> GetActiveEvents() {
        List<ScenarioEvent> ret = new List<ScenarioEvent>();
        int n = Count;
        for (int i = 0; i < n; ++i) {
            var evt = this[i];
            if (evt.IsActive) ret.Add(evt);
        }
        return ret;
    }

    public List<ScenarioEvent> GetActivatedEvents() {
        List<ScenarioEvent> ret = new List<ScenarioEvent>();
        int n = Count;
        for (int i = 0; i < n; ++i) {
            var evt = this[i];
            // Also includes events played at some point (LastPlayTurn above 0) that are no longer
            // active.
            if (evt.IsActive || evt.LastPlayTurn > 0) ret.Add(evt);
        }
        return ret;
    }

    public override Dictionary<string, object> toDictionary() {
        Dictionary<string, object> dico = new Dictionary<string, object>();

        var eventList = new List<object>();
        int n = Count;
        for (int i = 0; i < n; ++i) {
            eventList.Add(pEvents[i].toDictionary());
        }

        dico["events"] = eventList;
        return dico;
    }

    /// <summary>
    /// Returns false for a null parser or a missing "events" key. Otherwise it merges the entries
    /// into the current events and returns true.
    /// </summary>
    public override bool fromDictionary(Dictionary<string, object> parser, bool fromSave) {
        if (parser == null) {
            return false;
        }

        List<object> events;
        object o;

        if (parser.TryGetValue("events", out o)) {
            events = (o as List<object>);
        } else {
            return false;
        }

        List<Guid> eventIds                     = new List<Guid>();
        List<ScenarioEvent> eventsAlreadyExisting = new List<ScenarioEvent>();

        foreach (Dictionary<string, object> eParser in events) {

            bool newEvent = false;

            Guid eventId = CoreModel.idFromDictionary(eParser);
            // Entries without a usable id are skipped.
            if (eventId == Guid.Empty) {
                continue;
            }
            if (eventIds.Contains(eventId)) {
                continue;
            }

            // Known events are updated in place. When loading a save, unknown ids are ignored;
            // otherwise a new event is created and collected in eventsAlreadyExisting.
            ScenarioEvent e = this[eventId];
            if (e == null) {
                if (fromSave) {
                    // on ignore tout nouvel élément
                    continue;
                }
                newEvent = true;
                e = new ScenarioEvent(eventId);
            }

            e.fromDictionary(eParser, fromSave);
            if (newEvent) {
                eventsAlreadyExisting.Add(e);
            }
            if (e.LastActivationOrder > pNumberActivatedEvents) {
                pNumberActivatedEvents = e.LastActivationOrder;
            }
        }

        if (eventsAlreadyExisting.Count > 0) {
            // New events are appended after the existing ones, so the existing indices stay valid.
            pEvents = pEvents.isNullOrEmpty() ? eventsAlreadyExisting.ToArray() : pEvents.Concat(eventsAlreadyExisting).ToArray();
        }

        return true;
    }

    /// <summary>
    /// Rebuilds playerEvents from scratch. Every event gets UpdateIdModels, including events
    /// without a side, and each side's array keeps the main array's order.
    /// </summary>
    public override void updateIdModels(ScenarioController sc, bool fromSave) {

        int n = Count;
        playerEvents = new Dictionary<NationSide, ScenarioEvent[]>();

        Dictionary<NationSide, List<ScenarioEvent>> tempPlayerEvents = new Dictionary<NationSide, List<ScenarioEvent>>();

        for (int i = 0; i < n; ++i) {
            ScenarioEvent events = pEvents[i];
            events.UpdateIdModels(sc);
            if (events.Side == null) continue;

            if (!tempPlayerEvents.ContainsKey(events.Side)) {
                tempPlayerEvents[events.Side] = new List<ScenarioEvent>();
            }
            tempPlayerEvents[events.Side].Add(events);
        }

        foreach (KeyValuePair<NationSide, List<ScenarioEvent>> pair in tempPlayerEvents) {
            playerEvents[pair.Key] = pair.Value.ToArray();
        }
    }
}
