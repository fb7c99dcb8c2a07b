/*
 * Loads the current scenario's support combat-unit icon into its image on Start, after resolving
 * the path against the scenario's graphics folder. If no texture is loaded, the image is hidden.
 */
using UnityEngine;
using UnityEngine.UI;

public class GUIBattleHUDCZSupport : MonoBehaviour
{
    public RawImage supportIcon = null;
    public RectTransform root = null;

    private void Start()
    {
        if (supportIcon != null)
        {
            string path = GM.currentScenario.pathToScenarioGraphx(GM.currentScenario.iconSupportCombatUnit);
            supportIcon.texture = MonoSingleton<AssetManager>.Instance.loadTexture(path, false, true, false, true);
            if (supportIcon.texture == null)
            {
                supportIcon.gameObject.SetActive(false);
            }
        }
    }
}
