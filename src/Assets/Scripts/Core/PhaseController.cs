using System.Collections.Generic;
using UnityEngine;

public class PhaseController : CoreController
{
	#region R/W Properties
	/// <summary>
	/// One instance per phase type. Lookups go by type, so the array order does not affect which
	/// instance is found.
	/// </summary>
	protected Phase[] pPhases { get; set; }

	/// <summary>
	/// Turn order as types. A type may appear more than once, and the constructor leaves several
	/// instances out of it, such as Battle, Summary and Siege.
	/// </summary>
	protected List<GamePhaseType> pPhaseOrder { get; set; }

	/// <summary>
	/// Index into pPhaseOrder, not pPhases. It is what gets saved as "current".
	/// </summary>
	protected int pCurrentOrderIndex { get; set; }

	/// <summary>
	/// The current phase for the game. This property can be read by everyone, however it can only be written by
	/// the PhaseController class.
	/// </summary>
	public GamePhaseType currentPhaseType { get; protected set; }

	/// <summary>
	/// A flag to indicate that the next phase should always be this phase.
	/// </summary>
	public GamePhaseType overrideNextPhase { get; set; }

	/// <summary>
	/// Once a phase has been given the chance to get its pre-phase cards played from the GSM.guiCards after being
	/// prompted with PhaseMessageManager, it will be flagged here. This saves them from repeatedly getting cards played
	/// for them.
	/// </summary>
	public bool prePhaseCardsPlayed { get; set; }
	#endregion


	//==================================================== CLASS METHODS =====================================================
	// Constructor
	public PhaseController()
	{
		List<Phase> listPhases = new List<Phase>
			(
				new Phase[]
				{
					new PhaseAIComputation(),
					new PhaseAerialBackMovement(),
					new PhaseAerialBattleDetails(),
					new PhaseAerialBombing(),
					new PhaseAerialDefenseMovement(),
					new PhaseAerialMovement(),
					new PhaseBattle(),
					new PhaseBeginTurn(),
					new PhaseBreakthrough(),
					new PhaseDrawCard(),
					new PhaseEndTurn(),
					new PhaseGroundBattleDetails(),
					new PhaseIncome(),
					new PhaseLandMovement(),
					new PhaseMaintenance(),
					new PhaseNavalBattleDetails(),
					new PhaseNavalMovement(),
					new PhaseSummary(),
					new PhasePreAerialBattle(),
					new PhasePreGroundBattle(),
					new PhasePreNavalBattle(),
					new PhasePreSiege(),
					new PhasePurchase(),
					new PhasePurchaseCards(),
					new PhaseReinforcement(),
					new PhaseReplacement(),
					new PhaseSiege(),
					new PhaseSiegeDetails(),
					new PhaseSupply(),
					new PhaseUnitDelivery()
				}
			);
		pPhases = listPhases.ToArray();

		// Create the initial order
		addPhase(GamePhaseType.BeginTurn);
		addPhase(GamePhaseType.DrawCard);
		addPhase(GamePhaseType.AerialBackMovement);
		addPhase(GamePhaseType.Reinforcements);
		addPhase(GamePhaseType.Income);
		addPhase(GamePhaseType.Maintenance);
		addPhase(GamePhaseType.Purchase);
		addPhase(GamePhaseType.PurchaseCards);
		addPhase(GamePhaseType.Supply);
		addPhase(GamePhaseType.AIComputation);

		addPhase(GamePhaseType.NavalMovement);
		addPhase(GamePhaseType.AerialMovement);
		addPhase(GamePhaseType.PreNavalBattle);

		addPhase(GamePhaseType.LandMovement);
		addPhase(GamePhaseType.PreGroundBattle);

		addPhase(GamePhaseType.PreSiege);

		addPhase(GamePhaseType.AerialBombing);
		// AerialBackMovement is added a second time. orderIndexOf only ever reports its first
		// slot.
		addPhase(GamePhaseType.AerialBackMovement);
		addPhase(GamePhaseType.AerialDefenseMovement);

		addPhase(GamePhaseType.UnitDelivery);
		addPhase(GamePhaseType.Replacement);
		addPhase(GamePhaseType.EndTurn);

		pCurrentOrderIndex = 0;
		currentPhaseType = GamePhaseType.None;
		overrideNextPhase = GamePhaseType.None;
		prePhaseCardsPlayed = false;
	}

	/// <summary>
	/// Resets all phases and their variables.
	/// </summary>
	public override void reset()
	{
		// Instances are reset with reset(true), unlike the reset(false) done when leaving a phase.
		// The order itself is kept.
		pCurrentOrderIndex = 0;
		currentPhaseType = GamePhaseType.None;
		overrideNextPhase = GamePhaseType.None;
		prePhaseCardsPlayed = false;

		for (int i = 0; i < phaseCount; i++)
		{
			if (pPhases[i] != null)
				pPhases[i].reset(true);
		}
	}

	/// <summary>
	/// Returns the current phase.
	/// </summary>
	/// <returns>The current Phase</returns>
	public Phase current
	{
		get
		{
			// This getter also writes. While currentPhaseType is None, for example after the
			// constructor or reset(), it is taken from the slot at pCurrentOrderIndex.
			if (currentPhaseType == GamePhaseType.None)
				currentPhaseType = pPhaseOrder[pCurrentOrderIndex];

			return this[currentPhaseType];
		}
	}

	/// <summary>
	/// Indicates if the current phase is a movement phase and that the move orders should be refreshed.
	/// </summary>
	/// <value><c>true</c> if current is move phase; otherwise, <c>false</c>.</value>
	public bool currentIsMovePhase
	{
		// AerialBackMovement is not counted as a movement phase, here or in currentMoveDomain.
		get { return currentPhaseType == GamePhaseType.AerialDefenseMovement ||
				currentPhaseType == GamePhaseType.AerialMovement ||
				currentPhaseType == GamePhaseType.LandMovement ||
				currentPhaseType == GamePhaseType.NavalMovement; }
	}

	/// <summary>
	/// Useful accessor to check the domain of a movement phase.
	/// 
	/// If this phase is not a phase, or if the phase does not have a domain, then DomainType.None is returned.
	/// </summary>
	/// <value><c>currentMoveDomain</c>.</value>
	public DomainType currentMoveDomain
	{
		get
		{
			if (currentPhaseType == GamePhaseType.AerialDefenseMovement || currentPhaseType == GamePhaseType.AerialMovement)
				return DomainType.Air;
			else if (currentPhaseType == GamePhaseType.LandMovement)
				return DomainType.Land;
			else if (currentPhaseType == GamePhaseType.NavalMovement)
				return DomainType.Sea;
			else
				return DomainType.None;
		}
	}

	/// <summary>
	/// Returns the count of phases that the PhaseController contains.
	/// </summary>
	/// <returns>An int with the count.</returns>
	public int count
	{
		// This is the length of the order, duplicates included. phaseCount is the number of Phase
		// instances.
		get { return pPhaseOrder != null ? pPhaseOrder.Count : 0; }
	}

	/// <summary>
	/// Returns the phases that belong to the PhaseController.
	/// </summary>
	/// <returns>A list of phases.</returns>
	public List<Phase> phases
	{
		// Returns a copy, so changing the list does not touch pPhases.
		get { return new List<Phase>(pPhases); }
	}

	/// <summary>
	/// The amount of phase slots that exist in the game.
	/// </summary>
	public int phaseCount
	{
		get { return pPhases != null ? pPhases.Length : 0; }
	}

	/// <summary>
	/// Returns the Phase object at the specificied index.
	/// </summary>
	/// <param name="index">The index of the phase to retrieve</param>
	/// <returns>A Phase object with the phase at the index</returns>
	public Phase this[int index]
	{
		get
		{
			// Indexes the order, not the instance array.
			if (pPhaseOrder == null || index < 0 || index >= count)
				return null;

			return getPhase(pPhaseOrder[index]);
		}
	}

	/// <summary>
	/// Returns the Phase object based on the phase type passed.
	/// </summary>
	/// <param name="phase">The phase type of the phase to retrieve</param>
	/// <returns>A Phase object with the phase type inserted</returns>
	public Phase this[GamePhaseType phase]
	{
		get { return getPhase(phase); }
	}

	/// <summary>
	/// Adds a phase to the current order.
	/// </summary>
	/// <param name="phase">The phase name to add.</param>
	public void addPhase(GamePhaseType phase)
	{
		if (pPhaseOrder == null)
			pPhaseOrder = new List<GamePhaseType>();

		// None is ignored. Duplicates are kept, each as its own slot.
		if (phase != GamePhaseType.None)
			pPhaseOrder.Add(phase);
	}

	/// <summary>
	/// Checks if the current phase list contains the phase name passed.
	/// </summary>
	/// <param name="phase">The phase name to check for.</param>
	/// <returns><c>True</c> if the phase exists, <c>false</c> if does not exist.</returns>
	public bool contains(GamePhaseType phase)
	{
		// This is a loop because there is only ~21 phases at most. Computationally, it is not a large effort.
		// If this would take ~100 phases, it would be faster to use a dictionary.
		for (int i = 0, cnt = phaseCount; i < cnt; i++)
		{
			if (pPhases[i].type == phase)
				return true;
		}

		return false;
	}

	/// <summary>
	/// Starts the next phase in the phase order.
	/// </summary>
	public void startNextPhase()
	{
		advanceToNextPhase();
		onNewPhaseStarted();
	}

	public void advanceToNextPhase()
	{
		if (current == null)
			return;

		// The scenario and map endExecute both run, then reset(false), while current still refers
		// to the finished phase.
		current.endExecute(GM.sc);
		current.endExecute(GSM.map);
		current.reset(false);

		// Kept so the disabled-phase loop below can stop when it wraps back to this phase.
		GamePhaseType previousType = current.type;

		// Override summary if it is the beginning of the player's turn and a summary has unviewed statistics for the player
		if (previousType == GamePhaseType.BeginTurn)
		{
			// At BeginTurn, Summary is forced next when it has statistics to show. The constructor
			// does not put Summary in the order, so this override is how it is reached.
			PhaseSummary pSummary = getPhase(GamePhaseType.Summary) as PhaseSummary;
			if ((pSummary != null) && (pSummary.canExecute(GM.sc)))
				overrideNextPhase = GamePhaseType.Summary;
		}

		// If in a PBEM game where a player has won, skip the rest of the phases. Go straight to End Turn
		if ((previousType == GamePhaseType.Summary) &&
			(GM.currentScenario.outcomeType != GameOutcomeType.None) &&
			(GM.currentScenario.match.type == MatchType.Email))
		{
			// After Summary in an email match with an outcome, every phase up to EndTurn is
			// skipped.
			overrideNextPhase = GamePhaseType.EndTurn;
		}

		// Go to the next phase
		if ((GM.userProfile != null) && (previousType != GamePhaseType.None))
		{
			// Nothing moves without a user profile, or while the previous type is None.
			moveToNextPhase(GM.sc);
			// Phases the user profile disables are passed over. The loop also stops on reaching
			// previousType, so it cannot cycle forever when every other phase is disabled.
			GamePhaseType type = current.type;

			// Cycle over all disabled phases
			while (!GM.userProfile.isEnabled(type) && previousType != type)
			{
				moveToNextPhase(GM.sc);
				type = current.type;
			}

			if (SharedData.debugMode)
				Debug.Log(string.Format("======================== {0} ========================", type));

			// Retrigger units display info event from previous selection
			GM.sc.OnPhaseChanged();
		}
	}

	/// <summary>
	/// After the phase has been initialized, call this to update the logic and interface. Separated out so PhaseIncome can start
	/// its timer after the GMGame and GMWorld scenes have been loaded.
	/// </summary>
	public void onNewPhaseStarted()
	{
		if (current == null)
			return;

		// Current logic conflicts!
		// There is logic that requires phase changes within BeginTurn and Summary to be skipped.
		// In Email matchs, BeginTurn should be skipped if there is a winner. Summary should be done first.
		// This if-statement checks for these conditions and advances the phase if they are met.

		if (
			(current.type == GamePhaseType.BeginTurn) &&
			(GM.currentScenario.outcomeType != GameOutcomeType.None) &&
			(GM.currentScenario.match.type == MatchType.Email)
		)
		{
			// This re-enters advanceToNextPhase while leaving BeginTurn, so the Summary override
			// set there can apply. The rest of this method then runs for the new phase.
			advanceToNextPhase();
		}

		if (SharedData.randomLog != null) 
			SharedData.randomLog.write("***** Entering new phase " + current.name + " *****", true);
		// Cleared for every new phase so its pre-phase cards are offered once. executeCurrentPhase
		// sets it again.
		prePhaseCardsPlayed = false;

		GSM.map.onPhaseChanged();

		// Hide all messages
		MonoSingleton<InGameMessageManager>.Instance.hide(UIMessageType.Static);

		// Automatically save after each phase - this will capture the start of a new phase
		MonoSingleton<GlobalManager>.Instance.autoSave(false);

		// Players whose type is default(PlayerType) only notify GSM for phases flagged
		// isAIPlayable.
		if (GM.players.current.playerType != default(PlayerType) || current.isAIPlayable)
			GSM.OnPhaseChanged();

		// Initialize the phase - it isn't executed yet, just initialized
		current.EarlyInit(GM.sc);
		GM.gameScene.showNextPhaseButton(false);

		// Lets the phase end itself by starting the next one.
		current.onAutoPass = startNextPhase;

		// Setup relevant guiCards
		GSM.guiCards.OnNewPhaseStarted(onCardsUpdated);
	}

	/// <summary>
	/// This is called after the cards are updated.
	/// </summary>
	protected void onCardsUpdated()
	{
		// Second step of the chain that runs cards, then events, then messages, then pre-phase
		// cards, then execution. Each step runs from the previous one's callback, and Battle skips
		// the events callback.
		GSM.hud.updateStackViewer();

		// Battle phase handles the event updates differently
		if (currentPhaseType != GamePhaseType.Battle)
			GM.events.OnNewPhaseStarted(onEventsUpdated);
		else
			onEventsUpdated();
	}

	/// <summary>
	/// This is called after the events are updated.
	/// </summary>
	public void onEventsUpdated()
	{
		GSM.hud.updateStackViewer();

		// Null for the pre-battle phases and for a Battle without a controller. Those go straight
		// to card play.
		Phase pMsgSource = getMessageSourcePhase();
		if (pMsgSource != null)
		{
			// Add all relevant phase messages
			MonoSingleton<PhaseMessageManager>.Instance.setPhase(pMsgSource);
			MonoSingleton<PhaseMessageManager>.Instance.displayMessagesOnStart(false, executePrePhaseCardPlay);
		}
		else
		{
			executePrePhaseCardPlay();
		}
	}

	/// <summary>
	/// This function can be called from within PhaseMessageManager to handle the next step.
	/// </summary>
	public void executePrePhaseCardPlay()
	{
		GSM.hud.updateStackViewer();
		ScenarioController sc = GM.sc;

		// Battle and Siege never get pre-phase cards here. The flag stops a second offer when this
		// is called back after the cards are played.
		if (current.hasPlayableCards && !prePhaseCardsPlayed && currentPhaseType != GamePhaseType.Battle && currentPhaseType != GamePhaseType.Siege)
		{
			// If the current phase has cards available to be played, they should be played before executing the phase.
			// If they are played some are played, it is the responsibility of GSM.guiCards to call this function again
			// once all the cards are played.
			GSM.guiCards.startPrePhaseCardPlay(executeCurrentPhase);
		}
		else
		{
			// There are not any pre-phase cards, so initializing the phase logic can commence.
			executeCurrentPhase();
		}
	}

	/// <summary>
	/// This is called after the pre-phase cards are played.
	/// </summary>
	protected void executeCurrentPhase()
	{
		GSM.hud.updateStackViewer();
		ScenarioController sc = GM.sc;

		if (current == null)
			return;

		// Set before Init so later calls into executePrePhaseCardPlay go straight to execution.
		prePhaseCardsPlayed = true;

		// Can be true (phase occurs) or false (phase skipped)
		if (!current.Init(GM.sc))
		{
			// If the phase is skipped, shake any cards with active modifications
			GSM.guiCards.shakeRecentlyActiveCards(null);
			startNextPhase();
			return;
		}

		// Run the AI computation (i.e., let the computer do ALL moves) if:
			// 1.) It's the computer's turn
			// 2.) The phase is not one the AI plays through the regular phase flow
		if (sc.Players.current.isComputer && !current.isAIPlayable)
		{
			// If the unit data is set up fine, then you let the AI execute the rest of the turn
			if (current.executeAI(sc, GSM.map))
				current.onExecutionSuccess();

			// Then move to the next phase
			startNextPhase();
		}
		else
		{
			// Apply map modifications first because they affect cities, which can affect other phases.
			// If a phase modifies a city, applyMapModifications MUST be applied first.
			if (!current.applyMapModification(GSM.map))
			{
				// A false result skips the phase without messages or onExecutionSuccess.
				startNextPhase();
				return;
			}

			// Initialize to the first valid stack target list of a movement phase
			if (GSM.hud != null && sc.Players.current.isHuman && current.isControllableMovementPhase)
				GSM.hud.showStackCycle(true);

			// If the phase can not be executed due to unit data not being set up fine, then we skip this phase
			if (!current.execute(GM.sc))
			{
				startNextPhase();
				return;
			}

			// Phase is eligible for messages, so display them
			Phase pMsgSource = getMessageSourcePhase();
			// pMsgSource can be null here, for the same cases as in onEventsUpdated.
			MonoSingleton<PhaseMessageManager>.Instance.setPhase(pMsgSource);
			MonoSingleton<PhaseMessageManager>.Instance.displayMessagesOnStart(true);

			GSM.OnPhaseExecuted();

			// If the phase launches a scene, do that first
			if (!string.IsNullOrEmpty(current.initSceneName) && !current.cancelInitScene)
				MonoSingleton<GlobalManager>.Instance.sceneLoader.pushScene(current.initSceneName, true, true);

			// Only perform this stuff if the phase is a real execution
			current.onExecutionSuccess();
		}
	}

	public void moveToNextPhase(ScenarioController sController)
	{
		bool validMPhase = false;

		if (GM.isDebugging)
			MonoSingleton<GlobalManager>.Instance.CheckGameState(true);

		// Check for an override next phase (i.e. the damn breakthrough phase) and return immediately
		if (overrideNextPhase != GamePhaseType.None && contains(overrideNextPhase))
		{
			// The override bypasses the order walk and leaves pCurrentOrderIndex alone, so once it
			// ends the walk resumes after the slot that was current before it. contains checks all
			// instances, so the override may name a phase outside the order.
			currentPhaseType = overrideNextPhase;
			overrideNextPhase = GamePhaseType.None;
			return;
		}

		Phase pNext = null;
		NationSide cSide = sController.Players.current.nationSide;
		// Start slot. Reaching it again ends the search and keeps that phase.
		int tStart = pCurrentOrderIndex;

		do
		{
			// Wraps around the order. With the 22 slots built in the constructor, index 21
			// (EndTurn) goes to 0 (BeginTurn).
			pCurrentOrderIndex = (++pCurrentOrderIndex) % count;
			pNext = this[pCurrentOrderIndex];

			// && binds tighter than ||, so a true isActive makes the phase valid on its own.
			// Otherwise it needs playable cards or activable events, together with
			// isActiveForScenario. A skipped phase leaves validMPhase false and the walk goes on.
			if (!phaseIsSkipped(pNext, cSide))
			{
				// Compute this boolean this way to avoid short circuiting. pNext.isActiveForScenario() may perform some calculation
				// that must be done regardless.
				validMPhase = (sController.Cards.updatePlayableCards(sController.Players.current, sController, null, pNext.type) ||
								sController.Events.UpdateActivableEvents(sController.Players.current, null, pNext.type)) && 
								pNext.isActiveForScenario(sController) || pNext.isActive(sController);
			}

			// For the sake of bad phase type implementation, dissalow running past itself
		} while (!validMPhase && tStart != pCurrentOrderIndex);

		// After a regular step, currentPhaseType always matches the slot at the index.
		currentPhaseType = pPhaseOrder[pCurrentOrderIndex];
	}

	public Phase getNextPhase(ScenarioController sController)
	{
		bool validMPhase = false;
		// int.MaxValue never equals an order index, so the loop body runs at least once.
		int idxStart = int.MaxValue;
		// Works on a local index, so pCurrentOrderIndex and currentPhaseType are never changed.
		// Unlike moveToNextPhase, it does not consult activable events.
		int idxEnd = pCurrentOrderIndex;

		// Check for an override next phase (i.e. the damn breakthrough phase) and return immediately
		if (overrideNextPhase != GamePhaseType.None && contains(overrideNextPhase))
			return getPhase(overrideNextPhase);

		Phase pNext = null;
		// No current player means no side to test, so null is returned.
		if (sController.Players.current == null)
			return null;
		NationSide cSide = sController.Players.current.nationSide;

		while (!validMPhase && idxStart != idxEnd)
		{
			idxStart = idxEnd;
			if (++idxEnd >= count)
				idxEnd = 0;
			pNext = this[idxEnd];

			if (pNext != null && !phaseIsSkipped(pNext, cSide))
			{
				// Compute this boolean this way to avoid short circuiting. pNext.isActiveForScenario() may perform some calculation
				// that must be done regardless.
				validMPhase = (sController.Cards.updatePlayableCards(sController.Players.current, sController, null, pNext.type)) && 
								pNext.isActiveForScenario(sController) || pNext.isActive(sController);
			}

			// For the sake of bad phase type implementation, dissalow running past itself
		}

		return pNext;
	}

	/// <summary>
	/// This is called after the battle is initialized (single battle) or at the beginning of a battle sequence (siege only).
	/// This is needed because the PhaseBattleDetails (naval or ground) must reset its $bc information and setup messages if
	/// it is not the first battle.
	/// </summary>
	/// <param name="bc">The newly initialized battle controller that was used to init the plugin.</param>
	public void onNewBattleStarted(BattleController bc)
	{
		GM.events.OnNewPhaseStarted(null, bc);
	}

	protected bool phaseIsSkipped(Phase p, NationSide currentSide)
	{
		// A null phase or side counts as not skipped.
		if (p == null || currentSide == null)
			return false;

		ModificatorList mods = p.GetModifiers().withEffect(ModificatorEffectType.SkipPhase);

		for (int i = 0; i < mods.count; i++)
		{
			Modificator mod = mods[i];
			// Skipped when any SkipPhase modifier lists the current side's id.
			if (!ListUtil.isNullOrEmpty(mod.refIds) && mod.refIds.Contains(currentSide.id))
				return true;
		}

		return false;
	}

	/// <summary>
	/// Sets the current phase to the one passed.
	/// </summary>
	/// <param name="phase">The new current phase.</param>
	public void setPhase(GamePhaseType phase)
	{
		// Types without an instance are ignored. Only currentPhaseType changes, and the next
		// regular step still continues from pCurrentOrderIndex.
		for (int i = 0, cnt = phaseCount; i < cnt; i++)
		{
			if (pPhases[i].type == phase)
			{
				currentPhaseType = phase;
				break;
			}
		}
	}

	/// <summary>
	/// Gets a specific phase by checking its type.
	/// </summary>
	/// <param name="phase">The phase type.</param>
	/// <returns></returns>
	public Phase getPhase(GamePhaseType phase)
	{
		// This is a loop because there is only ~21 phases at most. Computationally, it is not a large effort.
		// If this would take ~100 phases, it would be faster to use a dictionary.
		for (int i = 0, cnt = phaseCount; i < cnt; i++)
		{
			if (pPhases[i].type == phase)
				return pPhases[i];
		}

		return null;
	}

	/// <summary>
	/// Helper function that returns the index of the specific phase in the phase order.
	/// </summary>
	/// <param name="phase">The specific phase.</param>
	/// <returns>An int with the index of the phase.</returns>
	public int orderIndexOf(GamePhaseType phase)
	{
		// First match only. AerialBackMovement always reports index 2, and a type not in the order
		// gives -1.
		return pPhaseOrder.IndexOf(phase);
	}

	/// <summary>
	/// Simple test to see if the current phase is after the phase passed.
	/// </summary>
	/// <param name="phase">The phase to check against the current phase.</param>
	/// <returns>A <c>bool</c> that is <c>true</c> if the current phase is after the phase passed, <c>false</c> otherwise.</returns>
	public bool currentIsAfter(GamePhaseType phase)
	{
		// A type absent from the order gives -1, which makes this true and currentIsBefore false.
		return (orderIndexOf(phase) < pCurrentOrderIndex);
	}

	/// <summary>
	/// Determines if phaseA happens after phaseB by comparing their order.
	/// </summary>
	/// <param name="phaseA">One of the phases to test.</param>
	/// <param name="phaseB">One of the phases to test.</param>
	/// <returns><c>true</c> if phaseA is after phaseB.</returns>
	public bool phaseIsAfter(GamePhaseType phaseA, GamePhaseType phaseB)
	{
		// b holds phaseA's index and a holds phaseB's, so the result is index(phaseA) >
		// index(phaseB).
		int b = orderIndexOf(phaseA);
		int a = orderIndexOf(phaseB);

		return (b > a);
	}

	/// <summary>
	/// Simple test to see if the current phase is before the phase passed.
	/// </summary>
	/// <param name="phase">The phase to check against the current phase.</param>
	/// <returns>A <c>bool</c> that is <c>true</c> if the current phase is before the phase passed, <c>false</c> otherwise.</returns>
	public bool currentIsBefore(GamePhaseType phase)
	{
		return (orderIndexOf(phase) > pCurrentOrderIndex);
	}

	/// <summary>
	/// Gets a value indicating whether the current phase is the last phase.
	/// </summary>
	/// <value><c>true</c> if the current phase is the last phase; otherwise, <c>false</c>.</value>
	public bool currentIsLast
	{
		get { return pCurrentOrderIndex == (count - 1); }
	}

	/// <summary>
	/// Gets a value indicating whether the current phase is the first phase.
	/// </summary>
	/// <value><c>true</c> if the current phase is the first phase; otherwise, <c>false</c>.</value>
	public bool currentIsFirst
	{
		get { return pCurrentOrderIndex == 0; }
	}

	/// <summary>
	/// Gets a value indicating whether the siege phase is active for the current scenario.
	/// </summary>
	public bool siegesEnabled
	{
		get
		{
			PhaseSiege pSiege = getPhase(GamePhaseType.Siege) as PhaseSiege;
			return pSiege.isActiveForScenario(GM.sc);
		}
	}

	/// <summary>
	/// Gets the phase that contains the next instance of PhaseMessage.
	/// </summary>
	/// <returns></returns>
	public Phase getMessageSourcePhase()
	{
		// Pre-battle phases return null so their messages are not shown twice. Battle maps onto
		// them below instead.
		if (current == null)
			return null;

		// Prevent double messages
		if (current.type == GamePhaseType.PreNavalBattle || current.type == GamePhaseType.PreGroundBattle)
			return null;

		// Battle instances use their BattleController for this feat
		if (current.type == GamePhaseType.Battle)
		{
			PhaseBattle pBattle = current as PhaseBattle;
			if (pBattle.battleCtlr == null)
				return null;

			// Land and Sea battles take messages from their pre-battle phase. Any other domain
			// falls through to the Battle phase itself.
			if (pBattle.battleCtlr.Domain == DomainType.Land)
				return getPhase(GamePhaseType.PreGroundBattle);
			else if (pBattle.battleCtlr.Domain == DomainType.Sea)
				return getPhase(GamePhaseType.PreNavalBattle);
		}

		// Use the current phase by default
		return current;
	}

	#region IJSON Implementation
	/// <summary>
	/// Returns a dictionary with the entire state of the game, as represented in the PhaseController.
	/// </summary>
	/// <returns></returns>
	public override Dictionary<string, System.Object> toDictionary()
	{
		Dictionary<string, System.Object> objs = new Dictionary<string, System.Object>();

		// Get the peace phases
		List<System.Object> peacePhases = new List<System.Object>();
		int count = this.count;
		// One entry per slot, so the twice-listed AerialBackMovement is written twice. Battle is
		// appended because it is not in the order, and other instances outside the order are not
		// saved.
		for (int i = 0; i < count; i++)
		{
			Phase p = getPhase(pPhaseOrder[i]);
			if (p != null)
				peacePhases.Add(p.toDictionary());
		}

		// Get the battle phase
		Phase battlePhase = getPhase(GamePhaseType.Battle);
		if (battlePhase != null)
			peacePhases.Add(battlePhase.toDictionary());

		objs.Add("phaseList", peacePhases);
		objs.Add("override", overrideNextPhase.ToString());
		// Saved as the order index. currentPhaseType itself is not stored.
		objs.Add("current", pCurrentOrderIndex);
		objs.Add("prePhaseCardsPlayed", prePhaseCardsPlayed);
		peacePhases = null;

		return objs;
	}

	/// <summary>
	/// Given a dictionary, this parses the segment and updates the PhaseController accordingly.
	/// </summary>
	/// <param name="parser">The JSON segment pertaining to the PhaseController.</param>
	/// <returns>True if successful, false if not.</returns>
	public override bool fromDictionary(Dictionary<string, System.Object> parser, bool fromSave)
	{
		// Null input fails. A save nests this segment under "phases", otherwise the dictionary is
		// used as given.
		if (parser == null)
			return false;

		// Need to get the inner dictionary if fromSave is true
		if (parser.ContainsKey("phases"))
			parser = parser["phases"] as Dictionary<string, System.Object>;

		List<System.Object> phaseData = null;
		// Get the phases
		if (parser.ContainsKey("phaseList"))
			phaseData = parser["phaseList"] as List<System.Object>;
		else
			return false;

		Phase p = null;
		int count = phaseData.Count;
		Dictionary<string, System.Object> phaseDict = null;
		for (int i = 0; i < count; i++)
		{
			phaseDict = phaseData[i] as Dictionary<string, System.Object>;

			if (phaseDict != null)
			{
				GamePhaseType type = EnumTypes.str2EnumType<GamePhaseType>(ParserUtil.GetString(phaseDict, "type", GamePhaseType.None.ToString()), GamePhaseType.None);

				// Entries load by type into the shared instance. A type without an instance is
				// ignored, and a repeated type loads twice, so the last entry wins.
				p = getPhase(type);

				if (p != null)
					p.fromDictionary(phaseDict, fromSave);
			}
		}

		// Get the current phase
		pCurrentOrderIndex = ParserUtil.GetInt32(parser, "current");
		// currentPhaseType is not restored here. current derives it from this index only while it
		// is None.
		if (pCurrentOrderIndex < 0)
			pCurrentOrderIndex = 0;
		// Missing keys fall back to None and to the current prePhaseCardsPlayed value.
		overrideNextPhase = EnumTypes.str2EnumType<GamePhaseType>(ParserUtil.GetString(parser, "override", GamePhaseType.None.ToString()), GamePhaseType.None);
		prePhaseCardsPlayed = ParserUtil.GetBoolean(parser, "prePhaseCardsPlayed", prePhaseCardsPlayed);

		// Clean-up
		phaseData = null;
		p = null;

		return true;
	}

	/// <summary>
	/// Updates all the id models that have references to other ids
	/// </summary>
	public override void updateIdModels(ScenarioController sc, bool fromSave)
    {
		int count = phaseCount;
		for (int i = 0; i < count; i++)
			pPhases[i].updateIdModels(sc);
	}
	#endregion
}
