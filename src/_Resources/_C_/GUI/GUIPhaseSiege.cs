/*
 * Drives the siege panel for the current PhaseSiege. start loads the phase, both players, flags,
 * units, bonuses and the surrender level. After the window's scale-in, initCards runs a callback
 * chain: attacker cards, then defender cards, then the siege round. initSiegeRound either fails
 * the siege, succeeds it, or enables the dice. The dice result goes to the phase and then to the
 * success or failure UI, and both set siegeOver and reveal the next-phase button. That button's
 * handler, onSiegeOver, resolves captures and hands over to the card GUI before the phase
 * advances.
 */
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine;

public class GUIPhaseSiege : GUIScene 
{
	public RawImage structureFlag;
	public RawImage attackerFlag;
	public RawImage structureView;
	public Text title;
	public Text siegeSurrenderLevelLabel;
	public Text siegeSurrenderLevel;
	public Text siegeBaseSurrenderLevel;
	public Text siegeModifiersTotal;
	public Text siegeResult;
	public RectTransform structureUnitsRoot;
	public UnitStackContainerView attackerCombatUnits;
	public UnitStackContainerView attackerSupportUnits;
    public GUISiegeBonusList bonusList;
    public GUIBattleDiceButton diceButton;
	public GUISiegeRoundTitle roundTitle;
	public RectTransform attackerCardsRoot;
	public RectTransform defenderCardsRoot;
	public GUIUnitCaptureWindow captureWindow;
	public AudioClip onSuccessClip;
	public AudioClip onFailureClip;

    protected PhaseSiege            phase;
	protected int					diceModificator;
	protected Player				attackerPlayer;
	protected Player				defenderPlayer;
	/// <summary>
	/// Set by both result methods. It gates initSiegeRound, onSiegeOver and onNextPhaseLocal
	/// against early or repeated calls.
	/// </summary>
	protected bool				    siegeOver;
    /// <summary>
    /// Used as the delay before the AI's automatic dice roll and passed on to the dice launch.
    /// </summary>
    protected const float			waitLaunchDiceDuration = 0.5f;
	
	public override void AwakeGui()
	{
		// Set before the base call so start reports this panel as a phase scene.
		isPhaseScene = true;
		base.AwakeGui();
	}
	
	protected override void start ()
	{
		base.start ();
		if (window != null) 
		{
			window.transform.localScale = Vector3.zero;
			// Card play begins only once the scale-in completes, through initCards.
			window.transform.DOScale (Vector3.one, 0.4f).SetEase (Ease.InCubic).OnComplete (initCards);
		}
		
		siegeOver  = false;
        
        if (nextPhaseButton != null)
		{
			nextPhaseButton.gameObject.SetActive(false);
			// This replaces the onNextPhase binding made in AwakeGui, so the button resolves
			// captures first. It stays hidden until a result is shown.
			nextPhaseButton.onClick = onSiegeOver;
		}

        phase		   = (PhaseSiege)GM.currentPhase;
		attackerPlayer = GM.currentPlayer;
        // The defender is the player whose nation owns the besieged structure.
        defenderPlayer = GM.sc.Players.with(phase.Siege.structure.Nation);

        if (structureView != null)
		{
			structureView.texture = MonoSingleton<AssetManager>.Instance.loadTexture (GM.currentScenario.pathToStructuresGraphx (phase.Siege.structure.Stamp), false, true, false, true, false);
		}

		if (siegeSurrenderLevelLabel != null)
		{
			siegeSurrenderLevelLabel.text = L.str ("SiegePanel_SurrenderLevel");
		}

		if (structureFlag != null)
        {
            if (phase.Siege.structure.Nation != null)
            {
                structureFlag.texture = MonoSingleton<AssetManager>.Instance.loadTexture (GM.currentScenario.pathToNationsGraphx (phase.Siege.structure.Nation.flagTexture), false, true, false, true, false);
            }
            else
            {
                structureFlag.gameObject.SetActive(false);
            }
		}

		if (attackerFlag != null && attackerPlayer.nationSide != null)
		{
			attackerFlag.texture = MonoSingleton<AssetManager>.Instance.loadTexture (GM.currentScenario.pathToScenarioGraphx (attackerPlayer.nationSide.flag), false, true, false, true, false);
		}

	    if (attackerCombatUnits != null)
	    {
		    // At most the first two siege leaders are added, ahead of the attacker's combat units.
		    attackerCombatUnits.AddStack(phase.Siege.attackerSiegeLeaders.firstUnits(2), true);
			attackerCombatUnits.AddStack(phase.Siege.attackerCombatUnits);
        }

		if (attackerSupportUnits != null)
		{
			attackerSupportUnits.AddStack(phase.Siege.attackerSupportUnits);
		}

		if (title != null) title.text = string.Format(L.str ("SiegePanel_Title"), L.str(phase.Siege.structure.name));

		// Both players' playable cards are refreshed so hasPlayableCards is current for the dice
		// check below and for initCards.
		GM.cards.updatePlayableCards (attackerPlayer, GM.sc, null, GamePhaseType.Siege);
		GM.cards.updatePlayableCards (defenderPlayer, GM.sc, null, GamePhaseType.Siege);
		initStructureUnits ();

        updateBonus();
        updateSurrenderLevel ();

		if (diceButton != null)
		{
			diceButton.setNextPhase();

			// The dice stay disabled while either side may still play cards; initSiegeRound
			// enables them later.
			if (attackerPlayer.hasPlayableCards || defenderPlayer.hasPlayableCards)
			{
				diceButton.setEnabled(false);
			}
		}
	}

	void initCards ()
	{
		GSM.guiCards.configureForSiege (attackerPlayer, defenderPlayer, attackerCardsRoot, defenderCardsRoot, onCardPlayed);
		if (attackerPlayer.hasPlayableCards)
		{
			initAttackerCardPlay ();
		}
		else
		{
			if (defenderPlayer.hasPlayableCards)
			{
				initDefenderCardPlay ();
			}
			else
			{
				initSiegeRound ();
			}
		}
	}

	void initStructureUnits ()
	{
		UnitStack s = phase.Siege.defenderCombatUnits;
		
		if (s != null)
		{
			if (phase.Siege.defenders != null)
			{
				// The defenders' leader is added to the defender combat stack before the stack is
				// displayed.
				s.addUnit(phase.Siege.defenders.leader(false, false, true));
			}

			GUIUnitStack.create(s, structureUnitsRoot).setInteractable(false);
		}
		s = null;
	}

	void initAttackerCardPlay ()
	{
		if (attackerPlayer.hasPlayableCards)
		{
			roundTitle.onComplete = onAttackerCardsTitleClicked;
			roundTitle.showRoundPhase(L.str ("SiegePhase_BesiegerCards"), "");
		}
		else
		{
			initDefenderCardPlay ();
		}
	}

	void onAttackerCardsTitleClicked ()
	{
		GM.gameScene.guiCards.playSiegeCards (BattleRole.Attacker, attackerCardsRoot, initDefenderCardPlay);
	}

	protected void initDefenderCardPlay ()
	{
		// The defender's playable cards are recomputed here because this step runs after the
		// attacker's card play.
		GM.cards.updatePlayableCards (defenderPlayer, GM.sc, null, GamePhaseType.Siege);
		if (defenderPlayer.hasPlayableCards)
		{
			roundTitle.onComplete = onDefenderCardsTitleClicked;
			roundTitle.showRoundPhase(L.str ("SiegePhase_BesiegedCards"), "");
		}
		else
		{
			initSiegeRound ();
		}
	}

	public void onDefenderCardsTitleClicked()
	{
		GM.gameScene.guiCards.playSiegeCards(BattleRole.Defender, defenderCardsRoot, initSiegeRound);
	}

	protected void initSiegeRound()
	{
		// A finished siege or a missing round title stops the round from starting.
		if ((siegeOver) || roundTitle == null) return;

        ModificatorList mods = phase.Siege.structure.GetModifiers().withEffect(ModificatorEffectType.StructureNoSiege);
		// The loop walks a copy so that removing from mods does not shift the indices being read.
		// A modifier with reference ids survives only if one id maps to the current player's
		// nation side. For example, ids [3, 5] with the current side at 5 keep it. Modifiers
		// without ids are always kept.
		ModificatorList modsLocal = new ModificatorList(mods);

		for (int i = 0; i < modsLocal.count; ++i)
		{
			Modificator m = modsLocal[i];
			if (!ListUtil.isNullOrEmpty(m.refIds))
			{
				bool keepMod = false;
				for (int j = 0; j < m.refIds.Count; ++j)
				{
					NationSide ns = GM.nationSides[m.refIds[j]];
					if (ns != null && ns == GM.players.current.nationSide)
					{
                        keepMod = true;
                        break;
                    }
				}

				if (!keepMod)
				{
                    mods.remove(m);
                }
			}
		}

		// the structure cannot be sieged
		if (phase.Siege.surrenderValue < 0 || !Util.isNullOrEmpty(mods))
		{
			// A negative surrender value or any remaining no-siege modifier fails the siege
			// without a dice roll.
			phase.setSiegeFailed();
			setUISiegeFailed();

			// handle the change of color in the the cards involved in this state
			if (!Util.isNullOrEmpty(mods))
			{
				for (int i = 0; i < mods.count; ++i)
				{
					// Cards whose effects produced a blocking modifier are marked recently active
					// and then shaken to show why the siege failed.
					Card c = GM.cards.cardWithEffect(mods[i].originObject as GameEventEffect);
					if (c != null)
					{
						GM.cards.addToRecentlyActive(c);
					}
				}
				GM.gameScene.guiCards.shakeRecentlyActiveCards(null);
			}
		}
		// the structure was sucessfully sieged
		else if (phase.Siege.surrenderValue >= GM.sc.DiceMaxValue)
		{
			// A surrender value at or above the scenario's maximum dice value wins without
			// rolling; for example, 6 against a maximum of 6.
			phase.setSiegeSucceeded();
			setUISiegeSucceeded();
		}
		else if (diceButton != null)
		{
			diceButton.onLaunchTerminated = onDiceLaunchTerminated;
			diceButton.setEnabled(true);

			// the user must play the dice himself
			if(!GM.currentPlayer.isComputer)
			{ 
				diceButton.glow (true);
			}
			// the dice is automatically launched for the AI
			else
			{
				// Invoke looks the method up by name, so launchDice must keep that name.
				Invoke("launchDice", waitLaunchDiceDuration);
			}
		}
	}

	public void launchDice ()
	{
		if (diceButton != null) 
		{
			diceButton.launchDice (waitLaunchDiceDuration);
		}
	}
	
	// update the bonus and set the UI
	private void updateBonus ()
	{
		if (bonusList == null) return;

		phase.Siege.updateBonus();
		bonusList.setBonusList(phase.Siege.GetModifiers());
	}

	protected void updateSurrenderLevel ()
	{
		// The colours compare the current surrender value with this base. With a base of 3, a
		// value of 4 is green, 2 is red and 3 is white.
		int baseSurrenderLevel  = GM.structures.fortificationLevel (phase.Siege.structure);

		if (siegeSurrenderLevel != null)
		{
            siegeSurrenderLevel.text = phase.Siege.surrenderValue.ToString ();
            if (phase.Siege.surrenderValue > baseSurrenderLevel)
            {
                siegeSurrenderLevel.color = Color.green;
            }
            else if (phase.Siege.surrenderValue < baseSurrenderLevel)
            {
                siegeSurrenderLevel.color = Color.red;
            }
            else
            {
                siegeSurrenderLevel.color = Color.white;
            }
		}

		if (siegeBaseSurrenderLevel != null)
		{
			siegeBaseSurrenderLevel.text = string.Format (L.str ("SiegePanel_SurrenderLevelBase"), baseSurrenderLevel);
		}

		if (siegeModifiersTotal != null)
		{
			string str;
			if (phase.Siege.totalSurrenderModificators > 0)
			{
				// A positive total gets an explicit plus sign, such as "+2"; ToString already
				// gives a negative one its minus, such as "-2".
				str = string.Format ("+{0}", phase.Siege.totalSurrenderModificators);
				siegeModifiersTotal.color = Color.green;
			}
			else if (phase.Siege.totalSurrenderModificators < 0)
			{
				str = phase.Siege.totalSurrenderModificators.ToString ();
				siegeModifiersTotal.color = Color.red;
			}
			else
			{
				str = "0";
				siegeModifiersTotal.color = Color.white;
			}
			
			siegeModifiersTotal.text = string.Format (L.str ("SiegePanel_SurrenderLevelModifiers"), str);
		}
	}

    protected void onDiceLaunchTerminated ()
	{
		// the dice button is not reset yet when this function is invoked so test the current value
		if (diceButton != null)
		{
			diceButton.setEnabled (false);
            // The result must reach the phase before attackerWon is read below.
            phase.setDiceResult(diceButton.diceResult());
		}
        
        if (phase.attackerWon)
        {
            setUISiegeSucceeded();
        }
        else
        {
            setUISiegeFailed();
		}
	}

	protected void beginNewRound ()
	{
		if (diceButton != null)
		{
			diceButton.glow (true);
		}
	}

	protected void terminateSiege ()
	{
		// On an attacker win, the siege state on the region is cleared; a failed siege leaves it
		// in place.
		if (phase.attackerWon)
		{
            PhaseSiege.SetSiege(phase.Siege.region, false);
        }
	}

	public void onCardPlayed (Card c)
	{
        // Each played card can change modifiers, so bonuses are recomputed before the surrender
        // display that depends on them.
        updateBonus();
        updateSurrenderLevel ();
	}

	protected void setUISiegeSucceeded ()
	{
        siegeOver = true;

        phase.setSiegeSucceeded ();

        // Closing the result title runs terminateSiege.
        roundTitle.onComplete		= terminateSiege;
        roundTitle.showSiegeResult(L.str ("SiegeResult_Succeeded"), "", true);

		diceButton.setEnabled (false);
		diceButton.glow (false);
		if (siegeResult != null)
		{
			siegeResult.text = TextUtil.toColor (L.str ("SiegePanel_Success"), TextUtil.TextColorType.lime);
			siegeResult.gameObject.SetActive(true);
		}
		if (nextPhaseButton != null)
		{
			nextPhaseButton.gameObject.SetActive(true);
			nextPhaseButton.glow (true);
			nextPhaseButton.enable(true);
		}

		// The structure flag is reloaded from the structure's current nation after success.
		if (structureFlag != null && phase.Siege.structure.Nation != null)
		{
			structureFlag.texture = MonoSingleton<AssetManager>.Instance.loadTexture (GM.currentScenario.pathToNationsGraphx (phase.Siege.structure.Nation.flagTexture), false, true, false, true, false);
		}

        if (onSuccessClip != null)
        {
            SM.playFX(onSuccessClip);
        }
    }

    protected void setUISiegeFailed ()
    {
        siegeOver = true;

		roundTitle.onComplete = terminateSiege;
		roundTitle.showSiegeResult(L.str("SiegeResult_Failed"), "", false);

		diceButton.setEnabled (false);
		diceButton.glow (false);
		if (siegeResult != null)
		{
			siegeResult.text = TextUtil.toColor (L.str ("SiegePanel_Failed"), TextUtil.TextColorType.red);
			siegeResult.gameObject.SetActive(true);
		}

		if (nextPhaseButton != null)
		{
			nextPhaseButton.gameObject.SetActive(true);
			nextPhaseButton.glow (true);
			nextPhaseButton.enable(true);
		}

		if (attackerFlag != null && attackerPlayer.nationSide != null)
		{
			attackerFlag.texture = MonoSingleton<AssetManager>.Instance.loadTexture (GM.currentScenario.pathToScenarioGraphx (attackerPlayer.nationSide.flag), false, true, false, true, false);
		}

        if (onFailureClip != null)
        {
            SM.playFX(onFailureClip);
        }
    }

	public void onSiegeOver ()
	{
		// Clicks before a result is shown are ignored.
		if (!siegeOver) return; 

		if (phase.attackerWon)
		{
			StatisticSiege stats = phase.stats ();
			// If the capture step produces a captured-unit list, the capture window replaces the
			// siege window and continues with onNextPhaseLocal when done.
			PhaseSiege.captureUnits (GM.sc, stats, phase.Siege.defenders, true);
			
			if (stats.capturedUnits != null)
			{
				window.gameObject.SetActive (false);
				captureWindow.gameObject.SetActive (true);
				captureWindow.Init (stats.capturedUnits, stats.convertedUnits, onNextPhaseLocal);
			}
			else
			{
				onNextPhaseLocal ();
			}
		}
		else
		{
            // On failure the structure is notified that the siege goes on, and the phase then
            // advances.
            phase.Siege.structure.OnSiegeContinues();
			onNextPhaseLocal ();
		}
	}

	public void onNextPhaseLocal()
	{
		if (!siegeOver) return; 

		// The card GUI is told the siege is over, and its callback onNextPhase closes this panel
		// and advances the phase.
		GSM.guiCards.onSiegeOver(onNextPhase);
	}
}
