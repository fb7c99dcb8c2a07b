/*
 * Runs the advance after a land battle, in which the winning side's breakthrough units may move
 * into one adjacent region. Init picks those units from the last battle statistic. A human player
 * then clicks a highlighted neighbour, while execute asks PhaseBreakthroughAI for the computer's
 * choice. Both paths converge on onSelectRegion, which moves the unit views one after another and
 * then ends the phase through onAutoPass. endExecute chooses the next phase from the battles and
 * fortress assaults still pending.
 */
using System.Collections.Generic;
using UnityEngine;
using CommonDelegates;

public class PhaseBreakthrough : Phase
{
    public VoidDelegate onBreakthroughDoneCallback;
    public VoidDelegate onPhaseEndsCallback;
    /// <summary>
    /// Player whose turn it is, captured in Init and compared against the battle's winner side.
    /// </summary>
    protected Player pCurrentPlayer;
    protected StatisticBattle lastBattleStat;
    /// <summary>
    /// Regions the stack may enter; on the human path it also holds the battle region, so clicking
    /// that region passes.
    /// </summary>
    protected List<Region> pValidRegions;
    protected UnitStack pWinnerStack;
    protected UnitStack pStackBreakthrough;
    protected RegionView pCurrentRegionView;
    /// <summary>
    /// Move state computed for each enterable neighbour, rebuilt from scratch by
    /// updateConnectedRegionStates; neighbours filtered out have no entry.
    /// </summary>
    protected Dictionary<Region, RegionState> pRegionsState;

    protected Map pMap;
    protected AudioClip pStartClip;
    protected AudioClip pRegionSelectedClip;

    protected bool isAI;
    protected VisualFXParams pFxParam;
    /// <summary>
    /// Limit passed to breakthroughUnits and hasBreakthroughUnits, taken from the nation side's
    /// consecutiveBreakthroughs.
    /// </summary>
    protected int maxBreakthroughs;

    /// <summary>
    /// Unit views still waiting to move; moveNextBreakthroughView consumes them from the front.
    /// </summary>
    protected List<RegionAnchorUnitView> pBreakthroughViews;
    protected Region destinationRegion;
    /// <summary>
    /// World point of the click, used only for the first moved view and then reset to default.
    /// </summary>
    protected Vector3 destination;

    public List<Region> validRegions
    {
        get { return pValidRegions; }
    }

    protected PhaseBreakthroughAI pPhaseAI { get; set; }

    public PhaseBreakthrough()
    {
        // Grey, translucent blink with 8 loops, used on the battle region and on selectable
        // neighbours.
        pFxParam = new VisualFXParams(0.75f);
        pFxParam.loop = 8;
        pFxParam.color = new Color(0.3f, 0.3f, 0.3f, 0.1f);
    }

    public UnitStack breakthroughStack
    {
        get { return pStackBreakthrough; }
    }

    public UnitStack winnerStack
    {
        get { return pWinnerStack; }
    }

    public override void resetImpl(bool loading = false)
    {
        initSceneName = SharedData.guiPhaseScenePrefix + GetType().ToString();
        type = GamePhaseType.Breakthrough;
        name = SharedData.phaseNames[type];
        showNextPhaseButton = false;
        onPhaseEndsCallback = null;
        onBreakthroughDoneCallback = null;
        isAI = false;
        pCurrentPlayer = null;
        pBreakthroughViews = null;
        destinationRegion = null;
        destination = new Vector3();
    }

    public override bool Init(ScenarioController sController)
    {
        if (!base.Init(sController)) return false;

        // The init scene is cancelled for computer players, since no one needs its GUI.
        isAI = sController.Players.current.isComputer;
        cancelInitScene = isAI;

        pCurrentPlayer = sController.Players.current;
        maxBreakthroughs = pCurrentPlayer.nationSide.consecutiveBreakthroughs;

        lastBattleStat = MonoSingleton<StatisticManager>.Instance.statisticBattleLast(sController.Current.currentTurn, pCurrentPlayer);

        // Clips load asynchronously once; the start clip plays from its load callback the first
        // time and directly on later runs.
        if (pStartClip == null)
        {
            SM.loadAudioClip(PathGameData.SoundBreakthroughStarts, string.Empty, AudioType.SOUND_FX, playStartClip);
        }
        else
        {
            SM.playFX(pStartClip);
        }

        if (pRegionSelectedClip == null)
        {
            SM.loadAudioClip(PathGameData.SoundBreakthroughRegionSelected, string.Empty, AudioType.SOUND_FX, setRegionSelectedClip);
        }

        // The winner's allied units in the battle region; breakthroughUnits then keeps at most
        // what maxBreakthroughs allows.
        pWinnerStack = lastBattleStat.region.unitsAllied(lastBattleStat.winnerSide);
        pStackBreakthrough = pWinnerStack.breakthroughUnits(maxBreakthroughs);

        return true;
    }

    protected void playStartClip(AudioClip clip, AudioType type)
    {
        pStartClip = clip;
        if (pStartClip != null)
        {
            SM.playFX(pStartClip);
        }
    }

    protected void setRegionSelectedClip(AudioClip clip, AudioType type)
    {
        pRegionSelectedClip = clip;
    }

    public override bool applyMapModification(Map map)
    {
        if (!base.applyMapModification(map)) return false;

        pMap = map;

        // The computer path needs no highlighting or click handler; its choice is made in execute.
        if (isAI) return true;

        RegionController regions = GM.regions;
        Region regionBreakthrough = lastBattleStat.region;
        pCurrentRegionView = map.viewFor(regionBreakthrough);

        // Only the winner gets a selection; when the current player lost, the map is left
        // untouched and true is returned.
        if (lastBattleStat.winnerSide == pCurrentPlayer.nationSide)
        {
            int regionCount = map.regionViews.Count;
            for (int i = 0; i < regionCount; i++)
            {
                regions.setRegionState(regions[i], RegionState.NotSelectable);
            }

            regionBreakthrough.state = RegionState.MoveSelectedPass;
            pStackBreakthrough.resetMove();

            map.onRegionSelected = onSelectRegion;
            updateValidRegions(false);

            // validRegions always starts with the battle region, so a count of 1 means no
            // neighbour can be entered and the phase refuses to apply.
            if (ListUtil.isNullOrEmpty(validRegions) ||
                (validRegions.Count == 1 && validRegions.Contains(regionBreakthrough)))
            {
                pMap.clearRegionsState();
                return false;
            }

            regions.setRegionState(pCurrentRegionView.region, RegionState.Selectable);
            VisualEffectsManager.applyFX(pCurrentRegionView.gameObject, VisualFXType.Blink_A, pFxParam);
            // Blinks the view of the first breakthrough unit green, showing the player which units
            // will advance.
            RegionAnchorUnitView breakthroughView = map.viewFor(pStackBreakthrough[0]);
            if (breakthroughView != null)
            {
                breakthroughView.Blink(Color.green, 5);
            }
        }

        return true;
    }

    public override bool execute(ScenarioController sController)
    {
        if (!base.execute(sController) || pMap == null) return false;
        // Human players act through onSelectRegion clicks, so execute has nothing more to do for
        // them.
        if (!isAI) return true;

        if (pValidRegions == null)
        {
            pValidRegions = new List<Region>();
        }
        else
        {
            pValidRegions.Clear();
        }

        if (pRegionsState == null)
        {
            pRegionsState = new Dictionary<Region, RegionState>();
        }
        else
        {
            pRegionsState.Clear();
        }

        Region regionBreakthrough = lastBattleStat.region;

        if (pPhaseAI == null)
            pPhaseAI = new PhaseBreakthroughAI(this);

        pCurrentRegionView = pMap.viewFor(regionBreakthrough);

        // Air-domain units are excluded; if nothing else remains there is no breakthrough.
        UnitStack breakthroughUnits = this.pStackBreakthrough.withoutMainMoveDomain(DomainType.Air);

        if (breakthroughUnits.count < 1)
            return false;

        DomainType domain = breakthroughUnits.mainMoveDomain;

        StackMovement stackMovement = new StackMovement(breakthroughUnits, pCurrentPlayer.nationSide, domain);
        stackMovement.Add(pCurrentRegionView.region);
        updateConnectedRegionStates(regionBreakthrough, stackMovement, pMap, domain);
        
        Region destinationRegion = pPhaseAI.breakthrough(sController, regionBreakthrough, breakthroughUnits);
        
        // Null or the battle region itself means the AI stays put, and execute returns false
        // instead of moving.
        if (destinationRegion == null || destinationRegion == regionBreakthrough)
            return false;

        // A null pointer event leaves destination at default, so the moves use no clicked point.
        onSelectRegion(destinationRegion, null);

        return true;
    }

    public override bool endExecute(Map map)
    {
        if (!base.endExecute(map)) return false;

        return true;
    }

    public override bool endExecute(ScenarioController sController)
    {
        if (!base.endExecute(sController)) return false;

        if (lastBattleStat.winnerSide == pCurrentPlayer.nationSide && pCurrentPlayer.isHuman)
            ACHM.add(AchievementStatType.StatBreathroughDone, 1);
        
        // Any remaining land battle or possible fortress assault routes the game to
        // PreGroundBattle; with none, it goes straight to BattleGroundDetails.
        List<Region> battles = sController.Regions.battleList(DomainType.Land, sController.Players.current);
        List<Region> sieges = sController.Regions.possibleFortressAssaults(sController);
        if ((battles == null ? 0 : battles.Count) + (sieges == null ? 0 : sieges.Count) != 0)
            sController.Phases.overrideNextPhase = GamePhaseType.PreGroundBattle;
        else
            sController.Phases.overrideNextPhase = GamePhaseType.BattleGroundDetails;

        if (onPhaseEndsCallback != null)
        {
            onPhaseEndsCallback();
        }

        return true;
    }

    /// <summary>
    /// Rebuilds validRegions for the current stack, then recolours each neighbour: enterable ones
    /// become Selectable (blinking when withFx), and all others, including those with no entry in
    /// pRegionsState, become MoveUnitNotAccepted.
    /// </summary>
    protected void updateValidRegions(bool withFx)
    {
        if (pMap == null) return;

        if (pValidRegions == null)
        {
            pValidRegions = new List<Region>();
        }
        else
        {
            pValidRegions.Clear();
        }

        pValidRegions.Add(pCurrentRegionView.region);

        UnitStack breakthroughUnits = this.pStackBreakthrough.withoutMainMoveDomain(DomainType.Air);
        DomainType domain = breakthroughUnits.mainMoveDomain;

        StackMovement stackMovement = new StackMovement(breakthroughUnits, pCurrentPlayer.nationSide, domain);
        stackMovement.Add(pCurrentRegionView.region);

        Region[] connectedRegions = pCurrentRegionView.region.connectedRegions;
        int connectedRegionsCount = connectedRegions == null ? 0 : connectedRegions.Length;
        // Must run before the loop, because it replaces pRegionsState and adds the enterable
        // neighbours to pValidRegions.
        updateConnectedRegionStates(pCurrentRegionView.region, stackMovement, pMap, domain);
        RegionController regions = GM.regions;

        for (int i = 0; i < connectedRegionsCount; i++)
        {
            RegionView regionView = pMap.viewFor(connectedRegions[i]);

            if (!pRegionsState.ContainsKey(connectedRegions[i]))
            {
                regions.setRegionState(regionView.region, RegionState.MoveUnitNotAccepted);
            }
            else
            {
                if (pValidRegions.Contains(connectedRegions[i]))
                {
                    regions.setRegionState(regionView.region, RegionState.Selectable);
                    if (withFx)
                    {
                        VisualEffectsManager.applyFX(regionView.gameObject, VisualFXType.Blink_A, pFxParam);
                    }
                }
                else
                {
                    regions.setRegionState(regionView.region, RegionState.MoveUnitNotAccepted);
                }
            }
        }
    }

    /// <summary>
    /// Changing the stack changes its domain and stacking value, so valid regions are recomputed
    /// even when u is null or already present.
    /// </summary>
    public void addBreakthroughUnit(Unit u)
    {
        if (u != null)
        {
            if (!pStackBreakthrough.contains(u))
            {
                pStackBreakthrough.addUnit(u);
            }
        }

        updateValidRegions(false);
    }

    public void removeBreakthroughUnit(Unit u)
    {
        if (u != null)
        {
            if (pStackBreakthrough.contains(u))
            {
                pStackBreakthrough.remove(u);
            }
        }

        // If the remaining units no longer qualify under maxBreakthroughs, the whole stack is
        // emptied, and the next onSelectRegion call will then end the phase.
        if (!pStackBreakthrough.hasBreakthroughUnits(maxBreakthroughs))
        {
            pStackBreakthrough.clear();
        }

        updateValidRegions(false);
    }

    protected void onSelectRegion(Region region, UnityEngine.EventSystems.PointerEventData data)
    {
        if (pMap == null) return;

        // Clicking the battle region, or having no units left, means passing: states are cleared
        // and the phase ends without moving.
        if (pCurrentRegionView.region == region || pStackBreakthrough.count == 0)
        {
            pMap.clearRegionsState();

            if (isAI)
            {
                terminateBreakthroughAI();
            }
            else
            {
                terminateBreakthrough();
            }

            return;
        }

        // Clicks on regions outside validRegions are ignored, so the player can keep choosing.
        if (!ListUtil.isNullOrEmpty(pValidRegions) && pValidRegions.Contains(region))
        {
            destinationRegion = region;
            // Advancing into a region whose state is MoveSelectedBattle puts a BreakthroughCounter
            // malus on the stack, lasting until the next phase.
            if (pRegionsState.ContainsKey(region) && 
                pRegionsState[region] == RegionState.MoveSelectedBattle)
            {
                Modificator mod = new Modificator(ModificatorEffectType.BreakthroughCounter, ModificatorType.Malus, ModificatorDurationType.NextPhase, "Breakthrough Counter", 0, GamePhaseType.Breakthrough, true);
                pStackBreakthrough.AddModifier(mod);
            }
            pMap.clearRegionsState();
            pBreakthroughViews = pCurrentRegionView.unitViewsFor(pStackBreakthrough);

            destination = default(Vector3);
            if (data != null)
                destination = MonoSingleton<CameraManager>.Instance.screenToWorldPoint(new Vector3(data.position.x, data.position.y, 0));
            moveNextBreakthroughView(null, true);

            if (pRegionSelectedClip != null)
            {
                SM.playUI(pRegionSelectedClip);
            }
        }
    }

    /// <summary>
    /// Serves as its own move-completion callback, so views move one at a time. Each call splits
    /// the breakthrough units out of the front view, removes that view from the list and moves it
    /// to destinationRegion. When the list is empty, the breakthrough terminates.
    /// </summary>
    protected void moveNextBreakthroughView(RegionAnchorUnitView unitAnchor, bool noMoveError)
    {
        if (ListUtil.isNullOrEmpty(pBreakthroughViews))
        {
            if (isAI)
            {
                terminateBreakthroughAI();
            }
            else
            {
                terminateBreakthrough();
            }
            return;
        }

        RegionAnchorUnitView unitView;
        RegionList nextDestination;

        nextDestination = new RegionList();
        nextDestination.add(destinationRegion);

        unitView = pBreakthroughViews[0].Split(pStackBreakthrough);
        pBreakthroughViews.RemoveAt(0);

        if (unitView != null)
        {
            unitView.Move(nextDestination, true, destination, moveNextBreakthroughView);
            // Only the first moved view targets the clicked point; later views get a default
            // point.
            destination = default(Vector3);
        }
        else
        {
            // A view that yields nothing on Split is skipped by recursing straight to the next
            // one.
            moveNextBreakthroughView(null, true);
        }
    }

    protected void updateConnectedRegionStates(Region currentRegion, StackMovement stackMovement, Map map, DomainType domain)
    {
        if (currentRegion == null)
            return;

        Region[] connectedRegions = currentRegion.connectedRegions;
        int connectedRegionsCount = connectedRegions == null ? 0 : connectedRegions.Length;

        // Reset here because regions rejected by the filters below must have no entry.
        pRegionsState = new Dictionary<Region, RegionState>();

        // The current region is marked as a pass only while move states are computed, and it is
        // set back to None at the end.
        currentRegion.state = RegionState.MoveSelectedPass;

        for (int i = 0; i < connectedRegionsCount; i++)
        {
            Region region = connectedRegions[i];

            if (!region.accept(domain, true))
                continue;

            Modificator? regionModificator;
            if (region.accept(stackMovement.Stack, pCurrentPlayer.nationSide, true, out regionModificator) != RegionState.MoveSelectedPass)
                continue;

            // Can't breakthrough if terrain does not allow it
            if (region.currentTerrain != null && region.currentTerrain.forbidBreakthrough)
                continue;

            // For example, a stack worth 3 entering a region where allies already hold 5, with a
            // limit of 7, gives 8 > 7, so the region is skipped.
            if (stackMovement.Stack.stackingValue + region.unitsAllied(pCurrentPlayer.nationSide).stackingValue > region.GetStackingLimit)
                continue;

            RegionState state = MovementRules.CalculateMoveState(region, stackMovement, stackMovement.Stack, 0, true);
            pRegionsState[connectedRegions[i]] = state;

            // Only these eight move states make a neighbour a valid destination; any other
            // computed state stays in pRegionsState but is not offered.
            if (state == RegionState.MoveSelectedBattle ||
                state == RegionState.MoveSelectedPass ||
                state == RegionState.MoveSelectedSiege ||
                state == RegionState.MoveSelectedBlockade ||
                state == RegionState.MoveSelectedBreaksBlockade ||
                state == RegionState.MoveSelectedCrush ||
                state == RegionState.MoveSelectedCrushNoCombatUnit ||
                state == RegionState.MoveSelectedConquer)
            {
                pValidRegions.Add(region);
            }
        }

        currentRegion.state = RegionState.None;
    }

    /// <summary>
    /// Human path: stops the blinking and unhooks the click handler set in applyMapModification
    /// before running the callback and passing.
    /// </summary>
    protected void terminateBreakthrough()
    {
        if (pMap == null) return;

        VisualEffectsManager.stopFX(VisualFXType.Blink_A);
        pMap.onRegionSelected = null;

        if (onBreakthroughDoneCallback != null)
        {
            onBreakthroughDoneCallback();
        }

        onAutoPass();
    }

    /// <summary>
    /// The computer path never set the blinking or the click handler, so only the callback and
    /// onAutoPass are needed.
    /// </summary>
    public void terminateBreakthroughAI()
    {
        if (onBreakthroughDoneCallback != null)
        {
            onBreakthroughDoneCallback();
        }
        onAutoPass();
    }
}
