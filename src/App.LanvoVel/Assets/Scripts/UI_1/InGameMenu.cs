using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using DG.Tweening;
using PELSARAEngine;

/// <summary>
/// Keeps the open menus as a list used like a stack. The last entry is the visible one.
/// </summary>
public class InGameMenu : MonoBehaviour
{
    #region Inspector Fields

    /// <summary>
    /// The GUI submenu common.
    /// </summary>
    public GUISubMenuCommon subMenuCommon;

    /// <summary>
    /// The menu main.
    /// </summary>
    public PELVABEXMenu menuMain;

    /// <summary>
    /// The menu options.
    /// </summary>
    public PELVABEXMenu menuOptions;

    /// <summary>
    /// The menu load game.
    /// </summary>
    public PELVABEXMenu menuLoadGame;

    /// <summary>
    /// The menu save game.
    /// </summary>
    public PELVABEXMenu menuSaveGame;

    /// <summary>
    /// The menu tutorial videos.
    /// </summary>
    public PELVABEXMenu menuTutoVideos;

    /// <summary>
    /// The save button.
    /// </summary>
    public MainMenuButton saveButton;

    /// <summary>
    /// The click menu (effect).
    /// </summary>
    public AudioClip clickMenu;
    
    /// <summary>
    /// The back menu (effect).
    /// </summary>
    public AudioClip backMenu;

    /// <summary>
    /// The background image (theme).
    /// </summary>
    public RawImage background;
    #endregion

    #region Private Fields

    /// <summary>
    /// The list of currently open menus.
    /// </summary>
    protected List<PELVABEXMenu> pMenuList;
    #endregion

    #region Behaviour methods

    /// <summary>
    /// Initialize member variables.
    /// </summary>
    protected void Awake()
    {
        // The background is optional. When set, it shows the current scenario's loading screen
        // graphic.
        if (background != null)
        {
            background.texture = AM.LoadTexture(GM.currentScenario.pathToScenarioGraphx(GM.currentScenario.loadingScreen));
        }
    }

    /// <summary>
    /// Initialize the list of open menus.
    /// </summary>
    protected void Start()
    {
        // Init attributes.
        pMenuList = new List<PELVABEXMenu>();

        // Add main menu and init list.
        pMenuList.Add(menuMain);

        // changeMenu hides lastMenu first, so the list must not be empty. It starts as [menuMain,
        // menuMain].
        changeMenu(menuMain);

        if (saveButton != null)
        {
            // Saving is offered only while the current player is human.
            saveButton.Interactable = GM.currentPlayer.isHuman;
        }
    }

    /// <summary>
    /// Check for key pressure.
    /// </summary>
    void Update()
    {
        // Escape closes the whole menu scene through onClose, whichever submenu is open.
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            onClose();
        }
    }
    #endregion

    #region Menu buttons pointer events

    /// <summary>
    /// Callback for options menu selected via click.
    /// </summary>
    public void onOptionsMenu()
    {
        changeMenu(menuOptions);
    }

    /// <summary>
    /// Callback for load game menu selected via click.
    /// </summary>
    public void onLoadGameMenu()
    {
        changeMenu(menuLoadGame);
    }

    /// <summary>
    /// Callback for save game menu selected via click.
    /// </summary>
    public void onSaveGameMenu()
    {
        changeMenu(menuSaveGame);
    }

    /// <summary>
    /// Callback for exiting the game via click on 'Main Menu'.
    /// </summary>
    public void onShowMainMenuMenu()
    {
        AlertManager.Instance.alertConfirmAbandonGame(new SimpleMsBoxEvent(onOkAbandon), new SimpleMsBoxEvent(onCancelAbandon));
    }

    /// <summary>
    /// Callback for tuto videos menu selected via click.
    /// </summary>
    public void onTutoVideosMenu()
    {
        if (GlobalManager.Instance.videosTutoAvailable)
        {
            // Music stays muted while the video menu is open. onBackMenu unmutes it when that menu
            // is left.
            SoundManager.Instance.mute(AudioType.SOUND_MUSIC);

            changeMenu(menuTutoVideos);
        }
        else
        {
            // Without videos, the theme's tutorial URL is opened, or the shared default when the
            // theme has none.
            if (TextUtil.isNotEmpty(UIM.theme.tutoURL))
            {
                Application.OpenURL(UIM.theme.tutoURL);
            }
            else
            {
                Application.OpenURL(SharedData.defaultTutoURL);
            }
        }
    }

    /// <summary>
    /// Callback for scenario info selected via click.
    /// </summary>
    public void onScenarioInfo()
    {
        // The scenario is set before the scene push so the description scene can read it.
        GlobalManager.Instance.scenarioForDescription = GM.currentScenario;
        GlobalManager.Instance.sceneLoader.pushScene(SharedData.sceneNameGUIScenarioDescription, true, true);
    }

    /// <summary>
    /// Callback for back-to-previous-menu action 
    /// </summary>
    public void onCancel()
    {        
        // The open menu handles cancel before it is popped.
        lastMenu.onCancel();

        onBackMenu();
    }  

    /// <summary>
    /// Callback for validate menu selected via click.
    /// </summary>
    public void onValidate()
    {        
        lastMenu.onValidate();

        onBackMenu();
    }   

    /// <summary>
    /// Callback for confirm abandon selected via click.
    /// </summary>
    protected void onOkAbandon()
    {
        if(GM.currentPlayer.isHuman)
        {
            // Only a human player's game is autosaved, and this runs before the game-ended event
            // and the return to the main menu.
            GlobalManager.Instance.autoSave(true);
        }
        GlobalManager.Instance.gameEndedEvent();
        GlobalManager.Instance.backToMainMenu();
    }

    /// <summary>
    /// Callback for cancel abandon selected via click.
    /// </summary>
    protected void onCancelAbandon()
    {
        // Nothing.
    }

    /// <summary>
    /// Callback for back-to-previous-menu selected via click.
    /// </summary>    
    public void onBackMenu()
    { 
        // First hide last menu
        lastMenu.hide();

        // Checked before the pop, so lastMenu is still the menu being left.
        if(lastMenu==menuTutoVideos)
        {
            SoundManager.Instance.unmute(AudioType.SOUND_MUSIC);
        }

        // Replace last menu by previous one and show it
        pMenuList[pMenuList.Count-2].show();

        //remove last menu from the list
        pMenuList.Remove(pMenuList[pMenuList.Count-1]);

        // Needs at least two entries, or index Count-2 is out of range and throws.
        SoundManager.Instance.play(backMenu,AudioType.SOUND_UI);

        // After the removal, lastMenu is the menu just revealed. The common frame is hidden for
        // the main menu and retitled otherwise.
        if(lastMenu == menuMain)
        {
            subMenuCommon.hide();
        }
        else
        {
            subMenuCommon.SetTitle(lastMenu.titleLocalizationKey);
            subMenuCommon.SetBackground(lastMenu.background);
        }
    }
    #endregion

    #region private methods

    /// <summary>
    /// Change the current menu. Hide last menu then show a new one.
    /// </summary>
    /// <param name="newMenu"> The new menu.</param>
    protected void changeMenu(PELVABEXMenu newMenu)
    {        
        // Hide last menu.
        lastMenu.hide();

        // Going to menuMain leaves the common frame as it is. newMenu is added only after lastMenu
        // has hidden the previous menu.
        if(newMenu != menuMain )
        {
            subMenuCommon.SetTitle(newMenu.titleLocalizationKey);
            subMenuCommon.SetBackground(newMenu.background);
            subMenuCommon.show();
        }

        // Show new menu.
        newMenu.show();

        // Add next menu to the list.
        pMenuList.Add(newMenu);

        // The click sound plays on every change, including the initial one in Start.
        SoundManager.Instance.play(clickMenu, AudioType.SOUND_UI);
    }



    /// <summary>
    /// Gets the last menu.
    /// </summary>
    /// <returns>Last menu of the list.</returns>
    protected PELVABEXMenu lastMenu
    {
        get
        {
            // Throws on an empty list. Start adds an entry before the first use.
            return pMenuList[pMenuList.Count - 1];
        }
    }

    /// <summary>
    /// Show or Hide GUI element with fade animation.
    /// </summary>
    /// <param name="obj"> The Canvas component to show/hide.</param>
    /// <param name="show"> Show if true.</param>
    protected void show(CanvasGroup obj, bool show = true)
    {
        // A null group only logs a warning.
        if (obj == null)
        {
            Debugger.LogWarning("MainMenu : CanvasGroup object NULL.");
            return;
        }

        if(show == true)
        {
            obj.DOFade(1, SharedData.guiMainMenuMenuFadeInTime);
        }
        else
        {
            obj.DOFade(0, SharedData.guiMainMenuMenuFadeOutTime);
        }

        // Interactivity changes at once, while the alpha fades over time.
        obj.interactable    = show;
        obj.blocksRaycasts  = show;
    }

    /// <summary>
    /// Launch the game.
    /// </summary>
    protected void startGame()
    {
        GlobalManager.Instance.launchNewGame();
    }
    #endregion

    /// <summary>
    /// Callback for closing the menu via click.
    /// </summary>
    public void onClose()
    {
        // The resume event fires before the menu scene is popped.
        GlobalManager.Instance.gameResumedEvent();
        GlobalManager.Instance.sceneLoader.popScene();
    }

    /// <summary>
    /// Called when the user wants to quit the application.
    /// </summary>
    public void onQuitApp()
    {
        AlertManager.Instance.alertConfirmQuitGame(new SimpleMsBoxEvent(okQuitGameAlert), new SimpleMsBoxEvent(cancelQuitGameAlert));
    }

    /// <summary>
    /// Called when the user confirms he wants to quit the application.
    /// Calls Application.Quit().
    /// </summary>
    protected void okQuitGameAlert()
    {
        // Autosave, log closing and the end event all run before Quit.
        if(GM.currentPlayer.isHuman)
        {
            GlobalManager.Instance.autoSave(true);
        }
        // The random log is closed only when one exists.
        if(SharedData.randomLog != null)
        {
            SharedData.randomLog.closeLogFile();
        }
        GlobalManager.Instance.gameEndedEvent();
        // Application.Quit does nothing in the Unity editor.
        Application.Quit();
    }

    /// <summary>
    /// Called when the user cancels Application.Quit().
    /// </summary>
    protected void cancelQuitGameAlert()
    {
        // Nothing.
    }
}
