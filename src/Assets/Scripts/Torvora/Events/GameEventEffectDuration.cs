using System;
using System.Collections.Generic;

/// <summary>
/// Class that represents the duration of a GameEvent effect.
/// </summary>
public class GameEventEffectDuration
{
    /// <summary>
    /// Gets the type.
    /// </summary>
    public GameEventEffectDurationType type { get; protected set; }

    /// <summary>
    /// Gets the test dice value.
    /// A value of -1 means that the dice was not rolled.
    /// </summary>
    public int testDice { get; protected set; }

    /// <summary>
    /// Gets the minimum dice roll value to end.
    /// </summary>
    public int minRoll { get; protected set; }

    /// <summary>
    /// Gets the maximum dice roll value to end.
    /// </summary>
    public int maxRoll { get; protected set; }

    /// <summary>
    /// Gets the message to display before the dice roll.
    /// </summary>
    public string preRollMessage { get; protected set; }

    /// <summary>
    /// Gets the message to display when the effect continues after the dice roll.
    /// </summary>
    public string onContinuesMessage { get; protected set; }

    /// <summary>
    /// Gets the message to display when the effect ends after the dice roll.
    /// </summary>
    public string onStopsMessage { get; protected set; }

    /// <summary>
    /// Gets the number of turns.
    /// </summary>
    public int numberTurns { get; protected set; }

    /// <summary>
    /// Gets the next turn sides.
    /// </summary>
    public List<NationSide> nextTurnSides { get; protected set; }

    /// <summary>
    /// Gets the list of the sides that got their turns.
    /// </summary>
    public List<NationSide> doneSides { get; protected set; }

    /// <summary>
    /// Initializes a new instance of the <see cref="GameEventEffectDuration"/> class.
    /// </summary>
    public GameEventEffectDuration()
    {
        type = GameEventEffectDurationType.None;
        minRoll = 0;
        maxRoll = 0;
        numberTurns = 0;
        nextTurnSides = null;
        doneSides = new List<NationSide>();
        testDice = -1;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="GameEventEffectDuration"/> class.
    /// </summary>
    /// <param name="type">Type.</param>
    public GameEventEffectDuration(GameEventEffectDurationType type)
        : this()
    {
        this.type = type;
    }

    /// <summary>
    /// Determines whether this instance is valid.
    /// </summary>
    /// <value><c>true</c> if this instance is valid; otherwise, <c>false</c>.</value>
    public bool isValid
    {
        get
        {
            // A duration is invalid if it has no target sides, a turn count below 1, or roll
            // bounds where maxRoll < minRoll.
            if (type == GameEventEffectDurationType.NextSpecifiedPlayersTurns && ListUtil.isNullOrEmpty(nextTurnSides))
                return false;

            if (type == GameEventEffectDurationType.SpecifiedNumberOfTurns && numberTurns < 1)
                return false;

            if (type == GameEventEffectDurationType.ThisGameTurnThenRoll && maxRoll < minRoll)
                return false;

            return true;
        }
    }

    /// <summary>
    /// Determines whether this instance spans several turns.
    /// </summary>
    /// <value><c>true</c> if this instance spans several turns; otherwise, <c>false</c>.</value>
    public bool spansSeveralTurns
    {
        get
        {
            // A SpecifiedNumberOfTurns duration of exactly 1 turn does not count as spanning
            // several turns.
            return type == GameEventEffectDurationType.Permanent ||
                (type == GameEventEffectDurationType.SpecifiedNumberOfTurns && numberTurns > 1) ||
                type == GameEventEffectDurationType.ThisGameTurnThenRoll;
        }
    }

    /// <summary>
    /// Is called when the scenario turn has changed.
    /// </summary>
    public void onTurnChanged()
    {
        testDice = -1;
    }

    /// <summary>
    /// Determines whether this instance is over for the specified event and parameters.
    /// </summary>
    /// <returns><c>true</c> if this instance is over; otherwise, <c>false</c>.</returns>
    /// <param name="evt">GameEvent associated with the duration.</param>
    /// <param name="sc">ScenarioController.</param>
    /// <param name="firstTurn">The scenario turn when the event was played.</param>
    /// <param name="bc">BattleController.</param>
    /// <param name="phaseType">GamePhase type.</param>
    /// <param name="dice">Dice output value.</param>
    public bool isOver(AbstractGameEvent evt, int firstTurn, ScenarioController sc, BattleController bc,
        GamePhaseType phaseType, out int dice)
    {
        // dice stays -1 unless this call actually rolls.
        dice = -1;
        // Missing context or a None phase ends the duration.
        if (evt == null || sc == null || phaseType == GamePhaseType.None)
            return true;

        // When a test is not allowed right now, the duration goes on; it does not end.
        if (!allowDurationTest(evt, firstTurn, sc, phaseType))
            return false;

        var turn = sc.Current.currentTurn;
        var side = sc.Players.current.nationSide;

        switch (type)
        {
            case GameEventEffectDurationType.None:
                return true;

            case GameEventEffectDurationType.ThisBattle:
                return phaseType != GamePhaseType.Battle;

            case GameEventEffectDurationType.ThisBattle1stRound:
                // This ends once the main round has run, outside battle, or when there is no
                // battle controller.
                return (bc == null || bc.MainRoundExecuted || phaseType != GamePhaseType.Battle);

            case GameEventEffectDurationType.Permanent:
                return false;

            case GameEventEffectDurationType.NextSpecifiedPlayersTurns:
                return isOverNextSpecifiedPlayersTurns(side);

            case GameEventEffectDurationType.SpecifiedNumberOfTurns:
                // Example: played on turn 3 with numberTurns 2, turn 4 gives 4-3+1 = 2 and is not
                // over; turn 5 gives 3 > 2 and is over.
                return (turn - firstTurn + 1 > numberTurns);

            case GameEventEffectDurationType.ThisGameTurn:
                return (turn > firstTurn);

            case GameEventEffectDurationType.ThisGameTurnThenRoll:
                // The roll is stored so allowDurationTest blocks a second roll until onTurnChanged
                // or reset clears it. The effect continues only inside [minRoll, maxRoll]: with
                // 4..6, a 5 continues and a 3 ends it.
                testDice = SystemUtil.randomRange(0, sc.DiceMaxValue);
                dice = testDice;
                return (dice < minRoll || dice > maxRoll);

            case GameEventEffectDurationType.ThisPlayerTurn:
            case GameEventEffectDurationType.ThisTurn1stRounds:
                // This ends when another side is current or the turn differs from the last play.
                // It never ends before the event has been played.
                return (evt.LastPlayCurrentPlayer != null && (side != evt.LastPlayCurrentPlayer.nationSide || turn != evt.LastPlayTurn));

            default:
                return true;
        }
    }

    /// <summary>
    /// Determines whether a duration test of the specified event is allowed.
    /// </summary>
    /// <returns><c>true</c> if allow duration test the specified evt sc phaseType; otherwise, <c>false</c>.</returns>
    /// <param name="evt">Evt.</param>
    /// <param name="firstTurn">First turn.</param>
    /// <param name="sc">Sc.</param>
    /// <param name="phaseType">Phase type.</param>
    private bool allowDurationTest(AbstractGameEvent evt, int firstTurn, ScenarioController sc, GamePhaseType phaseType)
    {
        // No duration is tested during BeginTurn or Summary, so every duration survives those
        // phases.
        if (sc.Phases.currentPhaseType == GamePhaseType.BeginTurn || sc.Phases.currentPhaseType == GamePhaseType.Summary)
            return false;

        switch (type)
        {
            case GameEventEffectDurationType.None:
            case GameEventEffectDurationType.ThisPlayerTurn:
            case GameEventEffectDurationType.NextSpecifiedPlayersTurns:
            case GameEventEffectDurationType.ThisTurn1stRounds:
            case GameEventEffectDurationType.ThisBattle:
            case GameEventEffectDurationType.ThisBattle1stRound:
            case GameEventEffectDurationType.Permanent:
                return true;
            case GameEventEffectDurationType.ThisGameTurnThenRoll:
                // The roll happens only after the turn of play, only in the phase given, and at
                // most once per turn while testDice is -1.
                return (sc.Current.currentTurn != firstTurn && phaseType == sc.Phases.currentPhaseType && testDice == -1);
            default:
                // SpecifiedNumberOfTurns and ThisGameTurn are tested only on the event side's
                // turn, and not when phaseIsAfter(evt.PhaseLastPlayed, phaseType) holds.
                return (sc.Players.current.nationSide == evt.Side && !sc.Phases.phaseIsAfter(evt.PhaseLastPlayed, phaseType));
        }
    }

    /// <summary>
    /// Determines whether diceRoll is enabled, the difce roll was done and the dice roll was successful.
    /// </summary>
    public bool diceRollSuccess
    {
        get
        {
            return (type == GameEventEffectDurationType.ThisGameTurnThenRoll &&
                testDice != -1 && testDice >= minRoll && testDice <= maxRoll);
        }
    }

    /// <summary>
    /// Determines whether this instance is over for the specified turn.
    /// </summary>
    /// <returns><c>true</c> if this instance is over; otherwise, <c>false</c>.</returns>
    /// <param name="currentSide">Current side.</param>
    private bool isOverNextSpecifiedPlayersTurns(NationSide currentSide)
    {
        // With no target sides, the duration is over at once.
        if (nextTurnSides == null || nextTurnSides.Count == 0 || doneSides == null)
            return true;

        // once all the target sides are processed, the duration is over as soon as
        // a side other than the last processed one is the current side.
        if (ListUtil.hasSameElements(nextTurnSides, doneSides))
            return doneSides[doneSides.Count - 1] != currentSide;

        // The current side is in the target list but not yet processed? If so mark it as done.
        // In any case the duration goes on.
        if (nextTurnSides.Contains(currentSide) && !doneSides.Contains(currentSide))
            doneSides.Add(currentSide);

        return false;
    }

    /// <summary>
    /// Reset this instance.
    /// </summary>
    public void reset()
    {
        // nextTurnSides is definition data and is kept; only the runtime progress is cleared.
        doneSides.Clear();
        testDice = -1;
    }

    /// <summary>
    /// Fill this instance from a Dictionary object.
    /// </summary>
    /// <param name="parser">Parser.</param>
    /// <param name="fromSave">True if from save.</param>
    public bool fromDictionary(Dictionary<string, object> parser, bool fromSave)
    {
        if (parser == null) return false;

        // A save carries only runtime state. The type and bounds come from the definition pass.
        if (fromSave)
        {
            if (parser.ContainsKey("doneSides"))
                doneSides = Util.createModelListFromDict<NationSide>(parser, "doneSides", new List<NationSide>());

            testDice = ParserUtil.GetInt32(parser, "testDice", -1);
        }
        else
        {
            // A "CED_" prefix is stripped, so prefixed and bare names both parse. Unknown names
            // fall back to None.
            type = EnumTypes.str2EnumType<GameEventEffectDurationType>(ParserUtil.GetString(parser, "type", "").Replace("CED_", ""), GameEventEffectDurationType.None);

            // The roll bounds and messages are read only for this type; other types keep the
            // constructor defaults.
            if (type == GameEventEffectDurationType.ThisGameTurnThenRoll)
            {
                minRoll = ParserUtil.GetInt32(parser, "minRoll", 0);
                maxRoll = ParserUtil.GetInt32(parser, "maxRoll", 0);

                preRollMessage = ParserUtil.GetString(parser, "preRollMsg", preRollMessage);
                onContinuesMessage = ParserUtil.GetString(parser, "continuesMsg", onContinuesMessage);
                onStopsMessage = ParserUtil.GetString(parser, "stopsMsg", onStopsMessage);
            }

            if (type == GameEventEffectDurationType.SpecifiedNumberOfTurns)
                numberTurns = ParserUtil.GetInt32(parser, "numberTurns", 0);

            if (type == GameEventEffectDurationType.NextSpecifiedPlayersTurns)
            {
                // Without "sideIds", nextTurnSides stays null and isValid is false for this type.
                var ids = ParserUtil.GetGuidList(parser, "sideIds", null);

                if (ids != null)
                {
                    nextTurnSides = new List<NationSide>();

                    for (int i = 0; i < ids.Count; i++)
                    {
                        // This side holds only the id; updateIdModels resolves it later.
                        nextTurnSides.Add(new NationSide(ids[i]));
                    }
                }
            }
        }

        return true;
    }

    /// <summary>
    /// Updates the identifier models.
    /// </summary>
    /// <param name="sc">ScenarioController.</param>
    public void updateIdModels(ScenarioController sc)
    {
        if (nextTurnSides != null)
        {
            for (int i = 0; i < nextTurnSides.Count; i++)
            {
                nextTurnSides[i] = sc.NationSides[nextTurnSides[i].id];
            }

            // Ids whose lookup yields null are removed, so a later side can shift down into the
            // freed index.
            nextTurnSides.RemoveAll(e => e == null);
        }

        if (doneSides != null)
        {
            for (int i = 0; i < doneSides.Count; i++)
            {
                doneSides[i] = sc.NationSides[doneSides[i].id];
            }

            doneSides.RemoveAll(e => e == null);
        }
    }

    #region Serialization

    /// <summary>
    /// Returns this instance as a Dictionary object.
    /// </summary>
    /// <returns>The dictionary.</returns>
    public Dictionary<string, object> toDictionary()
    {
        var parser = new Dictionary<string, object>();

        // An empty doneSides is not written; on load it then keeps the constructor's empty list.
        if (!ListUtil.isNullOrEmpty(doneSides))
            parser["doneSides"] = Util.coreModelsToGuidList<NationSide>(doneSides);

        // Always written, so -1 round-trips as "not rolled this turn".
        parser["testDice"] = testDice;

        return parser;
    }

    public override string ToString()
    {
        return string.Format("[CardEffectDuration: type={0}, minRoll={1}, maxRoll={2}, numberTurns={3}, nextTurnSides={4}]",
            type, minRoll, maxRoll, numberTurns, nextTurnSides);
    }

    #endregion
}
