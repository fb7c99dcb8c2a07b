/// <summary>
/// Settles upkeep for the computer player. computeMaintenanceAI handles the Air, Sea and Land
/// maintenance lists in that order, marking a domain paid when its total cost fits the projected
/// treasury and otherwise calling autoDisband. Land falls back to a per-stack check. unitsToDisband
/// picks which units of a land stack to drop: after sortByMoralAndPowerIndex it keeps the first
/// disbandCount units.
/// </summary>
public class PhaseMaintenanceAI : PhaseAI {

	PhaseMaintenance pPhase;

	public PhaseMaintenanceAI (PhaseMaintenance phase) {
		pPhase = phase;
	}

	public void computeMaintenanceAI () {
		if (pPhase == null) {
			return;
		}

		// Air
		MaintenanceStackList list = pPhase.maintenanceList (DomainType.Air);
		if (list != null) {
			if (list.totalCost () <= pPhase.projectedPlayerTreasury) {
				pPhase.setPaid (DomainType.Air, true);
			} else {
				pPhase.autoDisband (DomainType.Air);
			}
		}

		// Sea
		list = pPhase.maintenanceList (DomainType.Sea);
		if (list != null) {
			if (list.totalCost () <= pPhase.projectedPlayerTreasury) {
				pPhase.setPaid (DomainType.Sea, true);
			} else {
				pPhase.autoDisband (DomainType.Sea);
			}
		}
		
		// Land
		list = pPhase.maintenanceList (DomainType.Land);
		if (list != null) {
			if (list.totalCost () <= pPhase.projectedPlayerTreasury) {
				pPhase.setPaid (DomainType.Land, true);
			} else {
				int mCount = list.stackCount;
				for (int i = 0 ; i < mCount ; i ++) {
					// Each stack is compared on its own against the projected treasury; every
					// stack that does not fit calls autoDisband for the whole Land domain.
					if (list[i].cost <= pPhase.projectedPlayerTreasury) {
						pPhase.setPaid (list[i].stack, true);
					} else {
						pPhase.autoDisband (DomainType.Land);
					}
				}
			}
		}
	}

	public static UnitStack unitsToDisband (MaintenanceStack fromStack) {
		if (fromStack == null) {
			return null;
		}
		
		if (fromStack.domain != DomainType.Land) {
			return null;
		}
		
		int unitcount = fromStack.disbandCount ();
		if (unitcount == 0) {
			return null;
		}
		
		// Removals are made on this new stack rather than on fromStack.stack.
		UnitStack copyStack = new UnitStack (fromStack.stack);
		copyStack = copyStack.sortByMoralAndPowerIndex (fromStack.domain, BattleRole.Attacker, true);
		// Keeps indices below disbandCount: 5 units with a count of 2 lose indices 4, 3 and 2.
		for (int i = copyStack.count - 1 ; i >= unitcount ; i --) {
			copyStack.removeAt (i);
		}
		
		return copyStack;
	}
}
