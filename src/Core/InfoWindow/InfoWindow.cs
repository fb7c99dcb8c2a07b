/*
 * Switches between four tab panels: an inspector and lists of regions, structures and units.
 * selectedTab is the one piece of state, and UpdateShownTab turns it into panel visibility. The
 * tab-select handlers change it, and the SetInfos overloads load a structure or region into the
 * inspector and force the inspector tab. Show toggles the whole window, plays a sound on a real
 * change of state and then refreshes the tabs.
 */
using UnityEngine;
using UnityEngine.UI;


public enum InfoWindowTabType {
    None,
    Inspector,
    RegionList,
    StructureList,
    UnitList
}

public class InfoWindow : MonoBehaviour
{
    public InfoWindowEntity inspector; 
    public InfoWindowRegionList regionList; 
    public InfoWindowStructureList structureList;
    public InfoWindowUnitList unitList;
    
    /// <summary>
    /// The inspector tab is the one shown at Start until another tab is chosen.
    /// </summary>
    protected InfoWindowTabType selectedTab = InfoWindowTabType.Inspector;
    public AudioClip onShowClip;
    public AudioClip onHideClip;

	[SerializeField]
	public Toggle inspectorToggle;
	[SerializeField]
	public Toggle regionListToggle;

    // Use this for initialization
    void Start()
    {
        UpdateShownTab();
    }

    public void OnInspectorTabSelected()
    {
        // Choosing the tab that is already selected returns early, so the panels are not refreshed
        // again.
        if (selectedTab == InfoWindowTabType.Inspector) return;
        selectedTab = InfoWindowTabType.Inspector;
        UpdateShownTab();
    }

    public void OnRegionListTabSelected()
    {
        if (selectedTab == InfoWindowTabType.RegionList) return;
        selectedTab = InfoWindowTabType.RegionList;
        UpdateShownTab();
    }

    public void OnStructureListTabSelected()
    {
        if (selectedTab == InfoWindowTabType.StructureList) return;
        selectedTab = InfoWindowTabType.StructureList;
        UpdateShownTab();
    }

    public void OnUnitListTabSelected()
    {
        if (selectedTab == InfoWindowTabType.UnitList) return;
        selectedTab = InfoWindowTabType.UnitList;
        UpdateShownTab();
    }

    public void SetInfos(Structure structure)
    {
        if (structure == null) return;

        inspector.setInfos(structure);
        // The inspector toggle is switched on as well, so the tab buttons match the panel shown
        // after a selection.
        selectedTab = InfoWindowTabType.Inspector;
		inspectorToggle.isOn = true;
        UpdateShownTab();
    }

    public void SetInfos(Region region)
    {
        if (region == null) return;

        inspector.setInfos(region);
        selectedTab = InfoWindowTabType.Inspector;
		inspectorToggle.isOn = true;
        UpdateShownTab();
    }

    /// <summary>
    /// Shows the selected panel and hides the others. With None, all four are hidden.
    /// </summary>
    protected void UpdateShownTab()
    {
        inspector.show(selectedTab == InfoWindowTabType.Inspector);
        regionList.show(selectedTab == InfoWindowTabType.RegionList);
        structureList.show(selectedTab == InfoWindowTabType.StructureList);
        unitList.show(selectedTab == InfoWindowTabType.UnitList);
    }

    public void Show(bool show)
    {
        // A sound plays only when the window's state actually changes. The show clip needs the
        // window to be inactive and the hide clip needs it to be active, so repeated calls stay
        // silent.
        if (show)
        {
            //Show
            if (onShowClip != null && !gameObject.activeSelf)
            {
                SM.playUI(onShowClip);
            }
        }
        else
        {
            //Hide
            if (onHideClip != null && gameObject.activeSelf)
            {
                SM.playUI(onHideClip);
            }
        }

        gameObject.SetActive(show);

        // The tabs are refreshed after activation, so the selected panel is shown whenever the
        // window opens.
        UpdateShownTab();
    }
}
