using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Defines a victory condition for a player.
/// </summary>
public abstract class VictoryCondition : CoreModel, IModifiable
{
    protected PlayerOutcomeType pOutcomeType;
    public abstract PlayerOutcomeType outcomeType { get; }

    protected NationSide side { get; set; }
    public VictoryConditionType type { get; protected set; }
    public string description { get; protected set; }
    public VictoryConditionEvaluationTime evaluationTime { get; protected set; }
    public int evaluationFirstTurn { get; protected set; }
    public int evaluationLastTurn { get; protected set; }

    // enabled / disabled?
    protected bool pEnabled { get; set; }

    // modifications that change victory conditions state
    protected ModificatorList modificators { get; set; }

    // keep track of state to avoid reevaluation if condition was already met
    public int turnMet { get; protected set; }

    private bool baseLoaded;


    /// <summary>
    /// returns a list with prioritary victory cond. if there is any, only these victory cond will be registered.
    /// </summary>
    /// <param name="list"></param>
    /// <returns></returns>
    public static List<VictoryCondition> getPrioritaryVC(List<VictoryCondition> list)
    {
        List<VictoryCondition> tempList = new List<VictoryCondition>();
        if (!ListUtil.isNullOrEmpty(list))
        {
            if (list.Any(vc => isPrioritaryVCType(vc.type)))
            {
                tempList = list.Where(vc => isPrioritaryVCType(vc.type)).ToList();
            }
            else
            {
                tempList.AddRange(list);
            }
        }
        return tempList;
    }

    /// <summary>
    /// Maps each condition type to its concrete class; None maps to null, so a lookup can yield a
    /// null type.
    /// </summary>
    public static readonly Dictionary<VictoryConditionType, System.Type> typeMapping = new Dictionary<VictoryConditionType, System.Type>()
    {
        {VictoryConditionType.EliminatedUnits, typeof(EliminatedUnitsVictoryCondition)},
        {VictoryConditionType.ForcedDraw, typeof(ForcedDrawVictoryCondition)},
        {VictoryConditionType.GoalVP, typeof(GoalVPVictoryCondition)},
        {VictoryConditionType.HighestVP, typeof(HighestVPVictoryCondition)},
        {VictoryConditionType.OccupiedZone, typeof(OccupiedZoneVictoryCondition)},
        {VictoryConditionType.TensionIndex, typeof(TensionIndexVictoryCondition)},
        {VictoryConditionType.None, null }
    };

    /// <summary>
    /// Subclasses may report several sides; the base gives a one-element list, which holds null
    /// until a side is set.
    /// </summary>
    public virtual List<NationSide> sides
    {
        get { return new List<NationSide>() { side }; }
    }

    #region constructors
    public VictoryCondition() : this(System.Guid.NewGuid()) { }

    public VictoryCondition(System.Guid id) : base(id)
    {
        side = null;
        pOutcomeType = PlayerOutcomeType.None;
        type = VictoryConditionType.None;
        description = "";
        evaluationTime = VictoryConditionEvaluationTime.None;
        evaluationFirstTurn = 0;
        evaluationLastTurn = 0;
        pEnabled = true;
        baseLoaded = false;
        turnMet = -1;
        modificators = null;
    }
    #endregion

    // check state of enabled
    public bool enabled
    {
        get
        {
            // no modifications
            if (modificators == null)
                return pEnabled;

            // Scans from newest to oldest, so the last Enable/Disable modificator added wins; with
            // none of those the stored pEnabled is used. E.g. [Disable, Enable] reads as enabled.
            for (int i = modificators.count - 1; i >= 0; i--)
            {
                Modificator aux = modificators[i];

                if (aux.effect == ModificatorEffectType.EnableVictoryCondition)
                    return true;
                else if (aux.effect == ModificatorEffectType.DisableVictoryCondition)
                    return false;
            }

            return pEnabled;
        }
    }

    // helper to assign sides after contructor since fromDictionary will fail at updateIdModels
    public void SetSide(NationSide s)
    {
        this.side = s;
    }

    // forced set of base value only if no modification in course
    public void setEnabled(bool enabled)
    {
        // Has no effect on enabled while an Enable or Disable modificator is in the list, since
        // those are read first.
        this.pEnabled = enabled;
    }

    // evaluate if the condition was met
    public bool evaluate(ScenarioController sc)
    {
        if (sc == null)
            return false;

        // IF NOT ENABLED, NOTHING HAPPENS
        if (!enabled)
            return false;

        // if already met it, re-asses won't look for new conditions
        if (turnMet > -1)
            return true;

        bool result = evaluateImpl(sc);

        // Once met, the condition stays met for the rest of the game; turnMet records the turn of
        // the first success and is saved, so it survives a reload.
        if (result)
            turnMet = sc.Current.currentTurn;

        return result;
    }

    //to override by subclasses
    protected virtual bool evaluateImpl(ScenarioController sc)
    {
        return false;
    }

    /// <summary>
    /// When any of these is present, getPrioritaryVC drops the GoalVP and HighestVP conditions;
    /// None is not prioritary.
    /// </summary>
    public static bool isPrioritaryVCType(VictoryConditionType type)
    {
        return (type == VictoryConditionType.EliminatedUnits ||
            type == VictoryConditionType.OccupiedZone ||
            type == VictoryConditionType.TensionIndex ||
            type == VictoryConditionType.ForcedDraw);
    }

    #region IModifiable implementation
    // adds a victory condition modificator
    public void AddModifier(Modificator mod)
    {
        if (modificators == null)
            modificators = new ModificatorList();

        modificators.Add(mod);
    }

    // adds a list of modifiers from a victory condition
    public void AddModifiers(ModificatorList modList)
    {
        if (modList == null)
            return;

        if (modificators == null)
            modificators = new ModificatorList();

        modificators.add(modList);
    }

    // removes a victory condition modificator
    public void RemoveModifier(Modificator mod, bool force = false)
    {
        if (modificators != null)
            modificators.remove(mod, force);
    }

    // remove all modifier originated by an object
    public void RemoveModifiers(CoreModel origin, bool force = false)
    {
        if (modificators == null || origin == null)
            return;

        modificators.remove(origin, force);
    }

    // remove all modifiers that affect specific property of the condition
    public void RemoveModifiers(ModificatorEffectType modType, bool force = false)
    {
        if (modificators != null)
            modificators.remove(modType, force);
    }

    // gets a copy of the modifier list
    public ModificatorList GetModifiers()
    {
        // Returns an empty list rather than null, so callers can iterate without a check.
        if (modificators == null)
            return new ModificatorList();

        return new ModificatorList(modificators);
    }
    #endregion

    #region database methods
    /// <summary>
    /// Runtime state (enabled, turnMet, modificators) is read on every call; definition fields and
    /// fromDictionaryImpl are read only until one base load succeeds, so later save data does not
    /// overwrite them.
    /// </summary>
    public override bool fromDictionary(Dictionary<string, object> parser, bool fromSave)
    {
        pEnabled = ParserUtil.GetBoolean(parser, "enabled", pEnabled);
        turnMet = ParserUtil.GetInt32(parser, "turnMet", turnMet);

        // load modificators if in dictionary
        if (parser.ContainsKey("modificators"))
        {
            if (modificators == null)
                modificators = new ModificatorList();

            modificators.fromDictionary(parser["modificators"] as Dictionary<string, object>);
        }

        if (!baseLoaded)
        {
            // On failure baseLoaded stays false, so a later call retries the definition load.
            if (!base.fromDictionary(parser, fromSave))
                return false;

            if (parser.ContainsKey("sideId"))
            {
                // Only a placeholder carrying the id; updateIdModels replaces it with the
                // scenario's instance.
                side = new NationSide(ParserUtil.GetGuid(parser, "sideId"));
            }

            // The subclass's default outcome is kept when the key is missing or unrecognised.
            pOutcomeType = EnumTypes.str2EnumType(ParserUtil.GetString(parser, "outcome", ""), outcomeType);

            description = ParserUtil.GetString(parser, "description", description);
            evaluationTime = EnumTypes.str2EnumType(ParserUtil.GetString(parser, "evaluation", ""), evaluationTime);
            // The turn window is read only for EndSpecifiedTurnsVC; other evaluation times keep 0
            // and 0.
            if (evaluationTime == VictoryConditionEvaluationTime.EndSpecifiedTurnsVC)
            {
                evaluationFirstTurn = ParserUtil.GetInt32(parser, "evalFirstTurn", evaluationFirstTurn);
                evaluationLastTurn = ParserUtil.GetInt32(parser, "evalLastTurn", evaluationLastTurn);
            }
            baseLoaded = true;

            return fromDictionaryImpl(parser);
        }

        return true;
    }

    protected virtual bool fromDictionaryImpl(Dictionary<string, object> parser)
    {
        return true;
    }

    // fix id's outside of scenario context
    public void updateIdModels(ScenarioController sc)
    {
        if (side != null)
        {
            // Requires the side's id to be present in sc.NationSides.
            side = sc.NationSides[side.id];
        }

        // any model to be fixed? if so, do it on updateIdModelsImpl, don't add more code here

        if (modificators != null)
            modificators.updateIdModels(sc);

        updateIdModelsImpl(sc);
    }

    protected virtual void updateIdModelsImpl(ScenarioController sc)
    {
        return;
    }

    public override Dictionary<string, object> toDictionary()
    {
        Dictionary<string, object> parser = base.toDictionary();
        parser["enabled"] = pEnabled;
        parser["turnMet"] = turnMet;

        if (modificators != null)
            parser["modificators"] = modificators.toDictionary();

        // Only GoalVP and HighestVP write their definition fields, and for these two side must be
        // set; other types save only runtime state.
        if (type == VictoryConditionType.GoalVP || type == VictoryConditionType.HighestVP)
        {
            parser["outcome"] = outcomeType;
            parser["evaluation"] = evaluationTime;
            parser["description"] = description;
            parser["type"] = type;
            parser["sideId"] = side.id;
        }

        return parser;
    }
    #endregion
}
