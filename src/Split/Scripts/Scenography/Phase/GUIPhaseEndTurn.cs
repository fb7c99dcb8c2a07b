/*
 * Runs the end-of-turn screen. On start it refreshes the HUD, then either lists the end-game
 * victory-point gains of regions, structures and surviving units grouped by nation side, or goes
 * straight to the victory check. From the gains panel, the continue button clears its entries and
 * calls displayVictoryConditions. That method then does one of three things: it fills the same
 * results root with winning, draw and losing entries, it offers the play-by-email send-save
 * button, or it shows the next-phase button and closes the scene a frame later. The phase is read
 * from GM.currentPhase in AwakeGui, so the current phase must be a PhaseEndTurn before start runs.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GUIPhaseEndTurn : GUIScene
{

	[SerializeField]
	private GameObject resultsWindowRoot;
	[SerializeField]
	private Text resultsWindowTitle;
	[SerializeField]
	private StandardTextButton resultWindowContinueButton;
	[SerializeField]
	private GameObject showScoreButton;
	[SerializeField]
	private GlowButton sendSaveButton;

	/// <summary>
	/// The current phase cast to PhaseEndTurn; the cast gives null for any other phase type, which
	/// AwakeGui asserts against.
	/// </summary>
	private PhaseEndTurn phase;

	public override void AwakeGui()
	{
		isPhaseScene = true;
		base.AwakeGui();
		phase = GM.currentPhase as PhaseEndTurn;
		ASSERT.NOTNULL(phase);
	}

	protected override void start()
	{
		base.start();
		GM.gameScene.hud.updateHUDPlayerInfos();
		GSM.hud.updateStackViewer();

		GameSceneManager gc = GM.gameScene;
		gc.guiCards.shakeRecentlyActiveCards(null);
		// Decides between the gains panel and the victory check, and with it whether the
		// next-phase button is shown now or later.
		displayEndGameVP();

		if (sendSaveButton != null)
		{
			// Only set when the button is assigned; the button itself stays hidden until
			// displayVictoryConditions activates it for an email hand-over.
			sendSaveButton.setGlowColors(SharedData.nextPhaseButtonPartialColor, SharedData.nextPhaseButtonFullColor);
		}
	}

	public void displayEndGameVP()
	{
		// The gains panel appears only when at least one of the three gain collections has
		// entries; the next-phase button stays hidden until the player continues through
		// continueToOutcomeWindow.
		if (phase != null && 
			(!DictionaryUtil.isNullOrEmpty(phase.endGameRegionGains) || 
				!DictionaryUtil.isNullOrEmpty(phase.endGameStructureGains) || 
				!ListUtil.isNullOrEmpty(phase.endGameValuableUnits)))
		{
			GM.gameScene.showNextPhaseButton(false);
			showEndGameVP();
		}
		else
		{
			displayVictoryConditions();
		}
	}

	public void displayVictoryConditions()
	{
		ScenarioController sc = GM.sc;
		// The outcome window opens in two cases: an email match whose scenario already has an
		// outcome, or new losing conditions or any winning conditions when the current player is
		// the last one. Otherwise play passes to the next player.
		if ((GM.currentScenario.match.type == MatchType.Email &&
		     GM.currentScenario.outcomeType != GameOutcomeType.None)
		    || ((sc.HasNewLoosingConditions || !ListUtil.isNullOrEmpty(sc.Current.winningConditions)) &&
				sc.currentPlayerIsLast()))
		{
			showOutcomeWindow();
			GM.gameScene.showNextPhaseButton(false);
		}
		else
		{
			// In an email match where the next player is an email player, the send-save button
			// replaces the next-phase button and the scene stays open.
			Player next = sc.nextPlayer(true);
			if (GM.currentScenario.match.type == MatchType.Email && sc.isEmailPlayer(next))
			{
				if (sendSaveButton != null)
				{
					sendSaveButton.gameObject.SetActive(true);
				}

				GM.gameScene.showNextPhaseButton(false);
			}
			else
			{
				GM.gameScene.showNextPhaseButton(true);
				StartCoroutine(closeScene());
			}
		}
	}

	private void showEndGameVP()
	{
		var regions = GM.sc.Regions;
		var structures = GM.sc.Structures;
		var players = GM.sc.Players;
		var sides = GM.sc.NationSides;
		var map = GM.gameScene.map;

		// Builds one multi-line text per nation side id. A newline goes in front of a line only
		// when the side already has text, so a side with gains of +2 and -1 gets two lines and no
		// trailing newline.
		Dictionary<System.Guid, string> endGameVPDescriptionPerSide = new Dictionary<System.Guid, string>();

		if (showScoreButton != null)
		{
			showScoreButton.gameObject.SetActive(false);
		}

		if (resultWindowContinueButton != null)
		{
			// Replaces any earlier listener so the button only leads on to
			// continueToOutcomeWindow.
			resultWindowContinueButton.onClick.RemoveAllListeners();
			resultWindowContinueButton.onClick.AddListener(continueToOutcomeWindow);
			resultWindowContinueButton.SetText(L.str("EndTurnPanel_Results"));
		}

		//regions
		if (phase.endGameRegionGains != null)
		{
			foreach (var regionId in phase.endGameRegionGains.Keys)
			{
				int gain = phase.endGameRegionGains[regionId];
				// Zero gains are skipped, and so is a region that is missing from the scenario or
				// has no view on the map.
				if (gain != 0)
				{
					Region region = regions[regionId];
					if(region == null)
                    {
						continue;
					}

					System.Guid nationSideId = region.nationSide.id;
					RegionView view = map.viewFor(region);
					if(view == null)
                    {
						continue;
                    }
					// Tints the region in its owning side's colour to mark it on the map.
					view.setColor(region.nationSide.sideColor, false);
					if(!endGameVPDescriptionPerSide.ContainsKey(nationSideId))
                    {
						endGameVPDescriptionPerSide[nationSideId] = "";
					}
					string dsp = "";
					if (endGameVPDescriptionPerSide[nationSideId] != "")
					{
						dsp += "\n";
					}
					// Positive gains get an explicit plus sign, so 3 becomes "+3" and -2 stays
					// "-2"; the green or red colour chosen later depends on this sign.
					string prefix = gain > 0 ? "+" + gain.ToString() : gain.ToString();
					dsp += string.Format("{0} : {1}", L.str(region.name), string.Format(L.str("EndTurnPanel_nVP"), prefix));
					endGameVPDescriptionPerSide[nationSideId] = endGameVPDescriptionPerSide[nationSideId] + dsp;
				}
			}
		}

		//structures
		if (phase.endGameStructureGains != null)
		{
			foreach (var structureId in phase.endGameStructureGains.Keys)
			{
				int gain = phase.endGameStructureGains[structureId];
				if (gain != 0)
				{
					Structure structure = structures[structureId];
					if (structure == null)
					{
						continue;
					}
					
					// The highlight colour comes from the structure's own nation side, while the
					// text line is grouped under the side that holds the region containing the
					// structure.
					var structureNationSide = GM.sc.NationSides[structure.Nation];
					if(structureNationSide == null)
                    {
						continue;
                    }

					Region region = regions.withStructure(structure);
					if(region == null)
                    {
						continue;
                    }

					RegionView view = map.viewFor(region);
					if(view == null)
                    {
						continue;
                    }

					RegionAnchorStructureView structureView = view.structureView();
					if(structureView == null)
                    {
						continue;
                    }

					structureView.setSelected(true);
					structureView.setSelectionColor(structureNationSide.sideColor);

					System.Guid nationSideId = region.nationSide.id;
					if (!endGameVPDescriptionPerSide.ContainsKey(nationSideId))
					{
						endGameVPDescriptionPerSide[nationSideId] = "";
					}
					string dsp = "";
					if (endGameVPDescriptionPerSide[nationSideId] != "")
					{
						dsp += "\n";
					}
					string prefix = gain > 0 ? "+" + gain.ToString() : gain.ToString();
					dsp += string.Format("{0} : {1}", L.str(structure.name), string.Format(L.str("EndTurnPanel_nVP"), prefix ));
					endGameVPDescriptionPerSide[nationSideId] = endGameVPDescriptionPerSide[nationSideId] + dsp;
				}
			}
		}

		//units
		if (phase.endGameValuableUnits != null)
		{
			int gain = 0;
			for (int i = 0; i < phase.endGameValuableUnits.Count; i++)
			{
				Unit unit = phase.endGameValuableUnits[i];
				// Only units with a non-zero survival gain are listed, under the side that
				// GM.nationSides returns for the unit.
				if (unit != null && unit.OnSurvivalVpGain != 0)
				{
					gain = unit.OnSurvivalVpGain;
					NationSide unitNation = GM.nationSides[unit];
					if (unitNation == null)
					{
						continue;
					}
					System.Guid nationSideId = unitNation.id;
					if (!endGameVPDescriptionPerSide.ContainsKey(nationSideId))
					{
						endGameVPDescriptionPerSide[nationSideId] = "";
					}

					string dsp = "";
					if (endGameVPDescriptionPerSide[nationSideId] != "")
					{
						dsp += "\n";
					}
					string prefix = gain > 0 ? "+" + gain.ToString() : gain.ToString();
					dsp += string.Format("{0} : {1}", L.str(unit.name), string.Format(L.str("EndTurnPanel_nVP"), prefix));
					endGameVPDescriptionPerSide[nationSideId] = endGameVPDescriptionPerSide[nationSideId] + dsp;
				}
			}
		}


		//GUI: create panel for results of this turn
		foreach (System.Guid sideId in endGameVPDescriptionPerSide.Keys)
		{
			// Sides without a matching NationSide or player get no entry in the panel.
			NationSide side = sides[sideId];
			if (side == null)
			{
				continue;
			}

			Player player = players.with(side);
			if(player == null)
            {
				continue;
            }
			

			// If the entry prefab or its SideOutcomeEntry component can't be loaded, the whole
			// method returns, so the title is not set and showWindow is not called.
			GameObject prefab = AssetManager.Instance.loadPrefab(PathGameData.PrefabsSideVictoryEntry);
			if (prefab == null)
			{
				return;
			}
			SideOutcomeEntry res = prefab.GetComponent<SideOutcomeEntry>();
			if (res == null)
			{
				return;
			}

			res.setSideName(string.Format(L.str("EndTurnPanel_SideControls"), L.str(side.DisplayName)));
			res.setSideNameColor(Color.white);
			// A side's text is green if any of its lines carries a plus sign, meaning at least one
			// positive gain, and red when all its gains are negative.
			if(endGameVPDescriptionPerSide[sideId].Contains("+"))
            {
				res.setDescriptionColor(Color.green);
			}
            else
            {
				res.setDescriptionColor(Color.red);
			}

			res.setDescription(endGameVPDescriptionPerSide[sideId]);
			res.setFlag(side.flag);	

			res.transform.SetParent(resultsWindowRoot.transform, false);
		}

		if(resultsWindowTitle != null)
        {
			resultsWindowTitle.text = L.str("EndTurnPanel_EndGameVPTitle");
		}

		showWindow();
	}

	public void continueToOutcomeWindow()
	{
		// Clears the gains entries so that any outcome entries displayVictoryConditions adds start
		// from an empty root.
		foreach (Transform child in resultsWindowRoot.transform)
		{
			Destroy(child.gameObject);
		}

		displayVictoryConditions();
	}

	private void showOutcomeWindow()
	{
		if (resultsWindowRoot == null)
		{
			return;
		}

		ScenarioController sc = GM.sc;

		//displays victory status for this turn
		List<VictoryCondition> losingCtn = sc.Current.loosingConditions;
		List<VictoryCondition> winningCnd = sc.Current.winningConditions;

		if (resultsWindowTitle != null)
		{
			resultsWindowTitle.text = string.Format(L.str("EndTurnPanel_Title"), GM.currentScenario.currentTurn);
		}

		ScenarioModel scenario = GM.currentScenario;
		if (resultWindowContinueButton != null)
		{
			// On or after the last turn the continue button is hidden, though its listener and
			// text are still replaced.
			if (scenario.currentTurn >= scenario.lastTurn)
			{
				resultWindowContinueButton.gameObject.SetActive(false);
			}
			resultWindowContinueButton.onClick.RemoveAllListeners();
			resultWindowContinueButton.onClick.AddListener(onNextPhase);
			resultWindowContinueButton.SetText(L.str("EndTurnPanel_ContinueGame"));
		}

		// The score button shows only when the scenario has an outcome.
		showScoreButton.SetActive(sc.Current.outcomeType != GameOutcomeType.None);

		// Special case for WonLastSurvivor
		if (sc.Current.outcomeType == GameOutcomeType.WonLastSurvivor)
		{
			// A last-survivor entry is only added when exactly one player is not losing. With any
			// other count, the method returns before the condition entries are added and before
			// showWindow.
			Player[] survivors = sc.Players.notLoosingPlayers;
			Player survivor = null;
			if (survivors.Length == 1)
			{
				survivor = survivors[0];
			}
			else
			{
				return;
			}

			NationSide side = survivor.nationSide;

			GameObject prefab = AssetManager.Instance.loadPrefab(PathGameData.PrefabsSideVictoryEntry);
			if (prefab == null)
			{
				return;
			}

			SideOutcomeEntry res = prefab.GetComponent<SideOutcomeEntry>();
			if (res == null)
			{
				return;
			}

			res.setSideName(L.str(survivor.DisplayName));
			res.setDescription("VictoryCondition_WonLastSurvivor");
			res.setFlag(side.flag);

			res.transform.SetParent(resultsWindowRoot.transform, false);
		}

		if (winningCnd != null)
		{
			// A draw uses the draw entry prefab for every winning condition, and any other outcome
			// uses the victory prefab; each side of each condition gets its own entry.
			string prefabArchetype = sc.Current.outcomeType == GameOutcomeType.Draw ? 
				PathGameData.PrefabsSideDrawEntry : PathGameData.PrefabsSideVictoryEntry;

			for (int i = 0; i < winningCnd.Count; i++)
			{
				VictoryCondition vc = winningCnd[i];
				List<NationSide> scSides = vc.sides;
				if (ListUtil.isNotEmpty(scSides))
				{
					foreach (NationSide scSide in scSides)
					{
						AddSideToWindow(sc, vc, scSide, prefabArchetype);
					}
				}
			}
		}

		if (losingCtn != null)
		{
			for (int i = 0; i < losingCtn.Count; i++)
			{
				VictoryCondition vc = losingCtn[i];
				// Only losing conditions met on the current turn are listed, so losses from
				// earlier turns are not repeated.
				if (vc.turnMet != GM.currentScenario.currentTurn)
				{
					continue;
				}

				foreach (NationSide side in vc.sides)
				{
					AddSideToWindow(sc, vc, side, PathGameData.PrefabsSideLossEntry);
				}

			}
		}

		showWindow();
	}

	private void AddSideToWindow(ScenarioController sc, VictoryCondition vc, NationSide side, string prefabPath)
	{
		// The entry is named after the player found for the side and takes the condition's
		// description as its text.
		Player player = sc.Players.with(side);

		GameObject prefab = AssetManager.Instance.loadPrefab(prefabPath);
		if (prefab == null)
		{
			return;
		}

		SideOutcomeEntry res = prefab.GetComponent<SideOutcomeEntry>();
		if (res == null)
		{
			return;
		}

		res.setSideName(L.str(player.DisplayName));
		res.setDescription(vc.description);
		res.setFlag(side.flag);

		res.transform.SetParent(resultsWindowRoot.transform, false);
	}

	public override void showWindow()
	{
		// The window object is activated before the base showWindow runs, and map interaction is
		// changed only after both.
		window.SetActive(true);
		base.showWindow();
		GM.gameScene.map.setUserInteractions(false, true);
	}

	public void showEndGameScreen()
	{
		// Pushes the end-game scene and hides the HUD only when the scenario has an outcome;
		// otherwise nothing happens.
		if (GM.sc.Current.outcomeType != GameOutcomeType.None)
		{
			GlobalManager.Instance.sceneLoader.pushScene(SharedData.sceneNameGUIEndGame, true, true);
			GM.gameScene.hud.show(false);
		}
	}

	/*
	 * Events
	 */

	public void onSendSaveButtonPressed()
	{
		// The phase is advanced before the save is sent. The game-ended event and the return to
		// the main menu follow, so this email turn ends the local session.
		GM.phases.advanceToNextPhase();
		GlobalManager.Instance.sendPBEMSave(false);
		GlobalManager.Instance.gameEndedEvent();
		GlobalManager.Instance.backToMainMenu();
	}

	/*
	 * Private Methods
	 */

	private IEnumerator closeScene()
	{
		// Waits one frame before closing the scene.
		yield return 0;
		close();
	}
}
