/*
 * Main menu page: Awake shows the application name with the build version, and shows bug-report
 * instructions only while debugging. It forwards refreshes to the new-game button and, when
 * continuing becomes possible, selects the continue button in the inherited button group.
 */
using UnityEngine;
using UnityEngine.UI;

public class MainMenuMenu : PELVABEXMenu
{
	public MainMenuButton continueButton;
	public NewGameButton newGameButton;

	public Text versionNumber;

	public GameObject bugReportInstructions;

	protected override void Awake()
	{
		base.Awake();

		if(versionNumber != null)
		{
			versionNumber.text = UIM.theme.applicationName + " " + BuildInfo.dateVers;
		}

		if(bugReportInstructions != null)
		{
			bugReportInstructions.SetActive(MonoSingleton<GlobalManager>.Instance.isDebugging);
		}
	}

	public void updateNewGameButton()
	{
		if (newGameButton != null)
		{
			newGameButton.update();
		}
	}

	public void OnContinueButtonAvailable()
	{
		if(continueButton != null)
		{
			menuButtonGroup.SelectButton(continueButton);
		}
	}
}
