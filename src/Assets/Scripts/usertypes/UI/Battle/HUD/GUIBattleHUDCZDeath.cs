/*
 * Loads the default death icon from the game data path on Start. If the load returns no texture,
 * the image is hidden so no blank square is left.
 */
using UnityEngine;
using UnityEngine.UI;

public class GUIBattleHUDCZDeath : MonoBehaviour
{
    public RawImage deathIcon = null;
    public RectTransform root = null;

    private void Start()
    {
        if (deathIcon != null)
        {
            string path = PathGameData.IconDeathCombatUnitDefault;
            deathIcon.texture = MonoSingleton<AssetManager>.Instance.loadTexture(path, false, true, false, true);
            if (deathIcon.texture == null)
            {
                deathIcon.gameObject.SetActive(false);
            }
        }
    }
}
