/*
 * Base for every game phase: it holds configuration read from and written to dictionaries, a list
 * of modifiers, and the virtual hooks that drive a phase. Per its doc comments, EarlyInit runs
 * before an asynchronous computation, Init after it, then applyMapModification, with execute,
 * executeAI and the two endExecute overloads following. Each base hook only checks its arguments
 * and returns false on null input, so an override can call the base first and stop on false.
 * Whether a phase runs is decided from its start turn, its enabled flag and a list of inactive
 * turns, and reset restores defaults before calling the subclass's resetImpl.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class Phase : IModifiable
{
    #region public properties
    /// <summary>
    /// Callback that phases invoke to move on without further input; reset sets it to null, so it
    /// has to be assigned again after each reset.
    /// </summary>
    public CommonDelegates.VoidDelegate onAutoPass;
    public string name { get; set; }
    public string description { get; set; }
    public string initSceneName { get; set; }
    public bool cancelInitScene { get; protected set; }
    public bool enabled { get; set; }
    public bool showTutorial { get; set; }
    public bool showNextPhaseButton { get; set; }
    public bool hideHUD { get; set; }
    public int beginTurn { get; set; }
    public bool isAIPlayable { get; set; }
    public bool hasPlayableCards { get; set; }
    public bool debugPausePhase { get; set; }
    protected ModificatorList modificators { get; set; }
    public bool showTitle { get; set; }
    public GamePhaseType type { get; protected set; }
    /// <summary>
    /// Stays null unless parsed data supplies the key; isActiveForScenario treats null as no
    /// inactive turns.
    /// </summary>
    protected List<int> inactiveTurns { get; set; }
    protected bool executionSuccess { get; set; }
    #endregion

    #region constructor
    protected Phase()
    {
        this.isAIPlayable = true;

        // reset calls the virtual resetImpl here, so a subclass override runs before that
        // subclass's constructor body; isAIPlayable is set first and reset does not touch it.
        reset(false);
    }
    #endregion

    #region methods

    /// <summary>
    /// True only for these four types; every other type, aerial back movement included, gives
    /// false.
    /// </summary>
    public bool isControllableMovementPhase =>
        type is GamePhaseType.AerialDefenseMovement or GamePhaseType.AerialMovement
            or GamePhaseType.LandMovement or GamePhaseType.NavalMovement;

    /// <summary>
    /// None unless overridden; MovementPhase uses it for boost updates, projectile collection and
    /// log text.
    /// </summary>
    public virtual DomainType ControllableMoveDomain => DomainType.None;

    public virtual bool canExecute(ScenarioController sController)
    {
        return true;
    }

    /// <summary>
    /// Initialization before the async computation starts
    /// </summary>
    /// <param name="sController"></param>
    public virtual void EarlyInit(ScenarioController sController)
    {
    }

    /// <summary>
    /// Called after EarlyInit when the asynchronous computation is finished
    /// </summary>
    public virtual bool Init(ScenarioController sController)
    {
        // canExecute is virtual, so checks a subclass adds there also gate Init and isActive.
        if (sController == null || !canExecute(sController))
            return false;

        return true;
    }

    /// <summary>
    /// Called after the main asynchronous computation
    /// </summary>
    /// <param name="map"></param>
    /// <returns></returns>
    public virtual bool applyMapModification(Map map)
    {
        if (map != null)
        {
            // Button visibility follows showNextPhaseButton, so reset and Init must have set it
            // before this runs.
            GSM.hud.showNextPhaseButton(showNextPhaseButton);
            GSM.guiCards.shakeRecentlyActiveCards();
            return true;
        }

        return false;
    }

    public virtual bool execute(ScenarioController sController)
    {
        if (sController == null)
            return false;

        return true;
    }


    public virtual bool executeAI(ScenarioController sController, Map map)
    {
        // Also rejects the call when the current player is not a computer.
        if (sController == null || map == null || sController.Players.current.playerType != PlayerType.Computer)
            return false;

        return true;
    }

    /// <summary>
    /// Controller-side end of execution; the Map overload below handles the view side, and each
    /// only rejects null.
    /// </summary>
    public virtual bool endExecute(ScenarioController sController)
    {
        if (sController == null)
            return false;

        return true;
    }

    public virtual bool endExecute(Map map)
    {
        if (map == null)
            return false;

        return true;
    }

    public virtual bool isActive(ScenarioController sController)
    {
        if (!isActiveForScenario(sController))
            return false;

        return canExecute(sController);
    }

    public virtual bool isActiveForScenario(ScenarioController sController)
    {
        // A phase is active from beginTurn onward: with beginTurn 3 it is inactive on turn 2, and
        // with inactiveTurns [5] it also skips turn 5.
        int curTurn = sController.CurrentTurn;
        if (beginTurn > curTurn) return false;

        if (!enabled) return false;

        if (inactiveTurns != null && inactiveTurns.Contains(curTurn)) return false;

        return true;
    }

    /// <summary>
    /// Leaves description, showTutorial, showNextPhaseButton, isAIPlayable and inactiveTurns
    /// unchanged; the modifier list is cleared rather than dropped.
    /// </summary>
    public void reset(bool loading = false)
    {
        name = string.Empty;
        initSceneName = string.Empty;
        enabled = true;
        hideHUD = false;
        showTitle = true;
        type = GamePhaseType.None;
        beginTurn = 0;
        if (modificators != null) modificators.clear(false);
        debugPausePhase = false;
        executionSuccess = false;
        onAutoPass = null;

        resetImpl(loading);
    }

    public virtual void resetImpl(bool loading = false)
    {
    }

    public void AddModifier(Modificator mod)
    {
        // The list is created on first use, so phases without modifiers keep it null.
        if (modificators == null) modificators = new ModificatorList();
        modificators.Add(mod);
    }

    public void AddModifiers(ModificatorList modList)
    {
        if (modList == null)
            return;

        if (modificators == null) modificators = new ModificatorList();
        modificators.add(modList);
    }

    public void RemoveModifier(Modificator mod, bool force = false)
    {
        if (modificators != null)
            modificators.remove(mod, force);
    }

    public void RemoveModifiers(CoreModel origin, bool force = false)
    {
        if (modificators != null)
            modificators.remove(origin, force);
    }

    public void RemoveModifiers(ModificatorEffectType modType, bool force = false)
    {
        if (modificators != null)
            modificators.remove(modType, force);
    }

    public void removeModificatorsFromEffects(List<DisplayMessageEffect> effects, bool force = false)
    {
        // Nothing to do when there are no effects or no modifiers.
        if (effects == null || Util.isNullOrEmpty(modificators))
            return;

        for (int i = 0; i < effects.Count; i++)
            modificators.remove(effects[i], force);
    }

    public ModificatorList GetModifiers()
    {
        // Never returns the internal field or null: a new list object is built, empty when no
        // modifiers exist.
        if (modificators == null)
            return new ModificatorList();
        return new ModificatorList(modificators);
    }
    #endregion events
    public virtual void onExecutionSuccess()
    {
        executionSuccess = true;
    }
    #region parsing methods
    /// <summary>
    /// Keys match the ones fromDictionary reads; inactiveTurns is stored as the list itself,
    /// possibly null, and modificators only when present.
    /// </summary>
    public virtual Dictionary<string, object> toDictionary()
    {
        Dictionary<string, object> resDictionary = new Dictionary<string, object>();

        resDictionary["description"] = description;
        resDictionary["enabled"] = enabled;
        resDictionary["beginTurn"] = beginTurn;
        resDictionary["type"] = type;
        resDictionary["showTutorial"] = showTutorial;
        resDictionary["inactiveTurns"] = inactiveTurns;
        if (modificators != null)
            resDictionary["modificators"] = modificators.toDictionary();

        return resDictionary;
    }

    /// <summary>
    /// Missing keys keep the current values, so only what the data supplies changes; the type
    /// string is converted with None passed as the fallback.
    /// </summary>
    public virtual bool fromDictionary(Dictionary<string, object> parser, bool fromSave)
    {
        if (parser == null)
            return false;

        description = ParserUtil.GetString(parser, "description", description);
        enabled = ParserUtil.GetBoolean(parser, "enabled", enabled);
        showTutorial = ParserUtil.GetBoolean(parser, "showTutorial", showTutorial);
        beginTurn = ParserUtil.GetInt32(parser, "beginTurn", beginTurn);
        type = EnumTypes.str2EnumType<GamePhaseType>(ParserUtil.GetString(parser, "type", type.ToString()), GamePhaseType.None);

        if (parser.ContainsKey("inactiveTurns"))
        {
            // A value that is not a list gives an empty list; entries Convert.ToInt32 rejects are
            // skipped, so [2, "x", 4] yields [2, 4].
            var intsAsObjects = parser["inactiveTurns"] as List<object>;
            int length = intsAsObjects == null ? 0 : intsAsObjects.Count;
            if (inactiveTurns == null) inactiveTurns = new List<int>();
            else inactiveTurns.Clear();
            int curTurn = 0;
            for (int i = 0; i < length; i++)
            {
                try
                {
                    curTurn = Convert.ToInt32(intsAsObjects[i]);
                }
                catch
                {
                    continue;
                }

                inactiveTurns.Add(curTurn);
            }
        }

        if (parser.ContainsKey("modificators"))
        {
            // A present key always replaces the list, discarding modifiers added earlier.
            modificators = new ModificatorList();
            modificators.fromDictionary(ParserUtil.GetGeneric<Dictionary<string, object>>(parser, "modificators", null));
        }

        return true;
    }

    public virtual void updateIdModels(ScenarioController sc)
    {
        // Forwarded to the modifiers; without any, nothing happens.
        if (modificators != null)
            modificators.updateIdModels(sc);
    }
    #endregion

    public override string ToString()
    {
        return string.Format("[Phase: name={0}, type={1}]", name, type);
    }
}
