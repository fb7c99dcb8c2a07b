using UnityEngine;
using System.IO;
using PELSARAEngine;

/// <summary>
/// Disable this object to prevent the "Continue" button from being shown when the last saved game
/// doesn't exist or cannot be launched for this version of the game.
/// </summary>
public class ContinueButton : MonoBehaviour
{
    [SerializeField]
    protected MainMenu mainMenu = null;

    #region Behaviour methods

    /// <summary>
    /// Disable this object to prevent the "Continue" button from being shown when the last saved game
    /// doesn't exist or cannot be launched for this version of the game
    /// </summary>
    void Start()
    {
        const bool CONTINUE_BUTTON_ENABLED = true;
        const bool CONTINUE_BUTTON_DISABLED = false;

        bool enableButton = CONTINUE_BUTTON_DISABLED;

        // The && short-circuits, so the scenario lookup runs only after the save check passes.
        if (lastSaveCanBeLaunched() && GM.sc[GM.userProfile.lastScenario] != null)
        {
            enableButton = CONTINUE_BUTTON_ENABLED;
        }

        // The button starts out disabled, so any path that does not reach the assignment above
        // hides it.
        gameObject.SetActive(enableButton);

        if (enableButton)
        {
            // mainMenu is optional, and it is told only when the button stays visible.
            if (mainMenu != null)
            {
                mainMenu.OnContinueButtonAvailable();
            }
        }
    }

    #endregion

    /// <summary>
    /// Returns whether the last save done by the player is in a state that can enable the possibility
    /// to launch it.
    /// 
    /// The last save must exist.
    /// 
    /// The last save for game mode = <see cref="MatchType.Email"/> must :
    /// - have a player controller data file with the matchIdentifier data equal to the user mail.
    /// </summary>
    /// <returns></returns>
    protected bool lastSaveCanBeLaunched()
    {
        // This GameMatch is built only to resolve the save directory from the profile's last match
        // id, type and name.
        GameMatch gameMatch = new GameMatch(GM.userProfile.lastMatchId,System.Guid.Empty);
        gameMatch.type = GM.userProfile.lastMatchType;
        gameMatch.name = GM.userProfile.lastMatchName;

        string saveDir = PathGameData.PathToSaveDir(GM.userProfile.lastSave, gameMatch);
        if (!SystemUtil.dirExists(saveDir))
        {
            return false;
        }

        // A solo save needs nothing more than an existing save directory.
        if(GM.userProfile.lastMatchType == MatchType.Solo)
        {
            return true;
        }

        if(GM.userProfile.lastMatchType == MatchType.Email)
        {
            // Get player controller data from save.
            PlayerController playerController = new PlayerController();
            string filepath = SystemUtil.combinePath(saveDir, PathGameData.PlayersDataFileName);
            if(!DatabaseManager.load<PlayerController>(filepath, ref playerController))
            {
                // Could not load player data from save.
                return false;
            }
            // Get user email
            string userMail = GM.userProfile.userEmail;
            if(TextUtil.isNullOrEmpty(userMail))
            {
                // User email is null or empty
                return false;
            }
            // String == is an ordinal, case-sensitive match, so the stored identifier must equal
            // the profile email exactly.
            return (userMail == playerController.current.matchIdentifier);
        }

        // Mode is not SOLO or EMAIL
        return false;
    }
}
