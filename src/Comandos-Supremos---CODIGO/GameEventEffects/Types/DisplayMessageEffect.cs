using System.Text;
using System.Collections.Generic;
using UnityEngine;

/** A GameEventEffect that displays a text message to the player, optionally with some picture. */
public class DisplayMessageEffect : GameEventEffect
{
    //=====================================
    // GETTERS & SETTERS
    //=====================================
    #region accessors
    /** Title text to display. */
    public string title { get; protected set; }
    /** Content text to display. */
    public string content { get; protected set; }
    /** Left X coordinate of title container. */
    public int titleXMin { get; protected set; }
    /** Right X coordinate of title container. */
    public int titleXMax { get; protected set; }
    /** Bottom Y coordinate of title container. */
    public int titleYMin { get; protected set; }
    /** Top Y coordinate of title container. */
    public int titleYMax { get; protected set; }
    /** Left X coordinate of content container. */
    public int contentXMin { get; protected set; }
    /** Right X coordinate of content container. */
    public int contentXMax { get; protected set; }
    /** Bottom Y coordinate of content container. */
    public int contentYMin { get; protected set; }
    /** Top Y coordinate of content container. */
    public int contentYMax { get; protected set; }
    /** Convenience accessor to get title dimensions. */
    public Vector4 titlePosition
    {
        // Packed as (xMin, yMin, xMax, yMax). For example, x 10..200 and y 20..60 gives (10, 20,
        // 200, 60).
        get { return new Vector4(titleXMin, titleYMin, titleXMax, titleYMax); }
    }
    /** Convenience accessor to get content dimensions. */
    public Vector4 contentPosition
    {
        get { return new Vector4(contentXMin, contentYMin, contentXMax, contentYMax); }
    }
    /** Path for the picture to display above title. */
    public string picturePath { get; protected set; }
    /** If true, user has to acknowledge this message before proceeding the game. */
    public bool blockUI { get; protected set; }
    /** If true, message will be displayed only if Nation Side involved in the game event is a human player. */
    public bool humanOnly { get; protected set; }
    /** Phase on which message is displayed. */
    public GamePhaseType showPhase { get; protected set;  }
    /** Delay (in seconds) before displaying the message on Phase Scene. */
    public int showDelay { get; protected set; }
    /** UI regions to frame. */
    public RegionList regionsToFrame { get; protected set; }
    /** UI units to frame. */
    public UnitStack unitsToFrame { get; protected set; }
    /** UI action that triggers this message. */
    public UserActionEventType triggerType { get; protected set; }
    /** A list of units. If one of them is involved in triggerType action, message is displayed. */
    public UnitStack triggerUnits { get; protected set; }
    /** A list of cards. If one of them is involved in triggerType actions, message is displayed. */
    public CardDeck triggerCards;
    /** If triggerType is ArrivalUnit, message will be displayed only if one of triggerUnits is moved here. */
    public Region triggerUnitsArrivalRegion { get; protected set; }
    /** UI element to highlight (square glow). */
    public UIHighlightableElement highlightType { get; protected set; }
    /** Convenience property used to determine whether auto-framing should be triggered when this effect is applied. */
    public bool autoFrame
    {
        // Auto-framing is on when either the region list or the unit list is non-empty.
        get { return !Util.isNullOrEmpty(regionsToFrame) || !Util.isNullOrEmpty(unitsToFrame); }
    }
    /** Unit to highlight along with highlightPath. */
    public Unit highlightedUnit { get; protected set; }
    public RegionList highlightPath { get; protected set; }
    public UIHighlightPathEndpoint pathEndpoint { get; protected set; }
    public Unit pathEndpointUnit { get; protected set; }
    /** Region to highlight. */
    public Region highlightRegion { get; protected set; }
    public BattlePhaseType battlePhase { get; protected set; }
    public DomainType battleDomain { get; protected set; }
    #endregion

    //=====================================
    // INIT
    //=====================================
    #region init
    /** Constructor. */
    public DisplayMessageEffect() : base()
    {
        content = "";
        title = "";
        blockUI = false;
        humanOnly = false;
        picturePath = null;
        showPhase = GamePhaseType.None;
        showDelay = 0;
        battlePhase = BattlePhaseType.Start;
        battleDomain = DomainType.None;
        regionsToFrame = null;
        unitsToFrame = null;
        triggerType = UserActionEventType.None;
        triggerUnits = null;
        triggerCards = null;
        triggerUnitsArrivalRegion = null;
        highlightType = UIHighlightableElement.None;
        highlightPath = null;
        highlightedUnit = null;
        highlightRegion = null;
        pathEndpoint = UIHighlightPathEndpoint.FreeStackAnchor;
        pathEndpointUnit = null;
        canBeAppliedInBattle = true;
        canBeAppliedInSiege = true;
        titleXMax = 0;
        titleXMin = 0;
        titleYMax = 0;
        titleYMin = 0;
        contentXMax = 0;
        contentXMin = 0;
        contentYMax = 0;
        contentYMin = 0;
    }

    protected override bool canBeAppliedImpl(ScenarioController sc, BattleController bc, GameEventEffectTargetType prevTargetType)
    {
        // Applies only when there is content. A title alone is not enough.
        return !TextUtil.isNullOrEmpty(content);
    }

    protected override List<GEEFeedback> applyImpl(ScenarioController sc, BattleController bc)
    {
        List<GEEFeedback> feedbacks = new List<GEEFeedback>();
        // With game event messages disabled globally, the result is empty feedback and nothing is
        // scheduled.
        if (!SharedData.displayGameEventsMessages) return feedbacks;
        Player p = sc.Players.with(evt.Side);
        // humanOnly also suppresses the message when no player matches the event's side.
        if (humanOnly && (p == null || !p.isHuman))
            return feedbacks;

        // effect isn't scheduled to go off
        if (showPhase == GamePhaseType.None && triggerType == UserActionEventType.None)
        {
            GEEFeedback feedback = new GEEFeedback(GEEFeedbackType.DisplayMessage, this);
            feedbacks.Add(feedback);
        }
        // effect is scheduled to display a message on a specific game phase
        else
        {
            // A trigger-only message (showPhase is None) is attached to the current phase instead
            // of a named one.
            Phase p2;
            if (showPhase != GamePhaseType.None)
                p2 = sc.Phases.getPhase(showPhase);
            else
                p2 = sc.Phases.current;             
            // If the phase is not found, the message is dropped without any feedback.
            if (p2 != null)
            {
                // The modifier carries showPhase, which is None for trigger-only messages, and a
                // reference back to this effect.
                Modificator mod = new Modificator(ModificatorEffectType.PhaseDisplayMessage, ModificatorType.Alteration,
                    ModificatorDurationType.Permanent, "", 0, showPhase, this, false);
                // The modifier is non-removable, so the scheduled message stays on the phase.
                mod.removable = false;
                p2.AddModifier(mod);
            }
        }

        return feedbacks;
    }

    protected override bool fromDictionaryImpl(Dictionary<string, object> paramsDict, bool fromSave)
    {
        if(fromSave) return true;

        // Falls back to Start when "battlePhase" is missing.
        battlePhase = EnumTypes.str2EnumType<BattlePhaseType>(ParserUtil.GetString(paramsDict, "battlePhase", ""), BattlePhaseType.Start);
        // These flags default to their current values, which are false from the constructor.
        blockUI = ParserUtil.GetBoolean(paramsDict, "blockUI", blockUI);
        humanOnly = ParserUtil.GetBoolean(paramsDict, "humanOnly", humanOnly);

        content = ParserUtil.GetString(paramsDict, "content", "");
        title = ParserUtil.GetString(paramsDict, "title", "");
        picturePath = ParserUtil.GetString(paramsDict, "picture", null);
        
        // showPhase changes only when the key is present. The battle domain below is derived from
        // it.
        if(paramsDict.ContainsKey("showPhase"))
            showPhase = EnumTypes.str2EnumType<GamePhaseType>(paramsDict["showPhase"] as string, GamePhaseType.None);

        // determine battle domain
        if (showPhase == GamePhaseType.PreNavalBattle)
            battleDomain = DomainType.Sea;
        else if (showPhase == GamePhaseType.PreAerialBattle)
            battleDomain = DomainType.Air;
        else if (showPhase == GamePhaseType.PreGroundBattle)
            battleDomain = DomainType.Land;

        showDelay = ParserUtil.GetInt32(paramsDict, "showDelay", showDelay);

        // All coordinates default to their current values, which are 0 from the constructor.
        titleXMax = ParserUtil.GetInt32(paramsDict, "titleXMax", titleXMax);
        titleXMin = ParserUtil.GetInt32(paramsDict, "titleXMin", titleXMin);
        titleYMax = ParserUtil.GetInt32(paramsDict, "titleYMax", titleYMax);
        titleYMin = ParserUtil.GetInt32(paramsDict, "titleYMin", titleYMin);

        contentXMax = ParserUtil.GetInt32(paramsDict, "contentXMax", contentXMax);
        contentXMin = ParserUtil.GetInt32(paramsDict, "contentXMin", contentXMin);
        contentYMax = ParserUtil.GetInt32(paramsDict, "contentYMax", contentYMax);
        contentYMin = ParserUtil.GetInt32(paramsDict, "contentYMin", contentYMin);

        // parse regions to frame
        List<System.Guid> guids = ParserUtil.GetGuidList(paramsDict, "regionsToFrame", null);
        // Regions and units are created from GUIDs only. updateIdModelsImpl replaces them with
        // scenario instances.
        if (!ListUtil.isNullOrEmpty(guids))
        {
            regionsToFrame = new RegionList();
            foreach (System.Guid guid in guids)
                regionsToFrame.add(new Region(guid));
        }

        // parse units to frame
        guids = ParserUtil.GetGuidList(paramsDict, "unitsToFrame", null);
        if (!ListUtil.isNullOrEmpty(guids))
        {
            unitsToFrame = new UnitStack();
            foreach (System.Guid guid in guids)
                unitsToFrame.addUnit(new Unit(guid));
        }

        // The trigger type must be parsed before the trigger data that depends on it.
        if (paramsDict.ContainsKey("trigger"))
            triggerType = EnumTypes.str2EnumType<UserActionEventType>(paramsDict["trigger"] as string, UserActionEventType.None);

        // parse display message trigger actions
        if(triggerType != UserActionEventType.None)
        {
            // Trigger units, cards and the arrival region are read only when a trigger is set.
            // Otherwise they stay null.
            guids = ParserUtil.GetGuidList(paramsDict, "triggerUnits", null);
            if (!ListUtil.isNullOrEmpty(guids))
            {
                triggerUnits = new UnitStack();
                foreach (System.Guid guid in guids)
                    triggerUnits.addUnit(new Unit(guid));
            }

            guids = ParserUtil.GetGuidList(paramsDict, "triggerCards", null);
            if (!ListUtil.isNullOrEmpty(guids))
            {
                triggerCards = new CardDeck();
                foreach (System.Guid guid in guids)
                    triggerCards.addCard(new Card(guid), -1);
            }

            if (paramsDict.ContainsKey("arrivalRegion"))
                triggerUnitsArrivalRegion = new Region(ParserUtil.GetGuid(paramsDict, "arrivalRegion", System.Guid.Empty));
        }

        // parse highlightable UI element
        if(paramsDict.ContainsKey("highlight"))
            highlightType = EnumTypes.str2EnumType<UIHighlightableElement>(paramsDict["highlight"] as string, UIHighlightableElement.None);
        // Highlight details are read only when a highlight element is set.
        if (highlightType != UIHighlightableElement.None)
        {
            if (paramsDict.ContainsKey("highlightedUnit"))
                highlightedUnit = new Unit(ParserUtil.GetGuid(paramsDict, "highlightedUnit", System.Guid.Empty));

            guids = ParserUtil.GetGuidList(paramsDict, "highlightPath", null);
            if (!ListUtil.isNullOrEmpty(guids))
            {
                highlightPath = new RegionList();
                foreach (System.Guid guid in guids)
                    highlightPath.add(new Region(guid));
            }

            if (paramsDict.ContainsKey("highlightRegion"))
                highlightRegion = new Region(ParserUtil.GetGuid(paramsDict, "highlightRegion", System.Guid.Empty));

            if (paramsDict.ContainsKey("pathEndpointUnit"))
                pathEndpointUnit = new Unit(ParserUtil.GetGuid(paramsDict, "pathEndpointUnit", System.Guid.Empty));
            // If "pathEndpoint" is missing, pathEndpoint keeps its current value, FreeStackAnchor
            // from the constructor.
            pathEndpoint = EnumTypes.str2EnumType<UIHighlightPathEndpoint>(ParserUtil.GetString(paramsDict, "pathEndpoint", ""), pathEndpoint);
        }
        return true;
    }

    /** True if this effect relies on Phase Scene. */
    public bool requiresPhaseScene
    {
        get
        {
            // These three highlight types refer to Phase Scene elements.
            return (highlightType == UIHighlightableElement.CardBuyButton
                    || highlightType == UIHighlightableElement.PurchasableUnit
                    || highlightType == UIHighlightableElement.ReplacementBuyButton);
        }
    }
    
    /** True if this effect relies on movement highlight. */
    public bool requiresPhaseInitialized
    {
        get
        {
            // Needs the MobileUnit highlight and a non-empty path. Either one alone returns false.
            return (highlightType == UIHighlightableElement.MobileUnit && !Util.isNullOrEmpty(highlightPath));
        }
    }

    protected override void updateIdModelsImpl(ScenarioController sc)
    {
        // Base resolution runs before this class resolves its own references.
        base.updateIdModelsImpl(sc);

        if (unitsToFrame != null)
            unitsToFrame.updateIdModels(sc);

        if (triggerUnits != null)
            triggerUnits.updateIdModels(sc);
        if (regionsToFrame != null)
            regionsToFrame.updateIdModels(sc);
        if (highlightPath != null)
            highlightPath.updateIdModels(sc);
        if (triggerCards != null)
            triggerCards.updateIdModels(sc);

        // Single references are replaced by the scenario instance with the same id.
        if (highlightedUnit != null)
            highlightedUnit = sc.Units[highlightedUnit.id];
        if (pathEndpointUnit != null)
            pathEndpointUnit = sc.Units[pathEndpointUnit.id];
        if(highlightRegion  != null)
            highlightRegion = sc.Regions[highlightRegion.id];
        if (triggerUnitsArrivalRegion != null)
            triggerUnitsArrivalRegion = sc.Regions[triggerUnitsArrivalRegion.id];
    }

    /** Returns true if at least on of the messages in list has blockUI=true. */
    public static bool hasBlockingMessage(List<DisplayMessageEffect> list)
    {
        // A null or empty list has no blocking message.
        if(ListUtil.isNullOrEmpty(list)) return false;
        for(int i = 0; i < list.Count; i++)
        {
            if (list[i].blockUI) return true;
        }
        return false;
    }

    public override string ToString()
    {
        return string.Format("[DisplayMessageEffect: title={0}, content={1}, blockUI={2}, battlePhase={3}]", title, content, blockUI, battlePhase);
    }
    #endregion


    /** Hides the message. */
    protected override List<GEEFeedback> cancelImpl(ScenarioController sc, BattleController bc)
    {
        // Canceling only emits HideMessage feedback. Any modifier added to a phase is left as is.
        List<GEEFeedback> feedbacks = new List<GEEFeedback>();
        GEEFeedback feedback = new GEEFeedback(GEEFeedbackType.HideMessage, this);
        feedbacks.Add(feedback);
        return feedbacks;
    }
}
