/*
 * Plays a list of game-event feedback entries one at a time, turning each into HUD refreshes, map
 * effects or an interactive window. ApplyFeedbackList copies the list and starts
 * ApplyNextFeedback, which moves the shared index forward and dispatches on the entry type.
 * Synchronous handlers return to the switch, and the loop continues by calling itself. Interactive
 * handlers instead pass ApplyNextFeedback or ApplyNextFeedbackWait as a continuation to a window,
 * a manager or a button listener. When the index passes the end, EndApplyFeedback clears the
 * per-run fields and calls the stored callback. Init must supply the stack viewer, main button and
 * target window before the interactive types run.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class GEEFeedbackManager : MonoSingleton<GEEFeedbackManager> {
    /// <summary>
    /// Null while no sequence is running; ApplyFeedbackList uses this to refuse a second list.
    /// </summary>
    private List<GEEFeedback> currentFeedbackList;
    /// <summary>
    /// Starts at -1 so the first ApplyNextFeedback call moves it to 0.
    /// </summary>
    private int currentFeedbackIndex;
    /// <summary>
    /// Yields null for any out-of-range index, so with index -1 or index == Count it returns null
    /// instead of throwing.
    /// </summary>
    private GEEFeedback currentFeedback => (currentFeedbackList == null || currentFeedbackIndex < 0 
                                            || currentFeedbackIndex >= currentFeedbackList.Count) ? 
                                            null : currentFeedbackList[currentFeedbackIndex];
    /// <summary>
    /// Callback from ApplyFeedbackList, run once by EndApplyFeedback after the whole list is
    /// handled.
    /// </summary>
    private CommonDelegates.VoidDelegate onComplete;

    /// <summary>
    /// UI widgets from Init. ConvertedUnits, ExamineOpponentStacks and UnitsHealed skip their
    /// display when the viewer or button is null; the damage handlers use the target window without
    /// a check.
    /// </summary>
    private UnitStackContainerView stackContainer;
    private GUITextArrowButton mainButton;
    private GUICardTargetWindow targetWindow;

    /// <summary>
    /// Examine state shared by ExamineOpponentStacks, ExamineClickedStack and
    /// EndExamineOpponentStacks: stacks already opened, the limit, the examined side, regions whose
    /// structure stacks were pulled out, the stack now shown and every selectable stack.
    /// </summary>
    private List<RegionAnchorUnitView> examinedStacks;
    private int maxExaminedStacks;
    private NationSide examinedNationSide;
    private List<RegionView> regionWithStructureStacks;
    private RegionAnchorUnitView examinedStack;
    private List<RegionAnchorUnitView> examinableStacks;

    private readonly UnityEngine.Color selectedColor = SharedData.mapSelectedColor;
    /// <summary>
    /// Set by a handler and read by the matching button or window callback after the user acts, so
    /// they must survive between the two calls.
    /// </summary>
    private UnitStack damagedUnitsStack;
    private List<CardStackDamage> stackDamages;
    private UnitStack newConvertedUnits;

    /// <summary>
    /// Set up fields 
    /// </summary>
    protected override void OnSingletonAwake() {
        // Puts the manager in the idle state that ApplyFeedbackList expects.
        base.OnSingletonAwake();
        currentFeedbackList = null;
        currentFeedbackIndex = -1;
    }

    /// <summary>
    /// Stores the shared viewer, button and target window; Reset drops them again.
    /// </summary>
    public void Init(UnitStackContainerView viewer, GUITextArrowButton mainBtn, GUICardTargetWindow targetWin) {
        stackContainer = viewer;
        mainButton = mainBtn;
        targetWindow = targetWin;
    }

    #region Useful methods
    /// <summary>
    /// Read the list and apply each feedback on the card/event execution process and the map
    /// </summary>
    public void ApplyFeedbackList(List<GEEFeedback> feedbackList, CommonDelegates.VoidDelegate callback) {
        // A null or empty list, or a sequence already in progress, calls the callback right away;
        // in the second case the new list is not played.
        if (ListUtil.isNullOrEmpty(feedbackList) || currentFeedbackList != null) {           
            if (callback != null) {
                callback();
            }

            return;
        }

        // Works on a copy so changes to the caller's list cannot shift the index, and strips null
        // entries up front.
        currentFeedbackList = new List<GEEFeedback>(feedbackList);
        currentFeedbackList.RemoveAll((GEEFeedback f) => { return f == null; });
        // Reset to -1 because ApplyNextFeedback increments before reading.
        currentFeedbackIndex = -1;
        onComplete = callback;

        // Starts the chain; control may return here before the sequence ends if a handler hands
        // off to the UI.
        ApplyNextFeedback();
    }

    private void ApplyNextFeedbackWait() {
        // Resumes the chain after 0.33 s through Unity's Invoke, which looks the method up by
        // name, so the string must match ApplyNextFeedback exactly.
        Invoke("ApplyNextFeedback", 0.33f);
    }

    private void ApplyNextFeedback() {
        // Increment first: every continuation calls this method with no argument, and the index
        // alone records the position.
        currentFeedbackIndex++;

        // Update the top hud display depending on the feedback
        var hud = GM.gameScene.hud;
        // Index 0 is skipped because no feedback has been applied yet; from then on, each entry
        // refreshes the stack viewer, HUD and player infos left by the previous one.
        if (hud != null && currentFeedbackIndex > 0) {           
            hud.updateStackViewer();
            hud.updateHUDInfos();
            hud.updateHUDPlayerInfos();
        }

        // Past the last entry, or after the list was cleared, the sequence finishes here.
        if (currentFeedbackList == null || currentFeedbackIndex >= currentFeedbackList.Count) { // End
            EndApplyFeedback();           
            return;
        }

        var guiCards = GSM.guiCards;

        var f = currentFeedback;
        if (f != null) {
            // Cases ending in break are synchronous and fall through to the recursive call below.
            // Cases ending in return own the continuation and must call ApplyNextFeedback or
            // ApplyNextFeedbackWait on every path. Types without a case are skipped. A run of
            // synchronous entries nests one call per entry.
            switch (f.type) {
                case GEEFeedbackType.ResourceChange:
                    ResourceChange(f, hud);
                    break;
                case GEEFeedbackType.TensionIndexChange:
                    if (hud != null) {
                        hud.blockTension.update();
                    }
                    break;
                case GEEFeedbackType.UpdateRegionStacks:
                    UpdateRegionStacks(f);
                    break;
                case GEEFeedbackType.DamagedUnits:
                    DamagedUnits(f);
                    return;
                case GEEFeedbackType.DamagedStacks:
                    DamagedStacks(f);
                    return;
                case GEEFeedbackType.UnitsHealed:
                    UnitsHealed(f);
                    return;
                case GEEFeedbackType.RemovedUnits:
                    UnitsRemoved(f);
                    break;
                case GEEFeedbackType.CanceledCards:
                    CanceledCards(f, guiCards);
                    return;
                case GEEFeedbackType.RemovedCards:
                    RemovedCards(f, guiCards);
                    return;
                case GEEFeedbackType.CanceledEvents:
                    CanceledEvents(f);
                    return;
                case GEEFeedbackType.SeeOpponentsHand:
                    SeeOpponentsHand(f, guiCards);
                    return;
                case GEEFeedbackType.ExamineOpponentStacks:
                    ExamineOpponentStacks(f);
                    return;
                case GEEFeedbackType.ConvertedUnits:
                    ConvertedUnits(f);
                    return;
                case GEEFeedbackType.AllowedRegions:
                    AllowedRegions(f);
                    break;
                case GEEFeedbackType.ForbiddenRegions:
                    ForbiddenRegions(f);
                    break;
                case GEEFeedbackType.UnitsLocked:
                    UnitsLocked(f);
                    break;
                case GEEFeedbackType.UnitsUnlocked:
                    UnitsUnlocked(f);
                    break;
                case GEEFeedbackType.UnitsMPChanged:
                    UnitsMpChanged(f);
                    break;
                case GEEFeedbackType.UnitsSupplied:
                    UnitsSupplied(f);
                    break;
                case GEEFeedbackType.MultiStackAttack:
                    MultiStackAttack(f);
                    break;
                case GEEFeedbackType.DrawCards:
                    DrawCards(f);
                    return;
                case GEEFeedbackType.DrawChosenCards:
                    DrawChosenCards(f);
                    return;
                case GEEFeedbackType.ExamineDeck:
                    ExamineDeck(f, false, false);
                    return;
                case GEEFeedbackType.ExamineDeckReorder:
                    ExamineDeck(f, false, true);
                    return;
                case GEEFeedbackType.ExamineDeckShuffle:
                    ExamineDeck(f, true, false);
                    return;
                case GEEFeedbackType.StopBattleCardPlay:
                    StopBattleCardPlay(f);
                    break;
                case GEEFeedbackType.StopSiegeCardPlay:
                    StopSiegeCardPlay(f);
                    break;
                case GEEFeedbackType.ConvertedStructures:
                    ConvertedStructures(f);
                    break;
                case GEEFeedbackType.CreateStructure:
                    CreateStructure(f);
                    break;
                case GEEFeedbackType.RemoveStructures:
                    RemoveStructures(f);
                    break;
                case GEEFeedbackType.TeleportUnits:
                    TeleportUnits(f);
                    return;
                case GEEFeedbackType.DiscardOpponentCards:
                    DiscardOpponentCards(f, guiCards);
                    return;
                case GEEFeedbackType.UpdateRegionSide:
                    UpdateRegionSide(f);
                    break;
                case GEEFeedbackType.UpdateStructureSide:
                    UpdateStructureSide(f);
                    break;
                case GEEFeedbackType.RegionSetInBattle:
                    SetRegionInBattle(f);
                    break;
                case GEEFeedbackType.StructureCloseAccess:
                    CloseStructureAccess(f);
                    break;
                case GEEFeedbackType.VPChange:
                    VpChange(f, hud);
                    break;
                case GEEFeedbackType.TreasuryChange:
                    TreasuryChange(f, hud);
                    return;
                case GEEFeedbackType.DisplayMessage:
                    DisplayMessage(f);
                    return;
                case GEEFeedbackType.HideMessage:
                    HideMessage(f);
                    break;
                case GEEFeedbackType.GameDurationChanged:
                    GameDurationChanged(f, hud);
                    break;
            }
        }

        // Recursive call: we call the next effect
        ApplyNextFeedback();
    }

    private void DisplayMessage(GEEFeedback f) {
        // Skips when the effect is not a display-message effect or the user profile hides card
        // messages; otherwise the message manager calls ApplyNextFeedbackWait when the message is
        // done.
        if (f.effect == null || f.effect.type != GameEventEffectType.CE_DisplayMessage || !GM.userProfile.showCardMessages) {
            ApplyNextFeedback();
            return;
        }

        var msg = f.effect as DisplayMessageEffect;
        MonoSingleton<InGameMessageManager>.Instance.displayCardMessage(msg, ApplyNextFeedbackWait);
    }

    private void HideMessage(GEEFeedback f) {
        // Synchronous; leaves the message alone unless it targets a display-message effect.
        if (f.effect == null || f.effect.type != GameEventEffectType.CE_DisplayMessage) {
            return;
        }

        var guiTuto = MonoSingleton<InGameMessageManager>.Instance.getSender(UIMessageType.Static) as GameEventEffect;
        // Hides the static message only when its sender is the same effect, matched by id, so
        // another source's message stays up.
        if (guiTuto != null && guiTuto.id == f.effect.id) {
            MonoSingleton<InGameMessageManager>.Instance.hide(UIMessageType.Static);
        }
    }


    /// <summary>
    /// Synchronous refresh of the time display.
    /// </summary>
    private void GameDurationChanged(GEEFeedback f, HUD hud) {
        if (f == null) {
            return;
        }

        hud.timeInfos.UpdateView();
    }

    private void TreasuryChange(GEEFeedback f, HUD hud) {
        // Treasury feedback returns from the switch, so every early exit continues the chain
        // itself.
        if (f == null || hud == null || ListUtil.isNullOrEmpty(f.targetObjects)) {
            ApplyNextFeedback();
            return;
        }

        // The first target must be the nation side whose treasury changed.
        NationSide side = f.targetObjects[0] as NationSide;
        if (side == null) {
            ApplyNextFeedback();
            return;
        }

        // Play a dice sequence
        if (f.value2 != 0) {
            // A non-zero value2 selects the dice sequence, which needs the card that owns the
            // effect; if none is found, the feedback is skipped.
            Card evt = GM.cards.cardWithEffect(f.effect);
            if (evt == null) {
                ApplyNextFeedback();
                return;
            }
            GM.gameScene.diceWindowData.evt = evt;
            // f.value is both the dice value shown and the delta in the message, formatted as a
            // signed delta next to the side name in its color.
            GM.gameScene.diceWindowData.diceValue = f.value;
            GM.gameScene.diceWindowData.title = L.str("CardsGUI_RandomIncome_Title");
            GM.gameScene.diceWindowData.message = string.Format(L.str("CardsGUI_RandomIncome_Message"),
                TextUtil.toColor(L.str(side.DisplayName), side.sideColor),
                TextUtil.intToDeltaString(f.value, false));
            // The gold display updates once the dice result is shown, and closing the window
            // resumes the chain after the short delay.
            GM.gameScene.diceWindowData.onResultDisplayed = TreasuryChangeResultDisplayed;
            GM.gameScene.diceWindowData.onWindowClosed = ApplyNextFeedbackWait;

            MonoSingleton<GlobalManager>.Instance.showCardDiceWindow();
        }
        // Just display the new gold amount
        else {
            // Without dice the new gold amount is shown and the chain continues at once.
            hud.updateHUDInfos();
            ApplyNextFeedback();
        }
    }

    private void TreasuryChangeResultDisplayed() {
        GM.gameScene.hud.updateHUDInfos();
    }

    private void TreasuryChangeDiceWindowClosed() {
        ApplyNextFeedback();
    }

    /// <summary>
    /// Synchronous; only refreshes the HUD numbers.
    /// </summary>
    private void VpChange(GEEFeedback f, HUD hud) {
        if (f != null && hud != null) {
            hud.updateHUDInfos();
        }
    }

    /// <summary>
    /// Close access to structures (flash their structure anchors with red)
    /// </summary>
    private void CloseStructureAccess(GEEFeedback f) {      
        Map map = GM.gameScene.map;
        ScenarioController sc = GM.sc;

        // The element-type check guards the direct cast to List<Structure> below.
        if (f == null || ListUtil.isNullOrEmpty(f.targetObjects) || ListUtil.itemType(f.targetObjects) != typeof(Structure)) {
            return;
        }

        List<Structure> structures = (List<Structure>)f.targetObjects;
        // value 1 flashes red; any other value flashes green.
        Color c = f.value == 1 ? Color.red : Color.green;

        for (int i = 0; i < structures.Count; i++) {
            // Looks up the region that holds each structure so its map view can be found;
            // structures with no view are skipped.
            Region r = sc.Regions.withStructure(structures[i]);
            RegionView view = map.viewFor(r);
            if (view == null ) {
                continue;
            }

            RegionAnchorStructureView structureView = view.structureView();
            if (structureView != null) {
                // Blinks the structure anchor five times in the chosen color.
                structureView.blink(c, 5);
            }
        }
    }

    /// <summary>
    /// Only marks regions as in battle; it never clears the flag.
    /// </summary>
    private void SetRegionInBattle(GEEFeedback f) {
        Map map = GM.gameScene.map;
        if (f == null || ListUtil.isNullOrEmpty(f.targetObjects) || ListUtil.itemType(f.targetObjects) !=
            typeof(Region)) {
            return;
        }

        // Safe to cast after the element-type check above.
        List<Region> regions = (List<Region>)f.targetObjects;

        for (int i = 0; i < regions.Count; i++) {
            Region r = regions[i];
            RegionView view = map.viewFor(r);
            if (view != null) {
                view.setInBattle(true);
            }
        }
    }

    /// <summary>
    /// Update all display elements of a region that was taken
    /// </summary>
    private void UpdateRegionSide(GEEFeedback f) {
        // Refreshes flag, color, battle, siege and structure anchors for every region whose side
        // changed.
        Map map = GM.gameScene.map;
        ScenarioController sc = GM.sc;

        if (f == null || ListUtil.isNullOrEmpty(f.targetObjects) || ListUtil.itemType(f.targetObjects) != typeof(Region)) {
            return;
        }

        List<Region> regions = (List<Region>)f.targetObjects;

        // Update the State of the Region Window, in case it's displayed
        var hud = GM.gameScene.hud;
        // Refreshes the info window first when it is inspecting one of the changed regions.
        if (hud.infoWindow != null && hud.infoWindow.inspector.currentRegion!=null && 
            regions.Contains(hud.infoWindow.inspector.currentRegion)) {
            hud.infoWindow.SetInfos(hud.infoWindow.inspector.currentRegion);
        }

        // Update all other regions
        for (int i = 0; i < regions.Count; i++) {
            Region r = regions[i];
            RegionView view = map.viewFor(r);

            // The view steps need a map view, but the battle and siege status below are updated
            // even without one.
            if (view != null) {
                // Update the anchors
                view.updateAnchorsView(RegionAnchorType.NationFlag, false);

                // Update the region and Side Color Frame
                view.updateColor();
                // The side color frame is shown again only if it was already on, so the user's
                // display choice is kept.
                if (view.sideColorOn) {
                    view.showSideColor(true);
                }
            }

            // Update the battle and siege status
            sc.updateBattleStatus(r, false);
            // Read after updateBattleStatus so the view gets the newly computed battle flag.
            if (view != null) {
                view.setInBattle(r.isInBattle);
            }
            // Siege state is computed again from the siege rules for the new owner.
            PhaseSiege.SetSiege(r, SiegeRules.IsInSiege(r, sc));

            // Update the structure anchors
            if (view != null) {
                // Structure anchors are updated last, after battle and siege status are settled.
                view.updateAnchorsView(RegionAnchorType.Structure, false);
            }
        }
    }

    /// <summary>
    /// Update all display elements of a Structure that was taken, in response to a Card.
    /// </summary> 
    private void UpdateStructureSide(GEEFeedback f) {
        // Only the info window is refreshed; the structure's map anchors are left as they are.
        if (f == null || ListUtil.isNullOrEmpty(f.targetObjects) || ListUtil.itemType(f.targetObjects) != typeof(Structure)) {
            return;
        }

        List<Structure> structures = (List<Structure>)f.targetObjects;

        // Update the State of the Structure Window, in case it's display:
        var hud = GM.gameScene.hud;
        if (hud.infoWindow != null && hud.infoWindow.inspector.currentStructure != null && 
            structures.Contains(hud.infoWindow.inspector.currentStructure)) {
            hud.infoWindow.SetInfos(hud.infoWindow.inspector.currentStructure);
        }
    }

    private void TeleportUnits(GEEFeedback f) {
        // Teleport returns from the switch, so each exit continues the chain itself.
        if (ListUtil.isNullOrEmpty(f.targetObjects)) {
            ApplyNextFeedback();
            return;
        }

        // Only the first target is used, and it must be a Reinforcement.
        Reinforcement reinforcement = f.targetObjects[0] as Reinforcement;
        if (reinforcement == null) {
            ApplyNextFeedback();
            return;
        }

        var teleport = GM.gameScene.teleportManager;
        // The teleport manager takes the shared button and stack viewer and resumes the chain
        // through ApplyNextFeedbackWait when teleportation ends.
        teleport.Init(reinforcement, ApplyNextFeedbackWait, mainButton, stackContainer);
        teleport.StartTeleportation();
    }

    /// <summary>
    /// Synchronous. For each target region, the structure anchor points to the structure's
    /// ConvertInto, which takes over the nation and garrison before the view is redrawn.
    /// </summary>
    private void ConvertedStructures(GEEFeedback f) {
        if (ListUtil.isNullOrEmpty(f.targetObjects)) {
            return;
        }

        ScenarioController sc = GM.sc;
        Map map = GM.gameScene.map;

        for(int i=0; i<f.targetObjects.Count; i++) {
            // Non-region targets, and regions whose structure has no conversion target, are
            // skipped.
            Region region = f.targetObjects[i] as Region;
            if (region == null) {
                continue;
            }

            Structure structure = region.structure;
            if (structure == null || structure.ConvertInto == null) {
                continue;
            }

            RegionAnchorStructure anchor = region.anchors.anchorStructure();
            anchor.structure = structure.ConvertInto;
            anchor.enabled = true;

            // The new structure keeps the owner of the structure it replaces.
            structure.ConvertInto.Nation = structure.Nation;

			// Transfer the units inside the structure to the converted structure
			if (Util.isNotEmpty(structure.Stacks)) {
				// Each non-empty stack is added to the converted structure before RemoveUnits
				// empties the old one, so the units stay in play.
				foreach (UnitStack us in structure.Stacks) {
					if (Util.isNotEmpty(us)) {
						structure.ConvertInto.AddStack(sc.Units, us);						
					}
				}				
				structure.RemoveUnits();
			}

            RegionView v = map.viewFor(region);
            if(v != null) {
                // Redraws the structure anchor so the converted structure shows on the map.
                v.updateAnchorsView(RegionAnchorType.Structure);
            }
        }
    }

    /// <summary>
    /// Only the first target is used, and it must be a Structure with a region view.
    /// </summary>
    private void CreateStructure(GEEFeedback f) {
        ScenarioController sc = GM.sc;
        Map map = GM.gameScene.map;

        if (ListUtil.isNullOrEmpty(f.targetObjects)) {
            return;
        }

        Structure structure = f.targetObjects[0] as Structure;
        if (structure == null) {
            return;
        }

        Region region = sc.Regions.withStructure(structure);
        RegionView v = map.viewFor(region);
        if (v == null) {
            return;
        }

        RegionAnchorStructure anchor = region.anchors.anchorStructure();
        if(anchor != null) {
            // changedPosition is true when the anchor's map position differs from its region
            // position; it is passed to addAnchorView with the creation effect.
            bool changedPosition = anchor.mapPosition != anchor.regionPosition;
            v.addAnchorView(region.anchors.anchorStructure(), changedPosition, false,
                VisualFXType.Creation_Scale_A, SharedData.visualFXCreateStructure);
        }       
    }

    /// <summary>
    /// For each structure that has a region and a view, the anchor view is removed with the
    /// destruction effect; then the garrison is removed and the anchor is cleared and disabled.
    /// </summary>
    private static void RemoveStructures(GEEFeedback f) {
        if (ListUtil.isNullOrEmpty(f.targetObjects)) {
            return;
        }

        ScenarioController sc = GM.sc;
        Map map = GM.gameScene.map;

        for(int i =0; i<f.targetObjects.Count; i++) {
            Structure structure = f.targetObjects[i] as Structure;
            if (structure == null) {
                continue;
            }

            Region region = sc.Regions.withStructure(structure);
            if(region == null) {
                continue;
            }

            RegionView v = map.viewFor(region);
            if(v == null) {
                continue;
            }

            RegionAnchorStructure anchor = region.anchors.anchorStructure();
            // The view is removed while the anchor still refers to the structure, before its
            // fields are reset.
            v.removeAnchorView(anchor, false, VisualFXType.Destruction_A, SharedData.visualFXRemoveStructure);
            structure.RemoveUnits();
            anchor.structure = null;
            anchor.enabled = false;
        }
    }

    private void StopBattleCardPlay(GEEFeedback f) {
        // Only sets a flag: card play in the battle stops after the current card, and the chain
        // continues at once.
        GM.gameScene.guiCards.stopBattleCardPlayAfterCurrent = true;
    }

    private void StopSiegeCardPlay(GEEFeedback f) {
        GM.gameScene.guiCards.stopSiegeCardPlayAfterCurrent = true;
    }

    /// <summary>
    /// The switch maps ExamineDeck to (false, false), ExamineDeckReorder to (false, true) and
    /// ExamineDeckShuffle to (true, false). f.value is passed as the card count.
    /// </summary>
    private void ExamineDeck(GEEFeedback f, bool shuffle, bool reorder) {
        var guiCards = GM.gameScene.guiCards;
        if (f == null) {
            ApplyNextFeedback();
            return;
        }

        // The card GUI resumes the chain through ApplyNextFeedbackWait.
        guiCards.examineDeck(f.value, shuffle, reorder, ApplyNextFeedbackWait);
    }

    private void DrawChosenCards(GEEFeedback f) {
        var guiCards = GM.gameScene.guiCards;
        if (f == null) {
            ApplyNextFeedback();
            return;
        }

        CardDeck deck = null;
        // A positive value2 lets the player pick among the drawn cards.
        bool selectable = f.value2 > 0;

        // The draw comes from the effect's actual pool when the effect is a draw-extra-cards
        // effect; otherwise deck stays null.
        DrawExtraCardsEffect drawEffect = f.effect as DrawExtraCardsEffect;
        if (drawEffect != null) {
            deck = drawEffect.actualPool;
        }

        // The card GUI resumes the chain after the draw.
        guiCards.drawChosenCards(f.value, selectable, ApplyNextFeedbackWait, deck);
    }

    private void DrawCards(GEEFeedback f) {
        var guiCards = GM.gameScene.guiCards;
        if (f == null) {
            ApplyNextFeedback();
            return;
        }

        CardDeck deck = null;
        DrawExtraCardsEffect drawEffect = f.effect as DrawExtraCardsEffect;
        if (drawEffect != null) {
            deck = drawEffect.actualPool;
        }

        // Draws f.value cards from the pool found above, or with a null deck otherwise, and
        // resumes the chain afterwards.
        guiCards.drawCards(f.value, ApplyNextFeedbackWait, deck, false);
    }

    /// <summary>
    /// Flash the target region with the "Allow/Forbid Multi Attack/Move/Siege" color
    /// </summary>
    private void MultiStackAttack(GEEFeedback f) {
        // Only the first target region blinks, with the "allow" effect.
        Map map = GM.gameScene.map;
        if (f == null || f.targetObjects == null || f.targetObjects.Count == 0) {
            return;
        }

        Region target = f.targetObjects[0] as Region;
        if (target == null) {
            return;
        }

        RegionView view = map.viewFor(target);
        if (view == null) {
            return;
        }

        VisualEffectsManager.applyFX(view.gameObject, VisualFXType.Blink_A, SharedData.visualFXBlinkAllow, null);
    }

    /// <summary>
    /// Flash the units stacks with red
    /// </summary>
    private void UnitsLocked(GEEFeedback f) {
        // When targetObjects is not a List<Unit>, the cast yields null and BlinkUnitStacks does
        // nothing.
        if (f == null || f.targetObjects == null) {
            return;
        }

        Color c = Color.red;

        BlinkUnitStacks(f.targetObjects as List<Unit>, c); 
    }

    /// <summary>
    /// Flash the units stacks green
    /// </summary>
    private void UnitsUnlocked(GEEFeedback f) {
        if (f == null || f.targetObjects == null) {
            return;
        }

        Color c = Color.green;

        BlinkUnitStacks(f.targetObjects as List<Unit>, c); 
    }

    /// <summary>
    /// Flash the units stacks depending on the effect increase or decrease
    /// </summary>
    private void UnitsMpChanged(GEEFeedback f) {
        // A zero change is skipped. The sign picks the color: +2 blinks green, -1 blinks red.
        if (f == null || ListUtil.isNullOrEmpty(f.targetObjects) || f.value == 0) {
            return;
        }

        Color c;
        if(f.value > 0) {
            c = Color.green;
        }
        else {
            c = Color.red;
        }

        BlinkUnitStacks(f.targetObjects as List<Unit>, c);
    }

    /// <summary>
    /// Flash units stacks as special supplied
    /// </summary>
    private void UnitsSupplied(GEEFeedback f) {
        // Supplied units blink green.
        if (f == null || ListUtil.isNullOrEmpty(f.targetObjects)) {
            return;
        }

        Color c = Color.green;

        BlinkUnitStacks(f.targetObjects as List<Unit>, c);
    }

    /// <summary>
    /// Units removed from game
    /// </summary>
    private void UnitsRemoved(GEEFeedback f) {
        Debug.LogWarning("not implemented");
    }

    /// <summary>
    /// Flash the region with blink r,g,b
    /// </summary>
    private void AllowedRegions(GEEFeedback f) {
        // A target list that is not a List<Region> does nothing; regions without a view are
        // skipped.
        Map map = GM.gameScene.map;
        List<Region> regions = f.targetObjects as List<Region>;
        if (regions == null) {
            return;
        }

        for (int i = 0; i < regions.Count; i++) {
            Region r = regions[i];
            RegionView view = map.viewFor(r);
            if (view == null) {
                continue;
            }

            VisualEffectsManager.applyFX(view.gameObject, VisualFXType.Blink_A, SharedData.visualFXBlinkAllow, null);
        }
    }

    /// <summary>
    /// Flash the region with blink r,g,b
    /// </summary>
    private void ForbiddenRegions(GEEFeedback f) {
        // Same as AllowedRegions but with the "forbid" blink effect.
        Map map = GM.gameScene.map;
        List<Region> regions = f.targetObjects as List<Region>;
        if (regions == null ) {
            return;
        }

        for (int i = 0; i < regions.Count; i++) {
            Region region = regions[i];
            RegionView view = map.viewFor(region);
            if (view == null) {
                continue;
            }
            VisualEffectsManager.applyFX(view.gameObject, VisualFXType.Blink_A, SharedData.visualFXBlinkForbid, 
                null);
        }
    }

    /// <summary>
    /// Animation displaying the conversion
    /// </summary>
    private void ConvertedUnits(GEEFeedback f) {
        // Conversion returns from the switch, so each exit continues the chain; it also needs the
        // viewer and the button.
        if (f == null || f.targetObjects == null || f.targetObjects.Count == 0 ||
            stackContainer == null || mainButton == null) {
            ApplyNextFeedback();
            return;
        }

        // Expects exactly two stacks: index 0 holds the units before conversion and index 1 after,
        // matched by position.
        var uStacks = f.targetObjects as List<UnitStack>;
        if (uStacks == null || uStacks.Count != 2) {
            ApplyNextFeedback();
            return;
        }

        newConvertedUnits = uStacks[1];

        // Check if we have new human units
        var humanNewUnits = newConvertedUnits.getNotAIUnits(GM.players.humanPlayerList);
        // When no human-owned unit results, nothing is shown.
        if (humanNewUnits.count == 0)
        {
            ApplyNextFeedback();
            return;
        }

        // Get the old converted units, and display their fold mesh
        var oldConvertedUnits = uStacks[0];        
        // Builds the before-conversion stack from the same positions: if the human units sit at
        // indexes 0 and 2 of the new stack, old[0] and old[2] are shown.
        var firstStack = new UnitStack();
        for (int i = 0; i < humanNewUnits.count; i++)
        {
            int index = newConvertedUnits.indexOf(humanNewUnits[i]);
            firstStack.addUnit(oldConvertedUnits[index]);
        }

        // Keep only the human units after the conversion. AI is not needed here.
        newConvertedUnits = humanNewUnits;

        // The old units are shown first; the button then reveals the new ones.
        stackContainer.AddStack(firstStack, false);
        stackContainer.show(true);

        // Two-step button: the first click runs DisplayNewConvertedUnits, and the second click
        // ends the display.
        mainButton.setSide(GM.currentPlayer.nationSide);
        mainButton.showSideFlag(true);
        mainButton.setText(UserSelectionRequest.formatRequestMessage(L.str(f.effect.evt.name),
            L.str("CardsGUI_Convert")));
        mainButton.setInteractable(true, false);
        mainButton.show(true, true);
        mainButton.removeAllListeners();
        // Listeners are cleared first so only the conversion step reacts to the click.
        mainButton.addListener(DisplayNewConvertedUnits);
    }

    /// <summary>
    /// Swaps the button to its end step and adds the new units next to the old ones, because the
    /// container is not reset in between.
    /// </summary>
    private void DisplayNewConvertedUnits() {
        mainButton.setText("CardsGUI_Done");
        mainButton.removeAllListeners();
        mainButton.addListener(EndDisplayConvertedUnits);
        stackContainer.AddStack(newConvertedUnits, false);
    }

    /// <summary>
    /// Hides the button and viewer, drops the converted stack and resumes the chain after the
    /// delay.
    /// </summary>
    private void EndDisplayConvertedUnits() {
        mainButton.removeAllListeners();
        mainButton.setInteractable(false, false);
        mainButton.show(false, true);
        stackContainer.reset();
        stackContainer.show(false);
        newConvertedUnits = null;
        ApplyNextFeedbackWait();
    }

    /// <summary>
    /// Let the player examine the stacks of an opponent nation
    /// </summary>
    private void ExamineOpponentStacks(GEEFeedback f) {
        Map map = GM.gameScene.map;

        // Skipped for computer players and when map, viewer or button is missing.
        if (f == null || f.targetObjects == null || f.targetObjects.Count == 0 || map == null ||
            GM.currentPlayer.isComputer || stackContainer == null || mainButton == null) {
            ApplyNextFeedback();
            return;
        }

        var regions = GM.sc.Regions;
        int count = regions.count;

        // Get infos about the nation we need to see the stacks
        examinedNationSide = f.targetObjects[0] as NationSide;
        // The first target must be the nation side whose stacks may be examined.
        if (examinedNationSide == null) {
            ApplyNextFeedback();
            return;
        }

        // How many stacks can we examine
        maxExaminedStacks = f.value;

        // Allow only a maximum count of stacks to be clickable
        examinedStack = null;
        // Routes map stack clicks to ExamineClickedStack until EndExamineOpponentStacks clears the
        // hook.
        map.onUnitStackClicked = ExamineClickedStack;
        examinedStacks = new List<RegionAnchorUnitView>();
        regionWithStructureStacks = new List<RegionView>();
        examinableStacks = new List<RegionAnchorUnitView>();

        // Find all the stacks belonging to the examined nation
        for (int i = 0; i < count; i++) {
            var r = regions[i];
            // Disabled regions are never examinable.
            if (r.enabled == false) {
                continue;
            }

            RegionView view = map.viewFor(r);
            Structure structure = r.structure;
            RegionAnchorUnitView anchorView = null;
            // For a structure of the examined side, its units are brought out as an anchor view,
            // and the region is recorded so the end step can destroy those views.
            if (structure != null && examinedNationSide.contains(structure.Nation)) {
                if (view == null) {
                    continue;
                }
                anchorView = view.outOfStructure(DomainType.All, false);
                regionWithStructureStacks.Add(view);
            }
            // The pulled-out anchor becomes selectable only if its first unit belongs to the
            // examined side.
            if (anchorView != null
                && examinedNationSide.contains(anchorView.stacks.firstUnit.Nation)) {
                anchorView.setSelectable(true);
                // A limit of 0 means unlimited, and views are refreshed now; with a limit, a view
                // is refreshed only when its stack is actually opened in ExamineClickedStack.
                if (maxExaminedStacks == 0) {
                    anchorView.UpdateView();
                }
                examinableStacks.Add(anchorView);
            }

            // Ordinary stacks on the map join the selectable set when their first unit belongs to
            // the examined side.
            List<RegionAnchorUnitView> stackViews = null;
            if (view != null) {
                stackViews = view.UnitViews();
            }
            if (stackViews != null) {
                for (int j = 0; j < stackViews.Count; j++) {
                    if (examinedNationSide.contains(stackViews[j].stacks.firstUnit.Nation)) {
                        stackViews[j].setSelectable(true);
                        if (maxExaminedStacks == 0) {
                            stackViews[j].UpdateView();
                        }
                        examinableStacks.Add(stackViews[j]);
                    }
                }
            }
        }

        // Display the end button
        mainButton.setSide(GM.currentPlayer.nationSide);
        // The button ends the examination and carries the event name in its text.
        mainButton.removeAllListeners();
        mainButton.addListener(EndExamineOpponentStacks);
        mainButton.setText(UserSelectionRequest.formatRequestMessage(L.str(f.effect.evt.name), L.str("CardsGUI_Done")));
        mainButton.setInteractable(true, true);
        mainButton.show(true, true);        

        // Show the stack viewer
        stackContainer.show(true);
    }

    private void ExamineClickedStack(RegionAnchorUnitView stackView) {
        // Once the limit is reached, only stacks already examined can be opened again. With a
        // limit of 2 and A and B opened, clicking C is ignored, while clicking A shows it again.
        if (maxExaminedStacks > 0 && examinedStacks.Count == maxExaminedStacks && !examinedStacks.Contains(stackView)) {
            return;
        }
        // Clicks on stacks of other sides are ignored.
        if (!examinedNationSide.contains(stackView.stacks.firstUnit.Nation)) {
            return;
        }

        // The viewer shows one stack at a time.
        stackContainer.reset();

        // The previously shown stack becomes selectable again before the new one is highlighted.
        if (examinedStack != null) {
            examinedStack.setSelectable(true);
        }

        // Display the stack in the exterior window: need a UnitStack instead of UnitStackList
        UnitStack s = stackView.stacks.ToUnitStack();

        // A newly opened stack counts toward the limit and gets an examinable-by-enemy modifier
        // until end of turn, linked to the current feedback's event.
        if (maxExaminedStacks > 0 && !examinedStacks.Contains(stackView)) {
            examinedStacks.Add(stackView);
            var m = new Modificator(ModificatorEffectType.ExaminableByEnemy,
                ModificatorType.Alteration, ModificatorDurationType.EndOfTurn,
                string.Empty, new List<Guid>(), GM.currentPhase.type, currentFeedback.effect.evt, true);
            s.AddModifier(m);
            stackView.UpdateView();

            // When the limit is reached, every other examinable stack stops being selectable.
            if (examinedStacks.Count == maxExaminedStacks) {
                for (int i = 0; i < examinableStacks.Count; i++) {
                    var anchorStackView = examinableStacks[i];
                    if (!examinedStacks.Contains(anchorStackView)) {
                        anchorStackView.setSelectable(false);
                    }
                }
            }
        }

        // Highlights the chosen stack, shows it in the viewer and remembers it for the next click.
        stackView.SetHighlighted(true, selectedColor);        
        stackContainer.AddStack(s, false);
        examinedStack = stackView;
    }

    private void EndExamineOpponentStacks() {
        // The click hook is removed first so no click can arrive after the state is torn down.
        GM.gameScene.map.onUnitStackClicked = null;
        stackContainer.reset();
        stackContainer.show(false);

        // In regions where structure units were brought out, the views of non-empty anchors inside
        // the structure are destroyed and the unit anchors redrawn.
        if (regionWithStructureStacks != null) {
            int rCount = regionWithStructureStacks.Count;
            for (int rIndex = 0; rIndex < rCount; rIndex++) {
                RegionView regionView = regionWithStructureStacks[rIndex];
                if (regionView == null || regionView.region == null || !regionView.region.hasStructure) {
                    continue;
                }

                List<RegionAnchorUnit> anchors = regionView.region.unitsAnchors();
                int aCount = anchors.Count;
                for (int aIndex = 0; aIndex < aCount; aIndex++) {
                    if (anchors[aIndex].unitCount == 0 || !anchors[aIndex].insideStructure) {
                        continue;
                    }

                    regionView.viewFor(anchors[aIndex]).DestroyViewImmediate(true);
                    regionView.updateUnitAnchorsView(false);
                }
            }
            regionWithStructureStacks = null;
        }

        // Every stack made selectable for the examination is reset.
        for (int i = 0; i < examinableStacks.Count; i++) {
            if (examinableStacks[i] != null) {
                examinableStacks[i].setSelectable(false);
            }
        }

        mainButton.removeAllListeners();
        mainButton.show(false, true);
        // Resumes the chain after the delay.
        ApplyNextFeedbackWait();
    }

    /// <summary>
    /// Allow the player to see the opponents cards in hand
    /// </summary>
    private void SeeOpponentsHand(GEEFeedback f, GUICards guiCards) {
        // Only a human current player sees the hands; otherwise the chain continues at once.
        if (f.targetObjects == null || guiCards == null || !GM.currentPlayer.isHuman) {
            ApplyNextFeedback();
            return;
        }

        var sides = f.targetObjects as List<NationSide>;
        if (sides == null) {
            ApplyNextFeedback();
            return;
        }

        // The card GUI resumes the chain when the view closes.
        guiCards.showOpponentsHand(sides, ApplyNextFeedbackWait, false, true);
    }

    private void DiscardOpponentCards(GEEFeedback f, GUICards guiCards) {
        if (f.targetObjects == null || guiCards == null) {
            ApplyNextFeedback();
            return;
        }

        var sides = f.targetObjects as List<NationSide>;
        if (sides == null) {
            ApplyNextFeedback();
            return;
        }

        int count = f.value;
        // The player picks the discarded cards only when the current player is not a computer and
        // value2 is positive; f.value is the number of cards.
        bool playerChooses = !GM.currentPlayer.isComputer && f.value2 > 0;

        guiCards.discardOpponentCards(sides, count, playerChooses, ApplyNextFeedbackWait);
    }

    /// <summary>
    /// Animation displaying the combat result, and unit stacks healing
    /// </summary>
    private void UnitsHealed(GEEFeedback f) {
        // Refreshes the stack viewer before any early exit.
        var hud = GM.gameScene.hud;
        if (hud != null) {
            hud.updateStackViewer();
        }

        if (stackContainer == null || mainButton == null) {
            ApplyNextFeedback();
            return;
        }

        stackContainer.reset();

        // The targets must be a non-empty List<Unit>.
        var units = f.targetObjects as List<Unit>;
        if (units == null || units.Count == 0) {
            ApplyNextFeedback();
            return;
        }

        // Don't display OP human units in AI heal process. Keep only the human units after the healing, to simplify the visual process.
        var uStack = new UnitStack(units);
        // Only units not controlled by AI are shown. On a computer turn with no such units,
        // nothing is displayed.
        var humanUnits = uStack.getNotAIUnits(GM.players.humanPlayerList);
        if (GM.currentPlayer.isComputer && humanUnits.count == 0)
        {
            ApplyNextFeedback();
            return;
        }

        // Shows the healed units and a "Done (Heal)" button that closes the display.
        stackContainer.AddStack(humanUnits, false);
        stackContainer.show(true);
        mainButton.setSide(GM.currentPlayer.nationSide);
        mainButton.showSideFlag(true);
        mainButton.setText(UserSelectionRequest.formatRequestMessage(L.str(f.effect.evt.name),
            L.str("CardsGUI_Done") + " (" + L.str("CardsGUI_Heal") + ")"));
        mainButton.setInteractable(true, false);
        mainButton.removeAllListeners();
        mainButton.addListener(EndDisplayHealedUnits);
        mainButton.show(true, true);
    }

    /// <summary>
    /// Hides the button and viewer, then resumes the chain after the delay.
    /// </summary>
    private void EndDisplayHealedUnits() {
        mainButton.removeAllListeners();
        mainButton.show(false, true);
        stackContainer.reset();
        stackContainer.show(false);

        ApplyNextFeedbackWait();
    }

    private void RemovedCards(GEEFeedback f, GUICards guiCards) {
        // With no card GUI, this exit returns without continuing the chain.
        if (f == null || guiCards == null) {
            return;
        }

        List<Card> removedCards = f.targetObjects as List<Card>;
        // The card GUI removes the listed cards and resumes the chain.
        guiCards.removeCardsFromEffect(removedCards, ApplyNextFeedbackWait);
    }

    private void CanceledCards(GEEFeedback f, GUICards guiCards) {
        if (f == null || guiCards == null) {
            return;
        }

        List<Card> removedCards = f.targetObjects as List<Card>;
        // The card GUI deactivates the listed cards and resumes the chain.
        guiCards.deactivateCardsFromEffect(removedCards, ApplyNextFeedbackWait);
    }

    private void CanceledEvents(GEEFeedback f) {
        // No display; it only continues the chain.
        ApplyNextFeedback();
    }

    private void ResourceChange(GEEFeedback f, HUD hud) {
        // Only the resource block of the current player is refreshed, when the first target is
        // that player.
        if (hud != null && !ListUtil.isNullOrEmpty(f.targetObjects)) {
            Player player = f.targetObjects[0] as Player;
            if(player != null && player == GM.currentPlayer) {
                hud.blockResources.update();
            }
        }
    }

    private void UpdatePurchaseToolbar() {
    }

    private void UpdateRegionStacks(GEEFeedback f) {
        Map map = GM.gameScene.map;
        // When the targets are not a List<Region>, every region's anchors are refreshed instead.
        List<Region> regions = f.targetObjects as List<Region>;
        if (regions == null) {
            map.updateRegionsAnchors();
            return;
        }

        for (int i = 0; i < regions.Count; i++) {
            RegionView view = map.viewFor(regions[i]);
            if (view == null) {
                continue;
            }
            // Redraws only the unit anchors of each listed region that has a view.
            view.updateUnitAnchorsView(false);
        }
    }

    private void DamagedUnits(GEEFeedback f) {
        // Collects the damaged units for the end step and opens the target window, which calls
        // EndDisplayDamagedUnits when done.
        var hud = GM.gameScene.hud;
        if (hud != null) {
            hud.updateStackViewer();
        }

        var damages = f.targetObjects as List<CardUnitDamage>;
        if (ListUtil.isNullOrEmpty(damages)) {
            ApplyNextFeedback();
            return;
        }

        // Kept in a field because EndDisplayDamagedUnits checks these units for deaths after the
        // window closes.
        damagedUnitsStack = new UnitStack();
        for (int i = 0; i < damages.Count; i++) {
            if (damages[i].unit == null) {
                continue;
            }
            damagedUnitsStack.addUnit(damages[i].unit);
        }

        // isCustomTargetByAI is true when the player on the event's side is a computer; the target
        // window receives this flag.
        bool isCustomTargetByAI = false;
        if (f.effect != null) {
            NationSide side = f.effect.evt.Side;
            if (side != null) {
                Player player = GM.players.with(side);
                if (player != null && player.isComputer) {
                    isCustomTargetByAI = true;
                }
            }
        }

        targetWindow.show(true);
        targetWindow.init(damages, isCustomTargetByAI, EndDisplayDamagedUnits, f.effect?.evt);
        // The stack viewer is hidden while the target window is open.
        stackContainer.multiSelectionAllowed = false;
        stackContainer.show(false);
    }

    /// <summary>
    /// Removes each dead damaged unit, gathers the affected regions without duplicates, and redraws
    /// each region once.
    /// </summary>
    private void EndDisplayDamagedUnits() {
        List<Region> regions = new List<Region>();

        for (int i = 0; i < damagedUnitsStack.count; i++) {
            Unit u = damagedUnitsStack[i];
            if (u == null || !u.IsDead) {
                continue;
            }

            Region r = RemoveDeadUnit(u);
            if (r != null && !regions.Contains(r)) {
                regions.Add(r);
            }
        }

        // Each affected region is redrawn once, after all removals.
        for (int r = 0; r < regions.Count; r++) {
            UpdateRegionUnitAnchors(regions[r]);
        }

        targetWindow.show(false);
        ApplyNextFeedbackWait();
    }

    private void DamagedStacks(GEEFeedback f) {
        var hud = GM.gameScene.hud;
        if (hud != null) {
            hud.updateStackViewer();
        }

        // Stored so EndDisplayDamagedStacks can find dead units after the window closes.
        stackDamages = f.targetObjects as List<CardStackDamage>;
        if (stackDamages == null) {
            ApplyNextFeedback();
            return;
        }

        bool isCustomTargetByAI = false;
        if (f.effect != null) {
            NationSide side = f.effect.evt.Side;
            if (side != null) {
                Player player = GM.players.with(side);
                if (player != null && player.isComputer) {
                    isCustomTargetByAI = true;
                }
            }
        }

        targetWindow.show(true);
        // The target window calls EndDisplayDamagedStacks when the user or AI finishes.
        targetWindow.init(stackDamages, isCustomTargetByAI, EndDisplayDamagedStacks, f.effect?.evt);
        stackContainer.multiSelectionAllowed = false;
        stackContainer.show(false);
    }

    private void EndDisplayDamagedStacks() {
        List<Region> regions = new List<Region>();

        // Each stack with dead units is cleaned up; its region is recorded once for the redraw.
        for (int i = 0; i < stackDamages.Count; i++) {
            var un = stackDamages[i].stack;
            Region r = RemoveDeadUnits(un);
            if (r != null && !regions.Contains(r)) {
                regions.Add(r);
            }
        }

        for (int r = 0; r < regions.Count; r++) {
            UpdateRegionUnitAnchors(regions[r]);
        }

        targetWindow.show(false);
        ApplyNextFeedbackWait();
    }

    /// <summary>
    /// Dead units are removed from the structure holding the unit, or else from the region holding
    /// it. That region is returned so the caller can redraw it; live or null units return null.
    /// </summary>
    private Region RemoveDeadUnit(Unit unit) {
        ScenarioController sc = GM.sc;
        if (sc == null || unit == null || !unit.IsDead) {
            return null;
        }

        Region r;
        Structure structure = sc.Structures.withUnit(unit);
        if (structure != null) {
            structure.RemoveDeadUnits(GM.units);
            r = sc.Regions.withStructure(structure);
        }
        else {
            r = sc.Regions.regionWith(unit, false, false);
            if (r != null) {
                r.removeDeadUnits(GM.units);
            }
        }

        // Called after the removal from structure or region.
        unit.ResetIfDead(sc.Units);
        return r;
    }

    private Region RemoveDeadUnits(UnitStackList stack) {
        ScenarioController sc = GM.sc;
        // Returns null when the stack has no dead units, so nothing is redrawn.
        if (stack == null || !stack.hasDead()) {
            return null;
        }

        Region r;
        // The first unit of the stack decides whether the stack sits in a structure or in the open
        // region.
        Structure structure = sc.Structures.withUnit(stack.ToUnitStack()[0]);
        if (structure != null) {
            structure.RemoveDeadUnits(GM.units);
            r = sc.Regions.withStructure(structure);
        }
        else {
            r = sc.Regions.regionWith(stack.ToUnitStack()[0], false, false);
            if (r != null) {
                r.removeDeadUnits(GM.units);
            }
        }

        return r;
    }


    /// <summary>
    /// Called when the feedback sequence is finished
    /// </summary>
    private void EndApplyFeedback() {
        // A last viewer refresh covers the final feedback, which the index > 0 branch never
        // refreshes.
        HUD gameSceneHUD = GM.gameScene.hud;
        if (gameSceneHUD != null) {
            gameSceneHUD.updateStackViewer();
        }

        // Center map on computer turn
        if (GM.currentPlayer.isComputer && GM.currentPhase.type != GamePhaseType.Battle && GM.currentPhase.type != GamePhaseType.Siege) { 
            // On a computer turn outside battle and siege, the map zooms out to the origin.
            GSM.map.moveTo(Vector3.zero, SharedData.zoomMapMin, true, null);
        }

        // But always update the FoW after the card played
        GSM.map.updateFOW(true);

        // Reset everything
        currentFeedbackIndex = -1;
        // Clearing the list marks the manager idle again.
        currentFeedbackList = null;
        // The callback is read before Clear erases it and run last, so it may start a new list
        // right away.
        var onCompleteTemp = onComplete;
        Clear();
        if (onCompleteTemp != null) {
            onCompleteTemp();
        }       
    }

    /// <summary>
    /// Forced redraw of a region's unit anchors after dead units are removed.
    /// </summary>
    private void UpdateRegionUnitAnchors(Region r) {
        RegionView view = GM.gameScene.map.viewFor(r);
        if (view != null) {
            view.updateUnitAnchorsView(true);
        }
    }

    /// <summary>
    /// Flash some stacks by providing a list of associated units
    /// </summary>
    private void BlinkUnitStacks(List<Unit> units, Color c) {
        // A null list does nothing.
        if (units == null) {
            return;
        }

        ScenarioController sc = GM.sc;
        Map map = GM.gameScene.map;
        RegionController regions = sc.Regions;
        // A set of the wanted units; each match removes its whole stack from the set.
        HashSet<Unit> locked = new HashSet<Unit>(units); // Create a unique list of locked units

        int r = 0;
        int regionCount = regions.count;
        // Regions are scanned in order until every unit is found or no regions remain.
        while (locked.Count > 0 && r < regionCount) {
            Region region = regions[r];
            r++;
            // Regions that are not playable are skipped.
            if (region.playable == false) {
                continue;
            }

            List<UnitStackList> allUnitsStacks = region.stacks(false);
            int stackCount = allUnitsStacks == null ? 0 : allUnitsStacks.Count;
            for (int i = 0; i < stackCount; i++) {
                UnitStack stack = allUnitsStacks[i].ToUnitStack();
                for (int u = 0; u < stack.count; u++) {
                    Unit unit = stack[u];
                    if (locked.Contains(unit) == false) {
                        continue;
                    }
                    // Removing every unit of the matching stack makes each stack blink once,
                    // however many listed units it holds.
                    locked.RemoveWhere((Unit item) => { return stack.contains(item, false); });

                    RegionAnchorUnitView regionAnchorView = map.viewFor(region).unitViewFor(unit);
                    // The cast to object makes this a plain reference check rather than Unity's
                    // overloaded null comparison.
                    if ((object)regionAnchorView == null) {
                        break;
                    }

                    // Blinks the stack five times in the given color and refreshes its view.
                    regionAnchorView.Blink(c, 5);
                    regionAnchorView.UpdateView();

                    // Stops after the first matching unit; the set no longer holds the rest of
                    // this stack.
                    break;
                }
            }
        }       
    }

    /// <summary>
    /// Clear the fields
    /// </summary>
    private void Clear() {
        // Drops per-sequence state and the callback but keeps the UI widgets from Init.
        currentFeedbackList = null;
        damagedUnitsStack = null;
        examinableStacks = null;
        examinedNationSide = null;
        examinedStack = null;
        examinedStacks = null;
        newConvertedUnits = null;
        regionWithStructureStacks = null;
        stackDamages = null;
        onComplete = null;
    }

    /// <summary>
    /// Also drops the widgets, so Init must run again before interactive feedback.
    /// </summary>
    public void Reset() {
        Clear();
        stackContainer = null;
        mainButton = null;
        targetWindow = null;
    }
    #endregion
}
