/*
 * Gives other code one entry point for the HUD widgets. It refreshes the info blocks and drives
 * the unit stack viewer, info window, next phase button, waiting gears, AI progress and debug
 * console. Many methods return early when their widget reference is unset. Visibility goes through
 * the required CanvasGroup, and the camera control group forwards supply, stacking and info window
 * calls to cameraControls.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

using Sirenix.OdinInspector;


using System;

[RequireComponent(typeof(CanvasGroup))]
public class HUD : MonoBehaviour
{
    public HUDPhaseLabel phaseLabel;
    public NextPhaseButton nextPhaseButton;
    public UnitStackViewer unitStackViewer;
    public WaitingGears movementGears;

    public InfoWindow infoWindow;
    public InfoWindowCanvas infoWindowCanvas;

    public HUDBlockSides sidesInfos;
    public HUDBlockTension blockTension;
    public HUDBlockResources blockResources;

    public HUDTimeInfos timeInfos;
    public HUDAIComputation aiComputation;
    public HUDCameraControls cameraControls;
    public DebugCommand debugConsole;

    public HUDVersionInfos versionInfos;
    /// <summary>
    /// Set only by show; setUserInteractions leaves it unchanged.
    /// </summary>
    public bool hidden { get; protected set; }

    public void setShowVersionInfos(bool state)
    {
        if (versionInfos != null)
            versionInfos.gameObject.SetActive(state);
    }

    public void setShowActionButtonsDomain(params DomainType[] domain)
    {
        if (unitStackViewer != null)
            unitStackViewer.setShowActionButtonsDomain(domain);
    }

    public bool dragEnabledUnitStackViewer(DomainType domain)
    {
        if (unitStackViewer == null)
            return false;

        return unitStackViewer.dragEnabledSelectedStackViewer(domain);
    }

    public void setDragDomainUnitStackViewer(params DomainType[] domain)
    {
        if (unitStackViewer != null)
            unitStackViewer.setDragDomainSelectedStackViewer(domain);
    }

    public void clearDragDomainUnitStackViewer()
    {
        if (unitStackViewer != null)
            unitStackViewer.clearDragDomainSelectedStackViewer();
    }

    /// <summary>
    /// Uses the EventSystem's current selection to hold the dragged stack. The getter returns the
    /// GUIDraggedUnitStack on the selected object, or null when nothing is selected or it lacks
    /// one; the setter selects the given stack's object.
    /// </summary>
    public GUIDraggedUnitStack draggedStack
    {
        get
        {
            if (EventSystem.current.currentSelectedGameObject != null)
                return EventSystem.current.currentSelectedGameObject.GetComponent<GUIDraggedUnitStack>();

            return null;
        }

        set
        {
            EventSystem.current.SetSelectedGameObject(value.gameObject);
        }
    }

    // Use this for initialization
    void Start()
    {
        // Refreshes the info blocks, starts with the info window canvas hidden, and sets up the
        // stack viewer for multi-selection with action buttons. Its click callbacks are wired to
        // the handlers below.
        updateHUDInfos();

        if (infoWindowCanvas != null)
            infoWindowCanvas.show(false);

        if (unitStackViewer != null)
        {
            unitStackViewer.multiSelectionAllowed = true;
            unitStackViewer.enableActionButton = true;
            unitStackViewer.onUnitClicked = new CommonDelegates.UnitGUIStackEventDelegate(onUnitStackViewerUnitClicked);
            unitStackViewer.onUnitClickedAlt = new CommonDelegates.UnitGUIStackEventDelegate(onUnitStackViewerUnitAltClicked);
        }

        if (nextPhaseButton != null)
            nextPhaseButton.onClick = new CommonDelegates.VoidDelegate(GM.phases.startNextPhase);
    }

    void OnEnable()
    {
        // Also refreshes on re-enable so the blocks show current values rather than those from
        // when the HUD was disabled.
        updateHUDInfos();
    }

    /// <summary>
    /// Hiding sets alpha to 0 and turns off interaction and raycasts together, so the hidden HUD
    /// cannot catch clicks; hidden records the result.
    /// </summary>
    public void show(bool state = true)
    {
        CanvasGroup cg = GetComponent<CanvasGroup>();

        cg.interactable = state;
        cg.blocksRaycasts = state;

        cg.alpha = state ? 1f : 0f;

        hidden = !state;
    }

    /// <summary>
    /// Unlike show, this changes only input blocking and interaction; alpha and hidden stay as they
    /// are.
    /// </summary>
    public void setUserInteractions(bool allowed)
    {
        CanvasGroup cg = GetComponent<CanvasGroup>();

        cg.interactable = allowed;
        cg.blocksRaycasts = allowed;
    }

    public void updateHUDNationFlags()
    {
    }

    public void updateHUDPlayerInfos()
    {
        sidesInfos.update();
        blockResources.update();
    }

    public void updateHUDTimeInfos()
    {
        if (timeInfos == null)
            return;

        timeInfos.UpdateView();
    }

    /// <summary>
    /// Order: tension, then sides and resources, then time, which is skipped when timeInfos is
    /// unset.
    /// </summary>
    public void updateHUDInfos()
    {
        blockTension.update();
        updateHUDPlayerInfos();
        updateHUDTimeInfos();
    }

    public void updateHUDPhaseInfo()
    {
        phaseLabel.update();
    }

    public void activateUnitStackViewer(bool activated, UnitStack stack, bool withActionButtons = true, bool initBrowseRegionButton=true)
    {
        if (unitStackViewer == null)
            return;

        // Units are loaded before the action button flag and show, so the viewer is shown with
        // this stack and setting.
        unitStackViewer.addUnits(stack, false, initBrowseRegionButton);
        unitStackViewer.enableActionButton = withActionButtons;
        unitStackViewer.show(activated, true);
    }

    public void removeFromStackViewer(UnitStack stack)
    {
        if (unitStackViewer == null)
            return;

        // After removal the buttons and loaded view are refreshed so they no longer reflect the
        // removed stack.
        unitStackViewer.removeStack(stack);
        unitStackViewer.updateButtons();
        unitStackViewer.updateLoadedGUI();
    }

    public void updateStackViewer()
    {
        if (unitStackViewer == null)
            return;

        unitStackViewer.updateUnitViews();
    }

    public void showInfoWindow(bool show)
    {
        if (infoWindowCanvas == null)
            return;

        infoWindowCanvas.show(show);
        // Also tells cameraControls, which sets its info window toggle to match.
        if (show)
            cameraControls.OnInfoWindowDisplayed();
        else
            cameraControls.OnInfoWindowClosed();
    }

    public void showUnitList(bool show)
    {
        if (unitStackViewer == null)
            return;

        unitStackViewer.show(show, true);
    }

    public void showInfoRegion(Region region, bool openWindow)
    {
        if (infoWindow == null)
            return;

        // Contents are always updated; the canvas opens and the toggle is updated only when
        // openWindow is true.
        infoWindow.SetInfos(region);

        if (openWindow)
        {
            infoWindowCanvas.show(true);
            cameraControls.OnInfoWindowDisplayed();
        }
    }

    public void showInfoStructure(Structure structure, bool openWindow)
    {
        if (infoWindow == null)
            return;

        infoWindow.SetInfos(structure);

        if (openWindow)
        {
            infoWindowCanvas.show(true);
            cameraControls.OnInfoWindowDisplayed();
        }
    }

    public void resetUnitStackViewer()
    {
        if (unitStackViewer == null)
            return;

        unitStackViewer.resetList();
    }

    public void showNextPhaseButton(bool activated = true)
    {
        if (nextPhaseButton == null)
            return;

        // The button glows exactly while it is shown.
        nextPhaseButton.show(activated);
        nextPhaseButton.glow(activated);
    }

    public void showWaitingGears(bool activated= true)
    {
        if (movementGears != null)
            movementGears.show(activated);
    }

    public void showStackCycle(bool state)
    {
        cameraControls.enableStackCycle(state);
    }

    public void showAIComputation(bool state, Action onComputationOverCallback)
    {
        if (aiComputation != null)
            aiComputation.show(state, onComputationOverCallback);
    }

    public void setAIComputationProgress(float progress)
    {
        if (aiComputation != null)
            aiComputation.setProgress(progress);
    }

    public void onOptionButton()
    {
        GlobalManager.Instance.showInGameOptions();
    }

    public void onAllUnitsMoved()
    {
        if (nextPhaseButton != null)
            nextPhaseButton.setGlowColor(SharedData.nextPhaseButtonFullColor);

        // Once every unit has moved, the button changes glow colour and the stack cycle button is
        // hidden.
        cameraControls.enableStackCycle(false);
    }

    public void showDebugConsole(bool state)
    {
        if(debugConsole != null)
            debugConsole.show(state);
    }

    public bool debugConsoleVisible()
    {
        return debugConsole != null && debugConsole.isVisible;
    }

    public void removeStackDragged()
    {
        if (unitStackViewer != null)
        {
            // Refreshed after removal so the viewer no longer shows the dragged stack.
            unitStackViewer.removeDraggedStack();
            updateStackViewer();
        }
    }

    #region private
    protected void onUnitStackViewerUnitClicked(GUIUnitStack unit, PointerEventData data)
    {

    }

    protected void onUnitStackViewerUnitAltClicked(GUIUnitStack unit, PointerEventData data)
    {
    }
    #endregion

    #region camera control
    /// <summary>
    /// These forward to cameraControls so callers need only the HUD; the supply calls move the
    /// toggle without redrawing supply.
    /// </summary>
    public void OnSupplyDisplayed()
    {
        cameraControls.OnSupplyDisplayed();
    }

    public void OnSupplyHidden()
    {
        cameraControls.OnSupplyHidden();
    }

    public void OnStackingValueHidden()
    {
        cameraControls.OnStackingValueHidden();
    }

    public bool isSupplyDisplayed
    {
        get { return cameraControls.isSupplyDisplayed; }
    }

    public void OnInfoWindowDisplayed()
    {
        cameraControls.OnInfoWindowDisplayed();
    }

    public void OnInfoWindowClosed()
    {
        cameraControls.OnInfoWindowClosed();
    }
    #endregion
}
