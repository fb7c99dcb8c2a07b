/*
 * Works out which RegionState a destination region gets for a stack moving along a planned path,
 * such as pass, battle, conquer, intercept or an invalid move. CalculateMoveState routes by the
 * movement's domain to separate land, sea and air rule sets. Each rule set returns at the first
 * matching check, and CombineStateAndOverstacking folds the stacking result into the chosen state.
 * The sea and land rules also write states onto path regions through the region controller, and
 * the sea rules read the state already set on the previous region, so regions should be evaluated
 * in path order. The rest of the class holds four state-category lists with their lookup
 * predicates, connection passability checks, dice tests for recon and air interception,
 * reachable-region state collection through PathFinding, and a stacking-excess calculation.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public static class MovementRules
{
	/// <summary>
	/// Read from GM.regions on every access rather than cached, so it always reflects the current
	/// controller.
	/// </summary>
	private static RegionController rc { get { return GM.regions; } }

	/// <summary>
	/// Movement-failure states, tested through MovementFails. MoveSelectedBattleAndOverstacking is
	/// listed here, so combining a battle with overstacking turns a battle into a failed move.
	/// </summary>
	public static readonly RegionState[] MovementFailsStateArray = new RegionState[]
	{
		RegionState.MoveSelectedBattleAndOverstacking, RegionState.MoveSelectedCrossedEnemy, RegionState.MoveSelectedFail,
		RegionState.MoveSelectedInvalidConnection, RegionState.MoveSelectedInvalidDisembark, RegionState.MoveSelectedInvalidDomain,
		RegionState.MoveSelectedInvalidEmbarkNoTransport, RegionState.MoveSelectedInvalidEmbarkNoTransportCapacity,
		RegionState.MoveSelectedInvalidEmbarkNoValidConnection, RegionState.MoveSelectedIsolatedSeaLeaders,
		RegionState.MoveSelectedNoCombatUnit, RegionState.MoveSelectedNoLeader, RegionState.MoveSelectedNoMoveLeft, RegionState.MoveSelectedNoUnitCanFight,
		RegionState.MoveSelectedRegionInBattle
	};

	/// <summary>
	/// Forbidden states, tested through MovementForbidden; none of the calculators in this class
	/// return them.
	/// </summary>
	public static readonly RegionState[] MovementForbiddenStateArray = new RegionState[]
	{
		RegionState.MoveUnitNotAccepted, RegionState.MoveUnitNotAcceptedDiplomacy, RegionState.MoveUnitIndigenousCannotLeave, RegionState.MoveNotAuthorized,
		RegionState.MoveNotPlayable
	};

	/// <summary>
	/// States that allow the move with no triggered event. MoveSelectedOverstacking is included, so
	/// overstacking on its own does not block a move.
	/// </summary>
	public static readonly RegionState[] MovementPossibleStateArray = new RegionState[]
	{
		RegionState.MoveSelectedConquer, RegionState.MoveSelectedPass, RegionState.MoveSelectedPassDisembark, RegionState.MoveSelectedPassEmbark,
		RegionState.MoveSelectedPassFromPort, RegionState.MoveSelectedPassLoadInStructure, RegionState.MoveSelectedPassLoadInUnit,
		RegionState.MoveSelectedPassToPort, RegionState.MoveSelectedOverstacking
	};

	/// <summary>
	/// States that allow the move but trigger an event such as a battle, interception,
	/// anti-aircraft fire, blockade, crush or siege. The intercept and anti-aircraft overstacking
	/// variants stay in this group, unlike battle plus overstacking.
	/// </summary>
	public static readonly RegionState[] MovementPossibleWithEventStateArray = new RegionState[]
	{
		RegionState.MoveSelectedAntiAircraft, RegionState.MoveSelectedAntiAircraftAndOverstacking, RegionState.MoveSelectedBattle, RegionState.MoveSelectedBlockade,
		RegionState.MoveSelectedBreaksBlockade, RegionState.MoveSelectedCrush, RegionState.MoveSelectedCrushNoCombatUnit, RegionState.MoveSelectedIntercept,
		RegionState.MoveSelectedInterceptAndOverstacking, RegionState.MoveSelectedSiege
	};

	public static RegionState CalculateMoveState(Region destRegion, StackMovement stackMovement, UnitStack movingStack, int scheduledStackingChange = 0, bool showState = true)
	{
		// Checked before any domain logic: once the path has at least one step, a stack with no
		// move range left fails whatever the destination is.
		if (stackMovement.count >= 1 && movingStack.moveRange() == 0)
			return RegionState.MoveSelectedNoMoveLeft;

		RegionState regionState;
		// scheduledStackingChange reaches only the land rules, and the air rules ignore showState.
		// Space and any other domain not listed fall to the default branch and get InvalidDomain.
		switch (stackMovement.MoveDomain)
		{
		case DomainType.Land:
			regionState = CalculateMoveStateLand(destRegion, stackMovement, movingStack, scheduledStackingChange, showState);
			break;
		case DomainType.Sea:
			regionState = CalculateMoveStateSea(destRegion, stackMovement, movingStack, showState);
			break;
		case DomainType.Air:
			regionState = CalculateMoveStateAir(destRegion, stackMovement, movingStack);
			break;
		default:
			regionState = RegionState.MoveSelectedInvalidDomain;
			break;
		}

		return regionState;
	}

	// Note: Don't use a stackMovement with more than 2 regions!!! Use stackMovement.first and stackMovement.second for each region.
	private static RegionState CalculateMoveStateSea(Region destRegion, StackMovement stackMovement, UnitStack movingStack, bool showState = true)
	{
		// Sea rules. A null movement or destination gives Fail rather than an exception.
		if (stackMovement == null || destRegion == null)
			return RegionState.MoveSelectedFail;

		var overstacking = false;
		var regionState = RegionState.MoveSelectedPass;

		// The move-point check is skipped when the move is free or the path is still empty, that
		// is, when the destination is the stack's own position.
		if (!stackMovement.NoMoveCost && stackMovement.count != 0 && !stackMovement.EnoughMovePoints(destRegion))
			return RegionState.MoveSelectedNoMoveLeft;

		var side = GM.nationSides.sideFor(movingStack);
		var enemyUnitInRegion = destRegion.unitsEnemy(side);
		var hostUnitsInRegion = destRegion.unitsAllied(side);
		// If the stack cannot move by sea or the region refuses sea units, the only success is
		// entering a land region's port from the sea. That needs a path with steps, a port owned
		// by the moving side, a non-land previous region already marked Pass or Blockade, and a
		// connection with a port for this side; anything else gives InvalidDomain.
		if (!movingStack.hasMoveDomain(DomainType.Sea) || !destRegion.accept(DomainType.Sea, true))
		{
			if (destRegion.domain == DomainType.Land && stackMovement.count != 0)
			{
				var sideMovingStack = GM.nationSides[movingStack];
				var lastRegion = stackMovement.lastRegion;
				if (lastRegion != null)
				{
					var port = destRegion.port;
					if (port == null || !sideMovingStack.contains(port.structure.Nation))
						return RegionState.MoveSelectedInvalidDomain;

					var connection = lastRegion.connectionWith(destRegion);
					// This reads the state an earlier call stored on the previous region, so the
					// previous step must already have been evaluated.
					if (connection != null && lastRegion.domain != DomainType.Land && (lastRegion.state == RegionState.MoveSelectedPass || lastRegion.state == RegionState.MoveSelectedBlockade) && connection.hasPort(side))
						return RegionState.MoveSelectedPassToPort;
				}
			}
			return RegionState.MoveSelectedInvalidDomain;
		}

		// Staying in the current region with no enemies present is always a plain pass.
		if (stackMovement.count == 0 && enemyUnitInRegion.count == 0 && destRegion.contains(movingStack))
			return RegionState.MoveSelectedPass;

		// First step out of a port region. The port region's displayed state is cleared to None
		// and the result is set to PassFromPort, which survives only if no later check returns
		// something else.
		if (stackMovement.count == 1 && stackMovement.firstRegion.hasPort)
		{
			var conn = destRegion.connectionWith(stackMovement.firstRegion);
			if (!stackMovement.CanPassThrough(conn, DomainType.Sea, stackMovement.firstRegion))
				return RegionState.MoveSelectedInvalidConnection;

			rc.setRegionState(stackMovement[0], RegionState.None, showState, false);
			regionState = RegionState.MoveSelectedPassFromPort;
		}
		else if (stackMovement.count > 0 && !stackMovement.HasValidConnections(destRegion))
			return RegionState.MoveSelectedInvalidConnection;

		var unitsInSeaList = hostUnitsInRegion;
		int enemyUnitCount = enemyUnitInRegion.count;
		// Joining a region that is already in battle alongside allied units is refused unless the
		// side or a region modifier allows multi-stack attacks.
		if (destRegion.isInBattle && unitsInSeaList.count != 0 && !side.multiStackAttack && !destRegion.GetModifiers().hasEffect(ModificatorEffectType.RegionMultiStackAttack) && !destRegion.GetModifiers().hasEffect(ModificatorEffectType.RegionMultiStackAttackLateSkip))
			return RegionState.MoveSelectedRegionInBattle;
		// A stack made only of leaders cannot end up in a sea region with no allied units to join.
		if (movingStack.hasOnlyLeader() && destRegion.domain == DomainType.Sea && unitsInSeaList.count == 0)
			return RegionState.MoveSelectedIsolatedSeaLeaders;

		// A path that already passed through a battle cannot continue into a region that is not
		// itself in battle.
		if (!destRegion.isInBattle && (stackMovement.Contains(RegionState.MoveSelectedBattle) || stackMovement.ContainsBattle()))
			return RegionState.MoveSelectedCrossedEnemy;

		// Stacking counts only when leaving the first region. It adds the moving stack to allied
		// units whose main move domain is sea; for example, 3 plus 4 equals 7, which exceeds a
		// limit of 6 and sets overstacking.
		if (stackMovement.firstRegion != destRegion)
		{
			var stackingValueSum = movingStack.stackingValue + unitsInSeaList.withMainMoveDomain(DomainType.Sea).stackingValue;
			overstacking = stackingValueSum > destRegion.GetStackingLimit;
		}

		// Combat is considered only when both the enemies and the moving stack are visible. Hidden
		// stacks skip straight to the blockade checks.
		if (enemyUnitCount != 0 && !enemyUnitInRegion.isHidden() && !movingStack.isHidden())
		{
			var movingStackWithCombatUnit = movingStack.withCategory(UnitCategoryType.Combat);
			// A stack with no combat units may still join an ongoing battle beside allied units
			// that are not hosted; otherwise it gets NoCombatUnit.
			if (movingStackWithCombatUnit.count == 0)
			{
				if (destRegion.isInBattle && hostUnitsInRegion.count != 0  && !hostUnitsInRegion.insideHost)
					return CombineStateAndOverstacking(RegionState.MoveSelectedBattle, overstacking);

				return CombineStateAndOverstacking(RegionState.MoveSelectedNoCombatUnit, overstacking);
			}

			var enemyCombatUnits = enemyUnitInRegion.withCategory(UnitCategoryType.Combat);
			// Enemies without any combat units are crushed rather than fought.
			if (Util.isNullOrEmpty(enemyCombatUnits))
				return CombineStateAndOverstacking(RegionState.MoveSelectedCrushNoCombatUnit, overstacking);
			var seaImmobileOrTransportUnits = enemyUnitInRegion.withMainMoveDomain(DomainType.Sea);
			// If every enemy moves mainly by sea and the stack has no sea combat ability, nobody
			// can fight. If every enemy is an air unit with no sea combat, and the stack cannot
			// fight in the air, the region is simply conquered.
			if (enemyUnitCount == seaImmobileOrTransportUnits.count && movingStack.withCombatDomain(DomainType.Sea).count == 0)
				return CombineStateAndOverstacking(RegionState.MoveSelectedNoUnitCanFight, overstacking);
			else if (enemyUnitCount == enemyUnitInRegion.withMainMoveDomain(DomainType.Air).count
				&& enemyUnitInRegion.withCombatDomain(DomainType.Sea).count == 0
				&& movingStack.withCombatDomain(DomainType.Air).count == 0)
				return CombineStateAndOverstacking(RegionState.MoveSelectedConquer, overstacking);

			return CombineStateAndOverstacking(RegionState.MoveSelectedBattle, overstacking);
		}

		List<Region> blockadedConnections;
		// simulateBlockade's return value means this move sets up a blockade. Its out list, read
		// only when that is empty, means existing blockaded connections are broken instead.
		if (!ListUtil.isNullOrEmpty(SiegeRules.simulateBlockade(destRegion, movingStack, GM.sc, out blockadedConnections)))
			return CombineStateAndOverstacking(RegionState.MoveSelectedBlockade, overstacking);
		if (!ListUtil.isNullOrEmpty(blockadedConnections))
			return CombineStateAndOverstacking(RegionState.MoveSelectedBreaksBlockade, overstacking);

		// Plain Overstacking replaces any PassFromPort result set earlier.
		if (overstacking)
			return RegionState.MoveSelectedOverstacking;

		// just in case firstRegion is a land region with "pass" state: pass has been discarded, now set state to "pass".
		if (stackMovement.count == 2 && stackMovement[0].domain == DomainType.Land &&
		    stackMovement[0].state != RegionState.MoveSelectedPass)
			rc.setRegionState(stackMovement[0], RegionState.MoveSelectedPass, showState, false);

		// Either Pass or PassFromPort, depending on the port-exit branch above.
		return regionState;
	}

	// Note: Don't use a stackMovement with more than 2 regions!!! Use stackMovement.first and stackMovement.second for each region.
	private static RegionState CalculateMoveStateAir(Region destRegion, StackMovement stackMovement, UnitStack movingStack)
	{
		// Air rules. These never write region states.
		if (stackMovement == null || destRegion == null)
			return RegionState.MoveSelectedFail;

		if (!stackMovement.NoMoveCost && stackMovement.count != 0 && !stackMovement.EnoughMovePoints(destRegion))
			return RegionState.MoveSelectedNoMoveLeft;
		// The region must accept the domains shared by all units in the stack, which may be more
		// than Air alone.
		if (!destRegion.accept(movingStack.commonMoveDomains())) // Can accept Air+Sea for examples, i.e. not only Air
			return RegionState.MoveSelectedInvalidDomain;

		// Prevent crossing unaccessible connections.
		if (stackMovement.count != 0 && !destRegion.contains(movingStack) && !stackMovement.HasValidConnections(destRegion))
			return RegionState.MoveSelectedInvalidConnection;

		var side = GM.nationSides.sideFor(movingStack);
		// The moving stack is removed from the allied air units so that a stack already in the
		// region is not counted twice.
		var hostedUnitsCount = destRegion.unitsAllied(side).withMainMoveDomain(DomainType.Air);
		hostedUnitsCount.remove(movingStack);
		var overstacking = false;
		if (stackMovement.firstRegion != destRegion)
		{
			var stackingValue = movingStack.stackingValue + hostedUnitsCount.stackingValue;
			// Air units use the scenario's separate air stacking limit, not the region's general
			// limit.
			overstacking = stackingValue > GM.currentScenario.RegionAirStackingLimit(destRegion);
		}

		// Interception and anti-aircraft checks are skipped when the movement disables
		// interceptions or the stack cannot be intercepted.
		if (!stackMovement.NoInterceptions && !movingStack.cannotBeIntercepted)
		{
			var enemyUnit = destRegion.unitsEnemy(side, true);
			// Interceptors are gathered from the destination and from every connected region; null
			// connections and missing neighbours are skipped.
			var interceptingList = new UnitStack(enemyUnit.airInterceptors());
			for (int i = 0; i < destRegion.connectionsCount; i++)
			{
				var r = destRegion.connections[i]?.connectedRegion(destRegion);
				if (r != null)
					interceptingList.AddStack(r.unitsEnemy(side, true).airInterceptors());
			}

			// Potential air targets: enemy units whose main move domain is air, plus air-combat
			// air units carried by enemy transports.
			var airDestroyEnemy = enemyUnit.withMainMoveDomain(DomainType.Air);
			airDestroyEnemy.AddStack(enemyUnit.transportedUnits().withMainMoveDomain(DomainType.Air).withCombatDomain(DomainType.Air));

			// AA units should prevent landing/flying over if the target region has an enemy unit.
			// It's the reason why aaUnits() is separated on a different wider stack than interceptingList.
			var aaUnits = enemyUnit.aaUnits().withoutMainMoveDomain(DomainType.Air).withCombatDomain(DomainType.Air);
			// Anti-aircraft units that are not air units take precedence over any interception
			// result.
			if (Util.isNotEmpty(aaUnits))
				return CombineStateAndOverstacking(RegionState.MoveSelectedAntiAircraft, overstacking);
			
			if (interceptingList.count != 0)
			{
				var combatUnits = movingStack.withCategory(UnitCategoryType.Combat).withCombatDomain(DomainType.Air);
				// A stack with no air-capable combat units cannot face interceptors and fails,
				// without combining with overstacking.
				if (combatUnits.count == 0)
					return RegionState.MoveSelectedNoCombatUnit;

				// Make sure to check for AA units first (air interception).
				return CombineStateAndOverstacking(RegionState.MoveSelectedIntercept, overstacking);
			}

			// Even without enemy interceptors, a stack that has interceptors itself will intercept
			// enemy air units that are not inside a host.
			if (airDestroyEnemy.count > 0 && !airDestroyEnemy.insideHost && movingStack.hasAirInterceptor(false))
				return CombineStateAndOverstacking(RegionState.MoveSelectedIntercept, overstacking);
		}

		// Reached only if no interception or anti-aircraft state was returned.
		if (checkAirAttackOnLandOrSea(destRegion, side, movingStack))
			return CombineStateAndOverstacking(RegionState.MoveSelectedBattle, overstacking);

		if (!overstacking)
			return RegionState.MoveSelectedPass;

		return RegionState.MoveSelectedOverstacking;
	}

	public static bool checkAirAttackOnLandOrSea(Region destRegion, NationSide movingSide, UnitStack movingStack)
	{
		// Hidden or bombing stacks, a null side, and a stack the side does not own never count as
		// an air attack.
		if (destRegion == null || movingStack == null || movingStack.isHidden() || movingStack.isBombing || movingSide == null || !movingSide.owns(movingStack))
			return false;

		var enemyUnits = destRegion.unitsEnemy(movingSide).withoutHidden();
		var targetedUnits = enemyUnits.withMainMoveDomain(destRegion.domain);
		// Only visible enemies whose main move domain matches the region's domain are targets. For
		// example, in a sea region, land units being transported there are not targets.
		return targetedUnits.count != 0 && GM.units.CanAttack(movingStack, destRegion.domain, DomainType.Air);
	}

	private static RegionState CalculateMoveStateLand(Region destRegion, StackMovement stackMovement, UnitStack movingStack, int scheduledStackingChange, bool showState = true)
	{
		// Land rules. An empty moving stack also fails.
		if (stackMovement == null || destRegion == null || Util.isNullOrEmpty(movingStack))
			return RegionState.MoveSelectedFail;

		var overstacking = false;

		// When embarking, the previous region is marked InvalidDomain before any other check runs;
		// this side effect happens even if the method returns early.
		if (stackMovement.embark)
			rc.setRegionState(stackMovement.lastRegion, RegionState.MoveSelectedInvalidDomain, showState, false);
		// Disembarking is allowed only as a single step over a direct connection from the first
		// region.
		if (stackMovement.disembark && (stackMovement.count >= 2 || stackMovement.firstRegion.connectionWith(destRegion) == null))
			return RegionState.MoveSelectedInvalidDisembark;

		if (!stackMovement.NoMoveCost && stackMovement.count != 0 && !stackMovement.EnoughMovePoints(destRegion))
			return RegionState.MoveSelectedNoMoveLeft;

		var side = GM.nationSides.sideFor(movingStack);
		// If the stack cannot move by land or the region refuses land units, the move can only be
		// an embark onto allied stacks already in the region. The canEmbark result is mapped to
		// its matching state.
		if (!movingStack.hasMoveDomain(DomainType.Land) || !destRegion.accept(DomainType.Land, true))
		{
			var sideMovingStack = GM.nationSides[movingStack];
			if (Util.isNullOrEmpty(destRegion.unitsAlliedStackList(sideMovingStack)))
				return RegionState.MoveSelectedInvalidDomain;
			switch (destRegion.canEmbark(stackMovement.lastRegion, movingStack, sideMovingStack))
			{
			case EmbarkCasesType.Ok:
				return RegionState.MoveSelectedPassEmbark;
			case EmbarkCasesType.NoTransport:
				return RegionState.MoveSelectedInvalidEmbarkNoTransport;
			case EmbarkCasesType.NoTransportCapacity:
				return RegionState.MoveSelectedInvalidEmbarkNoTransportCapacity;
			case EmbarkCasesType.NoValidConnection:
				return RegionState.MoveSelectedInvalidEmbarkNoValidConnection;
			default:
				return RegionState.MoveSelectedInvalidDomain;
			}
		}

		var enemyUnitInRegion = destRegion.unitsEnemy(side);

		if (destRegion.structure != null && !side.contains(destRegion.structure.Nation) && !destRegion.structure.IsFortification) // structure is fortification : we do not consider it
		{
			// Structure with 0 unit inside is a conquerable structure : we consider it as a destructible unit to conquer it.
			enemyUnitInRegion.AddStack(destRegion.structure.ToStack.NewStackWith((Unit u) =>
				GM.units.CanAttack(u, DomainType.Land)));
		}

		// The region's nation side, when set, decides ownership; otherwise the region's nation
		// must belong to the moving side.
		var ownsRegion = destRegion.nationSide != null ? destRegion.nationSide == side : side.contains(destRegion.nation);

		// Always allow to pass throught regions we own or we control.
		if (stackMovement.count == 0 && enemyUnitInRegion.count == 0 && destRegion.contains(movingStack))
			return ownsRegion || movingStack.isHidden() ? RegionState.MoveSelectedPass : RegionState.MoveSelectedConquer;

		// A single step over a beach or a port connection for this side marks the first region as
		// PassDisembark.
		if (stackMovement.count == 1)
		{
			var conn = stackMovement[0].connectionWith(destRegion);
			if (conn != null && (conn.naturalType == NaturalType.Beach || conn.hasPort(side)))
				rc.setRegionState(stackMovement[0], RegionState.MoveSelectedPassDisembark, showState, false);
		}

		if (stackMovement.count > 0 && !stackMovement.HasValidConnections(destRegion))
			return RegionState.MoveSelectedInvalidConnection;

		// Only allied land units share the land stacking limit, and the moving stack is removed so
		// it is not counted twice. hostUnitsInRegionList keeps every allied unit.
		var unitsSharedRegionList = destRegion.unitsAllied(side).withMainMoveDomain(DomainType.Land);// Excluding sea units
		var hostUnitsInRegionList = destRegion.unitsAllied(side);
		unitsSharedRegionList.remove(movingStack);
		int enemyUnitInRegionCount = enemyUnitInRegion.count;
		// Joining an ongoing battle beside visible allied land units is refused unless either
		// stack can attack without a leader or multi-stack attack is allowed.
		if (destRegion.isInBattle && unitsSharedRegionList.count != 0 && !unitsSharedRegionList.insideHost &&
		    !GM.units.CanAttackWithoutLeader(unitsSharedRegionList) && !GM.units.CanAttackWithoutLeader(movingStack) && !side.multiStackAttack && !destRegion.GetModifiers().hasEffect(ModificatorEffectType.RegionMultiStackAttack) && !destRegion.GetModifiers().hasEffect(ModificatorEffectType.RegionMultiStackAttackLateSkip))
			return RegionState.MoveSelectedRegionInBattle;

		if (!destRegion.isInBattle && (stackMovement.Contains(RegionState.MoveSelectedBattle) || stackMovement.ContainsBattle()))
			return RegionState.MoveSelectedCrossedEnemy;

		// Stacking applies only to land regions and adds scheduledStackingChange. For example, 4
		// plus 3 minus 2 equals 5, which stays within a limit of 6.
		if (destRegion.domain == DomainType.Land && stackMovement.firstRegion != destRegion)
		{
			var stackingValueSum = movingStack.stackingValue + unitsSharedRegionList.stackingValue + scheduledStackingChange;
			overstacking = stackingValueSum > destRegion.GetStackingLimit;
		}

		if (enemyUnitInRegionCount != 0 && !movingStack.isHidden() && !enemyUnitInRegion.isHidden())
		{
			var movingStackWithCombatUnit = movingStack.withCategory(UnitCategoryType.Combat);
			if (movingStackWithCombatUnit.count == 0)
			{
				if (destRegion.isInBattle && hostUnitsInRegionList.count != 0 && !hostUnitsInRegionList.insideHost)
				{
					return CombineStateAndOverstacking(RegionState.MoveSelectedBattle, overstacking);
				}
				return CombineStateAndOverstacking(RegionState.MoveSelectedNoCombatUnit, overstacking);
			}

			// In the land rules, the "nobody can fight" check comes before the
			// crush-without-combat-units check, which is the reverse of the sea order.
			var combatUnitsMovableByLand = enemyUnitInRegion.withMainMoveDomain(DomainType.Land);
			if (enemyUnitInRegionCount == combatUnitsMovableByLand.count && movingStack.withCombatDomain(DomainType.Land).count == 0)
				return CombineStateAndOverstacking(RegionState.MoveSelectedNoUnitCanFight, overstacking);

			var enemyCombatUnitsList = enemyUnitInRegion.withCategory(UnitCategoryType.Combat);
			if (Util.isNullOrEmpty(enemyCombatUnitsList))
				return CombineStateAndOverstacking(RegionState.MoveSelectedCrushNoCombatUnit, overstacking);

			// A region holding only air units with no land combat is conquered, or besieged if the
			// siege rules say so.
			if (enemyUnitInRegionCount == enemyUnitInRegion.withMainMoveDomain(DomainType.Air).count
				&& enemyUnitInRegion.withCombatDomain(DomainType.Land).count == 0
				&& movingStack.withCombatDomain(DomainType.Air).count == 0)
			{
				if (!movingStack.isHidden() && SiegeRules.isInSiege(destRegion, movingStack, GM.sc))
					return CombineStateAndOverstacking(RegionState.MoveSelectedSiege, overstacking);

				return CombineStateAndOverstacking(RegionState.MoveSelectedConquer, overstacking);
			}
			// SuperiorityCrush first. The destination is marked Crush so that EnoughMovePoints
			// runs against that state, and then the previous state is restored. Without the
			// restore, the probe would leave a stray state on the region. Too few points turns the
			// crush into a battle.
			if (SuperiorityCrush(movingStack, enemyUnitInRegion))
			{
				var beforeBattleStackState = destRegion.state;
				var newState = RegionState.MoveSelectedCrush;
				rc.setRegionState(destRegion, newState, false, false);

				bool enoughMovementPoints = stackMovement.EnoughMovePoints(destRegion);
				if (!enoughMovementPoints)
					newState = RegionState.MoveSelectedBattle;

				rc.setRegionState(destRegion, beforeBattleStackState, false, false);
				return CombineStateAndOverstacking(newState, overstacking);
			}

			// Without a leader, and with no units able to attack leaderless, the move fails as
			// NoLeader, which is not combined with overstacking.
			if (movingStack.hasLeader(false) || GM.units.CanAttackWithoutLeader(movingStack))
				return CombineStateAndOverstacking(RegionState.MoveSelectedBattle, overstacking);

			return RegionState.MoveSelectedNoLeader;
		}

		// Reached when no visible enemy units were counted. An occupied enemy structure that is
		// not a fortification is judged here on its units that are not move-locked.
		if (!movingStack.isHidden())
		{
			var structure = destRegion.structure;
			if (structure != null && !structure.IsFortification && !side.contains(destRegion.structure.Nation) && destRegion.structure.UnitCount > 0)
			{
				var movingStackWithCombatUnit = movingStack.withCategory(UnitCategoryType.Combat);
				if (movingStackWithCombatUnit.count == 0)
					return CombineStateAndOverstacking(RegionState.MoveSelectedNoCombatUnit, overstacking);

				var structureStack = destRegion.structure.ToStack.withoutMoveLocked();
				if (structureStack.count == structureStack.withMainMoveDomain(DomainType.Land).count && movingStack.withCombatDomain(DomainType.Land).count == 0)
					return CombineStateAndOverstacking(RegionState.MoveSelectedNoUnitCanFight, overstacking);

				if (Util.isNullOrEmpty(structureStack.withCategory(UnitCategoryType.Combat).withCombatDomain(DomainType.Land)))
					return CombineStateAndOverstacking(RegionState.MoveSelectedCrushNoCombatUnit, overstacking);

				if (structureStack.count == structureStack.withMainMoveDomain(DomainType.Air).count
					&& structureStack.withCombatDomain(DomainType.Land).count == 0
					&& movingStack.withCombatDomain(DomainType.Air).count == 0)
					return CombineStateAndOverstacking(RegionState.MoveSelectedConquer, overstacking);

				// When superiority is not reached, this is a battle. Otherwise the same temporary
				// Crush probe as above decides between crush and battle.
				if (!SuperiorityCrush(movingStack, structureStack))
					return CombineStateAndOverstacking(RegionState.MoveSelectedBattle, overstacking);

				var beforeBattleStackState = destRegion.state;
				var newState = RegionState.MoveSelectedCrush;
				rc.setRegionState(destRegion, newState, false, false);

				bool enoughMovementPoints = stackMovement.EnoughMovePoints(destRegion);
				if (!enoughMovementPoints)
					newState = RegionState.MoveSelectedBattle;

				rc.setRegionState(destRegion, beforeBattleStackState, false, false);
				return CombineStateAndOverstacking(newState, overstacking);
			}
		}

		// A siege is checked only after all combat cases have been ruled out.
		if (!movingStack.isHidden() && SiegeRules.isInSiege(destRegion, movingStack, GM.sc))
			return CombineStateAndOverstacking(RegionState.MoveSelectedSiege, overstacking);

		// Only can conquer region if combat units moved in.
		if (!ownsRegion && !movingStack.isHidden() && enemyUnitInRegionCount == 0)
		{
			// Conquest needs at least one combat unit; otherwise NoCombatUnit, which is not
			// combined with overstacking.
			if (Util.isNullOrEmpty(movingStack.withCategory(UnitCategoryType.Combat)))
				return RegionState.MoveSelectedNoCombatUnit;
			return CombineStateAndOverstacking(RegionState.MoveSelectedConquer, overstacking);
		}

		if (!overstacking)
			return RegionState.MoveSelectedPass;

		return RegionState.MoveSelectedOverstacking;
	}

	/// <summary>
	/// Combines the current state of a region with overstacking information.
	/// </summary>
	/// <param name="inState"> The state of the region.</param>
	/// <param name="overstacking"> When True, overstacking happens.</param>
	/// <returns> Returns the region state combined with overstacking information.</returns>
	private static RegionState CombineStateAndOverstacking(RegionState inState, bool overstacking)
	{
		// Battle, Intercept and AntiAircraft map to their overstacking variants. Any other
		// possible or event state, such as Conquer or Crush, collapses to plain Overstacking,
		// while failure states are returned unchanged.
		if (!overstacking)
			return inState;

		switch (inState)
		{
			case RegionState.MoveSelectedBattle:
				return RegionState.MoveSelectedBattleAndOverstacking;
			case RegionState.MoveSelectedIntercept:
				return RegionState.MoveSelectedInterceptAndOverstacking;
			case RegionState.MoveSelectedAntiAircraft:
				return RegionState.MoveSelectedAntiAircraftAndOverstacking;
			default:
				if (MovementPossible(inState) || MovementPossibleWithEvent(inState))
					return RegionState.MoveSelectedOverstacking;
				return inState;
		}
	}

	/// <summary>
	/// Returns false on empty stacks and when any enemy unit is immobile or in a bunker.
	/// </summary>
	public static bool SuperiorityCrush(UnitStack movingStack, UnitStack enemyUnit) 
	{
		if (Util.isNullOrEmpty(movingStack) || Util.isNullOrEmpty(enemyUnit))
			return false;

		if (enemyUnit.hasImmobile() || enemyUnit.hasBunker())
			return false;

		// For example, if unitCrushRatio were 3, then 9 current steps against 3 would crush, but 8
		// against 3 would not.
		return movingStack.stepsCurrent >= enemyUnit.stepsCurrent * SharedData.unitCrushRatio;
	}


	/// <summary>
	/// Each predicate scans its list linearly. A state in none of the lists, such as None, makes
	/// all four return false.
	/// </summary>
	public static bool MovementFails(RegionState state) { return Array.Exists(MovementFailsStateArray, e => e == state); }
	public static bool MovementForbidden(RegionState state) { return Array.Exists(MovementForbiddenStateArray, e => e == state); }
	public static bool MovementPossible(RegionState state) { return Array.Exists(MovementPossibleStateArray, e => e == state); }
	public static bool MovementPossibleWithEvent(RegionState state) { return Array.Exists(MovementPossibleWithEventStateArray, e => e == state); }

	/// <summary>
	/// Checks run in a fixed order: null stack, missing or unplayable regions, one-way direction,
	/// blocking modifiers, aerial connections, then domain rules. error is always assigned, and
	/// stays empty on success.
	/// </summary>
	public static bool CanPassThrough(UnitStack stack, RegionConnection connection,  DomainType domain, Region origin, out string error)
	{
		if (stack == null)
		{
			error = "Invalid arguments: stack = null";
			return false;
		}

		error = string.Empty;

		if (connection == null || connection.regionA == null || connection.regionB == null || !connection.regionA.playable || !connection.regionB.playable)
		{
			error = L.str("Movement_No_Valid_Connection");
			return false;
		}

		if (connection.isOneWay)
		{
			// On a one-way connection, origin must be regionA for AToB and regionB for BToA.
			if ((connection.connectionDirection == ConnectionDirectionType.AToB && connection.regionA != origin)
				|| (connection.connectionDirection == ConnectionDirectionType.BToA && connection.regionB != origin))
			{
				error = L.str("Movement_Connection_Wrong_Way");
				return false;
			}
		}

		// Each domain has its own connection-blocking effect type; None means the domain has none
		// to check.
		var connectionNoMove = Modificator.getConnectionNoMoveEffectForDomain(domain);
		if (connectionNoMove != ModificatorEffectType.None)
		{
			var playerNationSide = GM.sc.Players.current.nationSide;
			var effetCancel = connection.GetModifiers().withEffect(connectionNoMove);
			for(int idxModifierEffectConnection = 0; idxModifierEffectConnection < effetCancel.count; ++idxModifierEffectConnection)
			{
				var mod = effetCancel[idxModifierEffectConnection];
				// The modifier's reference IDs are compared with the current player's side, not
				// with the side that owns the stack.
				if (mod.refIds != null && mod.refIds.Contains(playerNationSide.id))
				{
					// When the modifier comes from a game event, the error names the card or
					// scenario event. Otherwise the modifier's own description is used.
					var gameEvent = mod.originObject as GameEventEffect;
					if (gameEvent != null)
					{
						var str = "";

						if (gameEvent.evt is Card)
							str = L.str("Tooltip_Card") + " " + L.str(gameEvent.evt.name);
						else if (gameEvent.evt is ScenarioEvent)
							str = L.str("Tooltip_Event") + " " + L.str(gameEvent.evt.name);
						else
							str = L.str(gameEvent.evt.name);

						error = L.str("Movement_No_Valid_Connection") + "\n" + str;
					}
					else
						error = mod.description;

					return false;
				}
			}
		}

		// Aerial connections carry only air and space movement.
		if (domain == DomainType.Land || domain == DomainType.Sea)
		{
			if (connection.naturalType == NaturalType.Aerial)
			{
				error = L.str("Movement_Invalid_AerialConnection");
				return false;
			}
		}

		var side = GM.nationSides.sideFor(stack);
		if (domain == DomainType.Land)
		{
			if (connection.naturalType == NaturalType.Sea)
			{
				error = L.str("Movement_Land_Invalid_NaturalType_Sea");
				return false;
			}
			if (!stack.acceptsLocomotionType(connection.LocoType(side)))
			{
				error = L.str("Movement_Land_Forbidden_LocomotionType");
				return false;
			}
			return true;
		}
		else if (domain == DomainType.Sea)
		{
			// This reads as (port for this side AND a connection spanning land and sea) OR a sea
			// connection, because && binds tighter than ||.
			if (connection.hasPort(side) && connection.hasDomain(DomainType.Land, DomainType.Sea) || connection.naturalType == NaturalType.Sea)
				return true;
			error = L.str("Movement_Sea_Invalid_NaturalType_Land");
			return false;
		}
		else if (domain == DomainType.Air || domain == DomainType.Space)
		{
			return true;
		}

		// Any other domain fails.
		error = L.str("Movement_No_Valid_Connection");
		return false;
	}

	/// <summary>
	/// A lower modifier makes success more likely. An empty stack, null side or region, or a
	/// ReconCancel effect fails before any debug override.
	/// </summary>
	public static bool ReconTest(UnitStack reconStack, NationSide reconSide, Region region)
	{
		if (Util.isNullOrEmpty(reconStack) || reconSide == null || region == null)
			return false;

		if (region.hasModificator(ModificatorEffectType.ReconCancel))
			return false;

		// Debug Mode
		if (SharedData.debugMode && SharedData.reconAlwaysSuccess)
			return true;
		if (SharedData.debugMode && SharedData.reconNeverSuccess)
			return false;

		// Terrain and region or side modifiers add to the total. Helicopters, a leader search
		// bonus and a non-leader search bonus each subtract 1.
		int res = 0;
		if (region.currentTerrain != null)
			res += region.currentTerrain.reconModifier;
		if (reconStack.hasHelicopter())
			res--;
		res += (int) region.modificatorWith(ModificatorEffectType.ReconModifier).value();
		res += (int) reconSide.GetModifiers().withEffect(ModificatorEffectType.ReconModifier).value();

		if (reconStack.withCategory(UnitCategoryType.Leader).hasSearchBonus())
			res--;
		if (reconStack.withoutCategory(UnitCategoryType.Leader).hasSearchBonus())
			res--;

		// An air stack whose non-leader units are all strategic bombers or transports gets +2. A
		// stack of leaders only also matches, since both counts are 0.
		if (reconStack.mainMoveDomain == DomainType.Air)
		{
			var specialUnits = reconStack.withRole(UnitRoleType.StrategicBomber);
			specialUnits.AddStack(reconStack.withRole(UnitRoleType.Transport));
			// Stealth enemies add 1, and submarines add 1 in sea regions. Anti-submarine units
			// facing submarines subtract 1.
			if (specialUnits.withoutCategory(UnitCategoryType.Leader).count == reconStack.withoutCategory(UnitCategoryType.Leader).count)
				res += 2;
		}

		UnitStack s = region.unitsEnemy(reconSide).withHidden().withoutCategory(UnitCategoryType.Leader);
		if (s.isStealth())
			res++;
		if (region.domain == DomainType.Sea && s.isSubmarine())
			res++;
		if (region.domain == DomainType.Sea && reconStack.hasAntiSubmarine() && s.hasSubmarine())
			res--;

		// The modifier shifts the roll in whole DiceScale steps. For example, with a DiceScale of
		// 10, a modifier of -1 lowers the roll by 10 against the same threshold.
		var diceResult = (SystemUtil.randomRange(0, GM.sc.DiceMaxValue) + res * GM.sc.DiceScale);
		return diceResult <= SharedData.reconTestHighLimitSuccesResult * GM.sc.DiceScale;
	}

	/// <summary>
	/// Each interceptor and intercepted pair is tried only once per aerial movement phase.
	/// </summary>
	public static bool AirInterceptionTest(PhaseAerialMovement phase, UnitStack interceptorStack, UnitStack interceptedStack,
		NationSide interceptorSide, Region region, bool isDestinationRegion, bool interceptorIsHosted)
	{
		if (phase == null || phase.interceptionTried(interceptorStack, interceptedStack))
			return false;

		// The attempt is recorded before rolling, so a failed test still uses up that pair.
		phase.addInterception(interceptorStack, interceptedStack);
		return AirInterceptionTest(interceptorStack, interceptedStack, interceptorSide, region, isDestinationRegion, interceptorIsHosted);
	}

	private static bool AirInterceptionTest(UnitStack interceptorStack, UnitStack interceptedStack, NationSide interceptorSide,
		Region region, bool isDestinationRegion, bool interceptorIsHosted)
	{
		if (interceptorStack == null || Util.isNullOrEmpty(interceptorStack.airInterceptors()) ||
			Util.isNullOrEmpty(interceptedStack) || interceptedStack.cannotBeIntercepted || interceptorSide == null ||
			region == null)
			return false;

		// Fails when every unit individually cannot be intercepted; empty stacks were already
		// rejected.
		if (interceptedStack.All(u => u.CannotBeIntercepted))
			return false;

		// Debug Mode
		if (SharedData.debugMode)
		{
			if (SharedData.airInterceptionNeverSuccess)
				return false;
			if (SharedData.airInterceptionAlwaysSuccess)
				return true;
		}

		int res = 0;
		// Intercepting in the destination subtracts 1, and any interceptor from a nation with
		// radar subtracts 2, counted once.
		if (isDestinationRegion)
			res--;
		foreach (var u in interceptorStack)
		{
			if (u.Nation?.hasRadar ?? false)
			{
				res -= 2;
				break;
			}
		}
		// Electronic warfare anywhere among the interceptor side's units in the region or its
		// neighbours subtracts 3.
		var interceptorSides = region.unitsAllied(interceptorSide, true);
		for (int i = 0, count = region.connectionsCount; i < count; i++)
		{
			var r = region.connections[i].connectedRegion(region);
			if (r != null)
				interceptorSides.AddStack(r.unitsAllied(interceptorSide, true));
		}
		if (interceptorSides.hasElectronicWarfare())
			res -= 3;
		if (interceptorIsHosted)
			res++;
		if (interceptedStack.isStealth())
			res += 3;

		// InterceptionCancel makes the test fail after the modifier total has been built but
		// before any dice are rolled.
		if (region.hasModificator(ModificatorEffectType.InterceptionCancel))
			return false;

		// Uses the same roll formula as ReconTest, against the interception threshold.
		var diceResult = (SystemUtil.randomRange(0, GM.sc.DiceMaxValue) + res * GM.sc.DiceScale);
		return diceResult <= SharedData.interceptTestHightLimitSuccesResult * GM.sc.DiceScale;
	}

	/// <summary>
	/// Returns null, with pf null, for a missing view, no units or no phase.
	/// </summary>
	public static RegionStatePair[] GetStatesForStackMovement(RegionAnchorUnitView stackView, MovementPhase currentPhase,
		out PathFinding pf)
	{
		if (stackView == null || Util.isNullOrEmpty(stackView.units) || currentPhase == null)
		{
			pf = null;
			return null;
		}

		// The pathfinder starts at the view's region with its units, limited to the phase's
		// controllable domain. Its costs are set from the stack's move range before any states are
		// gathered.
		pf = new PathFinding(stackView.region, stackView.units, currentPhase.ControllableMoveDomain);
		pf.SetParameters(false, true, new List<RegionState>
		{
			RegionState.MoveSelectedInvalidDomain,
			RegionState.MoveSelectedCrossedEnemy,
			RegionState.MoveSelectedBattleAndOverstacking,
			RegionState.MoveSelectedInvalidDisembark,
		});
		pf.UpdateRegionCosts(false, stackView.units.moveRange());
		var rsp = GetRegionStates(pf, new List<Region> { stackView.region });

		// If remaining units in airport after this movement are not enough to resist then cancel movement (where applicable) into this region
		if (currentPhase.type == GamePhaseType.AerialDefenseMovement)
		{
			// In the aerial defense phase, any possible destination that regionCanBeDefended
			// rejects for this side becomes Fail.
			var count = rsp.Length;
			var side = stackView.nationSide;
			for (int i = 0; i < count; i++)
			{
				var pair = rsp[i];
				if (MovementPossible(pair.state) || MovementPossibleWithEvent(pair.state))
				{
					if (!PhaseAerialDefenseMovement.regionCanBeDefended(pair.region, side))
						rsp[i].state = RegionState.MoveSelectedFail;
				}
			}
		}

		return rsp;
	}

	/// <summary>
	/// Only states that allow movement, with or without an event, are stored. Regions with no path
	/// get None. The start region is always Pass until the skipped regions are removed.
	/// </summary>
	private static RegionStatePair[] GetRegionStates(PathFinding pf, List<Region> skippedRegions = null)
	{
		if (pf == null)
			return null;

		// Regions are visited in the order RegionsWithDecreasingCost returns them, within the
		// stack's move range.
		var reachableRegions = pf.RegionsWithDecreasingCost(pf.MovingStack.moveRange());
		if (ListUtil.isNullOrEmpty(reachableRegions))
			return null;

		var regionsToDetermineState = new HashSet<Region>(reachableRegions);
		var regionStates = new Dictionary<Region, RegionState>();

		// One cheapest-path query decides every undecided region along that path. For example, if
		// reachable regions come back as C, B, A and C's path runs A, B, C, the first query
		// settles all three.
		for (int i = 0, count = reachableRegions.Length; i < count; i++)
		{
			Region region = reachableRegions[i];
			if (!regionsToDetermineState.Contains(region))
				continue;
			pf.Objective = region;
			StackPath cheapestPath = pf.GetCheapestPath();
			// Setting Objective changes the pathfinder's state. A region with no path is marked
			// None and not queried again.
			if (cheapestPath == null)
			{
				regionsToDetermineState.Remove(region);
				regionStates[region] = RegionState.None;
				continue;
			}
			for (int j = 0, pathCount = cheapestPath.Count; j < pathCount; j++)
			{
				PathStep step = cheapestPath[j];
				if (!regionsToDetermineState.Contains(step.region))
					continue;
				regionsToDetermineState.Remove(step.region);
				// Steps whose state blocks movement are removed from the pending set without
				// getting an entry.
				if (MovementPossible(step.state) || MovementPossibleWithEvent(step.state))
					regionStates[step.region] = step.state;
			}
			if (regionsToDetermineState.Count == 0)
				break;
		}
		regionStates[pf.Start] = RegionState.MoveSelectedPass;
		// The caller passes the start region here, so Pass is set on it and then dropped.
		if (ListUtil.isNotEmpty(skippedRegions))
			DictionaryUtil.RemoveAllOnKeys(regionStates, k => skippedRegions.Contains(k));
		return RegionStatePair.ArrayFromDictionary(regionStates);
	}

	/// <summary>
	/// The return value is total stacking minus the limit, so a negative number means spare room.
	/// freeStackingValue is the room left for the stack after other allied units and scheduled
	/// units are counted. Null inputs give 0 for both.
	/// </summary>
	public static int GetExcessStackingValue(NationSide movingSide, Region destRegion, UnitStack stack, DomainType moveDomain, UnitStack scheduledStack, out int freeStackingValue)
	{
		if (destRegion == null || stack == null || movingSide == null)
		{
			freeStackingValue = 0;
			return 0;
		}

		var maxStackingValue = destRegion.GetStackingLimit;
		if (moveDomain == DomainType.Air)
			maxStackingValue = GM.currentScenario.RegionAirStackingLimit(destRegion);

		// A negative limit or int.MaxValue means unlimited: there is no excess and
		// freeStackingValue is int.MaxValue.
		if (maxStackingValue < 0 || maxStackingValue == int.MaxValue)
		{
			freeStackingValue = int.MaxValue;
			return 0;
		}

		// Scheduled units are counted once, whether or not they are inside stack. Other allied
		// units count only if they share the move domain and belong to neither stack.
		int stackingValue = stack.without(scheduledStack).stackingValue + scheduledStack.stackingValue;
		int otherSameMoveDomainStackingValue = destRegion.unitsAllied(movingSide).without(stack).without(scheduledStack).withMainMoveDomain(moveDomain).stackingValue;
		int sumStackingValue = stackingValue + otherSameMoveDomainStackingValue;
		// For example, with a limit of 10, a stack of 4 holding 1 scheduled unit, and 5 others:
		// the sum is 9 and the result is -1, while freeStackingValue is 10 minus 5 minus 1, which
		// equals 4.
		freeStackingValue = maxStackingValue - otherSameMoveDomainStackingValue - scheduledStack.stackingValue;
		return sumStackingValue - maxStackingValue;
	}
}
