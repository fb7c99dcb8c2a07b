/*
 * Blocks movement in the listed domains, either as modifiers on nation sides or as modifiers on
 * region connections. applyImpl uses the side path only when the effect is not zone-restricted and
 * no land locomotion types are forbidden; otherwise it modifies the connections of the zone's
 * regions, or of the whole map, and degrades connections whose base locomotion type is forbidden.
 * appliedToSides records which path ran; toDictionaryImpl writes it, and fromDictionaryImpl reads
 * it back to decide whether modifiedModels holds NationSide or RegionConnection objects. The Allow
 * action is logged and ignored. updateIdModelsImpl replaces loaded objects with the scenario's
 * instances by id.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Game event effect that forbids moves in the given domains, for sides or within a zone.
/// </summary>
public class ForbidDomainMovesEffect : GameEventEffect
{
    /// <summary>
    /// Action that will be take on the area.
    /// </summary>
    public ForbidAction action { get; protected set; }
    /// <summary>
    /// List of the domains where the action applies to.
    /// </summary>
    public List<DomainType> domains { get; protected set; }
    /// <summary>
    /// List of the forbidden locomotion types.
    /// </summary>
    public List<LocomotionType> forbiddenLocomotionTypes { get; protected set; }
    /// <summary>
    /// applyImpl treats null as every side; fromDictionaryImpl always builds one from sideId, and
    /// updateIdModelsImpl replaces it with what sc.NationSides returns for that id.
    /// </summary>
    public NationSide targetSide { get; protected set; }
    /// <summary>
    /// When true, only connections of restrictionZone's regions are modified instead of sides.
    /// </summary>
    public bool restrictedToZone { get; protected set; }
    public MapZone restrictionZone { get; protected set; }
    /// <summary>
    /// Tells which path applyImpl took, and so which model type modifiedModels holds when saved and
    /// loaded.
    /// </summary>
    public bool appliedToSides { get; protected set; }

    /// <summary>
    /// Constructs a new instance of the class.
    /// </summary>
    public ForbidDomainMovesEffect()
    {
        // appliedToSides keeps its default false until applyImpl or a save sets it.
        action = ForbidAction.None;
        domains = null;
        forbiddenLocomotionTypes = null;
        targetSide = null;
        restrictedToZone = false;
        restrictionZone = null;
        possibleTargetTypes = new List<GameEventEffectTargetType> { GameEventEffectTargetType.Sides };
    }

    /// <summary>
    /// Gets whether the effect can be applied in the given controller.
    /// </summary>
    /// <param name="sc">The scenario controller.</param>
    /// <param name="bc">The battle controller.</param>
    /// <param name="prevTargetType">The target type for the previous effect in a card.</param>
    /// <returns>True if the effect can be applied, false otherwise.</returns>
    protected override bool canBeAppliedImpl(ScenarioController sc, BattleController bc,
        GameEventEffectTargetType prevTargetType)
    {
        // Action, at least one domain and a valid duration are always needed; the zone is only
        // checked when restrictedToZone is set.
        if (action == ForbidAction.None || ListUtil.isNullOrEmpty(domains) ||
            duration == null || !duration.isValid)
        {
            return false;
        }
        if (restrictedToZone)
        {
            if (restrictionZone == null || Util.isNullOrEmpty(restrictionZone.regions()))
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Applies the move restrictions to sides or to region connections.
    /// </summary>
    /// <param name="sc">The ScenarioController instance.</param>
    /// <param name="bc">The battle controller.</param>
    protected override List<GEEFeedback> applyImpl(ScenarioController sc, BattleController bc)
    {
        // True only when locomotion types are listed and Land is among the domains; either
        // condition alone leaves the side path possible.
        var landRestricted =
            !ListUtil.isNullOrEmpty(forbiddenLocomotionTypes) &&
            domains.Contains(DomainType.Land);

        var feedbacks = new List<GEEFeedback>();
        // Allow returns an empty feedback list and leaves modifiedModels unchanged.
        if (action == ForbidAction.Allow)
        {
            UnityEngine.Debug.LogWarning("Allow action ignored for effect ForbidDomainMoves");
            return feedbacks;
        }

        // Example: domains [Sea, Air] with no zone and no locomotion types builds one no-move
        // modifier per domain and adds them to the target side or to every side.
        if (!restrictedToZone && !landRestricted) // If a zone is supplied, the effect becomes regional
        {
            // Create list
            var mods = new ModificatorList();
            Modificator mod = default;
            modifiedModels = new List<NationSide>();
            for (var i = 0; i < domains.Count; i++)
            {
                // Domains that getConnectionNoMoveEffectForDomain maps to None add no modifier, so
                // an empty ModificatorList can still be added.
                var effType = Modificator.getConnectionNoMoveEffectForDomain(domains[i]);
                if (effType != ModificatorEffectType.None)
                {
                    mod = new Modificator(effType,
                        ModificatorType.Alteration, ModificatorDurationType.Permanent,
                        getModificatorDescForEffectType(effType), 0, GamePhaseType.None, this);
                    mod.removable = false;
                    mods.Add(mod);
                }
            }
            // Target to affected side
            if (targetSide != null)
            {
                // The same ModificatorList is passed to each side, and each side is recorded for
                // saving.
                targetSide.AddModifiers(mods);
                (modifiedModels as List<NationSide>).Add(targetSide);
            }
            // Apply to all sides
            else
            {
                for (var i = 0; i < sc.NationSides.count; i++)
                {
                    sc.NationSides[i].AddModifiers(mods);
                    (modifiedModels as List<NationSide>).Add(sc.NationSides[i]);
                }
            }
            // Set so a save records that modifiedModels holds sides.
            appliedToSides = true;
        }
        else // Affects regions with certain locomotion type
        {
            var mods = new ModificatorList();
            Modificator mod = default;
            List<Guid> sideIds;
            // Connection modifiers carry the ids of the sides they restrict: every side when
            // targetSide is null, else just that one.
            if (targetSide == null)
            {
                sideIds = Util.coreModelsToGuidList(sc.NationSides.toList);
            }
            else
            {
                sideIds = new List<Guid> { targetSide.id };
            }
            RegionList regions;
            // A zone limits the work to its regions; otherwise every region of the map is visited.
            if (restrictedToZone)
            {
                regions = restrictionZone.regions();
            }
            else
            {
                regions = sc.Regions.toRegionList;
            }

            for (var i = 0; i < domains.Count; i++)
            {
                DomainType dType = domains[i];
                // Land gets no no-move modifier when locomotion types are forbidden; it is handled
                // by degrading connections below. Example: domains [Land, Sea] with forbidden
                // types listed builds only the Sea modifier.
                if (landRestricted && dType == DomainType.Land)
                {
                    continue;
                }
                var effType = Modificator.getConnectionNoMoveEffectForDomain(dType);
                if (effType != ModificatorEffectType.None)
                {
                    mod = new Modificator(effType,
                        ModificatorType.Alteration, ModificatorDurationType.Permanent,
                        getModificatorDescForEffectType(effType), sideIds, GamePhaseType.None, this);
                    mod.removable = false;
                    mods.Add(mod);
                }
            }
            // Modify regions connections in impacted regions
            modifiedModels = new List<RegionConnection>();
            for (var i = 0; i < regions.count; i++)
            {
                var region = regions[i];
                if (region == null) { continue; }
                var conns = region.connections;
                if (conns != null)
                {
                    for (var j = 0; j < conns.Length; j++)
                    {
                        var conn = conns[j];
                        // A connection shared by two regions is met twice; the Contains check
                        // makes it receive the modifiers and degradation only once.
                        if (conn != null && !(modifiedModels as List<RegionConnection>).Contains(conn))
                        {
                            conn.AddModifiers(mods);
                            // Only connections whose base locomotion type is not None and is in
                            // the forbidden list are degraded, for the same side ids.
                            if (landRestricted && conn.BaseLocoType != LocomotionType.None &&
                                forbiddenLocomotionTypes.Contains(conn.BaseLocoType))
                            {
                                conn.degradeLocomotionType(this, sideIds,
                                    getModificatorDescForEffectType(ModificatorEffectType.SetLocomotionType));
                            }
                            (modifiedModels as List<RegionConnection>).Add(conn);
                        }
                    }
                }
            }
            appliedToSides = false;
            // Feedback is sent only if at least one connection was changed, and it gets a copy of
            // the list so later changes to modifiedModels do not alter it.
            if ((modifiedModels as List<RegionConnection>).Count > 0)
            {
                var feedback = new GEEFeedback(GEEFeedbackType.SetLocomotionType, new List<RegionConnection>(modifiedModels as List<RegionConnection>), this);
                feedbacks.Add(feedback);
            }
        }

        return feedbacks;
    }

    /// <summary>
    /// Maps the four Side*AttackChange effect types to localisation keys; every other effect type
    /// leaves dStr empty.
    /// </summary>
    private string getModificatorDescForEffectType(ModificatorEffectType modType)
    {
        var dStr = "";
        switch (modType)
        {
            case ModificatorEffectType.SideAirAttackChange:
                dStr = "CardModificator_NoAirMove";
                break;
            case ModificatorEffectType.SideLandAttackChange:
                dStr = "CardModificator_NoLandMove";
                break;
            case ModificatorEffectType.SideSeaAttackChange:
                dStr = "CardModificator_NoSeaMove";
                break;
            case ModificatorEffectType.SideSpaceAttackChange:
                dStr = "CardModificator_NoSpaceMove";
                break;
        }
        return getModificatorDesc(dStr);
    }

    protected override bool fromDictionaryImpl(Dictionary<string, System.Object> paramsDict, bool fromSave)
    {
        if (fromSave)
        {
            // Read first, because it decides whether the saved models are built as sides or as
            // connections.
            appliedToSides = ParserUtil.GetBoolean(paramsDict, "appliedToSides");
            if (paramsDict.ContainsKey("modifiedModels"))
            {
                if (appliedToSides)
                {
                    modifiedModels = Util.createModelListFromDict<NationSide>(paramsDict, "modifiedModels", null);
                }
                else
                {
                    modifiedModels = Util.createModelListFromDict<RegionConnection>(paramsDict, "modifiedModels", null);
                }
            }
        }
        else
        {
            action = EnumTypes.str2EnumType(ParserUtil.GetString(paramsDict, "action", ""), ForbidAction.None);
            var domainsList = ParserUtil.GetStringList(paramsDict, "domains");
            if (domainsList != null)
            {
                domains = new List<DomainType>();
                for (var i = 0; i < domainsList.Count; i++)
                {
                    // Domain strings that fail to parse become DomainType.None.
                    domains.Add(EnumTypes.str2EnumType(domainsList[i], DomainType.None));
                }
            }
            var restrLocoList = ParserUtil.GetStringList(paramsDict, "restrLocoType");
            // Locomotion types are read only when Land is listed; otherwise the list stays null
            // and landRestricted is false.
            if (domains != null && domains.Contains(DomainType.Land) && restrLocoList != null)
            {
                forbiddenLocomotionTypes = new List<LocomotionType>();
                for (var i = 0; i < restrLocoList.Count; i++)
                {
                    forbiddenLocomotionTypes.Add(EnumTypes.str2EnumType(restrLocoList[i], LocomotionType.None));
                }
            }
            targetSide = new NationSide(ParserUtil.GetGuid(paramsDict, "sideId"));
            restrictedToZone = ParserUtil.GetBoolean(paramsDict, "restrZone");
            // restrZone true without a zone leaves restrictionZone null, which canBeAppliedImpl
            // rejects.
            if (restrictedToZone && paramsDict.ContainsKey("zone"))
            {
                restrictionZone = new MapZone();
                restrictionZone.fromDictionary(ParserUtil.GetGeneric<Dictionary<string, System.Object>>(paramsDict, "zone", null));
            }
        }
        return true;
    }

    /// <summary>
    /// Updates reference serializable models.
    /// </summary>
    /// <param name="sc">ScenarioController instance.</param>
    protected override void updateIdModelsImpl(ScenarioController sc)
    {
        if (targetSide != null)
        {
            // Resolves the side built from sideId into the scenario's instance with that id.
            targetSide = sc.NationSides[targetSide.id];
        }

        if (modifiedModels != null)
        {
            if (appliedToSides)
            {
                var models = new List<NationSide>();
                for (var i = 0; i < (modifiedModels as List<NationSide>).Count; i++)
                {
                    var model = sc.NationSides[(modifiedModels[i] as NationSide).id];
                    if (model != null)
                    {
                        models.Add(model);
                    }
                }
                modifiedModels = models;
            }
            else
            {
                var models = new List<RegionConnection>();
                for (var i = 0; i < (modifiedModels as List<RegionConnection>).Count; i++)
                {
                    // Connections are re-linked through sc.RegionsConnections, and lookups that
                    // yield null are dropped.
                    var model = sc.RegionsConnections[(modifiedModels[i] as RegionConnection).id];
                    if (model != null)
                    {
                        models.Add(model);
                    }
                }
                modifiedModels = models;
            }
        }
        if (restrictionZone != null)
        {
            restrictionZone.updateIdModels(sc);
        }
    }

    /// <summary>
    /// Writes appliedToSides so fromDictionaryImpl can choose the model type when loading; a null
    /// dictionary is ignored.
    /// </summary>
    protected override void toDictionaryImpl(Dictionary<string, System.Object> paramsDict)
    {
        if (paramsDict == null)
        {
            return;
        }
        paramsDict.Add("appliedToSides", appliedToSides);
    }
}
