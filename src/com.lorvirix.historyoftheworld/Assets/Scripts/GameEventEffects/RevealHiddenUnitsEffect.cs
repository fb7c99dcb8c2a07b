/*
 * Lets the event side pick regions and reveals enemy units hidden there. canBeAppliedImpl offers
 * every scenario region and caps the count at the number available. initImpl turns that into a
 * region selection request needing exactly that many picks. onSelectionsCompleteImpl copies the
 * selection into targets once enough are chosen. applyImpl then un-hides enemy anchor-unit stacks
 * in each enabled target, plus the structure's unit stack when the event side does not own it. Any
 * battle-status changes become treasury, victory point and tension feedback.
 */
using System.Collections;
using System.Collections.Generic;

public class RevealHiddenUnitsEffect : GameEventEffect
{
    /// <summary>
    /// Kept so onSelectionsCompleteImpl can read back the same request that initImpl issued.
    /// </summary>
    private RegionSelectionRequest regionRequest;

    public int numberRegions { get; protected set; }

    public RevealHiddenUnitsEffect()
    {
        numberRegions = 0;
    }

    protected override bool canBeAppliedImpl(ScenarioController sc, BattleController bc, GameEventEffectTargetType prevTargetType)
    {
        if (numberRegions <= 0)
        {
            return false;
        }
        possibleTargets = sc.Regions.toList;
        // Caps the request at the map's size: asking for 5 regions on a map of 3 gives 3.
        numberRegions = System.Math.Min(numberRegions, possibleTargets.Count);
        return true;
    }

    protected override List<UserSelectionRequest> initImpl(IList previousTargets)
    {
        RegionList regionList = new RegionList(possibleTargets as List<Region>);
        // Minimum and maximum are both numberRegions, so the player must pick exactly that many
        // regions.
        regionRequest = new RegionSelectionRequest(this, regionList, evt.Side, numberRegions, numberRegions, L.str("CardsGUI_SelectTargetRegions"));
        selectionRequests.Add(regionRequest);
        return selectionRequests;
    }

    protected override bool onSelectionsCompleteImpl()
    {
        if (regionRequest != null && regionRequest.hasEnoughItems)
        {
            targets = regionRequest.getSelection();
            return true;
        }
        return false;
    }

    protected override List<GEEFeedback> applyImpl(ScenarioController sc, BattleController bc)
    {
        List<GEEFeedback> fbs = new List<GEEFeedback>();
        List<Region> regionsInBattle = new List<Region>();
        List<SideResourcesTension> resTen = new List<SideResourcesTension>();
        for (int i = 0; i < targets.Count; i++)
        {
            Region r = targets[i] as Region;
            if (r == null || !r.enabled)
            {
                continue;
            }
            List<RegionAnchorUnit> ragus = r.anchorUnitsEnemy(evt.Side);
            if (ragus != null)
            {
                for (int j = 0; j < ragus.Count; j++)
                {
                    RegionAnchorUnit rag = ragus[j];
                    if (rag != null && rag.stacks != null)
                    {
                        rag.stacks.ToUnitStack().setHidden(false);
                    }
                }
                // The structure is examined only inside the non-null anchor-unit branch. Only its
                // reveal triggers a battle-status update and a possible RegionSetInBattle entry.
                Structure s = r.structure;
                if (s != null)
                {
                    UnitStack ustack = s.ToStack;
                    // Stacks the event side owns stay as they are.
                    if (ustack != null && !evt.Side.owns(ustack))
                    {
                        ustack.setHidden(false);
                        resTen.AddRange(sc.updateBattleStatus(r, false));
                        if (r.isInBattle)
                        {
                            regionsInBattle.Add(r);
                        }
                    }
                }
            }
        }
        if (resTen.Count > 0)
        {
            bool changedTreasury = sc.Players.updateTreasury(resTen);
            bool changedVPs = sc.Players.updateVPs(resTen);
            if (changedTreasury)
            {
                fbs.Add(new GEEFeedback(GEEFeedbackType.TreasuryChange, this));
            }
            if (changedVPs)
            {
                fbs.Add(new GEEFeedback(GEEFeedbackType.VPChange, this));
            }
            int tiChange = SideResourcesTension.sumTIChanges(resTen);
            if (tiChange != 0)
            {
                sc.Current.tensionIndex += tiChange;
                fbs.Add(new GEEFeedback(GEEFeedbackType.TensionIndexChange, this));
            }
        }
        // The region side and stacks feedback covers every target, including disabled or unchanged
        // ones.
        fbs.Add(new GEEFeedback(GEEFeedbackType.UpdateRegionSide, targets as List<Region>, this));
        fbs.Add(new GEEFeedback(GEEFeedbackType.UpdateRegionStacks, targets as List<Region>, this));
        fbs.Add(new GEEFeedback(GEEFeedbackType.RegionSetInBattle, regionsInBattle, this));
        return fbs;
    }

    protected override bool fromDictionaryImpl(Dictionary<string, object> paramsDict, bool fromSave)
    {
        if (fromSave)
        {
            return true;
        }
        // A missing "numRegions" gives 0, which canBeAppliedImpl rejects.
        numberRegions = ParserUtil.GetInt32(paramsDict, "numRegions", 0);
        return true;
    }
}
