/*
 * Shows a unit's current step count plus one icon per maximum step, green for steps still held and
 * red for steps lost. The row hides for null, leader and support units. Each set destroys the old
 * icons and builds new ones.
 */
using UnityEngine;
using UnityEngine.UI;


public class InfoWindowPropUnitSteps : InfoWindowProp
{


    public Text stepsValue;
    public RectTransform stepsImgRoot;


    protected void Start()
    {
        if (propName != null) { propName.text = L.str("Unit_Prop_Steps"); }
    }

    public void set(Unit unit)
    {
        show(unit != null && !unit.IsCategory(UnitCategoryType.Leader) && !unit.IsCategory(UnitCategoryType.Support));
        if (!gameObject.activeSelf) { return; }

        if (stepsValue != null)
        {
            stepsValue.text = unit.StepsCurrent.ToString();
        }

        clearRoot();
        // An icon is marked hit when its index is at or past StepsCurrent. For example, StepsMax 4
        // with StepsCurrent 3 gives green, green, green, red.
        for (int i = 0, icount = unit.StepsMax; i < icount; i++)
        {
            addStep(i >= unit.StepsCurrent);
        }
    }

    protected void clearRoot()
    {
        if (stepsImgRoot == null) { return; }

        // The loop runs backwards over children; Destroy is deferred to the end of the frame.
        for (int i = stepsImgRoot.childCount - 1; i >= 0; i--)
        {
            Destroy(stepsImgRoot.GetChild(i).gameObject);
        }
    }

    /// <summary>
    /// Every step uses the same life-point texture, tinted by hit. A missing root, prefab or
    /// RawImage skips the icon, and a texture error leaves it inactive.
    /// </summary>
    protected void addStep(bool hit)
    {
        if (stepsImgRoot == null) { return; }

        GameObject obj = MonoSingleton<AssetManager>.Instance.loadPrefab(PathGameData.PrefabsInfoWindowPropUnitStepIconPath);
        if (obj == null) { return; }
        RawImage img = obj.GetComponent<RawImage>();
        if (img == null) { return; }

        var assetManager = MonoSingleton<AssetManager>.Instance;
        string texPath = GM.currentScenario.pathToScenarioGraphx(GM.currentScenario.iconLifePointUnit);
        img.texture = assetManager.loadTexture(texPath, false, true, false, true);
        img.color = hit ? Color.red : Color.green;
        obj.SetActive(!assetManager.hadError);
        obj.transform.SetParent(stepsImgRoot, false);
    }
}
