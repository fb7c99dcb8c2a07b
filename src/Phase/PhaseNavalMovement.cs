/*
 * Runs the sea movement phase for human and computer players. canExecute decides whether the phase
 * happens at all: a NoSeaMove modifier on the player's side blocks it, a computer needs queued AI
 * orders, and a human needs a movable sea unit or a launchable projectile. applyMapModification
 * prepares region anchors and input limits, then either leaves control to a human or starts
 * replaying the AI orders one by one through executeNextAIOrder and its move callback. The two
 * endExecute overloads undo the map setup and reset movement of the side's sea units.
 */
using System.Collections.Generic;
public class PhaseNavalMovement : MovementPhase
{
    protected List<StackPath> pAIOrders;

    public override DomainType ControllableMoveDomain
    {
        get
        {
            return DomainType.Sea;
        }
    }

    public override void resetImpl(bool loading = false)
    {
        type = GamePhaseType.NavalMovement;
        base.resetImpl(loading);
    }

    public override bool canExecute(ScenarioController sController)
    {
        if (!base.canExecute(sController))
        {
            return false;
        }

        pCurrentPlayer = sController.Players.current;

        ModificatorList mlNoSeaMove = pCurrentPlayer.nationSide.GetModifiers().withEffect(ModificatorEffectType.NoSeaMove);

        // Any NoSeaMove modifier skips the whole phase, but first every card found behind one of
        // these effects is added to the recently active cards.
        if (mlNoSeaMove.count > 0)
        {
            for (int i = 0; i < mlNoSeaMove.count; i++)
            {
                var card = sController.Cards.cardWithEffect(mlNoSeaMove[i].originObject as GameEventEffect);
                if (card != null)
                {
                    sController.Cards.addToRecentlyActive(card);
                }
            }

            return false;
        }

        if (pCurrentPlayer.isComputer)
        {
            // For a computer only the presence of orders for this phase matters here; they are
            // fetched again in applyMapModification.
            if (ListUtil.isNullOrEmpty(AI.orders(type)))
            {
                return false;
            }
        }
        else
        {
            var allUnits = sController.Units.WithDomain(DomainType.Sea);
            MovableUnits = ComputeMovableUnits(allUnits, sController);
            // A human with no movable sea unit still gets the phase when a projectile can be
            // launched.
            if (Util.isNullOrEmpty(MovableUnits) && !ProjectilesCanBeLaunched())
            {
                return false;
            }
        }

        return true;
    }

    public override bool applyMapModification(Map map)
    {
        if (!base.applyMapModification(map))
        {
            return false;
        }

        // Removed again at the start of endExecute(Map), before the base call, so the handler is
        // dropped even when the base end fails.
        map.onMoveEndedEvent += onManualMoveEnded;

        List<RegionView> regionViews = map.regionViews;
        int index0 = regionViews?.Count ?? 0;
        RegionView regionView = null;
        Region region = null;

        for (int index = 0; index < index0; index++)
        {
            regionView = regionViews[index];
            if (regionView == null || regionView.region == null)
            {
                continue;
            }

            region = regionView.region;

            // Sea units are taken out of structures whose nation is on the player's side, and out
            // of transports in regions the player owns.
            if (region.structure != null && pCurrentPlayer.nationSide.contains(region.structure.Nation))
            {
                regionView.outOfStructure(DomainType.Sea);
            }

            if (pCurrentPlayer.owns(regionView.region))
            {
                regionView.outOfTransport(DomainType.Sea);
            }
        }

        if (pCurrentPlayer.isHuman)
        {
            // A human may move only sea units but can still select stacks of all three domains.
            map.setExclusiveAllowedMovingDomain(DomainType.Sea);
            map.setAllowedSelectionDomain(true, DomainType.Air);
            map.setAllowedSelectionDomain(true, DomainType.Land);
            map.setAllowedSelectionDomain(true, DomainType.Sea);
            map.setDragDomainUnitStackViewer(DomainType.Sea);
            map.setShowActionButtonsDomain(DomainType.Sea);
        }
        else
        {
            map.clearAllowedMovingDomain(false);
            map.setDragDomainUnitStackViewer(default(DomainType));
            map.setShowActionButtonsDomain(default(DomainType));
        }

        if (pCurrentPlayer.isComputer)
        {
            pAIOrders = AI.orders(type);

            GM.gameScene.showNextPhaseButton(false);

            GSM.hud.showWaitingGears(true);

            executeNextAIOrder();
        }
        else
        {
            GSM.hud.nextPhaseButton.setGlowColor(SharedData.nextPhaseButtonPartialColor);
        }

        return true;
    }

    public override bool endExecute(Map map)
    {
        map.onMoveEndedEvent -= onManualMoveEnded;

        if (!base.endExecute(map))
        {
            return false;
        }

        map.clearAllowedMovingDomain(true);

        map.setDragDomainUnitStackViewer(default(DomainType));
        map.setShowActionButtonsDomain(default(DomainType));

        GSM.hud.nextPhaseButton.setGlowColor(SharedData.nextPhaseButtonFullColor);

        GSM.hud.showWaitingGears(false);

        // The UI is already restored at this point; without a current player only the anchor
        // clean-up is skipped.
        if (pCurrentPlayer == null)
        {
            return false;
        }

        List<RegionView> regionViews = map.regionViews;
        int index0 = regionViews?.Count ?? 0;
        RegionView regionView = null;

        for (int index = 0; index < index0; index++)
        {
            regionView = regionViews[index];
            if (regionView != null)
            {
                regionView.hideAnchorsOut(pCurrentPlayer.nationSide);
                regionView.mergeAnchorUnitStacks(pCurrentPlayer.nationSide, DomainType.Sea);
                regionView.updateUnitAnchorsView();
                regionView.region.RemoveModifiers(ModificatorEffectType.ReconTestDone, false);
            }
        }

        return true;
    }

    public override bool endExecute(ScenarioController sController)
    {
        if (!base.endExecute(sController))
        {
            return false;
        }

        UnitStack seaUnits = sController.Units.WithDomain(DomainType.Sea);
        seaUnits = seaUnits.withStatus(UnitStatusType.On_Map);

        // Returns false when the side has no sea unit on the map, in which case nothing is reset.
        if (Util.isNullOrEmpty(seaUnits))
        {
            return false;
        }

        seaUnits = seaUnits.withSide(pCurrentPlayer.nationSide);

        if (Util.isNullOrEmpty(seaUnits))
        {
            return false;
        }

        seaUnits.resetMove();

        return true;
    }

    public void executeNextAIOrder()
    {
        // Runs one AI order per call. A started Move ends in onMoveAIEnded, which calls back here,
        // so orders are carried out one after another; orders whose path starts and ends in the
        // same region, or whose first unit has no view on the map, are dropped by recursing
        // straight to the next one.
        hideAIOrderArrow();

        // An empty queue or missing map ends the chain: the AI orders are cleared and, if the
        // phase already succeeded, it auto-passes; otherwise onExecutionSuccess does so later
        // because allOrdersExecuted is now set.
        if (ListUtil.isNullOrEmpty(pAIOrders) || pMap == null)
        {
            AI.clearOrders(type);
            allOrdersExecuted = true;
            if (executionSuccess)
                onAutoPass.Invoke();
            return;
        }

        StackPath stackPath = pAIOrders[0];
        pAIOrders.RemoveAt(0);

        if (stackPath.firstRegion == stackPath.lastRegion)
        {
            executeNextAIOrder();
            return;
        }

        RegionAnchorUnitView anchorUnitView = pMap.viewFor(stackPath.stack[0]);

        if (anchorUnitView == null)
        {
            executeNextAIOrder();
            return;
        }

        string resultCode = anchorUnitView.Move(stackPath, true, onMoveAIEnded);

        // Only the result code "0000" counts as a started move; any other code goes to
        // onErrorCodeEncountered and is logged with the failed order count.
        if (resultCode == "0000")
        {
            showAIOrderArrow(stackPath);
            onMoveSucceeded();
        }
        else
        {
            onErrorCodeEncountered(resultCode);
            UnityEngine.Debug.Log(string.Format("Failed land move order {0} ({1}): {2}", resultCode, failedOrdersCount, stackPath));
        }
    }

    public void onMoveAIEnded(RegionAnchorUnitView unitView, bool noMoveError)
    {
        executeNextAIOrder();
    }

    public override void onExecutionSuccess()
    {
        base.onExecutionSuccess();
        // Pairs with the check in executeNextAIOrder: whichever of success and the end of the AI
        // orders comes last triggers the auto-pass.
        if (allOrdersExecuted)
            onAutoPass.Invoke();
    }
}
