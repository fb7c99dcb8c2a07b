/*
 * Fills six battlefield icon slots from the current scenario's graphics when the component wakes.
 * The four land-combat column icons, two per side, share the scenario's land combat unit icon, and
 * the two plane icons share its air combat unit icon. Each assigned slot resolves the
 * scenario-relative path, loads the texture through the shared AssetManager, and shows the image
 * only when that load reported no error. Unassigned slots are skipped, so a layout may wire only
 * some of them.
 */
using UnityEngine;
using UnityEngine.UI;

public class GUIBattleBattlefield : MonoBehaviour
{
    public RawImage combatLeftColAIcon = null;
    public RawImage combatLeftColBIcon = null;
    public RawImage planesLeftIcon = null;

    public RawImage combatRightColAIcon = null;
    public RawImage combatRightColBIcon = null;
    public RawImage planesRightIcon = null;

    private void Awake()
    {
        // path is reused by every slot, and each block overwrites it before loading, so its
        // starting value is never read.
        string path = string.Empty;
        if (combatLeftColAIcon != null)
        {
            path = GM.currentScenario.pathToScenarioGraphx(GM.currentScenario.iconLandCombatUnit);
            combatLeftColAIcon.texture = MonoSingleton<AssetManager>.Instance.loadTexture(path, false, true, false, true);
            // hadError refers to the loadTexture call just made, so it has to be read before the
            // next load. A failed load hides the icon instead of showing an empty image.
            combatLeftColAIcon.gameObject.SetActive(!MonoSingleton<AssetManager>.Instance.hadError);
        }
        if (combatLeftColBIcon != null)
        {
            path = GM.currentScenario.pathToScenarioGraphx(GM.currentScenario.iconLandCombatUnit);
            combatLeftColBIcon.texture = MonoSingleton<AssetManager>.Instance.loadTexture(path, false, true, false, true);
            combatLeftColBIcon.gameObject.SetActive(!MonoSingleton<AssetManager>.Instance.hadError);
        }

        if (combatRightColAIcon != null)
        {
            path = GM.currentScenario.pathToScenarioGraphx(GM.currentScenario.iconLandCombatUnit);
            combatRightColAIcon.texture = MonoSingleton<AssetManager>.Instance.loadTexture(path, false, true, false, true);
            combatRightColAIcon.gameObject.SetActive(!MonoSingleton<AssetManager>.Instance.hadError);
        }
        if (combatRightColBIcon != null)
        {
            path = GM.currentScenario.pathToScenarioGraphx(GM.currentScenario.iconLandCombatUnit);
            combatRightColBIcon.texture = MonoSingleton<AssetManager>.Instance.loadTexture(path, false, true, false, true);
            combatRightColBIcon.gameObject.SetActive(!MonoSingleton<AssetManager>.Instance.hadError);
        }

        if (planesLeftIcon != null)
        {
            path = GM.currentScenario.pathToScenarioGraphx(GM.currentScenario.iconAirCombatUnit);
            planesLeftIcon.texture = MonoSingleton<AssetManager>.Instance.loadTexture(path, false, true, false, true);
            planesLeftIcon.gameObject.SetActive(!MonoSingleton<AssetManager>.Instance.hadError);
        }
        if (planesRightIcon != null)
        {
            path = GM.currentScenario.pathToScenarioGraphx(GM.currentScenario.iconAirCombatUnit);
            planesRightIcon.texture = MonoSingleton<AssetManager>.Instance.loadTexture(path, false, true, false, true);
            planesRightIcon.gameObject.SetActive(!MonoSingleton<AssetManager>.Instance.hadError);
        }
    }
}
