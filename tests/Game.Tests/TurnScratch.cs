using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
public class TurnScratch : GameTest
{
	static void w(string s) { File.AppendAllText("/tmp/i6-explore.txt", s + "\n"); }
	[Fact]
	public void Explore()
	{
		File.Delete("/tmp/i6-explore.txt");
		Application.logMessageReceived += (m, s, t) => { if (t != LogType.Log && !m.Contains("DOTween") && !m.Contains("texture") && !m.Contains("translated")) w(t + ": " + (m.Length > 300 ? m.Substring(0, 300) : m)); };
		Assert.True(startNewGame());
		foreach (Player p in GM.players.players) p.playerType = PlayerType.Human;
		Unit foot = GM.units.WithSide(GM.currentPlayer.nationSide).First(u => u.name == "SK_Unit_BlueFoot1");
		GM.units.HitUnit(foot, UnitDamageCause.DisbandPenalty, System.Guid.Empty, 1, false);
		w("foot steps " + foot.StepsCurrent + " repl " + GM.currentSide.replacements);
		for (int step = 0; step < 40 && GM.sc.CurrentTurn == 1; step++)
		{
			EngineLoop.RunFrames(10);
			var screen = UnityEngine.Object.FindObjectsOfType<GUIScene>().FirstOrDefault(g => g.isPhaseScene);
			HUD hud = live<HUD>();
			w($"== {step}: {GM.currentPlayer.name} {GM.phases.currentPhaseType} screen {screen?.GetType().Name} treasury {GM.currentPlayer.treasury} foot {foot.StepsCurrent} repl {GM.currentSide.replacements}");
			if (GM.phases.currentPhaseType == GamePhaseType.Purchase && screen != null) { w("purchase methods: " + string.Join(",", screen.GetType().GetMethods(System.Reflection.BindingFlags.Instance|System.Reflection.BindingFlags.Public|System.Reflection.BindingFlags.NonPublic|System.Reflection.BindingFlags.DeclaredOnly).Select(m => m.Name))); }
			if (GM.phases.currentPhaseType == GamePhaseType.Replacement && screen != null) { w("repl methods: " + string.Join(",", screen.GetType().GetMethods(System.Reflection.BindingFlags.Instance|System.Reflection.BindingFlags.Public|System.Reflection.BindingFlags.NonPublic|System.Reflection.BindingFlags.DeclaredOnly).Select(m => m.Name + "(" + string.Join(",", m.GetParameters().Select(p=>p.ParameterType.Name)) + ")"))); }
			if (GM.phases.currentPhaseType == GamePhaseType.Purchase && screen != null && ((PhasePurchase)GM.phases.current).BoughtReplacements == 0) { act("GUIPhasePurchase.onRepairClicked Left"); w("bought " + ((PhasePurchase)GM.phases.current).BoughtReplacements + " projected " + ((PhasePurchase)GM.phases.current).ProjectedTreasury()); continue; }
			if (GM.phases.currentPhaseType == GamePhaseType.Replacement && screen != null && foot.GetStepsFromReplacements() == 0) { w("stacks: " + string.Join(",", UnityEngine.Object.FindObjectsOfType<GUIUnitStack>().Select(g => g.name + ":" + (g.stack == null ? "-" : string.Join("+", g.stack.Select(u => u.name)))))); act("GUIPhaseReplacement.onUnitLeftClicked " + UnityEngine.Object.FindObjectsOfType<GUIUnitStack>().First(g => g.stack != null && g.stack.contains(foot)).name); w("after click repl " + foot.GetStepsFromReplacements()); continue; }
			if (live<GUIMessageBox>() != null) act("GUIMessageBox.onOkButton");
			else if (screen != null) act(screen.GetType().Name + ".onNextPhase");
			else if (live<GUICards>().prePhaseCardPlay) act("GUICards.stopPrePhaseCardPlay");
			else if (hud.nextPhaseButton.gameObject.activeInHierarchy) hud.nextPhaseButton.OnPointerClick(null);
			else act("key Return");
		}
	}
}
