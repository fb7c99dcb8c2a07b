/*
 * Shows a production icon on a region while units are being built there. setAnchor enables the
 * anchor only for RegionAnchorProduction anchors that have units in production, then refreshes at
 * once. UpdateView hides the GameObject when disabled or when there are no units. Otherwise it
 * shows the production icon and a tooltip with the unit count, and rebuilds unitsName from the
 * anchor's production list.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class RegionAnchorProductionView : RegionAnchorView
{
    /// <summary>
    /// Names of the units in production, in the anchor's order, rebuilt from scratch on each
    /// visible UpdateView.
    /// </summary>
    public List<string> unitsName;

    public RawImage productionIcon;

    /// <summary>
    /// Found on the same GameObject in Awake. If there is none it stays null and tooltip updates
    /// are skipped.
    /// </summary>
    protected TooltipComponent tooltip;
    protected void Awake()
    {
        tooltip = GetComponent<TooltipComponent>();
    }

    #region Methods
    public override void setAnchor(RegionAnchor anchor)
    {
		zone = new Vector2(
			SharedData.regionAnchorProductionViewScaleFactor,
			SharedData.regionAnchorProductionViewScaleFactor
		);
		anchor.regionPosition = new Vector3( anchor.regionPosition.x, anchor.regionPosition.y, SharedData.regionAnchorProductionViewDepthLevel );

        base.setAnchor(anchor);

        // enabled is taken from unitsInProduction for production anchors. Any other anchor type is
        // always disabled.
        if (anchor is RegionAnchorProduction)
        {
            var rap = anchor as RegionAnchorProduction;
            pAnchor.enabled = rap.unitsInProduction;
        }
        else
        {
            pAnchor.enabled = false;
        }

        // Refreshes straight away, so the GameObject's active state matches the new anchor.
        this.UpdateView();
    }
    #endregion

    public override void UpdateView()
    {
        base.UpdateView();

        if (pAnchor == null) return;

        // The cast after || is only reached for enabled anchors, and setAnchor enables only
        // RegionAnchorProduction ones.
        if(!pAnchor.enabled || ((RegionAnchorProduction)pAnchor).unitCount() == 0)
        {
            if (this.gameObject.activeSelf) this.gameObject.SetActive(false);
            return;
        }

        // Activated here, but a failed icon load below turns it off again.
        this.gameObject.SetActive(true);

        if(this.productionIcon != null) {
            var path = GM.currentScenario.pathToScenarioGraphx(GM.currentScenario.iconUnitProduction);
            this.productionIcon.texture = MonoSingleton<AssetManager>.Instance.loadTexture(path);
            // The icon stays active only if AssetManager reports no error for this load.
            this.gameObject.SetActive(!MonoSingleton<AssetManager>.Instance.hadError);
        }

        if(this.tooltip != null) {
            // For example, 3 queued units give "3 unit(s) under construction."
            this.tooltip.SetText(this.tooltipText());
        }

        // The list is reused when it exists, so references handed out earlier see the new names.
        if (this.unitsName == null) this.unitsName = new List<string>();
        else this.unitsName.Clear();

        var count = ((RegionAnchorProduction)pAnchor).unitCount();
        for (int i = 0; i < count; i++)
        {
            this.unitsName.Add(((RegionAnchorProduction)pAnchor).unitsInProduction[i].name);
        }
    }

    protected string tooltipText()
    {
        var anchor = (RegionAnchorProduction)pAnchor;
        return string.Format("{0} unit(s) under construction.", anchor.unitCount());
    }
}
