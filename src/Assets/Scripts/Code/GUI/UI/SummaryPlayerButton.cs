/*
 * Toggle button for picking a player in a summary tab. init binds it once to a player, a toggle
 * group and a selection callback, and shows the nation flag. The callback fires whenever the
 * toggle turns on.
 */
using UnityEngine;
using UnityEngine.UI;

public class SummaryPlayerButton : MonoBehaviour
{
    public Toggle toggle;
    public RawImage flag;

    private Player pPlayer;
    private bool pInitialized;
    private CommonDelegates.PlayerDelegate onSelectedCallback;


    public void init(Player player, ToggleGroup toggleGroup, bool isOn, CommonDelegates.PlayerDelegate playerDelegate)
    {
        // Later init calls are ignored, so listeners are never added twice.
        if (player == null || pInitialized)
            return;

        pPlayer = player;
        onSelectedCallback = playerDelegate;
        // Renames the GameObject to the player's display name.
        name = player.DisplayName;

        if (toggle != null)
        {
            toggle.group = toggleGroup;
            toggle.isOn = isOn;
            toggle.onValueChanged.AddListener(onValueChanged);
        }

        if(flag != null)
        {
            string flagPath = GM.currentScenario.pathToScenarioGraphx(pPlayer?.nationSide?.flag);
            Texture2D flagT = MonoSingleton<AssetManager>.Instance.loadTexture(flagPath);
            if (flagT != null)
                flag.texture = flagT;

            // The flag image is hidden when no texture loads.
            flag.gameObject.SetActive(flagT != null);
        }

        pInitialized = true;
    }

    public void select()
    {
        // Turning the toggle on goes through onValueChanged, which invokes the callback if the
        // value actually changed.
        toggle.isOn = true;
    }

    public void onValueChanged(bool value)
    {
        // Only selection is reported; a toggle switched off by its group is ignored.
        if (value)
        {
            onSelectedCallback?.Invoke(pPlayer);
        }
    }
}
