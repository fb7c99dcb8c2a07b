/*
 * Models a playable game event that carries a main effect list, an alternative effect list,
 * conditions and a record of when it was played. UpdatePlayableState checks side, phase, battle
 * domain, battle round and conditions, then stores either MainEffects or AltEffects in
 * EffectsToApply and sets IsPlayable. Init then records the play and marks the event active, and
 * GetNextEffect walks EffectsToApply one effect at a time, returning those whose delay matches the
 * turns since the last play. StaysActive and staysActiveOnNextPhase decide whether an active event
 * survives, and Deactivate resets every effect. fromDictionary first builds the definition
 * (fromSave false), then restores saved state onto those same effects (fromSave true), and
 * UpdateIdModels swaps the id-only placeholders for scenario objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public abstract class AbstractGameEvent : CoreModel {
    public bool Tutorial { get; protected set; }
    public string Description { get; protected set; }
    public string MainEffectDescription { get; protected set; }

    public CardConditionsOperator ConditionsOp { get; protected set; }

    public NationSide Side { get; protected set; }

    public List<GamePhaseType> PlayablePhases { get; protected set; }

    public List<BattleRoundType> PlayableRounds { get; protected set; }

    public List<GameEventEffect> MainEffects { get; protected set; }

    public List<GameEventEffect> AltEffects { get; protected set; }

    public List<GameEventCondition> Conditions { get; protected set; }

    /// <summary>
    /// Set by Init when the event is played and cleared by Deactivate; most effect queries below
    /// return false while this is false.
    /// </summary>
    public bool IsActive;

    /// <summary>
    /// Set by Init on a play, and cleared by OnPhaseChanged and Deactivate, so it stays true for
    /// the rest of the phase in which the event was played.
    /// </summary>
    public bool JustPlayed;

    /// <summary>
    /// Holds the very same list instance as MainEffects or AltEffects, or null when no choice has
    /// been made; toDictionary tells which one it is by reference comparison.
    /// </summary>
    protected List<GameEventEffect> EffectsToApply;

    /// <summary>
    /// Returns a new list holding the same effect objects, so adding to or removing from the result
    /// leaves the stored choice unchanged, while changes to the effects themselves are shared.
    /// </summary>
    public List<GameEventEffect> GetEffectsToApply() {
        if (EffectsToApply == null) return null;

        return new List<GameEventEffect>(EffectsToApply);
    }

    public int AIPriority { get; protected set; }

    /// <summary>
    /// When true, UpdatePlayableState refuses the event, GetNextEffect returns null and both
    /// stay-active checks return false.
    /// </summary>
    public bool HasNoEffect { get; set; } = false;

    public GamePhaseType PhaseLastPlayed { get; protected set; } = GamePhaseType.None;

    /// <summary>
    /// Each failing branch of UpdatePlayableState writes its own text here; the success paths do
    /// not touch it, so it keeps its earlier text after a successful check.
    /// </summary>
    public string ReasonNotPlayable;

    public bool IsPlayable { get; protected set; }

    /// <summary>
    /// PlayOrders, PlayTurns and PlayTurnsCurrentPlayer are appended together in Init, one entry
    /// per play, and stay null until the first play.
    /// </summary>
    public List<int> PlayOrders { get; protected set; }

    public List<int> PlayTurns { get; protected set; }

    public List<Player> PlayTurnsCurrentPlayer { get; protected set; }

    /// <summary>
    /// Number of times the event has been played, counted from PlayOrders; 0 before the first play.
    /// </summary>
    public int PlayCounter {
        get { return PlayOrders == null ? 0 : PlayOrders.Count; }
    }

    /// <summary>
    /// Cursor into EffectsToApply for GetNextEffect. Init sets it to -1 so that the first call
    /// advances it to 0.
    /// </summary>
    private int currentEffectIndex;
    /// <summary>
    /// Target type of the effect last returned by GetNextEffect, handed to the next effect's
    /// canBeApplied; it goes back to None in Init and whenever an effect is skipped as not
    /// applicable.
    /// </summary>
    private GameEventEffectTargetType previousTargetType;

    /// <summary>
    /// Turn distance from the last play: played on turn 4 and asked on turn 6 gives 2. Returns -1
    /// while inactive or before any play.
    /// </summary>
    private int TurnsSincePlayed(int currentTurn) {
        if (!IsActive || LastPlayTurn == -1) return -1;

        return currentTurn - LastPlayTurn;
    }

    /// <summary>
    /// Starts with every list null and the event inactive and unplayable; fromDictionary fills in
    /// the definition and the saved state.
    /// </summary>
    public AbstractGameEvent(Guid id) : base(id) {
        this.AltEffects = null;
        this.Conditions = null;
        this.ConditionsOp = CardConditionsOperator.AllConditions;
        this.Description = "";
        this.MainEffects = null;
        this.MainEffectDescription = "";
        this.PlayablePhases = null;
        this.PlayableRounds = null;
        this.Tutorial = false;

        this.Side = null;
        this.IsActive = false;
        this.JustPlayed = false;
        this.HasNoEffect = false;
        this.PhaseLastPlayed = GamePhaseType.None;

        this.currentEffectIndex = 0;
        this.EffectsToApply = null;

        this.IsPlayable = false;
        this.PlayTurns = null;
        this.PlayTurnsCurrentPlayer = null;
        this.PlayOrders = null;

        this.AIPriority = 0;
    }

    /// <summary>
    /// Gives the event a fresh random id.
    /// </summary>
    public AbstractGameEvent() : this(Guid.NewGuid()) {
    }

    /// <summary>
    /// Play order of the most recent play, or -1 before PlayOrders has been created.
    /// </summary>
    public int LastActivationOrder {
        get { return PlayOrders == null ? -1 : PlayOrders.Last(); }
    }

    /// <summary>
    /// Turn of the most recent play, or -1 when none is recorded; -1 makes HasEffectsToApply and
    /// GetNextEffect return early.
    /// </summary>
    public int LastPlayTurn {
        get { return !ListUtil.isNullOrEmpty(PlayTurns) ? PlayTurns.Last() : -1; }
    }

    public Player LastPlayCurrentPlayer {
        get { return !ListUtil.isNullOrEmpty(PlayTurnsCurrentPlayer) ? PlayTurnsCurrentPlayer.Last() : null; }
    }

    public void OnPhaseChanged() {
        this.JustPlayed = false;
    }

    /// <summary>
    /// Effects are only told about the new turn while the event is active and only if they are
    /// themselves active, but conditions are forwarded every turn whatever the event's state.
    /// </summary>
    public void OnTurnChanged() {
        if (this.IsActive) {
            if (this.EffectsToApply != null) {
                for (int i = 0; i < this.EffectsToApply.Count; i++) {
                    GameEventEffect gee = this.EffectsToApply[i];
                    if (gee != null && gee.active) {
                        gee.OnTurnChanged();
                    }
                }
            }
        }

        if (ListUtil.isNotEmpty(this.Conditions)) {
            for (int i = 0; i < this.Conditions.Count; i++) {
                this.Conditions[i]?.OnTurnChanged();
            }
        }
    }

    /// <summary>
    /// With active true, the type must be present and active in EffectsToApply of an active event;
    /// with active false, the Main and Alt definitions are searched whatever the state. CE_None
    /// always gives false.
    /// </summary>
    public bool HasEffect(GameEventEffectType type, bool active) {
        if (type == GameEventEffectType.CE_None)
            return false;
        else if (active) {
            if (!this.IsActive)
                return false;

            return this.HasActiveEffect(type);
        } else
            return this.HasEffect(type);
    }

    /// <summary>
    /// The inverse check: it returns false as soon as a matching effect is found. In the onlyActive
    /// branch it looks only at EffectsToApply entries marked active and does not test IsActive
    /// itself.
    /// </summary>
    public bool HasNoEffectOfType(GameEventEffectType effectType, bool onlyActive) {
        if (onlyActive) {
            for (int i = 0; this.EffectsToApply != null && i < this.EffectsToApply.Count; i++) {
                GameEventEffect gee = this.EffectsToApply[i];
                if (gee.type == effectType && gee.active)
                    return false;
            }
        } else {
            if (this.MainEffects != null) {
                for (int i = 0; i < this.MainEffects.Count; i++) {
                    if (this.MainEffects[i].type == effectType)
                        return false;
                }
            }

            if (this.AltEffects != null) {
                for (int i = 0; i < this.AltEffects.Count; i++) {
                    if (this.AltEffects[i].type == effectType)
                        return false;
                }
            }
        }

        return true;
    }

    /// <summary>
    /// True only for an active event with at least one active entry in EffectsToApply, whatever its
    /// type.
    /// </summary>
    public bool HasActiveEffect() {
        if (!IsActive)
            return false;

        if (this.EffectsToApply != null) {
            for (int i = 0; i < this.EffectsToApply.Count; i++) {
                if (this.EffectsToApply[i].active)
                    return true;
            }
        }

        return false;
    }

    private bool HasActiveEffect(GameEventEffectType type) {
        if (!IsActive)
            return false;

        if (this.EffectsToApply != null) {
            for (int i = 0; i < this.EffectsToApply.Count; i++) {
                GameEventEffect gee = this.EffectsToApply[i];
                if (gee.type == type && gee.active)
                    return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Searches the static definitions (MainEffects first, then AltEffects), ignoring whether the
    /// event has been played.
    /// </summary>
    private bool HasEffect(GameEventEffectType type) {
        if (this.MainEffects != null) {
            for (int i = 0; i < this.MainEffects.Count; i++) {
                if (this.MainEffects[i].type == type)
                    return true;
            }
        }

        if (this.AltEffects != null) {
            for (int i = 0; i < this.AltEffects.Count; i++) {
                if (this.AltEffects[i].type == type)
                    return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Same check, run against the scenario's current phase.
    /// </summary>
    public bool UpdatePlayableState(ScenarioController sc, BattleController bc = null, bool ignoreCurrentPlayer = false) {
        return UpdatePlayableState(sc, bc, sc.Phases.currentPhaseType, ignoreCurrentPlayer);
    }

    /// <summary>
    /// Checks run in a fixed order and the first failure sets ReasonNotPlayable and returns false.
    /// An already active event returns before anything is reset, so its chosen effect list and
    /// IsPlayable stay as they are.
    /// </summary>
    public virtual bool UpdatePlayableState(ScenarioController sc, BattleController bc, GamePhaseType phaseType, bool ignoreCurrentPlayer) {
        if (this.IsActive) {
            this.ReasonNotPlayable = "Already active";
            return false;
        }

        // Clears the previous choice first, so every failing path below leaves the event
        // unplayable with no effect list chosen.
        this.EffectsToApply = null;
        this.IsPlayable = false;

        // In debug mode, cards are refused unless card play is also enabled for debugging.
        if (SharedData.debugMode && !SharedData.debugCardPlay) {
            this.ReasonNotPlayable = "DebugMode";
            return false;
        }

        if (sc == null) {
            this.ReasonNotPlayable = "Internal";
            return false;
        } else if (this.Side == null) {
            this.ReasonNotPlayable = "No Side";
            return false;
        } else if (this.MainEffects == null) {
            this.ReasonNotPlayable = "No main effects";
            return false;
        } else if (this.HasNoEffect) {
            this.ReasonNotPlayable = "Effects disabled by another effect";
            return false;
        } else if (phaseType == GamePhaseType.PreNavalBattle || phaseType == GamePhaseType.PreAerialBattle ||
                   phaseType == GamePhaseType.PreGroundBattle ||
                   phaseType == GamePhaseType.PreSiege) {
            this.ReasonNotPlayable = "No event or card during Pre- phases";
            return false;
        } else if (!ignoreCurrentPlayer) {
            if (sc.Players.current.nationSide != this.Side) {
                this.ReasonNotPlayable = "Side different from current one";
                return false;
            }
        }

        // In the Battle phase with a battle controller, an event that does not list Battle still
        // passes if it lists the Pre- phase matching the battle's domain: an air battle passes
        // when PreAerialBattle is listed. A domain other than air, land or sea passes this step
        // without further checks.
        if (!this.PlayablePhases.Contains(phaseType)) {
            if (phaseType == GamePhaseType.Battle && bc != null) {
                if (bc.Domain == DomainType.Air) {
                    if (!this.PlayablePhases.Contains(GamePhaseType.PreAerialBattle)) {
                        this.ReasonNotPlayable = "Wrong battle domain";
                        return false;
                    }
                } else if (bc.Domain == DomainType.Land) {
                    if (!this.PlayablePhases.Contains(GamePhaseType.PreGroundBattle)) {
                        this.ReasonNotPlayable = "Wrong battle domain";
                        return false;
                    }
                } else if (bc.Domain == DomainType.Sea) {
                    if (!this.PlayablePhases.Contains(GamePhaseType.PreNavalBattle)) {
                        this.ReasonNotPlayable = "Wrong battle domain";
                        return false;
                    }
                }
            } else {
                this.ReasonNotPlayable = "Wrong phase";
                return false;
            }
        }

        // During a battle the battle controller is required (its absence returns false without
        // setting a reason), and when a round is in progress its type must appear in
        // PlayableRounds; a null PlayableRounds then fails.
        if (phaseType == GamePhaseType.Battle) {
            if (bc == null)
                return false;

            if (bc.CurrentRound != null) {
                if (this.PlayableRounds == null || !this.PlayableRounds.Contains(bc.CurrentRound.type)) {
                    this.ReasonNotPlayable = "Wrong battle round";
                    return false;
                }
            }
        }

        int failedConditionNumber;
        // Passing conditions select the main effects, which must still have something applicable
        // at delay 0, meaning the play turn itself.
        if (this.EvaluateConditions(sc, bc, out failedConditionNumber)) {
            if (this.HasEffectsToApply(this.MainEffects, sc, bc, 0)) {
                this.EffectsToApply = this.MainEffects;
                this.IsPlayable = true;
                return true;
            } else {
                this.ReasonNotPlayable = "No effect can be applied";
                return false;
            }
        } else {
            // When conditions fail, the alternative effects are the fallback, and
            // failedConditionNumber is the zero-based index reported by EvaluateConditions.
            if (ListUtil.isNullOrEmpty(this.AltEffects)) {
                this.ReasonNotPlayable = String.Format("Condition {0} failed and there is no alternative effect",
                    failedConditionNumber);
                return false;
            } else {
                // CE_ChangeAIEffect entries are removed only from this test copy, so they cannot
                // by themselves make the alternative playable. An alt list made only of such
                // effects becomes empty here and fails, while on success EffectsToApply still gets
                // the full AltEffects list.
                List<GameEventEffect> effs = new List<GameEventEffect>(this.AltEffects);
                effs.RemoveAll((GameEventEffect e) => e.type == GameEventEffectType.CE_ChangeAIEffect);
                if (this.HasEffectsToApply(effs, sc, bc, 0)) {
                    this.EffectsToApply = this.AltEffects;
                    this.IsPlayable = true;
                    return true;
                } else {
                    this.ReasonNotPlayable = String.Format(
                        "Condition {0} failed and no alternative effect can be applied", failedConditionNumber);
                    return false;
                }
            }
        }
    }

    public void SetPlayableState(bool playable) {
        this.IsPlayable = playable;
    }

    /// <summary>
    /// Walks the conditions in order and skips null entries; with checkAgain set, it evaluates only
    /// conditions flagged whileCardIsActive. With no conditions to evaluate, the verdict stays
    /// true.
    /// </summary>
    private bool EvaluateConditions(ScenarioController sc, BattleController bc, out int failedConditionNumber,
        bool checkAgain = false) {
        failedConditionNumber = -1;

        if (sc == null) return false;

        bool verdict = true;

        if (Conditions != null) {
            for (int i = 0; i < Conditions.Count; i++) {
                GameEventCondition condition = Conditions[i];
                // AllConditions stops at the first failure: [pass, fail, pass] returns false with
                // index 1. AnyCondition stops at the first pass: [fail, pass] returns true. Any
                // other operator evaluates everything, and the verdict is that of the last
                // condition evaluated.
                if (condition != null && (!checkAgain || condition.whileCardIsActive)) {
                    if (condition.evaluate(this.Side, sc, bc)) {
                        verdict = true;
                        if (this.ConditionsOp != CardConditionsOperator.AnyCondition)
                            continue;
                        else
                            break;
                    } else {
                        verdict = false;
                        // Records the index of the latest failure; under AnyCondition it may hold
                        // an earlier failure even when the final verdict is true, so callers read
                        // it only after a false result.
                        failedConditionNumber = i;
                        if (this.ConditionsOp == CardConditionsOperator.AllConditions) break;
                    }
                }
            }
        }

        return verdict;
    }

    /// <summary>
    /// Filters by runtime type, so a subclass of T is included. With onlyToApply and no choice
    /// made, the result is an empty list, not null; otherwise the Main effects come before the Alt
    /// effects.
    /// </summary>
    public List<T> GetEffects<T>(bool onlyToApply = true) where T : GameEventEffect {
        List<GameEventEffect> allEffects = new List<GameEventEffect>();
        List<T> effects = new List<T>();

        if (onlyToApply) {
            if (this.EffectsToApply == null) return effects;
            allEffects.AddRange(this.EffectsToApply);
        } else {
            if (ListUtil.isNotEmpty(this.MainEffects))
                allEffects.AddRange(this.MainEffects);
            if (ListUtil.isNotEmpty(this.AltEffects))
                allEffects.AddRange(this.AltEffects);
        }

        for (int i = 0; i < allEffects.Count; i++) {
            if (allEffects[i] is T)
                effects.Add(allEffects[i] as T);
        }

        return effects;
    }

    /// <summary>
    /// Checks a played event on a later turn: it needs a chosen effect list, a recorded play and
    /// the current player's side matching the event, and it measures delay as turns since the last
    /// play.
    /// </summary>
    public bool HasEffectsToApply(ScenarioController sc, BattleController bc) {
        if (this.EffectsToApply == null || this.EffectsToApply.Count == 0 || sc == null || this.LastPlayTurn == -1)
            return false;

        if (sc.Players.current.nationSide != this.Side)
            return false;

        return HasEffectsToApply(this.EffectsToApply, sc, bc, TurnsSincePlayed(sc.Current.currentTurn));
    }

    /// <summary>
    /// The delay is turns since the play; UpdatePlayableState passes 0 for the turn of playing.
    /// </summary>
    private bool HasEffectsToApply(List<GameEventEffect> effectList, ScenarioController sc, BattleController bc,
        int currentDelay) {
        if (effectList == null || effectList.Count == 0 || sc == null)
            return false;

        // For an active event on its play turn the delay-0 effects have already been handled, so
        // nothing more is due.
        if (this.IsActive && currentDelay == 0) return false;

        // If every effect is still waiting for a later turn, the list counts as having effects to
        // apply without calling canBeApplied; delays [1, 2] at delay 0 give true.
        if (effectList.All((GameEventEffect e) => e.delay > currentDelay))
            return true;
        else {
            // CE_ChangeAIEffect entries count only when the list contains nothing else; in a mixed
            // list they are ignored, and one of the other effects due this turn and not yet
            // applied must pass canBeApplied.
            bool hasOtherEffects = !effectList.All((GameEventEffect e) => e.type == GameEventEffectType.CE_ChangeAIEffect);
            for (int i = 0; i < effectList.Count; i++) {
                GameEventEffect gee = effectList[i];
                if (gee != null && gee.delay == currentDelay && !gee.applied) {
                    if ((!hasOtherEffects || gee.type != GameEventEffectType.CE_ChangeAIEffect) &&
                        gee.canBeApplied(sc, bc, GameEventEffectTargetType.None, currentDelay != 0, false))
                        return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Does nothing unless UpdatePlayableState (or a save load) has chosen EffectsToApply. With
    /// justPlayed set it marks the event active and appends turn, player and order to the parallel
    /// history lists, and it returns early for an event that is already active. Otherwise it only
    /// rewinds the cursor so that GetNextEffect starts again from the first effect.
    /// </summary>
    public virtual void Init(bool justPlayed, int curTurnNumber, int playOrder, GamePhaseType phase,
        Player currentPlayer) {
        if (this.EffectsToApply == null) return;

        this.previousTargetType = GameEventEffectTargetType.None;

        if (justPlayed) {
            if (this.IsActive)
                return;

            this.PhaseLastPlayed = phase;
            this.IsActive = true;
            this.JustPlayed = true;
            if (this.PlayTurns == null)
                this.PlayTurns = new List<int>();
            this.PlayTurns.Add(curTurnNumber);
            if (this.PlayTurnsCurrentPlayer == null)
                this.PlayTurnsCurrentPlayer = new List<Player>();
            this.PlayTurnsCurrentPlayer.Add(currentPlayer);
            if (this.PlayOrders == null)
                this.PlayOrders = new List<int>();
            this.PlayOrders.Add(playOrder);
        }

        this.currentEffectIndex = -1;
    }

    /// <summary>
    /// Advances the cursor and returns the next effect whose delay equals the turns since the last
    /// play and that canBeApplied accepts; it recurses past rejected entries and returns null at
    /// the end. With delays [0, 1, 0] on the play turn, it yields index 0, then index 2 if
    /// applicable, then null.
    /// </summary>
    public GameEventEffect GetNextEffect(ScenarioController sc, BattleController bc) {
        if (HasNoEffect) return null;
        if (this.EffectsToApply == null || !IsActive || this.LastPlayTurn == -1) return null;
        // The cursor already sits on the last entry, so the list is exhausted until Init rewinds
        // it.
        if (this.currentEffectIndex + 1 == this.EffectsToApply.Count) return null;

        currentEffectIndex++;
        GameEventEffect gee = this.EffectsToApply[currentEffectIndex];
        int currentDelay = TurnsSincePlayed(sc.Current.currentTurn);
        if (gee != null && gee.delay == currentDelay) {
            if (gee.canBeApplied(sc, bc, this.previousTargetType, currentDelay != 0, false)) {
                previousTargetType = gee.targetType;
                return gee;
            } else {
                // A skipped effect clears the previous target type, so the next effect is not
                // checked against a target that was never used.
                previousTargetType = GameEventEffectTargetType.None;
                return this.GetNextEffect(sc, bc);
            }
        } else {
            return this.GetNextEffect(sc, bc);
        }
    }

    /// <summary>
    /// Resets every Main and Alt effect and returns those that were active just before the reset.
    /// The play history lists are kept, but TurnsSincePlayed returns -1 once IsActive is false.
    /// </summary>
    public List<GameEventEffect> Deactivate() {
        List<GameEventEffect> increaseSpaceCostEffects = new List<GameEventEffect>();
        if (ListUtil.isNotEmpty(MainEffects)) {
            for (int i = MainEffects.Count, ii = 0; ii < i; ii++) {
                GameEventEffect gee = MainEffects[ii];
                if (gee != null) {
                    if (gee.active) {
                        increaseSpaceCostEffects.Add(gee);
                    }

                    gee.reset();
                }
            }
        }

        if (ListUtil.isNotEmpty(AltEffects)) {
            for (int i = AltEffects.Count, ii = 0; ii < i; ii++) {
                GameEventEffect gee = AltEffects[ii];
                if (gee != null) {
                    if (gee.active) {
                        increaseSpaceCostEffects.Add(gee);
                    }
                    gee.reset();
                }
            }
        }

        this.IsActive = false;
        this.JustPlayed = false;

        this.EffectsToApply = null;

        return increaseSpaceCostEffects;
    }

    /// <summary>
    /// Decides whether an active event survives. Main effects must still pass their
    /// whileCardIsActive conditions, while an event running its alternative effects skips that
    /// recheck. It then stays active if any active effect stays or any effect is still pending.
    /// </summary>
    public bool StaysActive(ScenarioController sc, BattleController bc,
        ref List<GameEventEffect> effectsToDeactivate, ref List<GameEventEffect> effectsToTest) {
        // The ref lists are filled for the caller: effects that should end go into
        // effectsToDeactivate, and effects that produced a dice draw go into effectsToTest.
        if (sc == null || !IsActive || HasNoEffect) return false;

        if (sc.Phases.current.type == GamePhaseType.None) return false;

        int failedConditionNumber;
        if (this.EffectsToApply == this.MainEffects && !this.EvaluateConditions(sc, bc, out failedConditionNumber, true))
            return false;

        return HasActiveEffects(sc, bc, ref effectsToDeactivate, ref effectsToTest) ||
               HasUpcomingEffects(sc.Current.currentTurn);
    }

    /// <summary>
    /// Phase-change variant of StaysActive: conditions are re-evaluated without the battle
    /// controller, and effects are asked through staysActiveOnNextPhase, with no dice handling.
    /// </summary>
    public bool staysActiveOnNextPhase(ScenarioController sc, BattleController bc,
        ref List<GameEventEffect> effectsToDeactivate) {
        if (sc == null || !IsActive || HasNoEffect) return false;

        if (sc.Phases.current.type == GamePhaseType.None) return false;

        int failedConditionNumber;
        if (this.EffectsToApply == this.MainEffects && !this.EvaluateConditions(sc, null, out failedConditionNumber, true))
            return false;

        return hasActiveEffectsOnNextPhase(sc, bc, ref effectsToDeactivate) ||
               HasUpcomingEffects(sc.Current.currentTurn);
    }

    /// <summary>
    /// Creates the output lists when null. Each active effect that declines to stay is queued for
    /// deactivation, and one kept effect is enough to keep the event.
    /// </summary>
    private bool HasActiveEffects(ScenarioController sc, BattleController bc,
        ref List<GameEventEffect> effectsToDeactivate, ref List<GameEventEffect> effectsToTest) {
        if (sc == null || !IsActive || this.EffectsToApply == null || HasNoEffect)
            return false;

        if (effectsToDeactivate == null)
            effectsToDeactivate = new List<GameEventEffect>();
        if (effectsToTest == null)
            effectsToTest = new List<GameEventEffect>();

        bool keepMeActive = false;
        for (int i = 0; i < this.EffectsToApply.Count; i++) {
            GameEventEffect gee = this.EffectsToApply[i];
            if (gee != null && gee.active) {
                int diceDraw;
                if (gee.staysActive(sc, bc, out diceDraw))
                    keepMeActive = true;
                else
                    effectsToDeactivate.Add(gee);

                // An effect whose draw lies between 0 and sc.DiceMaxValue inclusive is also queued
                // for testing; it can appear in both lists.
                if (diceDraw > -1 && diceDraw <= sc.DiceMaxValue)
                    effectsToTest.Add(gee);
            }
        }

        return keepMeActive;
    }

    private bool hasActiveEffectsOnNextPhase(ScenarioController sc, BattleController bc,
        ref List<GameEventEffect> effectsToDeactivate) {
        if (!IsActive || this.EffectsToApply == null || HasNoEffect)
            return false;

        if (effectsToDeactivate == null)
            effectsToDeactivate = new List<GameEventEffect>();

        bool keepMeActive = false;
        for (int i = 0; i < this.EffectsToApply.Count; i++) {
            GameEventEffect gee = this.EffectsToApply[i];
            if (gee != null && gee.active) {
                if (gee.staysActiveOnNextPhase(sc, bc))
                    keepMeActive = true;
                else {
                    effectsToDeactivate.Add(gee);
                }
            }
        }

        return keepMeActive;
    }

    /// <summary>
    /// An effect is pending when it has not been applied, its activation roll did not fail, and its
    /// delay has not yet passed. Played on turn 3 and checked on turn 5, an unapplied effect with
    /// delay 2 still counts, since 2 &gt;= 2.
    /// </summary>
    private bool HasUpcomingEffects(int turnCount) {
        if (!IsActive || this.EffectsToApply == null || this.LastPlayTurn == -1 || HasNoEffect)
            return false;

        for (int i = 0; i < this.EffectsToApply.Count; i++) {
            GameEventEffect gee = this.EffectsToApply[i];
            if (gee != null && !gee.activationDiceRollFailed && !gee.applied &&
                gee.delay >= TurnsSincePlayed(turnCount))
                return true;
        }

        return false;
    }

    /// <summary>
    /// Saves runtime state: flags, play history, the effect cursor while active, which list is
    /// applied, and every effect's own dictionary. The effects are written in list order because
    /// fromDictionary matches them back by position.
    /// </summary>
    public override Dictionary<string, object> toDictionary() {
        Dictionary<string, object> dict = base.toDictionary();

        dict["hasNoEffect"] = this.HasNoEffect;

        dict["phaseLastPlayed"] = this.PhaseLastPlayed;
        dict["isActive"] = IsActive;
        dict["justPlayed"] = JustPlayed;

        if (ListUtil.isNotEmpty(this.PlayTurns)) {
            dict["playTurns"] = this.PlayTurns;
        }

        if (ListUtil.isNotEmpty(this.PlayTurnsCurrentPlayer)) {
            dict["playTurnsCurPlayers"] = Util.coreModelsToGuidList(this.PlayTurnsCurrentPlayer);
        }

        if (ListUtil.isNotEmpty(PlayOrders)) {
            dict["playOrders"] = PlayOrders;
        }

        if (IsActive) {
            dict["currentEffectIndex"] = currentEffectIndex;

            CardAppliedEffects appliedEffect;
            // Reference comparison turns the chosen list into an enum value that fromDictionary
            // maps back to the same list.
            if (this.EffectsToApply == this.MainEffects)
                appliedEffect = CardAppliedEffects.Main;
            else if (this.EffectsToApply == this.AltEffects)
                appliedEffect = CardAppliedEffects.Alternative;
            else
                appliedEffect = CardAppliedEffects.None;

            dict["effectsToApply"] = appliedEffect;
        }

        List<object> temp = new List<object>();
        for (int i = 0; i < this.AltEffects.Count; i++) {
            temp.Add(this.AltEffects[i].toDictionary());
        }

        dict["altEffects"] = temp;

        List<object> temp1 = new List<object>();
        for (int i = 0; i < this.MainEffects.Count; i++) {
            temp1.Add(this.MainEffects[i].toDictionary());
        }

        dict["effects"] = temp1;

        return dict;
    }

    /// <summary>
    /// With fromSave false it builds the definition (side, effects, conditions, operator, texts and
    /// playable phases and rounds); with fromSave true it restores runtime state onto effects that
    /// already exist. IsActive and JustPlayed are read in both modes.
    /// </summary>
    public override bool fromDictionary(Dictionary<string, object> parser, bool fromSave) {
        if (parser == null) return false;

        base.fromDictionary(parser, fromSave);

        this.IsActive = ParserUtil.GetBoolean(parser, "isActive", this.IsActive);
        this.JustPlayed = ParserUtil.GetBoolean(parser, "justPlayed", this.JustPlayed);

        if (!fromSave) {
            // Only the id is known here; UpdateIdModels later replaces this placeholder with the
            // scenario's side.
            Side = new NationSide(ParserUtil.GetGuid(parser, "sideId"));

            #region "Card Effects To Apply"

            // Unknown type strings map to CE_None and are dropped, as are effects whose own
            // parsing fails. The back-reference to this event is set before parsing, and the type
            // is assigned only after a successful parse.
            this.AltEffects = new List<GameEventEffect>();
            if (parser.ContainsKey("altEffects")) {
                List<object> effectsParser = ParserUtil.GetGeneric< List< object > >(parser, "altEffects" );
                if (effectsParser != null) {
                    for (int i = 0; i < effectsParser.Count; i++) {
                        Dictionary<string, object> p = effectsParser[i] as Dictionary<string, object>;
                        if (p != null) {
                            GameEventEffectType effType = EnumTypes.str2EnumType<GameEventEffectType>(
                                ParserUtil.GetString(p, "type"), GameEventEffectType.CE_None);
                            if (effType != GameEventEffectType.CE_None) {
                                GameEventEffect ce =
                                    Activator.CreateInstance(GameEventEffect.effectTypesClassMapping[effType]) as
                                        GameEventEffect;
                                ce.evt = this;
                                if (ce.fromDictionary(p, false)) {
                                    ce.type = effType;

                                    this.AltEffects.Add(ce);
                                }
                            }
                        }
                    }
                }
            }

            this.MainEffects = new List<GameEventEffect>();
            if (parser.ContainsKey("effects")) {
                List<object> effectsParser = ParserUtil.GetGeneric<List<object>>(parser, "effects");
                if (effectsParser != null) {
                    for (int i = 0; i < effectsParser.Count; i++) {
                        Dictionary<string, object> p = effectsParser[i] as Dictionary<string, object>;
                        if (p != null) {
                            GameEventEffectType effType = EnumTypes.str2EnumType<GameEventEffectType>(
                                ParserUtil.GetString(p, "type"), GameEventEffectType.CE_None);
                            if (effType != GameEventEffectType.CE_None) {
                                GameEventEffect ce =
                                    Activator.CreateInstance(GameEventEffect.effectTypesClassMapping[effType]) as
                                        GameEventEffect;
                                ce.evt = this;
                                if (ce.fromDictionary(p, false)) {
                                    ce.type = effType;

                                    this.MainEffects.Add(ce);
                                }
                            }
                        }
                    }
                }
            }

            #endregion

            #region "Conditions"

            // The "CC_" prefix is stripped before the enum lookup. A condition without a
            // conditionParameters dictionary, or whose parsing fails, is dropped, and Conditions
            // stays null when the key is absent.
            if (parser.ContainsKey("conditions")) {
                List<object> gameEventConditionsParser = ParserUtil.GetGeneric < List < object > > (parser, "conditions");
                if (gameEventConditionsParser != null) {
                    this.Conditions = new List<GameEventCondition>();
                    for (int i = 0; i < gameEventConditionsParser.Count; i++) {
                        Dictionary<string, object> p = gameEventConditionsParser[i] as Dictionary<string, object>;
                        if (p != null) {
                            GameEventConditionType condType =
                                EnumTypes.str2EnumType<GameEventConditionType>(
                                    ParserUtil.GetString(p, "type").Replace("CC_", ""), GameEventConditionType.None);
                            if (condType != GameEventConditionType.None) {
                                GameEventCondition gec =
                                    (GameEventCondition) Activator.CreateInstance(GameEventCondition
                                        .cardConditionsTypeMapping[condType]);
                                gec.whileCardIsActive = ParserUtil.GetBoolean(p, "whileCardActive", false);

                                Dictionary<string, object> parameters =
                                    ParserUtil.GetGeneric< Dictionary< string, object > >(p, "conditionParameters" );
                                if (parameters != null && gec.fromDictionary(parameters)) {
                                    this.Conditions.Add(gec);
                                }
                            }
                        }
                    }
                }
            }

            #endregion

            // A missing or unrecognised operator falls back to AllConditions.
            this.ConditionsOp =
                EnumTypes.str2EnumType<CardConditionsOperator>(ParserUtil.GetString(parser, "conditionsOp"),
                    CardConditionsOperator.AllConditions);
            this.Description = ParserUtil.GetString(parser, "description");
            this.MainEffectDescription = ParserUtil.GetString(parser, "mainEffectDescription");
            this.Tutorial = ParserUtil.GetBoolean(parser, "tutorial", false);
            this.AIPriority = ParserUtil.GetInt32(parser, "aiPriority", this.AIPriority);

            #region "Playable Phase / Rounds"

            // After a definition load PlayablePhases is never null; phase strings that are not
            // recognised become None.
            this.PlayablePhases = new List<GamePhaseType>();

            if (parser.ContainsKey("playablePhases")) {
                List<object> phases = ParserUtil.GetGeneric< List< object > >(parser, "playablePhases", new List<object>());
                for (int i = 0; i < phases.Count; i++) {
                    this.PlayablePhases.Add(EnumTypes.str2EnumType<GamePhaseType>((string) phases[i],
                        GamePhaseType.None));
                }
            }

            if (parser.ContainsKey("playableRounds")) {
                List<Guid> rounds = ParserUtil.GetGuidList(parser, "playableRounds");
                if (rounds != null) {
                    // Rounds are kept as id-only placeholders, which UpdateIdModels resolves
                    // against the battle phase.
                    this.PlayableRounds = new List<BattleRoundType>();
                    for (int i = 0; i < rounds.Count; i++)
                        this.PlayableRounds.Add(new BattleRoundType(rounds[i]));
                }
            }

            #endregion
        } else {
            this.HasNoEffect = ParserUtil.GetBoolean(parser, "hasNoEffect", this.HasNoEffect);

            if (parser.ContainsKey("phaseLastPlayed")) {
                this.PhaseLastPlayed = EnumTypes.str2EnumType<GamePhaseType>(
                    ParserUtil.GetString(parser, "phaseLastPlayed"), GamePhaseType.None);
            }

            // The saved choice is mapped back onto the lists built by the definition load, so
            // EffectsToApply again shares an instance with MainEffects or AltEffects.
            if (IsActive) {
                this.currentEffectIndex = ParserUtil.GetInt32(parser,"currentEffectIndex", this.currentEffectIndex);

                switch (EnumTypes.str2EnumType<CardAppliedEffects>(ParserUtil.GetString(parser, "effectsToApply"),
                    CardAppliedEffects.None)) {
                    case CardAppliedEffects.None:
                        this.EffectsToApply = null;
                        break;
                    case CardAppliedEffects.Alternative:
                        this.EffectsToApply = this.AltEffects;
                        break;
                    case CardAppliedEffects.Main:
                        this.EffectsToApply = this.MainEffects;
                        break;
                }
            }

            #region "Card Effects to apply"

            // Saved effect states are applied by position to the existing effects; entries beyond
            // the current list length are ignored.
            if (parser.ContainsKey("altEffects")) {
                List<object> effectsParser = ParserUtil.GetGeneric< List< object > >(parser, "altEffects" );
                if (effectsParser != null) {
                    for (int i = 0; i < effectsParser.Count; i++) {
                        Dictionary<string, object> p = effectsParser[i] as Dictionary<string, object>;
                        if (p != null) {
                            GameEventEffect gee = i < this.AltEffects.Count ? this.AltEffects[i] : null;
                            if (gee != null) {
                                gee.fromDictionary(p, true);
                            }
                        }
                    }
                }
            }

            if (parser.ContainsKey("effects")) {
                List<object> effectsParser = ParserUtil.GetGeneric<List<object>>(parser, "effects");
                if (effectsParser != null) {
                    for (int i = 0; i < effectsParser.Count; i++) {
                        Dictionary<string, object> p = effectsParser[i] as Dictionary<string, object>;
                        if (p != null) {
                            GameEventEffect gee = i < this.MainEffects.Count ? this.MainEffects[i] : null;

                            if (gee != null) {
                                gee.fromDictionary(p, true);
                            }
                        }
                    }
                }
            }

            // An inactive event resets every effect after loading, so per-effect state saved for
            // an inactive event does not survive the load.
            if (!IsActive) {
                if (ListUtil.isNotEmpty(MainEffects)) {
                    for (int i = MainEffects.Count, ii = 0; ii < i; ii++) {
                        MainEffects[ii].reset();
                    }
                }

                if (ListUtil.isNotEmpty(AltEffects)) {
                    for (int i = AltEffects.Count, ii = 0; ii < i; ii++) {
                        AltEffects[ii].reset();
                    }
                }
            }

            #endregion

            object v;
            // Convert.ToInt32 accepts any boxed numeric type the parser may produce.
            if (parser.TryGetValue("playOrders", out v)) {
                List<object> temp = v as List<object>;
                if (temp != null) {
                    this.PlayOrders = new List<int>();
                    for (int i = 0; i < temp.Count; i++) {
                        this.PlayOrders.Add(Convert.ToInt32(temp[i]));
                    }
                }
            }

            if (parser.ContainsKey("playTurns")) {
                List<object> temp = parser["playTurns"] as List<object>;
                if (temp != null) {
                    this.PlayTurns = new List<int>();
                    for (int i = 0; i < temp.Count; i++) {
                        this.PlayTurns.Add(Convert.ToInt32(temp[i]));
                    }
                }
            }

            if (parser.ContainsKey("playTurnsCurPlayers")) {
                List<Guid> currentPlayerIds = ParserUtil.GetGuidList(parser, "playTurnsCurPlayers");
                if (currentPlayerIds != null) {
                    this.PlayTurnsCurrentPlayer = new List<Player>();
                    for (int i = 0; i < currentPlayerIds.Count; i++) {
                        // Players are restored as id-only placeholders, which UpdateIdModels
                        // resolves.
                        this.PlayTurnsCurrentPlayer.Add(new Player(currentPlayerIds[i]));
                    }
                }
            }
        }

        return true;
    }

    /// <summary>
    /// Replaces the placeholders created by fromDictionary with the scenario's own instances and
    /// forwards the call to conditions and effects. Players and round types that cannot be resolved
    /// come back as null and are removed from their lists.
    /// </summary>
    public virtual void UpdateIdModels(ScenarioController sc) {
        if (this.Side != null) {
            this.Side = sc.NationSides[this.Side.id];
        }

        if (this.Conditions != null) {
            for (int i = 0; i < this.Conditions.Count; i++) {
                this.Conditions[i].updateIdModels(sc);
            }
        }

        if (this.AltEffects != null) {
            for (int i = 0; i < this.AltEffects.Count; i++) {
                this.AltEffects[i].updateIdModels(sc);
            }
        }

        if (this.MainEffects != null) {
            for (int i = 0; i < this.MainEffects.Count; i++) {
                this.MainEffects[i].updateIdModels(sc);
            }
        }

        if (this.PlayTurnsCurrentPlayer != null) {
            for (int i = 0; i < this.PlayTurnsCurrentPlayer.Count; i++) {
                this.PlayTurnsCurrentPlayer[i] = sc.Players[this.PlayTurnsCurrentPlayer[i].id];
            }

            this.PlayTurnsCurrentPlayer.RemoveAll((Player p) => p == null);
        }

        if (this.PlayableRounds != null) {
            PhaseBattle pb = sc.Phases.getPhase(GamePhaseType.Battle) as PhaseBattle;
            for (int i = 0; i < this.PlayableRounds.Count; i++) {
                this.PlayableRounds[i] = pb.getRoundType(this.PlayableRounds[i].id);
            }

            this.PlayableRounds.RemoveAll((BattleRoundType e) => e == null);
        }
    }

    /// <summary>
    /// Searches by id through the main effects first, then the alternative effects, skipping null
    /// entries; null when no effect matches.
    /// </summary>
    public GameEventEffect GetEffect(Guid effectId) {
        if (ListUtil.isNotEmpty(MainEffects)) {
            for (int i = 0; i < MainEffects.Count; i++) {
                if (MainEffects[i] != null && MainEffects[i].id == effectId)
                    return MainEffects[i];
            }
        }

        if (ListUtil.isNotEmpty(AltEffects)) {
            for (int i = 0; i < AltEffects.Count; i++) {
                if (AltEffects[i] != null && AltEffects[i].id == effectId)
                    return AltEffects[i];
            }
        }

        return null;
    }
}
