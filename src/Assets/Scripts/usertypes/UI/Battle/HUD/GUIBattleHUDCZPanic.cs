/*
 * Loads the default panic icon from the game data path on Start. If the load returns no texture,
 * the image is hidden so no blank square is left.
 */
using UnityEngine;
using UnityEngine.UI;

public class GUIBattleHUDCZPanic : MonoBehaviour
{
    public RawImage panicIcon = null;
    public RectTransform root = null;

    private void Start()
    {
        if (panicIcon != null)
        {
            string path = PathGameData.IconPanicCombatUnitDefault;
            panicIcon.texture = MonoSingleton<AssetManager>.Instance.loadTexture(path, false, true, false, true);
            if (panicIcon.texture == null)
            {
                panicIcon.gameObject.SetActive(false);
            }
        }
    }
}
