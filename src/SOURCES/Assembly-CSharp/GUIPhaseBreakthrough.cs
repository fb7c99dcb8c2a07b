/*
 * Lets a human player pick which units of the battle winner's stack join a breakthrough. Start
 * registers the phase callbacks and fills the container with the winner stack. It disables units
 * outside the phase's breakthrough stack and highlights those in it. Clicking a unit adds it to or
 * removes it from that stack, then updateUnitsContainer re-enables or disables units by the
 * nation's consecutive-breakthrough level. The container hides when the breakthrough is done and
 * the scene closes when the phase ends.
 */
using UnityEngine.EventSystems;

public class GUIPhaseBreakthrough : GUIScene
{
    public GUITextArrowButton mainButton;
    public UnitStackContainerView unitsContainer;

    private PhaseBreakthrough pPhase;

    public override void AwakeGui()
    {
        isPhaseScene = true;

        base.AwakeGui();
    }

    private void Start()
    {
        pPhase = GM.phases.current as PhaseBreakthrough;

        // For a computer player, a missing phase or an empty breakthrough stack, the container is
        // hidden and no phase callbacks are registered.
        if (pPhase == null || Util.isNullOrEmpty(pPhase.breakthroughStack) || GM.players.current.isComputer)
        {
            if (unitsContainer != null)
            {
                unitsContainer.show(false);
            }
            return;
        }

        pPhase.onPhaseEndsCallback = onPhaseEnds;
        pPhase.onBreakthroughDoneCallback = onBreakthroughDone;

        unitsContainer.multiSelectionAllowed = true;
        unitsContainer.AddStack(pPhase.winnerStack, false);
        unitsContainer.onUnitClicked = onUnitSelected;

        //Hightlight only useable unit, and enable others
        int nCount = pPhase.winnerStack.count;
        Unit u;
        GUIUnitStack uStack;
        for (int i = 0; i < nCount; ++i)
        {
            u = pPhase.winnerStack[i];
            if (u == null)
            {
                continue;
            }

            uStack = unitsContainer.getUnitView(u);
            if (!pPhase.breakthroughStack.contains(u))
            {
                if (uStack != null)
                    uStack.setEnabled(false);
            }
            else
            {
                uStack.highlightable = true;
                uStack.hightlight(true);
            }
        }

        unitsContainer.show(true);
    }

    public void onUnitSelected(GUIUnitStack unitStack, PointerEventData eventData)
    {
        if (Util.isNullOrEmpty(unitStack))
        {
            return;
        }

        // Only the first unit of the clicked view is toggled.
        Unit u = unitStack.stack[0];

        if (u == null)
        {
            return;
        }

        if (pPhase.breakthroughStack.contains(u))
        {
            pPhase.removeBreakthroughUnit(u);
        }
        else
        {
            pPhase.addBreakthroughUnit(u);
        }
        updateUnitsContainer();
    }

    protected void updateUnitsContainer()
    {
        int level = GM.currentPlayer.nationSide.consecutiveBreakthroughs;

        int nCount = pPhase.winnerStack.count;
        Unit u;
        GUIUnitStack uStack;
        for (int i = 0; i < nCount; ++i)
        {
            u = pPhase.winnerStack[i];
            // Units that can neither break through nor accompany one at this level are skipped and
            // keep their current state.
            if (u == null || (!u.CanBreakthroughNow(level) && !u.CanAccompanyBreakthroughNow(level)))
            {
                continue;
            }

            uStack = unitsContainer.getUnitView(u);
            if (uStack == null)
                continue;

            // Among units that pass the check above, one that can break through is enabled. One
            // that can only accompany is enabled only while the stack holds breakthrough units at
            // this level; otherwise it is unhighlighted and disabled.
            if (u.CanBreakthroughNow(level) || pPhase.breakthroughStack.hasBreakthroughUnits(level))
            {
                uStack.setEnabled(true);
            }
            else
            {
                uStack.highlighted = false;
                uStack.setEnabled(false);
            }
        }
    }

    public void onBreakthroughDone()
    {
        if (unitsContainer != null)
        {
            unitsContainer.show(false);
        }
    }

    public void onPhaseEnds()
    {
        close();
    }
}
