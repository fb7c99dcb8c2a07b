using System;
using System.Collections.Generic;

/// <summary>
/// Phase de fin de tour : au dernier tour de la partie, après le dernier joueur, les gains de fin de partie
/// (régions, structures, unités de valeur survivantes) sont attribués, puis les conditions de victoire sont évaluées
/// </summary>
public class PhaseEndTurn : Phase
{
	// ——— Variables ———————————————————————————————————
	// Propriétés

	/// <summary>PV de fin de partie gagnés par le camp qui contrôle chaque région (id de région)</summary>
	public Dictionary<Guid, int> endGameRegionGains { get; protected set; }

	/// <summary>PV de fin de partie gagnés par le camp qui contrôle chaque structure (id de structure)</summary>
	public Dictionary<Guid, int> endGameStructureGains { get; protected set; }

	/// <summary>Unités survivantes qui rapportent des PV à leur camp en fin de partie</summary>
	public List<Unit> endGameValuableUnits { get; protected set; }

	// ——— Méthodes ————————————————————————————————————
	// Public

	public PhaseEndTurn()
	{ }

	public override void resetImpl(bool loading = false)
	{
		initSceneName = SharedData.guiPhaseScenePrefix + GetType();
		type = GamePhaseType.EndTurn;
		name = SharedData.phaseNames[type];
		clearEndGameGains();
	}

	public override bool execute(ScenarioController sController)
	{
		if (!base.execute(sController))
			return false;

		clearEndGameGains();
		if (isLastTurnOfGame(sController))
			applyEndGameGains(sController);

		evaluateVictoryConditions(sController);
		return true;
	}

	/// <summary>
	/// Vrai au dernier tour de la partie, quand le dernier joueur du tour finit
	/// </summary>
	public static bool isLastTurnOfGame(ScenarioController sController)
	{
		ScenarioModel scenario = sController.Current;
		return scenario != null && scenario.currentTurn >= scenario.lastTurn && sController.currentPlayerIsLast();
	}

	/// <summary>
	/// Calcule et attribue les PV de fin de partie des régions, structures et unités de valeur
	/// </summary>
	public void applyEndGameGains(ScenarioController sController)
	{
		List<SideResourcesTension> changes = new List<SideResourcesTension>();

		List<Region> regions = sController.Regions.toList;
		for (int i = 0; i < regions.Count; i++)
		{
			Region region = regions[i];
			if (region == null)
				continue;

			NationSide regionSide = region.nationSide;
			if (regionSide != null && region.hasEndGameResources())
			{
				SideResourcesTension srt = region.endGameResources(regionSide);
				if (srt.vpChange != 0)
				{
					endGameRegionGains[region.id] = srt.vpChange;
					changes.Add(srt);
				}
			}

			Structure structure = region.structure;
			NationSide structureSide = (structure != null) ? sController.NationSides[structure.Nation] : null;
			if (structureSide != null && structure.HasEndGameResources())
			{
				SideResourcesTension srt = structure.EndGameResources(structureSide);
				if (srt.vpChange != 0)
				{
					endGameStructureGains[structure.id] = srt.vpChange;
					changes.Add(srt);
				}
			}
		}

		UnitStack units = sController.Units.WithStatus(UnitStatusType.On_Map);
		foreach (Unit unit in units)
		{
			if (unit == null || unit.IsDead || unit.OnSurvivalVpGain == 0)
				continue;

			NationSide unitSide = GM.nationSides[unit];
			if (unitSide == null)
				continue;
			endGameValuableUnits.Add(unit);
			changes.Add(new SideResourcesTension(SideResourcesTensionType.None, unitSide, 0, unit.OnSurvivalVpGain, 0));
		}

		sController.Players.updateVPs(changes);
	}

	// Protected

	/// <summary>
	/// Évaluation des conditions de victoire et du résultat de la partie, quand le dernier joueur du tour finit et tant
	/// qu'aucun résultat n'est fixé : conditions de défaite, dernier survivant, conditions de victoire (les prioritaires
	/// seules si l'une d'elles est remplie), puis au dernier tour, sans vainqueur, match nul des camps encore en jeu
	/// </summary>
	protected void evaluateVictoryConditions(ScenarioController sController)
	{
		ScenarioModel scenario = sController.Current;
		if (scenario == null || scenario.outcomeType != GameOutcomeType.None || !sController.currentPlayerIsLast())
			return;

		PlayerController players = sController.Players;
		VictoryCondition[] conditions = scenario.victoryConditionsArray() ?? new VictoryCondition[0];
		if (scenario.loosingConditions == null)
			scenario.loosingConditions = new List<VictoryCondition>();
		if (scenario.winningConditions == null)
			scenario.winningConditions = new List<VictoryCondition>();

		foreach (VictoryCondition vc in conditions)
		{
			if (vc.outcomeType != PlayerOutcomeType.Loses || !isEvaluatedNow(vc, sController) || !vc.evaluate(sController))
				continue;
			scenario.loosingConditions.Add(vc);
			foreach (NationSide side in vc.sides)
				players.setPlayerLost(players.with(side));
		}

		if (players.loosersCount > 0 && players.notLoosingPlayersCount <= 1)
		{
			Player[] survivors = players.notLoosingPlayers;
			if (survivors.Length == 1)
				players.setPlayerWon(survivors[0]);
			scenario.outcomeType = (survivors.Length == 1) ? GameOutcomeType.WonLastSurvivor : GameOutcomeType.AllPlayersLost;
			return;
		}

		List<VictoryCondition> met = new List<VictoryCondition>();
		foreach (VictoryCondition vc in conditions)
		{
			if (vc.outcomeType == PlayerOutcomeType.Wins && isEvaluatedNow(vc, sController) && vc.evaluate(sController))
				met.Add(vc);
		}
		foreach (VictoryCondition vc in VictoryCondition.getPrioritaryVC(met))
		{
			scenario.winningConditions.Add(vc);
			foreach (NationSide side in vc.sides)
			{
				if (isInGame(players.with(side)))
					players.setPlayerWon(players.with(side));
			}
		}

		if (players.winnersCount == 0 && isLastTurnOfGame(sController))
		{
			foreach (Player player in players.notLoosingPlayers)
			{
				DefaultVictoryCondition vc = new DefaultVictoryCondition();
				vc.SetSide(player.nationSide);
				scenario.winningConditions.Add(vc);
				players.setPlayerWon(player);
			}
		}

		int winners = players.winnersCount;
		if (winners > 0)
			scenario.outcomeType = (winners == 1) ? GameOutcomeType.Won : GameOutcomeType.Draw;
	}

	/// <summary>
	/// Vrai si la condition est évaluée à la fin de ce tour (chaque tour, tours indiqués, dernier
	/// tour) et concerne un camp encore en jeu
	/// </summary>
	protected static bool isEvaluatedNow(VictoryCondition vc, ScenarioController sController)
	{
		int turn = sController.Current.currentTurn;
		switch (vc.evaluationTime)
		{
			case VictoryConditionEvaluationTime.EndEachTurnVC:
				break;
			case VictoryConditionEvaluationTime.EndSpecifiedTurnsVC:
				if (turn < vc.evaluationFirstTurn || turn > vc.evaluationLastTurn)
					return false;
				break;
			case VictoryConditionEvaluationTime.EndGameVC:
				if (!isLastTurnOfGame(sController))
					return false;
				break;
			default:
				return false;
		}
		return vc.sides.Exists(side => isInGame(sController.Players.with(side)));
	}

	/// <summary>Joueur d'un camp non neutre qui n'a pas perdu</summary>
	protected static bool isInGame(Player player)
	{
		return player != null && !player.hasLost && !player.neutral;
	}

	protected void clearEndGameGains()
	{
		endGameRegionGains = new Dictionary<Guid, int>();
		endGameStructureGains = new Dictionary<Guid, int>();
		endGameValuableUnits = new List<Unit>();
	}
}
