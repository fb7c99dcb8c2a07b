/*
 * Keeps the HUD's map-view toggles (minimap, side colours, supply, ground and aerial stacking,
 * info window) in step with their state flags, and passes each change to GSM.map, the supply phase
 * or the stack cycle button. Awake subscribes to the phase change on GM.sc and loads the
 * scenario's supply icon. Start looks up the supply and aerial movement phases. When supply is
 * shown or hidden from outside, the toggle is moved and a one-shot flag is raised so the next
 * OnToggleSupply call only records the state. Strip parameters saved when supply is shown are
 * cleared on hide and on every phase change.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

using DG.Tweening;

using Sirenix.OdinInspector;


public class HUDCameraControls : MonoBehaviour
{
    [SerializeField]
    private Image minimizeRestoreIcon;
    [SerializeField]
    private HUDMiniMap minimap;
    [SerializeField]
    protected Toggle infoWindowToggle;
    [SerializeField]
    protected Toggle supplyToggle;
    [SerializeField]
    protected Toggle airStackingToggle;
    [SerializeField]
    protected Toggle stackingToggle;
    [SerializeField]
    protected StackCycleButton stackCycleButton;
    [SerializeField]
    protected ClampedPanel clampedPanel;
    [SerializeField]
    private Image supplyIcon;

    /// <summary>
    /// Starts true to match the restore icon set in Start; OnToggleMiniMap flips it before acting,
    /// so the first call hides the minimap.
    /// </summary>
    private bool minimapDisplayed = true; // initial state is true
    private bool sideColorsDisplayed  = false;
    private bool supplyDisplayed = false;
    private bool infoWindowDisplayed = false;

    private PhaseSupply supplyPhase;
    /// <summary>
    /// Raised just before OnSupplyDisplayed or OnSupplyHidden moves the supply toggle. The next
    /// OnToggleSupply call then records the state, clears this flag and returns without redrawing
    /// supply.
    /// </summary>
    private bool noUpdateAfterToggle;

    /// <summary>
    /// Per-region strip parameters taken from GSM.map when supply is switched on and passed to
    /// displaySupply; emptied, not replaced, on hide and on phase change.
    /// </summary>
    Dictionary<Region, StripParameters> stripParameters;

    /// <summary>
    /// The ground and aerial toggles share this value, so only the toggle that last switched
    /// stacking display on can switch it off.
    /// </summary>
    RegionView.ShownStackingInfo shownStackingInfo;

    #region unity methods

    private void Awake()
    {
        GM.sc.OnCurrentPhaseChangedEvent += new CommonDelegates.VoidDelegate(OnPhaseChanged);

        if(TextUtil.isNotEmpty(GM.currentScenario.iconSupplyUI))
        {
            Sprite typeSignPicture = AM.loadSprite(GM.currentScenario.pathToScenarioGraphx(GM.currentScenario.iconSupplyUI), false);

            if (typeSignPicture != null)
                supplyIcon.sprite = typeSignPicture;
        }
    }

    void Start()
    {
        supplyPhase = GM.phases.getPhase(GamePhaseType.Supply) as PhaseSupply;

        Phase p = GM.phases.getPhase(GamePhaseType.AerialMovement);
        // The aerial stacking toggle appears only when the aerial movement phase is enabled.
        airStackingToggle.gameObject.SetActive(p.enabled);

        minimizeRestoreIcon.sprite = UIM.theme.verticalRestoreWindowButton;
    }

    #endregion

    #region phase
    protected void OnPhaseChanged()
    {
        clearStripParameters();
    }

    #endregion

    #region UI events

    public void OnCenterCamera()
    {
        GSM.map.resetCamera();
    }

    #endregion

    #region info window
    public void OnInfoWindowDisplayed()
    {
        infoWindowDisplayed = true;
        infoWindowToggle.isOn = true;
    }

    public void OnInfoWindowClosed()
    {
        infoWindowDisplayed = false;
        infoWindowToggle.isOn = false;
    }

    public void OnToggleInfoWindow(bool isOn)
    {
        infoWindowDisplayed = isOn;
        GSM.hud.infoWindow.Show(isOn);    
    }
    #endregion

    #region camera control
    public void OnToggleRegionColors(bool isOn)
    {
        sideColorsDisplayed = isOn;
        GSM.map.displaySideColors(sideColorsDisplayed);
    }   

    public void OnToggleMiniMap()
    {
        minimapDisplayed = !minimapDisplayed;

        if (minimapDisplayed)
            minimap.show(true, new TweenCallback(onMiniMapDisplayed));
        else
            minimap.show(false, new TweenCallback(onMiniMapHidden));

        if (minimapDisplayed)
            minimizeRestoreIcon.sprite = UIM.theme.verticalRestoreWindowButton;
        else
            minimizeRestoreIcon.sprite = UIM.theme.verticalMinimizeWindowButton;      
    }

    protected void onMiniMapDisplayed()
    {
        clampedPanel.ClampToParent();
    }

    protected void onMiniMapHidden()
    {
    }

    public void OnSupplyDisplayed()
    {
        // Skipping when already shown keeps the flag from being raised for a toggle that does not
        // move. A Unity Toggle raises no change event when isOn is set to its current value, so a
        // raised flag would swallow the next real toggle.
        if (supplyDisplayed)
            return;

        supplyDisplayed = true;  
             
        noUpdateAfterToggle = true;
        supplyToggle.isOn = true;
    }

    public void OnSupplyHidden()
    {
        if (!supplyDisplayed)
            return;

        supplyDisplayed = false;

        noUpdateAfterToggle = true;
        supplyToggle.isOn = false;
    }

    public void OnStackingValueHidden()
    {
        stackingToggle.isOn = false;
        airStackingToggle.isOn = false;
    }

    public bool isSupplyDisplayed
    {
        get { return supplyDisplayed; }
    }


    public void OnToggleSupply(bool isOn)
    {
        supplyDisplayed = isOn;

        if (noUpdateAfterToggle)
        {
            noUpdateAfterToggle = false;
            return;
        }

        if(supplyPhase != null)
        {
            // this is a hack to take background timers into account while displaying strips
            if (supplyDisplayed)
            {
                // Saved first so displaySupply gets the map's current strips; on hide it gets the
                // last saved set, which is cleared afterwards.
                saveStripParameters();
                supplyPhase.updateSupplyState(GM.sc, false, true);
            }

            supplyPhase.displaySupply(GM.sc, supplyDisplayed, stripParameters);

            if(!supplyDisplayed)
                clearStripParameters();
        }
    }

    public void OnToggleStacking(bool isOn)
    {
        // Trace: aerial display on, then the ground toggle switched off; neither branch runs and
        // the aerial display stays. Switching ground on replaces Aerial with Other and passes
        // false for the aerial flag.
        if(!isOn && shownStackingInfo == RegionView.ShownStackingInfo.Other)
        {
            shownStackingInfo = RegionView.ShownStackingInfo.None;
            GSM.map.displayStackingInfo(isOn, false);            
        }
        else if(isOn)
        {
            shownStackingInfo = RegionView.ShownStackingInfo.Other;
            GSM.map.displayStackingInfo(isOn, false);
        }
    }

    public void OnToggleAerialStacking(bool isOn)
    {
        if (!isOn && shownStackingInfo == RegionView.ShownStackingInfo.Aerial)
        {
            shownStackingInfo = RegionView.ShownStackingInfo.None;
            GSM.map.displayStackingInfo(isOn, false);
        }
        else if (isOn)
        {
            shownStackingInfo = RegionView.ShownStackingInfo.Aerial;
            GSM.map.displayStackingInfo(isOn, true);
        }
    }

    public void enableStackCycle(bool state)
    {
        // Enabling re-initialises the button for the current side and the current phase's
        // controllable move domain; disabling hides it.
        if (state)
            stackCycleButton.init(GM.currentSide, null, GM.currentPhase.ControllableMoveDomain);
        else
            stackCycleButton.hide();
    }

    public void StackCycleInsert(Unit unitFrom, Unit toInsert)
    {
        stackCycleButton.insert(unitFrom, toInsert);
    }

    public void StackCycleInsert(Unit unitFrom, List<Unit> toInsert)
    {
        stackCycleButton.insert(unitFrom, toInsert);
    }

    protected void saveStripParameters()
    {
       stripParameters = GSM.map.getStripParameters(true);
    }

    protected void clearStripParameters()
    {
        stripParameters?.Clear();
    }
    #endregion
}
