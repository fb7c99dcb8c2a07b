using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Phase où le joueur courant reçoit son revenu : régions et structures contrôlées, revenus réguliers et multiplicateurs
/// des cartes/événements actifs, revenus des cartes jouées avant la phase
/// </summary>
public class PhaseIncome : Phase
{
	// ——— Variables ———————————————————————————————————
	// Propriétés

	/// <summary>Revenu de chaque région du joueur</summary>
	public Dictionary<Region, int> RegionIncomeDetails { get; protected set; }

	/// <summary>Revenu de chaque structure du joueur</summary>
	public Dictionary<Structure, int> StructureIncomeDetails { get; protected set; }

	/// <summary>Revenus réguliers (chaque phase de revenu) des cartes/événements actifs</summary>
	public Dictionary<AbstractGameEvent, int> EventRegularIncomeDetails { get; protected set; }

	/// <summary>Revenus des cartes/événements joués avant la phase (déjà ajoutés au trésor)</summary>
	public Dictionary<AbstractGameEvent, int> EventPrePhaseIncomeDetails { get; protected set; }

	/// <summary>Pourcentages appliqués au revenu par les cartes/événements actifs</summary>
	public Dictionary<AbstractGameEvent, int> EventMultiplierDetails { get; protected set; }

	/// <summary>Revenus aléatoires tirés pour les effets actifs (montrés un par un à l'écran)</summary>
	public Dictionary<GameEventEffect, int> RandomCardIncomes { get; protected set; }

	/// <summary>Le revenu calculé pour le joueur courant</summary>
	public StatisticIncomeDetails incomeDetails { get; protected set; }

	// Protected

	protected Player currentPlayer;
	protected bool pIncomeCollected;

	// ——— Méthodes ————————————————————————————————————
	// Public

	public PhaseIncome()
	{ }

	public override void resetImpl(bool loading = false)
	{
		initSceneName = SharedData.guiPhaseScenePrefix + GetType();
		type = GamePhaseType.Income;
		name = SharedData.phaseNames[type];
		isAIPlayable = false;
		currentPlayer = null;
		pIncomeCollected = false;
		clearDetails();
		EventPrePhaseIncomeDetails = new Dictionary<AbstractGameEvent, int>();
	}

	public override bool canExecute(ScenarioController sController)
	{
		if (!base.canExecute(sController))
			return false;

		currentPlayer = sController.Players.current;
		return currentPlayer != null && currentPlayer.nationSide != null;
	}

	/// <summary>
	/// Calcul du revenu du joueur courant
	/// </summary>
	public override bool Init(ScenarioController sController)
	{
		if (!base.Init(sController))
			return false;

		pIncomeCollected = false;
		computeIncome(sController, currentPlayer);
		return true;
	}

	public override bool execute(ScenarioController sController)
	{
		if (!base.execute(sController))
			return false;

		collectIncome(sController);
		return true;
	}

	public override bool executeAI(ScenarioController sController, Map map)
	{
		if (!base.executeAI(sController, map))
			return false;

		collectIncome(sController);
		return true;
	}

	public override bool endExecute(ScenarioController sController)
	{
		if (!base.endExecute(sController))
			return false;

		EventPrePhaseIncomeDetails.Clear();
		return true;
	}

	public override bool endExecute(Map map)
	{
		if (!base.endExecute(map))
			return false;

		//Met à jour le HUD pour que le trésor soit visible
		GSM.hud.updateHUDInfos();
		return true;
	}

	/// <summary>
	/// Revenu d'une carte/événement joué avant la phase (pour l'affichage)
	/// </summary>
	public void AddPrePhaseEventIncomeDetails(AbstractGameEvent evt, int change)
	{
		if (evt == null || change == 0)
			return;

		EventPrePhaseIncomeDetails.TryGetValue(evt, out int current);
		EventPrePhaseIncomeDetails[evt] = current + change;
	}

	/// <summary>
	/// Total des revenus des cartes jouées avant la phase
	/// </summary>
	public int PrePhaseCardFlatIncome()
	{
		int total = 0;
		foreach (int value in EventPrePhaseIncomeDetails.Values)
			total += value;
		return total;
	}

	/// <summary>
	/// Calcule le revenu du joueur : régions, structures, effets actifs et bonus de l'IA
	/// </summary>
	public StatisticIncomeDetails computeIncome(ScenarioController sController, Player player)
	{
		clearDetails();
		NationSide side = player?.nationSide;
		if (sController == null || side == null)
		{
			incomeDetails = new StatisticIncomeDetails(0, 0, 0, 0, 0, 1f, false);
			return incomeDetails;
		}

		// Arrêts de revenu
		bool allStopped = false;
		List<MapZone> stoppedZones = new List<MapZone>();
		foreach (StopIncomeEffect stop in activeEffects<StopIncomeEffect>(sController))
		{
			if (stop.targetSide != side)
				continue;
			if (stop.restrictedToZone && stop.restrictionZone != null)
				stoppedZones.Add(stop.restrictionZone);
			else if (!stop.restrictedToZone)
				allStopped = true;
		}

		// Régions et structures
		int regionsIncome = 0;
		int structuresIncome = 0;
		List<Region> regions = sController.Regions.toList;
		for (int i = 0; i < regions.Count; i++)
		{
			Region region = regions[i];
			if (region == null || region.nationSide != side || allStopped || stoppedZones.Exists(z => z.contains(region)))
				continue;

			int rIncome = Math.Max(0, region.bombedIncome);
			if (rIncome != 0)
			{
				RegionIncomeDetails[region] = rIncome;
				regionsIncome += rIncome;
			}

			Structure structure = region.structure;
			if (structure != null && side.contains(structure.Nation))
			{
				int sIncome = Math.Max(0, structure.ProductionIncome - region.bombedCountStructure);
				if (sIncome != 0)
				{
					StructureIncomeDetails[structure] = sIncome;
					structuresIncome += sIncome;
				}
			}
		}

		// Revenus réguliers des effets actifs
		int cardsIncome = 0;
		int percentage = 0;
		foreach (SideIncomeChangeEffect effect in activeEffects<SideIncomeChangeEffect>(sController))
		{
			if (effect.targetSide != side || !effect.isRegularIncome || effect.valueChange == null)
				continue;

			int percent = effect.valueChange.getPercentage();
			if (percent != 0)
			{
				addTo(EventMultiplierDetails, effect.evt, percent);
				percentage += percent;
				continue;
			}

			int value = effect.valueChange.getModificatorValue(0);
			if (value == 0)
				continue;
			if (effect.valueChange.type == GameEventEffectValueChangeType.RandomAdd)
				RandomCardIncomes[effect] = value;
			addTo(EventRegularIncomeDetails, effect.evt, value);
			cardsIncome += value;
		}

		// Revenus supplémentaires par nombre de régions d'une zone
		ModificatorList extra = GetModifiers().withEffect(ModificatorEffectType.ExtraRegionIncome);
		for (int i = 0; i < extra.count; i++)
		{
			Modificator mod = extra[i];
			if (mod.strings == null || mod.strings.Count < 3 || mod.strings[0] != side.id.ToString() || mod.refIds == null)
				continue;

			int perRegions = int.Parse(mod.strings[2]);
			int owned = regions.FindAll(r => r.nationSide == side && mod.refIds.Contains(r.id)).Count;
			int value = (perRegions > 0) ? int.Parse(mod.strings[1]) * (owned / perRegions) : 0;
			if (value == 0)
				continue;
			addTo(EventRegularIncomeDetails, (mod.originObject as GameEventEffect)?.evt, value);
			cardsIncome += value;
		}

		// Bonus de revenu de l'IA selon la difficulté
		int scenarioIncome = player.isComputer ? SharedData.aiIncomeBonus(GM.userProfile.aiLevel) : 0;

		incomeDetails = new StatisticIncomeDetails(side.treasury, structuresIncome, regionsIncome, cardsIncome, scenarioIncome, 1f + percentage / 100f, false);
		return incomeDetails;
	}

	// Protected

	/// <summary>
	/// Ajoute le revenu calculé au trésor du joueur et l'enregistre dans les statistiques du tour
	/// </summary>
	protected void collectIncome(ScenarioController sController)
	{
		if (pIncomeCollected || currentPlayer == null)
			return;

		StatisticIncomeDetails details = incomeDetails;
		int income = details.value();
		currentPlayer.treasury += income;
		pIncomeCollected = true;

		StatisticIncomeDetails actual = new StatisticIncomeDetails(details.baseTreasury, details.structuresIncome, details.regionsIncome,
			details.cardsIncome, details.scenarioIncome, details.multiplier, true);
		StatisticManager.Instance.setStatisticIncome(sController.CurrentTurn, currentPlayer, actual);

		if (SharedData.debugMode)
			Debug.Log(string.Format("[Income] {0} +{1} (treasury {2})", currentPlayer.nationSide.DisplayName, income, currentPlayer.treasury));
	}

	protected void clearDetails()
	{
		RegionIncomeDetails = new Dictionary<Region, int>();
		StructureIncomeDetails = new Dictionary<Structure, int>();
		EventRegularIncomeDetails = new Dictionary<AbstractGameEvent, int>();
		EventMultiplierDetails = new Dictionary<AbstractGameEvent, int>();
		RandomCardIncomes = new Dictionary<GameEventEffect, int>();
	}

	protected static void addTo(Dictionary<AbstractGameEvent, int> details, AbstractGameEvent evt, int value)
	{
		if (evt == null)
			return;
		details.TryGetValue(evt, out int current);
		details[evt] = current + value;
	}

	/// <summary>
	/// Les effets actifs de type T des cartes et des événements actifs
	/// </summary>
	protected static List<T> activeEffects<T>(ScenarioController sController) where T : GameEventEffect
	{
		List<T> result = new List<T>();
		List<AbstractGameEvent> events = new List<AbstractGameEvent>();
		foreach (Card card in sController.Cards.activeCards)
			events.Add(card);
		foreach (ScenarioEvent evt in sController.Events.GetActivatedEvents())
			if (evt.IsActive) events.Add(evt);

		for (int i = 0; i < events.Count; i++)
		{
			foreach (T effect in events[i].GetEffects<T>())
				if (effect.active) result.Add(effect);
		}
		return result;
	}
}
