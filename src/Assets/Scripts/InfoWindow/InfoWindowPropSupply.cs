/*
 * Shows the supply row for either a region that is a supply source, together with one flag per
 * allowed side, or a structure that is a supply relay, which gets no flags. Both set overloads
 * clear the old flags first, show or hide the row by the supply check, and load the scenario's
 * supply-source icon. They then deactivate the row if the asset manager reports an error for that
 * load.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

public class InfoWindowPropSupply : InfoWindowProp
{


    public RawImage supplyIcon;
    public RawImage supplyIconOutline;
    public RectTransform nationsFlagRoot;


    public void set(Region region)
    {
        // A null region returns before anything changes, so the row keeps its previous visibility
        // and flags.
        if (region == null) {
            return;
        }

        if (propName != null) { propName.text = L.str("Region_Prop_Is_Supply_Source"); }

        // Flags are cleared before the visibility check so a hidden row never carries flags from
        // an earlier region.
        clearRoot();

        bool isSource = region.isSupplySourceFor();
        show(isSource);
        if (!isSource) { return; }

        var assetManager = MonoSingleton<AssetManager>.Instance;
        supplyIcon.texture = assetManager.loadTexture(GM.currentScenario.pathToScenarioGraphx(GM.currentScenario.iconSupplySource), false, true, false, true);
        if (supplyIconOutline != null)
        {
            // The outline reuses the same texture object, not a second load.
            supplyIconOutline.texture = supplyIcon.texture;
        }
        // hadError is read right after loadTexture, so it reflects that load. This can hide the
        // row that show(isSource) just made visible.
        gameObject.SetActive(!assetManager.hadError);

        RegionAnchorSupply s = region.supplySource;
        if (s == null) { return; }

        List<NationSide> allowedSides = s.allowedSides;
        if (allowedSides == null) { return; }

        // One flag is made per allowed side, in list order.
        for (int i = 0, icount = allowedSides.Count; i < icount; i++)
        {
            createFlag(allowedSides[i]);
        }
    }

    public void set(Structure structure)
    {
        // A null structure returns with the row's visibility and flags unchanged.
        if (structure == null) { return; }

        if (propName != null) { propName.text = L.str("Structure_Prop_Supply_Relay"); }

        // Clears any flags left by an earlier region, since relays show none.
        clearRoot();

        bool isRelay = structure.IsSupplyRelay;
        show(isRelay);
        if (!isRelay) { return; }

        var assetManager = MonoSingleton<AssetManager>.Instance;
        supplyIcon.texture = assetManager.loadTexture(GM.currentScenario.pathToScenarioGraphx(GM.currentScenario.iconSupplySource), false, true, false, true);
        if (supplyIconOutline != null)
        {
            supplyIconOutline.texture = supplyIcon.texture;
        }
        gameObject.SetActive(!assetManager.hadError);
    }

    /// <summary>
    /// Children are destroyed from the last index down. Unity's Destroy takes effect at the end of
    /// the frame, so childCount does not shrink during the loop.
    /// </summary>
    protected void clearRoot()
    {
        if (nationsFlagRoot == null) { return; }

        for (int i = nationsFlagRoot.childCount - 1; i >= 0; i--)
        {
            Destroy(nationsFlagRoot.GetChild(i).gameObject);
        }
    }

    /// <summary>
    /// The function returns silently if there is no root, no prefab or no RawImage. A flag whose
    /// texture fails to load stays inactive. SetParent with false keeps the prefab's local layout
    /// under the root.
    /// </summary>
    protected void createFlag(NationSide side)
    {
        if (nationsFlagRoot == null) { return; }

        GameObject obj = MonoSingleton<AssetManager>.Instance.loadPrefab(PathGameData.PrefabsInfoWindowPropSupplyFlagIconPath);
        if (obj == null) { return; }
        RawImage img = obj.GetComponent<RawImage>();
        if (img == null) { return; }

        string flagPath = GM.currentScenario.pathToScenarioGraphx(side.flag);
        var assetManager = MonoSingleton<AssetManager>.Instance;
        img.texture = assetManager.loadTexture(flagPath, false, true, false, true);
        obj.SetActive(!assetManager.hadError);
        obj.transform.SetParent(nationsFlagRoot, false);
    }
}
