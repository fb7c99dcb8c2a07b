/*
 * Shows a key-entry panel at startup unless Steam is initialized, the app runs on iPhone, or a
 * stored key validates. Accepting a valid key saves it to PlayerPrefs, hides the panel and unlocks
 * the main menu's scenarios, while cancelling quits the application.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// Enables the activation key part as long a valid key is not entered.
/// </summary>
public class Guards : MonoBehaviour
{
    public InputField keyField;
    public MainMenu mainMenu;
    public CanvasGroup canvasGroup;

    protected void Start()
    {
        bool valid = false;

        // no key validation if playing on steam or iOS

        if (SteamWrapper.IsSteamInitialized || valid || Application.platform == RuntimePlatform.IPhonePlayer)
        {
            show(false);
            return;
        }

        // Guardian is configured before any key check in this method.
        Guardian.Init(UIM.theme.guardianKeys);
        Guardian.Spacing = SharedData.guardianSpacing;

        string validKey = PlayerPrefs.GetString(SharedData.guardianPrefK);
        // An empty stored key shows the panel without calling the validator.
        if (validKey == string.Empty || !Guardian.ValidateKey(validKey, (int)SharedData.guardianCheckK, UIM.theme.guardianKeys[(int)SharedData.guardianCheckK]))
        {
            show();
            return;
        }

        show(false);
    }

    public void onOk()
    {
        if (keyField == null)
            return;

        if (Guardian.ValidateKey(keyField.text, (int)SharedData.guardianCheckK, UIM.theme.guardianKeys[(int)SharedData.guardianCheckK]))
        {
            // Saving the key lets the next Start validate it and keep the panel hidden.
            PlayerPrefs.SetString(SharedData.guardianPrefK, keyField.text);
            show(false);
            mainMenu.unlockScenarios();
        }
        else
        {
            Debug.Log("Invalid Key " + keyField.text);
        }
    }

    public void onCancel()
    {
        Application.Quit();
    }

    // activate / show this component  ...
    protected void show(bool state = true)
    {
        gameObject.SetActive(state);
        // keyField is selected even when hiding, so it must be assigned.
        EventSystem.current.SetSelectedGameObject(keyField.gameObject);

        if (canvasGroup != null)
            canvasGroup.alpha = state ? 1 : 0;
    }
}
