/*
 * Drives one battle of the current PhaseBattle through its phases and mirrors it on the HUD. start
 * takes the phase's BattleController and calls continueBattle, a loop that advances the battle
 * phase and handles each phase in turn. At Start it plays both sides' cards, shows a round and
 * returns to wait for the fight click, or for a timed automatic click. That click resolves every
 * shot, loss and panic, then re-enters the loop. Rout, pursuit and leader loss follow; Retreat
 * calls battleOver, whose pOver flag stops the loop and makes later clicks do nothing.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Root of the battle scene: shows the battle of PhaseBattle and resolves it round after round (fight button),
/// then the rout, pursuit and leader loss, and ends the phase.
/// </summary>
public class GUIBattle : GUIScene
{
	public GUIBattleHUD hud;
	public GUIBattleSettings settings;
	public GUIBattleDiceButton diceButton;
	public RectTransform playZoneRoot;
	public RectTransform attackerCardsRoot;
	public RectTransform defenderCardsRoot;

	protected PhaseBattle pPhase;
	protected BattleController pBattle;
	/// <summary>
	/// Seconds before showRound fires an automatic fight when neither side is human; float.MaxValue
	/// turns the automatic fight off. The value is 0 until SetPauseDuration is called.
	/// </summary>
	protected float pPauseDuration;
	/// <summary>
	/// Set only by battleOver; once true, continueBattle's loop stops and the fight and retreat
	/// handlers return at once.
	/// </summary>
	protected bool pOver;

	#region MonoBehaviour
	protected override void start()
	{
		isPhaseScene = true;
		base.start();

		pPhase = GM.currentPhase as PhaseBattle;
		pBattle = pPhase?.battleCtlr;
		// With no battle, the HUD is not set up and continueBattle never runs; the null checks in
		// onFightClicked and onRetreat then make clicks do nothing.
		if (pBattle == null)
			return;

		if (settings != null)
			settings.Init(this);

		if (hud != null)
		{
			hud.init(pBattle);
			hud.setSides(pBattle.Attacker.nationSide, pBattle.Defender.nationSide);
			hud.setTitle(L.str(pBattle.Region.name));
			hud.setGeoInfo(pBattle.GetMainAttackerConnection(), pBattle.Terrain);
		}

		// Stays hidden until battleOver shows it again.
		if (nextPhaseButton != null)
			nextPhaseButton.gameObject.SetActive(false);

		pPhase.revealHiddenUnits();
		GSM.guiCards.configureForBattle(pBattle, playZoneRoot, attackerCardsRoot, defenderCardsRoot, null);
		// Runs the first phases at once and returns when the first round waits for card play or
		// its fight click.
		continueBattle();
	}
	#endregion

	#region settings
	/// <summary>Pause between two rounds when no human has to click (float.MaxValue: wait for a click).</summary>
	public void SetPauseDuration(float duration)
	{
		// Negative values become 0, while float.MaxValue passes through unchanged and still means
		// "wait for a click".
		pPauseDuration = Mathf.Max(0f, duration);
	}
	#endregion

	#region user actions
	public void onFightClicked()
	{
		// Drops any automatic click still pending from showRound, so a human click and the timer
		// do not both start the fight.
		CancelInvoke("onFightClicked");
		// Ignored after battleOver or outside the Start phase, which is the phase a shown round
		// waits in.
		if (pBattle == null || pOver || pBattle.CurrentBattlePhase != BattlePhaseType.Start)
			return;

		if (hud != null)
		{
			hud.activateFightButton(false);
			hud.activateRetreatButton(BattleRole.Attacker, false);
			hud.activateRetreatButton(BattleRole.Defender, false);
		}

		pBattle.Log(string.Format("\n *** ROUND {0} *** \n", pBattle.CurrentRound?.type?.name));
		// The whole round (dice, losses, panics) is resolved here in one pass; continueBattle then
		// moves on to the next phase or round.
		resolveShots();
		continueBattle();
	}

	public void onRetreatAttackerClicked()
	{
		onRetreat(BattleRole.Attacker);
	}

	public void onRetreatDefenderClicked()
	{
		onRetreat(BattleRole.Defender);
	}

	protected void onRetreat(BattleRole role)
	{
		if (pBattle == null || pOver)
			return;

		// A retreat also cancels the pending automatic fight.
		CancelInvoke("onFightClicked");
		pBattle.Retreat(role);
		continueBattle();
	}
	#endregion

	public override void onNextPhase()
	{
		// The card GUI is told the battle ended before the base class moves to the next phase.
		GSM.guiCards.onBattleOver();
		base.onNextPhase();
	}

	#region battle flow
	/// <summary>Runs the battle's phases until a round waits for its fight click or the battle is over.</summary>
	protected void continueBattle()
	{
		// When false, the next pass skips UpdateBattlePhase(true). Only the no-round-left branch
		// sets it false, because that branch has already called UpdateBattlePhase(false) itself.
		bool update = true;
		while (!pOver)
		{
			if (update)
				pBattle.UpdateBattlePhase(true);
			update = true;
			// Phases with no case here, such as NoValidTarget set by startNextRound, just loop
			// back to UpdateBattlePhase(true). The loop is left only by a return while waiting, or
			// by battleOver setting pOver.
			switch (pBattle.CurrentBattlePhase)
			{
				case BattlePhaseType.Start:
					bool? waiting = startNextRound();
					// The round waits for its cards or its fight click, and onFightClicked resumes
					// the flow. A false result (the round has nothing to do) falls through to the
					// next pass.
					if (waiting == true)
						return;
					if (waiting == null)
					{
						// no round left: the battle goes on to its end phases
						pBattle.CurrentBattlePhase = BattlePhaseType.Panics;
						pBattle.UpdateBattlePhase(false);
						update = false;
					}
					break;
				case BattlePhaseType.Rout:
					routTest();
					break;
				case BattlePhaseType.Pursuit:
					// no shooter yet: the pursuer's cards, then the routed side's, then the pursuit
					pBattle.SetShootingUnits(null);
					// The pursuing side is the one opposite RoutedRole, and its cards go first.
					// The callback fights the pursuit and then re-enters continueBattle.
					playCards(true, LocalTypes.oppositeBattleRole(pBattle.RoutedRole), () => { pursuit(); continueBattle(); });
					return;
				case BattlePhaseType.LeaderLoss:
					// Both leaders are tested, the attacker's first.
					leaderLoss(BattleRole.Attacker);
					leaderLoss(BattleRole.Defender);
					break;
				case BattlePhaseType.Retreat:
					battleOver();
					break;
			}
		}
	}

	/// <summary>Starts the next round of the scenario's order: true when it waits for the fight click, false when
	/// the round has nothing to do, null when no round is left.</summary>
	protected bool? startNextRound()
	{
		// A BattleSetNumberRounds modificator on the battle resets the number of rounds after the
		// main one before the next round is picked. Only the first such modificator is read.
		ModificatorList rounds = pBattle.GetModifiers().withEffect(ModificatorEffectType.BattleSetNumberRounds);
		if (rounds.count > 0)
			pPhase.setNumberRoundsAfterMain(rounds.first().valueAsInt(), out _);
		BattleRound round = pPhase.getNextRound();
		if (round == null)
			return null;

		pBattle.AddRound(round);
		// A round that cannot run, or a battle with no shooter left, is marked NoValidTarget.
		// continueBattle then just updates the phase again.
		if (!round.executable || pBattle.NoMoreShootingUnit)
		{
			pBattle.CurrentBattlePhase = BattlePhaseType.NoValidTarget;
			return false;
		}

		if (pBattle.CanPlayNonPursuitCards)
		{
			// the attacker's cards, then the defender's, before the round's first shots
			playCards(false, BattleRole.Attacker, () => { round.cardsDone = true; showRound(round); });
			return true;
		}
		showRound(round);
		return true;
	}

	/// <summary>The cards of a side, then of the other; then the callback.</summary>
	protected void playCards(bool pursuit, BattleRole first, CommonDelegates.VoidDelegate callback)
	{
		BattleRole second = LocalTypes.oppositeBattleRole(first);
		// The second side plays from the first side's callback, and the original callback runs
		// from the second's, so the order is always first, second, callback.
		play(pursuit, first, () => play(pursuit, second, callback));
	}

	protected void play(bool pursuit, BattleRole role, CommonDelegates.VoidDelegate callback)
	{
		if (pursuit)
		{
			GSM.guiCards.playPursuitCards(role, callback);
			return;
		}
		CardsAI ai = GSM.guiCards.getCardsAI((role == BattleRole.Attacker ? pBattle.Attacker : pBattle.Defender).nationSide);
		ai?.initSession(pPhase, pBattle);
		// For a side with no CardsAI, null is passed as the suggested card.
		GSM.guiCards.playBattleCards(role, callback, ai?.selectCardToPlay());
	}

	/// <summary>The round's fight and retreat buttons; without a human, the fight starts after the pause.</summary>
	protected void showRound(BattleRound round)
	{
		if (hud != null)
		{
			hud.onPhaseStarted(pBattle, pBattle.Logger);
			hud.activateFightButton(true, round.type.actionLabel);
			hud.activateRetreatButton(BattleRole.Attacker, canRetreat(round, BattleRole.Attacker));
			hud.activateRetreatButton(BattleRole.Defender, canRetreat(round, BattleRole.Defender));
		}

		// A computer defender that decides to retreat leaves before any shot. anyPlayer skips the
		// human check but still obeys the round's allowedRetreat.
		if (pBattle.Defender.isComputer && PhaseBattleAI.decideRetreat(pBattle, pBattle.Defender) && canRetreat(round, BattleRole.Defender, true))
		{
			onRetreat(BattleRole.Defender);
			return;
		}
		// Only when neither side is human; a human side must click the fight button.
		if (!pBattle.Attacker.isHuman && !pBattle.Defender.isHuman && pPauseDuration != float.MaxValue)
			Invoke("onFightClicked", pPauseDuration);
	}

	protected bool canRetreat(BattleRound round, BattleRole role, bool anyPlayer = false)
	{
		Player player = role == BattleRole.Attacker ? pBattle.Attacker : pBattle.Defender;
		BattleRole allowed = round.type.allowedRetreat;
		// Example: allowedRetreat Both, a human attacker and a computer defender give true for the
		// attacker and false for the defender, unless anyPlayer is set.
		return (anyPlayer || player.isHuman) && (allowed == role || allowed == BattleRole.Both);
	}

	/// <summary>Every shooter rolls its dice, then the hits become step losses and panics.</summary>
	protected void resolveShots()
	{
		// Each pass rolls for CurrentShootingUnit and reports the result through OnUnitFired. The
		// loop ends once NoMoreShootingUnit is true.
		while (!pBattle.NoMoreShootingUnit)
		{
			Unit shooter = pBattle.CurrentShootingUnit();
			BattleRole role = pBattle.ShootingUnitRole();
			AttackResultType result = pBattle.AttackResultForCurrentUnit(SystemUtil.randomRange(0, GM.sc.DiceMaxValue));
			// Only hits and critical hits are queued for the losses.
			if (result == AttackResultType.Hit || result == AttackResultType.CriticalHit)
				pBattle.AddCurrentShotAsHit(result);

			pBattle.Log(string.Format("\t - {0} ({1}) - Dice {2} - {3}\n", L.str(shooter.name), role, pBattle.DiceResult, result));
			pBattle.OnUnitFired(shooter, result);
		}
		// Shows DiceResult as it stands after the last shooter's roll.
		if (diceButton != null)
			diceButton.launchDice(0.5f, true, true, pBattle.DiceResult);

		// Losses come before panics, and each compute step runs under its own battle phase.
		pBattle.CurrentBattlePhase = BattlePhaseType.Losses;
		pBattle.ComputeLosses();
		applyLosses(BattleRole.Attacker);
		applyLosses(BattleRole.Defender);

		pBattle.CurrentBattlePhase = BattlePhaseType.Panics;
		pBattle.ComputePanics();
		applyPanics(BattleRole.Attacker);
		applyPanics(BattleRole.Defender);
		updateCounts();
	}

	protected void applyLosses(BattleRole role)
	{
		CountDictionary<Unit> losses = pBattle.StepLossDistribution(role);
		if (losses == null || losses.Count == 0)
			return;

		// A round type that does not affect battle morale passes true as HitUnit's last argument;
		// with no current round, the losses count for morale.
		bool countsForMorale = pBattle.CurrentRound?.type.affectBattleMorale ?? true;
		// Iterating over a copy keeps the loop valid if the calls below change the distribution.
		foreach (KeyValuePair<Unit, int> loss in new Dictionary<Unit, int>(losses))
		{
			GM.units.HitUnit(loss.Key, UnitDamageCause.Combat, pBattle.Region.id, loss.Value, !countsForMorale);
			if (loss.Key.IsDead)
				pBattle.OnUnitKilled(loss.Key);
			else
				pBattle.OnUnitWounded(loss.Key);
		}
		// Applied hits are cleared, so the next round starts with none queued for this side.
		pBattle.ClearHitsToDistribute(role);
	}

	protected void applyPanics(BattleRole role)
	{
		Dictionary<Unit, int> tests = new Dictionary<Unit, int>();
		// Critical hits and panic tests give the units that panic. CancelPanics may remove some,
		// the rest are set on panic, and the critical hits are cleared.
		UnitStack panicked = BattleRules.criticalHitsAndPanicTests(pBattle.CriticalHitsToDistribute(role), pBattle.CombatUnits(role), ref tests);
		panicked = pBattle.CancelPanics(role, panicked);
		panicked.execute(u => u.setOnPanic(true));
		pBattle.CriticalHitsToDistribute(role).clear();
	}

	protected void routTest()
	{
		BattleRole demoralized = pBattle.RoleDemoralizedOrInRout();
		// The rout test is rolled only while no side has routed and some side is demoralized or in
		// rout. A successful roll routs that side.
		if (pBattle.RoutedRole == BattleRole.None && demoralized != BattleRole.None
			&& pBattle.RoutTest(SystemUtil.randomRange(0, GM.sc.DiceMaxValue)))
		{
			pBattle.RoutedRole = demoralized;
		}

		pBattle.Log(string.Format("\n *** ROUT {0} *** \n", pBattle.RoutedRole));
		if (pBattle.RoutedRole == BattleRole.None)
			return;

		UnitStack support = pBattle.StackInRout().withCategory(UnitCategoryType.Support);
		// Half of the routed stack's support units, rounded up, are killed in stack order: 3
		// support units give (3+1)/2 = 2 killed, and 0 give none.
		int lost = (support.count + 1) / 2;
		for (int i = 0; i < lost; i++)
			GM.units.KillUnit(support[i], UnitDamageCause.Combat, pBattle.Region.id);
	}

	protected void pursuit()
	{
		UnitStack pursuers = pBattle.GetPursuingUnits();
		// Pursuers get fresh shots and a pursuit modifier and then fire through resolveShots.
		// Without pursuers, only the losses already queued against the routed side are applied.
		if (!Util.isNullOrEmpty(pursuers))
		{
			pursuers.resetShoots();
			pBattle.AddPursuitModifier(LocalTypes.oppositeBattleRole(pBattle.RoutedRole), pursuers);
			pBattle.SetShootingUnits(pursuers);
			pBattle.Log("\n *** PURSUIT *** \n");
			resolveShots();
		}
		else
		{
			pBattle.CurrentBattlePhase = BattlePhaseType.Losses;
			applyLosses(pBattle.RoutedRole);
			updateCounts();
		}
	}

	/// <summary>Survival rolls of a side's leader: lost, then killed or wounded.</summary>
	protected void leaderLoss(BattleRole role)
	{
		Unit leader = pBattle.CombatLeader(role, false, true);
		// The first draw decides whether the leader is lost at all. A second draw kills outright;
		// otherwise the leader takes one hit.
		if (leader == null || !pBattle.LeaderLossDraw(role))
			return;

		if (pBattle.LeaderLoss2NdDraw(role))
		{
			GM.units.KillUnit(leader, UnitDamageCause.Combat, pBattle.Region.id);
			pBattle.OnUnitKilled(leader);
			return;
		}

		GM.units.HitUnit(leader, UnitDamageCause.Combat, pBattle.Region.id, 1);
		if (!leader.IsDead)
		{
			// A leader who survives the hit gets a permanent JustWounded malus that cannot be
			// removed.
			Modificator wounded = new Modificator(ModificatorEffectType.JustWounded, ModificatorType.Malus, ModificatorDurationType.Permanent, L.str("Modificator_JustWounded"), 0);
			wounded.removable = false;
			leader.AddModifier(wounded);
			pBattle.OnUnitWounded(leader);
		}
		else
			pBattle.OnUnitKilled(leader);
	}

	protected void updateCounts()
	{
		if (hud == null)
			return;

		hud.setPlayerStepLost(pBattle.StepsLostDuringBattleCount(BattleRole.Attacker), Direction.Left);
		hud.setPlayerStepLost(pBattle.StepsLostDuringBattleCount(BattleRole.Defender), Direction.Right);
		hud.setPlayerPanic(pBattle.PanickedUnits(BattleRole.Attacker).count, Direction.Left);
		hud.setPlayerPanic(pBattle.PanickedUnits(BattleRole.Defender).count, Direction.Right);
		// Dead and panicked units are summed per side for this count.
		hud.setPanicDeathCount(BattleRole.Attacker, pBattle.DeadUnits(BattleRole.Attacker).count + pBattle.PanickedUnits(BattleRole.Attacker).count);
		hud.setPanicDeathCount(BattleRole.Defender, pBattle.DeadUnits(BattleRole.Defender).count + pBattle.PanickedUnits(BattleRole.Defender).count);
		hud.setMoralePlayer(pBattle.BattleMorale(BattleRole.Attacker), Direction.Left);
		hud.setMoralePlayer(pBattle.BattleMorale(BattleRole.Defender), Direction.Right);
	}

	protected void battleOver()
	{
		pOver = true;
		pBattle.Log(string.Format("\n *** END: winner {0} *** \n", pBattle.Winner()));
		pBattle.CloseLogFile();
		updateCounts();

		if (hud != null)
		{
			hud.activateFightButton(false);
			hud.activateRetreatButton(BattleRole.Attacker, false);
			hud.activateRetreatButton(BattleRole.Defender, false);
			hud.setStatusTitle(L.str(pBattle.WinnerPlayer.nationSide.DisplayName));
		}

		if (nextPhaseButton != null)
			nextPhaseButton.gameObject.SetActive(true);
		else
			onNextPhase();
	}
	#endregion
}
