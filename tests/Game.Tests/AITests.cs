using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>The Computer player: both sides set to Computer in the side set-up, the game plays itself.</summary>
public class AITests : GameTest
{
	/// <summary>The card phases, switched off through the profile's phase switches so that each test reaches its phase sooner (AIAloneTests plays with them).</summary>
	static readonly GamePhaseType[] sBlocked = { GamePhaseType.DrawCard, GamePhaseType.PurchaseCards };

	/// <summary>
	/// Starts the shipped scenario with every side set to Computer in the side set-up (its Computer buttons), behind the
	/// licence check: the scenario chosen as a click on its entry would (loaded by its path).
	/// </summary>
	bool startComputerGame()
	{
		Assert.True(boot());
		Assert.True(act("MainMenu.onNewGame"));
		ScenarioMainMenu menu = live<ScenarioMainMenu>();
		Assert.True(ScenarioController.loadScenarioFile(Path.Combine(scenarioDir, PathGameData.ScenarioDataFileName), false, out ScenarioModel scenario));
		// onScenarioSelected is looked up with both public and non-public flags and invoked as a
		// click on the scenario's entry would call it, so the menu's side entries exist before the
		// next line.
		typeof(ScenarioMainMenu).GetMethod("onScenarioSelected", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(menu, new object[] { scenario });
		foreach (NationEntry side in menu.sides) side.aiSelected(true);
		// The profile's switches stay off for the whole test, so a Computer turn never stops in a
		// card phase.
		foreach (GamePhaseType t in sBlocked) GM.userProfile.setEnabled(t, false);
		// A fixed seed so the Computer's choices repeat from run to run; Dispose clears it again.
		SharedData.debugRandomSeedString = "1805";
		Assert.True(act("ScenarioMainMenu.onStartGamePressed"));
		// Allows up to 600 frames for the game scene to load and the first phase to start.
		Assert.True(EngineLoop.RunUntil(() => live<GameSceneManager>() != null && GM.currentPhase != null, 600));
		Assert.True(GM.players[0].isComputer && GM.players[1].isComputer);
		return true;
	}

	public override void Dispose()
	{
		EngineLoop.RunUntil(() => !GlobalManager.Instance.aiIsComputing, 3000); // the AI thread reads the game: let it end first
		// Cleared only after the AI thread has stopped, so the next test does not start from this
		// seed.
		SharedData.debugRandomSeedString = "";
		base.Dispose();
	}

	/// <summary>Runs frames until the condition holds (true) or maxFrames pass (false); logs each phase the game enters.</summary>
	static bool playUntil(Func<bool> done, int maxFrames = 3000)
	{
		string last = null;
		for (int i = 0; i < maxFrames; i++)
		{
			string now = "turn " + GM.sc.CurrentTurn + ", " + GM.players.current?.name + ": " + GM.currentPhase?.type;
			// A line is written only when the turn, side or phase changes, not once per frame.
			if (now != last) Console.WriteLine("test: " + now);
			last = now;
			if (done()) return true;
			EngineLoop.RunFrames(1);
		}
		// Checked once more after the last frame, so a condition that became true on that frame
		// still counts.
		return done();
	}

	/// <summary>
	/// The one looking at the screen closes the screens that wait for them (end of turn, summary, a battle's result and
	/// its details) with their next-phase button, or the HUD's; the Computer does everything else.
	/// </summary>
	void watch()
	{
		// The checks run in this order: end of turn, summary, finished battle, battle details, and
		// last the HUD button, which is used only in EndTurn when no other screen is up.
		string screen = inPhase(GamePhaseType.EndTurn) && live<GUIPhaseEndTurn>() != null ? "GUIPhaseEndTurn"
			: inPhase(GamePhaseType.Summary) && live<GUISummaryWindow>() != null ? "GUISummaryWindow"
			: inPhase(GamePhaseType.Battle) && battleOver() ? "GUIBattle"
			: UnityEngine.Object.FindObjectsOfType<GUIScene>().FirstOrDefault(g => g is GUIBattleDetails)?.GetType().Name
			?? (inPhase(GamePhaseType.EndTurn) && live<HUD>().nextPhaseButton.gameObject.activeInHierarchy ? "HUD" : null);
		// Counts the frames the same screen has stayed up; a new screen, or none, sets the count
		// back to 0.
		pWatched = screen == null || screen != pScreen ? 0 : pWatched + 1;
		pScreen = screen;
		// The counter passes 30 only once, so each screen gets a single click however long it
		// stays up.
		if (pWatched != 30) return;	// once it has been up a second, as a person would
		if (screen == "HUD") live<HUD>().nextPhaseButton.OnPointerClick(null);	// the end of a turn that shows no screen
		else act(screen + ".onNextPhase");
	}
	/// <summary>
	/// Kept between calls, because watch runs once per frame from playUntil.
	/// </summary>
	int pWatched;
	string pScreen;

	/// <summary>The battle screen shows its result and its next-phase button.</summary>
	static bool battleOver()
	{
		GUIBattle g = live<GUIBattle>();
		// Reads the private pOver field by reflection; renaming that field makes this line throw.
		return g != null && (bool)typeof(GUIBattle).GetField("pOver", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(g);
	}

	static bool inPhase(GamePhaseType t) { return GM.currentPhase != null && GM.currentPhase.type == t; }

	/// <summary>True once the current side has gone past the phase t this turn.</summary>
	static bool after(GamePhaseType t) { return GM.phases.currentIsAfter(t); }

	static int onMap(Player p) { return GM.regions.regionsStacksFor(p.nationSide, true).ToUnitStack().count; }

	static string regionsOf(NationSide side)
	{
		// Each entry reads unit@region, sorted by unit name so that two calls can be compared as
		// strings; units in no region are left out.
		return string.Join(" ", GM.units.WithSide(side).ToList().Select(u => (u, r: GM.regions.withStack(new UnitStack(u), true, true))).Where(p => p.r != null).OrderBy(p => p.u.name).Select(p => p.u.name + "@" + p.r.name));
	}

	[Fact]
	public void J48_TheComputerPlansItsTurnIntoMovementOrdersOnTheAIThread()
	{
		Assert.True(startComputerGame());
		// There are no land orders before the AI computation has run.
		Assert.Empty(AI.orders(GamePhaseType.LandMovement));
		// The computation may end within the frame it starts in: wait until the turn has gone past it.
		Assert.True(playUntil(() => after(GamePhaseType.AIComputation)));
		Assert.True(OrderAI.Instance.initialized);
		Assert.False(GlobalManager.Instance.aiIsComputing);
		var orders = AI.orders(GamePhaseType.LandMovement).Concat(AI.orders(GamePhaseType.NavalMovement)).ToList();
		Assert.NotEmpty(orders);
		// Every order moves a stack of the side whose turn it is.
		Assert.All(orders, o => Assert.Equal(GM.players.current.nationSide, GM.nationSides[o.stack]));
	}

	[Fact]
	public void J77_TheComputersOrdersMoveItsStacksInTheMovementPhases()
	{
		Assert.True(startComputerGame());
		NationSide blue = GM.players.current.nationSide;
		string before = regionsOf(blue);
		// Stops once land movement is over, or earlier at a battle; meanwhile watch closes the
		// screens that wait for the player.
		Assert.True(playUntil(() => { watch(); return after(GamePhaseType.LandMovement) || inPhase(GamePhaseType.Battle); }));
		Console.WriteLine("test: before " + before + "\ntest: after  " + regionsOf(blue));
		// At least one of Blue's units stands in a different region than before.
		Assert.NotEqual(before, regionsOf(blue));
	}

	[Fact]
	public void J78_TheComputerBuysAUnitWithItsPurchaseBudget()
	{
		Assert.True(startComputerGame());
		Player blue = GM.players.current;
		// No region is producing anything at the start, so the Single below can find only the
		// Computer's purchase.
		Assert.All(GM.regions.toRegionList.toList, r => Assert.True(Util.isNullOrEmpty(r.unitsInProduction())));
		// Income, maintenance and purchase pass at once for the Computer (PhasePurchase.executeAI), before its AI computation.
		Assert.True(playUntil(() => inPhase(GamePhaseType.AIComputation)));
		Region producer = GM.regions.toRegionList.toList.Single(r => !Util.isNullOrEmpty(r.unitsInProduction()));
		Assert.Equal("SK_Unit_BlueReserve", producer.unitsInProduction()[0].name);
		Assert.Equal(blue.nationSide, producer.nationSide);
	}
	[Fact]
	public void J79_TheComputerPaysItsUpkeepAndDisbandsWhatItCannotPay()
	{
		Assert.True(startComputerGame());
		Player blue = GM.players.current;
		var maintenance = (PhaseMaintenance)GM.phases[GamePhaseType.Maintenance];
		int units = onMap(blue);
		// With 100 in the treasury the upkeep can be paid in full and nothing is disbanded.
		blue.treasury = 100;
		// Init comes before executeAI, as in the phase's own run; if the phase is inactive the
		// assert fails before either runs.
		Assert.True(maintenance.isActive(GM.sc) && maintenance.Init(GM.sc) && maintenance.executeAI(GM.sc, GSM.map));
		int cost = maintenance.stackMaintenanceCost(DomainType.All);
		Console.WriteLine("test: upkeep " + cost + ", treasury " + blue.treasury);
		Assert.True(cost > 0);
		// The treasury drops by exactly the upkeep, e.g. 100 - 12 = 88 if the upkeep is 12.
		Assert.Equal(100 - cost, blue.treasury);
		Assert.Equal(units, onMap(blue));

		// Ends the first run before the phase is set up and run again.
		maintenance.endExecute(GSM.map);
		blue.treasury = 0;
		Assert.True(maintenance.isActive(GM.sc) && maintenance.Init(GM.sc) && maintenance.executeAI(GM.sc, GSM.map));
		Assert.Equal(0, blue.treasury);
		// Unpaid fleets and air units are disbanded: they lose their move (the land stacks here cost nothing).
		Unit fleet = GM.units.WithSide(blue.nationSide).ToList().Single(u => u.name == "SK_Unit_BlueFleet");
		Assert.NotEmpty(fleet.ModificatorsWithEffect(ModificatorEffectType.LockMoveModifier));
		Assert.Equal(units, onMap(blue));
	}

	[Fact]
	public void J80_TheComputerPlaysItsPlayableCardBeforeThePhase()
	{
		Assert.True(startComputerGame());
		Player blue = GM.players.current;
		Card warChest = GM.sc.Cards[new Guid("00000000-0000-0000-000c-000000000001")];	// +3 income, playable at BeginTurn and Purchase
		Assert.True(blue.cardsInHand.contains(warChest));
		Assert.True(playUntil(() => after(GamePhaseType.Purchase)));
		// Played in turn 1, the first turn of the game.
		Assert.Equal(1, warChest.LastPlayTurn);
		Assert.False(blue.cardsInHand.contains(warChest));
		Assert.False(blue.deck.contains(warChest));	// played once: out of the game
	}

	[Fact]
	public void J81_TheComputerRetreatsFromABattleItCannotWin()
	{
		Assert.True(startComputerGame());
		Player blue = GM.players[0], red = GM.players[1];
		// Blue's lone foot stack has marched into the region of Red's strongest land stack.
		Region from = GM.regions.withStack(new UnitStack(GM.units.WithSide(blue.nationSide).ToList().Single(u => u.name == "SK_Unit_BlueFoot2")));
		UnitStack foot = from.unitsAllied(blue.nationSide).withMainMoveDomain(DomainType.Land);
		Region battle = GM.regions.toRegionList.toList.Where(r => r.domain == DomainType.Land && !Util.isNullOrEmpty(r.unitsAllied(red.nationSide)))
			.OrderByDescending(r => r.unitsAllied(red.nationSide).count).First();
		from.removeStack(foot);
		// When addStack returns null, the stack is added to the region as a new anchor.
		if (battle.addStack(GM.units, foot, blue.nationSide) == null) battle.addAnchor(new RegionAnchorUnit(battle, GM.units, foot));
		Assert.True(BattleController.TryCreateBattleController(battle, blue.nationSide, out BattleController bc));
		Assert.Equal(BattleRole.Attacker, bc.BattleRoleFor(blue));
		Assert.False(PhaseBattleAI.decideRetreat(bc, blue));	// 14 against 21: it fights on
		// Takes one step off the foot stack's first unit, which lowers the attacker's power.
		GM.units.HitUnit(foot[0], UnitDamageCause.DisbandPenalty, Guid.Empty, 1, false);
		Console.WriteLine("test: " + battle.name + " attacker " + bc.RolePower(BattleRole.Attacker) + " defender " + bc.RolePower(BattleRole.Defender));
		// This is the power condition that decideRetreat is expected to follow.
		Assert.True(bc.RolePower(BattleRole.Attacker) < PhaseBattleAI.retreatPowerRatio * bc.RolePower(BattleRole.Defender));
		Assert.True(PhaseBattleAI.decideRetreat(bc, blue));	// worn down below half the enemy's power: it retreats
		// The defender never retreats here, and a null player gets false rather than an exception.
		Assert.False(PhaseBattleAI.decideRetreat(bc, red));
		Assert.False(PhaseBattleAI.decideRetreat(bc, null));
	}
}
