/*
 * Fills the main-menu profile text with the Steam persona name through a localized format string,
 * or deactivates this object when Steam is not initialized. Nothing happens if the text reference
 * is unassigned.
 */
using UnityEngine;
using UnityEngine.UI;

public class WelcomeMesage : MonoBehaviour {
  public Text mainMenuProfileMsg;

  // ----------------------------------------------------------------------
  //
  void Start () {
    if (mainMenuProfileMsg != null) {
      if (SteamWrapper.IsSteamInitialized) {
        mainMenuProfileMsg.text = string.Format(L.str("MainMenu_ProvisionalProfileName"), Steamworks.SteamFriends.GetPersonaName());
      } else {
        gameObject.SetActive(false);
      }
    }
  }
}
