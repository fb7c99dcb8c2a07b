/*
 * Keeps the scenario's full unit roster and applies game rules to it: lookups and filtered stacks,
 * damage and death, supply, leader replacement, attack eligibility and serialization. Units load
 * through fromDictionary, which can run several times and merges by id; updateIdModels then
 * finalizeLoading complete setup and build the id map. Damage flows from HitStack, DistributeHits
 * or DecimateStack into HitUnit, and on death into ManageDeadUnit, which records statistics and
 * raises the killed event. Dead leaders are handled separately by ManageDeadLeader, which places
 * the leader's replacement unit or queues it as a reinforcement. Each phase change revives or
 * clears dead units through OnPhaseChanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UnitController : CoreController, IEnumerable<Unit> {
	/// <summary>
	/// Filled only by finalizeLoading and cleared by reset; while null, the Guid indexer falls back
	/// to a linear scan of Units.
	/// </summary>
	private Dictionary<Guid, Unit> idToUnitDict;

	public Unit[] Units { get; private set; }
	/// <summary>
	/// Set in finalizeLoading to the unit with the highest StepsMax.
	/// </summary>
	public Unit UnitWithMostLife { get; private set; }
	public event CommonDelegates.UnitDelegate OnUnitHitEvent, OnUnitKilledEvent;
	public event CommonDelegates.UnitStackDelegate OnUnitsSideChangedEvent;
	public event CommonDelegates.UnitDelegate OnUnitStatusChangedEvent;

	public UnitController() {
		Units = null;
		UnitWithMostLife = null;
	}

	/// <summary>
	/// Subscribing to phase changes makes OnPhaseChanged run ResetIfDead on every unit at each
	/// phase change; with a null controller, no hook is made.
	/// </summary>
	public override void init(ScenarioController sc) {
		base.init(sc);
		if (sc != null) {
			sc.OnCurrentPhaseChangedEvent += OnPhaseChanged;
		}
	}

	/// <summary>
	/// Out-of-range indexes, including any index while Units is null, return null instead of
	/// throwing.
	/// </summary>
	public Unit this[int index] {
		get {
			if (index < 0 || index >= Count) return null;
			return Units[index];
		}
	}

	/// <summary>
	/// Returns null for unknown ids. Before finalizeLoading builds the map, lookup compares every
	/// unit's id in order; after that, only the map is consulted.
	/// </summary>
	public Unit this[Guid id] {
		get {
			if (idToUnitDict == null) {
				for (int i = 0, count = Count; i < count; i++) {
					if (Units[i].id == id) return Units[i];
				}
				return null;
			} else {
				if (idToUnitDict.ContainsKey(id)) return idToUnitDict[id];
				return null;
			}
		}
	}

	public UnitStack WithDomain(DomainType domain) {
		var res = new UnitStack();
		for (int i = 0, count = Count; i < count; i++) {
			if (Units[i].HasMoveDomain(domain)) res.addUnit(Units[i]);
		}
		return res;
	}

	public UnitStack WithStatus(UnitStatusType status) {
		var res = new UnitStack();
		for (int i = 0, count = Count; i < count; i++) {
			if (Units[i].HasStatus(status)) res.addUnit(Units[i]);
		}
		return res;
	}

	public UnitStack WithSide(NationSide side) {
		var res = new UnitStack();
		if (side == null) return res;
		for (int i = 0, count = Count; i < count; i++) {
			if (side.contains(Units[i].Nation)) res.addUnit(Units[i]);
		}
		return res;
	}

	public UnitStack WithNation(Nation nation) {
		var res = new UnitStack();
		if (nation == null) return res;
		for (int i = 0, count = Count; i < count; i++) {
			if (Units[i].Nation == nation) res.addUnit(Units[i]);
		}
		return res;
	}

	/// <summary>
	/// Keeps units whose role matches any of the given roles; with no roles passed, the result is
	/// empty.
	/// </summary>
	public UnitStack WithRole(params UnitRoleType[] role) {
		var res = new UnitStack();
		Unit u;

		for (int i = 0, count = Count; i < count; i++) {
			u = Units[i];
			if (u != null) {
				if (Array.Exists(role, e => e == u.Role)) {
					res.addUnit(Units[i]);
				}
			}
		}
		return res;
	}

	/// <summary>
	/// Keeps units whose role matches none of the given roles; null entries are not filtered and
	/// are added to the result as they are.
	/// </summary>
	public UnitStack WithoutRole(params UnitRoleType[] role) {
		var res = new UnitStack();
		Unit u;

		for (int i = 0, count = Count; i < count; i++) {
			u = Units[i];
			if (u != null) {
				if (Array.Exists(role, e => e == u.Role)) continue;
			}
			res.addUnit(Units[i]);
		}
		return res;
	}

	/// <summary>
	/// Zero while Units is null, so every loop bounded by Count is a no-op before loading and after
	/// reset.
	/// </summary>
	public int Count {
		get { return Units != null ? Units.Length : 0; }
	}

	public override void reset() {
		Units = null;
		idToUnitDict = null;
	}

	public void OnTurnEnd() {
		for (int i = 0, count = Count; i < count; i++) {
			var unit = Units[i];
			unit.ResetMove(); // reset the movement points
			// The true flag is passed through to Unit.RemoveModifiers together with the
			// breakthrough-counter effect type.
			unit.RemoveModifiers(ModificatorEffectType.BreakthroughCounter, true);
			unit.RemoveModifiers(ModificatorDurationType.EndOfTurn); // also temporary modifiers
			unit.SetBombing(false); // reset bombing modifiers

		}
	}

	/// <summary>
	/// Clears panic on each unit and also on the stack of units it carries.
	/// </summary>
	public void ResetPanics() {
		for (int i = 0, count = Count; i < count; i++) {
			var u = Units[i];
			if (u != null) {
				u.setOnPanic(false);
				if (u.TransportedUnits != null) {
					u.TransportedUnits.resetPanics();
				}
			}
		}
	}

	public void ResetBombing() {
		for (int i = 0, count = Count; i < count; i++) {
			Unit u = Units[i];
			if (u != null) u.SetBombing(false);
		}
	}

	public void ClearScheduledLoads() {
		for (int i = 0; i < Count; i++) {
			Unit u = Units[i];
			if (u != null) u.ClearScheduledLoad();
		}
	}

	/// <summary>
	/// Compares by reference, not by id.
	/// </summary>
	public bool Contains(Unit unit) {
		if (Count > 0) {
			for (int i = 0; i < Count; i++) {
				if (Units[i] == unit) return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Rebuilds the stack from this controller's own instances by looking each unit up by id; ids
	/// not in the roster are dropped. A null list gives null, not an empty stack.
	/// </summary>
	public UnitStack NewStack(List<Unit> units) {
		if (units == null) return null;
		var count = units.Count;
		var stack = new UnitStack();
		for (int i = 0; i < count; i++) {
			var u = this[units[i].id];
			if (u != null) stack.addUnit(u);
		}
		return stack;
	}

	/// <summary>
	/// Scans every unit's transported stack, so a unit flagged InsideTransport whose carrier is not
	/// in the roster yields null.
	/// </summary>
	public Unit GetTransporter(Unit unit) {
		if (unit == null || !unit.InsideTransport) return null;
		for (int i = 0, count = Count; i < count; i++) {
			var u = Units[i];
			if (u != null) {
				if (u.TransportedUnits != null && u.TransportedUnits.contains(unit)) return u;
			}
		}
		return null;
	}

	public void SetSupplied(UnitStack stack) {
		if (stack == null) return;
		for (int i = 0, count = stack.count; i < count; i++) {
			stack[i].SetSupplied();
		}
	}

	public void SetSupplied(Unit unit) {
		if (unit == null) return;
		unit.SetSupplied();
	}

	/// <summary>
	/// All units share one leader morale, taken from stack.leader(false) and 0 when there is none.
	/// The result maps each unit to the damage it took; a killed unit's entry is the dmg value
	/// reported by Unit.SetUnsupplied.
	/// </summary>
	public CountDictionary<Unit> SetUnsupplied(ScenarioController sc, UnitStack stack, Region region, int testModifier) {
		if (stack == null) return null;
		int count = stack.count;
		int leaderMorale = stack.leader(false)?.Morale() ?? 0;
		CountDictionary<Unit> res = new CountDictionary<Unit>();

		for (int i = 0; i < count; i++) {
			Unit u = stack[i];
			res[u] = SetUnsupplied(sc, stack[i], region, leaderMorale, testModifier);
		}
		return res;
	}

	/// <summary>
	/// Unit.SetUnsupplied reports whether the unit died and its damage; a death goes to KillUnit,
	/// otherwise positive damage goes to HitUnit with dmg as the hit count. The region id becomes
	/// the context id, or Guid.Empty without a region.
	/// </summary>
	public int SetUnsupplied(ScenarioController sc, Unit unit, Region region, int leaderMorale = 0, int testModifier = 0) {
		if (unit == null) return 0;
		bool killed; int dmg;
		unit.SetUnsupplied(sc, leaderMorale, testModifier, out killed, out dmg);
		if (killed) {
			KillUnit(unit, UnitDamageCause.LackOfSupply, region == null ? Guid.Empty : region.id);
		} else if (dmg > 0) {
			HitUnit(unit, UnitDamageCause.LackOfSupply, region == null ? Guid.Empty : region.id, dmg);
		}
		return dmg;
	}

	public void ResetUnits(UnitStack stack) {
		foreach (var u in stack) {
			u.Reset(this);
		}
	}

	// Note that Unit parameter can be null (direct param check for no debug mode)
	public void KillUnit(Unit unit, UnitDamageCause cause, Guid contextEntityId = default(Guid), bool ignoreDeathForBattleMorale = false) {
		if (unit == null) return;
		// Death handling runs only if SetDead actually left the unit dead.
		unit.SetDead();
		if (unit.IsDead) ManageDeadUnit(unit, cause, contextEntityId, ignoreDeathForBattleMorale);
	}

	// Note that UnitStack parameter can be null (direct param check for no debug mode)
	public void KillStack(UnitStack unitStack, UnitDamageCause cause = UnitDamageCause.None, Guid contextEntityId = default(Guid), bool ignoreDeathForBattleMorale = false) {
		Debug.Log(TextUtil.toColor(string.Format("Killing Stack {0} cause={1}", unitStack, cause), TextUtil.TextColorType.purple));
		if (Util.isNullOrEmpty(unitStack)) return;

		// The loop reads unitStack.count on every pass, so it uses the stack's current size.
		for (int i = 0; i < unitStack.count; i++) {
			KillUnit(unitStack[i], cause, contextEntityId, ignoreDeathForBattleMorale);
		}
	}
	
	// Unit parameter can be null (direct param check for no debug mode)
	// Returns the substracted steps count
	public int HitUnit(Unit unit, UnitDamageCause cause, Guid contextEntityId, int count = 1, bool ignoreDeathForBattleMorale = false) {
		if (unit == null) return 0;

		// Only combat damage is flagged as combat for TakeHit; every other cause is not.
		var combat = cause == UnitDamageCause.Combat;
		var substractedSteps = unit.TakeHit(count, combat);

		var di = new UnitDamageInfo(unit, GM.sc.CurrentTurn, GM.currentPhase.type, cause, contextEntityId, count, unit.IsDead);
		unit.LastDamageInfo = di;
		// Cleared on every hit, so LastDeathInfo is set again only if this hit kills the unit and
		// ManageDeadUnit runs.
		unit.LastDeathInfo = default(UnitDeathInfo);
		StatisticManager.Instance.addHitUnit(GM.sc.CurrentTurn, GM.currentPlayer, di);
		OnUnitHitEvent?.Invoke(unit);

		if (unit.IsDead) ManageDeadUnit(unit, cause, contextEntityId, ignoreDeathForBattleMorale);

		return substractedSteps;
	}

	// UnitStack parameter can be null (direct param check for no debug mode)
	public void HitStack(UnitStack unitStack, UnitDamageCause cause, Guid contextEntityId, int count = 1, bool ignoreDeathForBattleMorale = false) {
		if (Util.isNullOrEmpty(unitStack)) return;

		for (int i = 0; i < unitStack.count; i++) {
			HitUnit(unitStack[i], cause, contextEntityId, count, ignoreDeathForBattleMorale);
		}
	}

	// UnitStack and rule param can be null
	public void DecimateStack(UnitStack unitStack, UnitDamageCause cause, Guid contextEntityId, float excessStacking, LossDistribution rule) {
		if (Util.isNullOrEmpty(unitStack) || excessStacking <= 0) return;

		var st = unitStack.stackingValue;

		if (excessStacking >= st) {
			KillStack(unitStack, cause, contextEntityId);
			return;
		}

		var stToReach = st - excessStacking;
		// Each pass deals exactly one hit through DistributeHits, so the stack's value is
		// rechecked after every casualty.
		while (unitStack.count > 0 && unitStack.stackingValue > stToReach) {
			DistributeHits(unitStack, cause, contextEntityId, 1, rule);
		}
	}

	// UnitStack and rule param can be null
	public List<CardUnitDamage> DistributeHits(UnitStack unitStack, UnitDamageCause cause, Guid contextEntityId, int hits, LossDistribution rule) {
		if (Util.isNullOrEmpty(unitStack) || hits < 1) return null;
		var dyingUnists = new UnitStack();
		var damages = new List<CardUnitDamage>();

		for (int i = 0; i < hits; i++) {
			// Check if all units are dead first
			if (unitStack.isDead()) break;

			// Refill pool
			if (dyingUnists.count == 0) {
				dyingUnists = (rule == LossDistribution.LowestMorale) ?
					unitStack.withCategory(UnitCategoryType.Combat).withoutDead().shuffled().sortByMoral(true) :
					unitStack.withCategory(UnitCategoryType.Combat).withoutDead().shuffled();
			}

			// No living combat unit is left to take the remaining hits.
			if (dyingUnists.count == 0) break;

			// Select unit and hit it
			var u = dyingUnists[0];
			// A single hit per pass, which is what lets DecimateStack stop right at its target.
			HitUnit(u, cause, contextEntityId);

			// Add/Update damages
			var previousDmg = damages.FindAll(cud => cud.unit == u);
			if (previousDmg.Count == 0) {
				damages.Add(new CardUnitDamage(contextEntityId, u, 1));
			} else {
				var oldDmg = damages.Find(cud => cud.unit == u);
				oldDmg.damages++;
			}

			// Remove unit from damage pool
			dyingUnists.remove(u);
		}
		return damages;
	}

	private void ManageDeadUnit(Unit unit, UnitDamageCause cause, Guid contextEntityId, bool ignoreDeathForBattleMorale) {
		if (unit == null) return;

		// The modifier lasts until the next phase and is tied to the Battle phase.
		if (ignoreDeathForBattleMorale) {
			var m = new Modificator(ModificatorEffectType.CasualtyIgnoredForBattleMorale, ModificatorType.Alteration, ModificatorDurationType.NextPhase, string.Empty, true, GamePhaseType.Battle, true);
			unit.AddModifier(m);
		}
		// The killed event is raised before LastDeathInfo is assigned and the death is recorded in
		// statistics.
		OnUnitKilledEvent?.Invoke(unit);

		var dInfo = new UnitDeathInfo(unit, GM.sc.CurrentTurn, GM.currentPhase.type, cause, contextEntityId);
		unit.LastDeathInfo = dInfo;
		StatisticManager.Instance.addDeadUnit(GM.sc.CurrentTurn, GM.currentPlayer, dInfo);
	}

	// All params can be null (direct param check for no debug mode)
	public void ManageDeadLeaders(ScenarioController sc, UnitStack stack, Region region, Structure structure = null) {
		if (Util.isNullOrEmpty(stack)) return;

		for (int i = 0; i < stack.count; i++) {
			Unit u = stack[i];
			if (u != null) {
				if (u.IsLeader && u.IsDead) {
					ManageDeadLeader(sc, u, region, structure);
				}
			}
		}
	}

	/// <summary>
	/// Swaps a dead leader for its ConvertInto unit. Nothing happens when there is no replacement,
	/// the replacement is already On_Map, or neither a region nor a structure is given. The
	/// leader's stack is found from the region anchor, or else from structure stacks of the
	/// leader's main move domain. The replacement is restored to full steps, then goes to the
	/// capital if no living unit remains, into a transport if the leader was carried, or else onto
	/// the anchor or structure.
	/// </summary>
	public void ManageDeadLeader(ScenarioController sController, Unit leader, Region region, Structure structure = null) {
		if (sController == null || leader == null || !leader.IsLeader 
			|| !leader.IsDead || leader.ConvertInto == null // convert into can be null
			|| leader.ConvertInto.PoolStatus == UnitStatusType.On_Map || (region == null && structure == null))
			return;

		var side = sController.NationSides.sideFor(leader.Nation);
		RegionAnchorUnit anchor = null;
		if (region != null) {
			anchor = region.anchors.anchorUnit(leader);
		}

		UnitStack stack = null;
		if (anchor != null) stack = anchor.stacks.ToUnitStack();
		else if (structure != null && structure.Contains(leader)) stack = structure.Stacks.withMainMoveDomain(leader.MainMoveDomain);

		var cUnit = leader.ConvertInto;
		cUnit.FillMaxSteps();

		// If no living units on an outpost, send it to capital
		if (stack == null || stack.withoutDead().count == 0) {
			SendNewLeaderToCapital(sController, side, cUnit);
			RemoveDeadLeaderFromTransporter(leader);
			return;
		}

		// The leader is in transport
		if (leader.InsideTransport) {
			// The previous carrier is reused only if still alive; otherwise the first living unit
			// in the stack that can carry the replacement takes over, and with none the
			// replacement goes to the capital.
			Unit transporter = leader.LastTransporter;
			if (transporter == null || transporter.IsDead) {
				transporter = null;
				var aliveUnits = stack.withoutDead();
				if (!Util.isNullOrEmpty(aliveUnits)) {
					for (int j = 0; j < aliveUnits.count; j++) {
						if (aliveUnits[j].CanTransport(cUnit)) {
							transporter = aliveUnits[j];
							break;
						}
					}
				}
			}
			if (transporter == null) {
				SendNewLeaderToCapital(sController, side, cUnit);
			} else {
				transporter.AddTransportedUnit(this, cUnit);
			}
			RemoveDeadLeaderFromTransporter(leader);
			return;
		}

		// Leader is on an outpost, put the new leader there
		if (anchor != null) {
			anchor.addUnit(this, cUnit);
			return;
		}

		// Leader is on a structure, put the new leader there
		structure.AddUnit(this, cUnit);

	}

	private void RemoveDeadLeaderFromTransporter(Unit leader) {
		if (leader == null || leader.Category != UnitCategoryType.Leader || !leader.InsideTransport || leader.LastTransporter == null) 
			return;

		leader.LastTransporter.RemoveTransportedUnit(leader);
		// A dead leader removed from transport is reset here because OnPhaseChanged only resets
		// units held in Units, and this leader is no longer carried.
		leader.ResetIfDead(this); // Needed if the leader is resurrected
	}

	// Note that leaderSide can not be null, and that must be a valid playable side
	// Note that newLeader can not be null, and that must be a leader unit that is in the selectable pool
	private static void SendNewLeaderToCapital(ScenarioController sController, NationSide leaderSide, Unit newLeader) {
		if (sController == null || leaderSide == null || newLeader == null || newLeader.Category != UnitCategoryType.Leader || !leaderSide.contains(newLeader.Nation))
			return;

		UnitStack uStack = new UnitStack(newLeader);

		var capitalRegion = newLeader.Nation?.capital;

		Reinforcement r;
		if (capitalRegion == null || capitalRegion.nationSide != leaderSide) // The capital is not on the same side, send new leader to biggest stack instead
		{
			r = new Reinforcement(leaderSide, uStack, new RegionList(), sController.Current.currentTurn + 1, null, false, false);
			r.SetDestinationType(ReinforcementDestination.OnBiggestStack);
		} else if (capitalRegion.structure != null && leaderSide.contains(capitalRegion.structure.Nation)) {
			// If the capital is on the same side with a structure on the nation, place the new leader on the structure
			var structuresList = new StructureList(capitalRegion.structure);
			r = new Reinforcement(leaderSide, uStack, structuresList, sController.CurrentTurn + 1, null, false, false);
		} else {
			// Send new leader to capital
			var regionsList = new RegionList(capitalRegion);
			r = new Reinforcement(leaderSide, uStack, regionsList, sController.CurrentTurn + 1, null, false, false);
		}

		((PhaseReinforcement)sController.Phases.getPhase(GamePhaseType.Reinforcements)).addReinforcement(r);

	}

	/// <summary>
	/// Narrows by side, then category, then move domain, and returns null as soon as a filter
	/// leaves nothing; the pick uses SystemUtil.randomRange over indexes 0 to count - 1.
	/// </summary>
	public Unit RandomUnit(UnitCategoryType category, DomainType domain, NationSide side) {
		var s = WithSide(side);
		if (Util.isNullOrEmpty(s)) return null;

		s = s.withCategory(category);
		if (Util.isNullOrEmpty(s)) return null;

		s = s.withMoveDomain(domain);
		if (Util.isNullOrEmpty(s)) return null;

		var index = SystemUtil.randomRange(0, s.count - 1);
		return s[index];
	}

	/// <summary>
	/// Between filters only null results are checked, so emptiness is detected just after the
	/// move-domain filter; the same holds for the heavy, missile and supply variants below.
	/// </summary>
	public Unit RandomUnit(UnitRoleType role, DomainType domain, NationSide side) {
		var s = WithSide(side);
		if (s == null) return null;

		s = s.withRole(role);
		if (s == null) return null;

		s = s.withMoveDomain(domain);
		if (s == null || s.count == 0) return null;

		return s[SystemUtil.randomRange(0, s.count - 1)];
	}

	public Unit RandomHeavyUnit(DomainType domain, NationSide side) {
		var s = WithSide(side);
		if (s == null) return null;
		s = s.heavy();
		if (s == null) return null;
		s = s.withMoveDomain(domain);
		if (s == null || s.count == 0) return null;
		return s[SystemUtil.randomRange(0, s.count - 1)];
	}

	public Unit RandomMissileUnit(DomainType domain, NationSide side) {
		var s = WithSide(side);
		if (s == null) return null;
		s = s.missile();
		if (s == null) return null;
		s = s.withMoveDomain(domain);
		if (s == null || s.count == 0) return null;
		return s[SystemUtil.randomRange(0, s.count - 1)];
	}

	public Unit RandomSupplyUnit(DomainType domain, NationSide side) {
		var s = WithSide(side);
		if (s == null) return null;
		s = s.supply();
		if (s == null) return null;
		s = s.withMoveDomain(domain);
		if (s == null || s.count == 0) return null;
		return s[SystemUtil.randomRange(0, s.count - 1)];
	}

	// Param can be null
	public bool CanAttackWithoutLeader(UnitStack stack) {
		if (Util.isNullOrEmpty(stack)) return false;

		NationSide stackSide = GM.nationSides.sideFor(stack);
		if (stackSide != null && stackSide.attacksWithoutLeader) return true;

		for (int i = 0, count = stack.count; i < count; i++) {
			var u = stack[i];
			if (!u.CanBeDropped && !u.IsAmphibious) return false;
		}

		return true;
	}

	// Any param can be null
	public bool CanAttack(UnitStack stack, List<DomainType> combatDomains, DomainType moveDomain) {
		if (Util.isNullOrEmpty(stack) || ListUtil.isNullOrEmpty(combatDomains)) return false;

		for (int i = 0; i < combatDomains.Count; i++) {
			if (CanAttack(stack, combatDomains[i], moveDomain)) return true;
		}
		return false;
	}

	// Any param can be null
	public bool CanAttack(UnitStack stack, DomainType combatDomain, DomainType moveDomain) {
		if (Util.isNullOrEmpty(stack)) return false;
		if (combatDomain == DomainType.Land && moveDomain == DomainType.Land 
			&& stack.leader(true) == null && CanAttackWithoutLeader(stack)==false) return false;

		for (int i = 0, count = stack.count; i < count; i++) {
			var u = stack[i];
			if (CanAttack(u, combatDomain)) return true;
		}

		return false;
	}

	public bool CanAttack(Unit u, DomainType combatDomain) {
		// Combat units that are bombing cannot attack.
		return u != null && u.IsCategory(UnitCategoryType.Combat) && u.CanFightInDomain(combatDomain) && !u.IsBombing;
	}

	// Any param can be null
	public bool CanFightWith(UnitStack stackA, UnitStack stackB) {
		if (Util.isNullOrEmpty(stackA) || Util.isNullOrEmpty(stackB)) return false;

		return CanAttack(stackA, stackB.mainMoveDomain, stackA.mainMoveDomain) || CanAttack(stackB, stackA.mainMoveDomain, stackB.mainMoveDomain);
	}

	/// <summary>
	/// Both build a new collection from Units on every access.
	/// </summary>
	public List<Unit> ToList { get { return new List<Unit>(Units); } }
	public UnitStack ToStack { get { return new UnitStack(Units); } }

	/// <summary>
	/// Null Units gives null, not a dictionary with an empty list; units whose own dictionary is
	/// null are left out.
	/// </summary>
	public override Dictionary<string, object> toDictionary() {
		Dictionary<string, object> res = new Dictionary<string, object>();
		if (Units == null) return null;
		var count = Count;
		var list = new List<object>();
		for (int i = 0; i < count; i++) {
			var dict = Units[i].toDictionary();
			if (dict != null) list.Add(dict);
		}
		res["units"] = list;
		return res;
	}

	/// <summary>
	/// Merges entries by id: a known unit is updated in place, an unknown one is created and
	/// appended, and an entry without an id is skipped. Only units created here are appended, and
	/// an input that adds no new unit still succeeds. A missing or non-list units key fails.
	/// </summary>
	public override bool fromDictionary(Dictionary<string, object> parser, bool fromSave) {
		if (parser == null) return false;

		List<object> list;
		if (parser.ContainsKey("units")) {
			list = parser["units"] as List<object>;
		} else return false;

		if (list == null) return false;
		var units = new List<Unit>();
		// Each element is cast to a dictionary; an element of any other type throws
		// InvalidCastException.
		foreach (Dictionary<string, object> dict in list) {
			var id = CoreModel.idFromDictionary(dict);

			if (id != Guid.Empty) {

				var u = this[id];
				if (u == null) {
					u = new Unit();
					units.Add(u);
				}
				u.fromDictionary(dict, fromSave);
			} else continue;
		}
		if (units.Count == 0) return true;

		if (ListUtil.isNullOrEmpty(Units)) {
			Units = units.ToArray();
		} else {
			Units = ListUtil.ConcatArrays(Units, units.ToArray());
		}

		return true;
	}

	public override void updateIdModels(ScenarioController sc, bool fromSave) {
		for (int i = 0, count = Count; i < count; i++) {
			Units[i].UpdateIdModels(sc);
		}
	}

	/// <summary>
	/// Runs after all loading: builds the id map, picks the unit with the highest StepsMax (the
	/// first one wins on ties because of the strict comparison), and records every region that
	/// counts the unit as indigenous.
	/// </summary>
	public override void finalizeLoading(ScenarioController sc) {
		idToUnitDict = new Dictionary<Guid, Unit>(Units.Length);
		for (int i = 0; i < Units.Length; i++) {
			var u = Units[i];
			idToUnitDict[u.id] = u;

			if (UnitWithMostLife == null || u.StepsMax > UnitWithMostLife.StepsMax) UnitWithMostLife = u;

			foreach (var r in sc.Regions.toList) {
				if (r.IsIndigenous(u)) u.AddNativeRegion(r);
			}
		}
	}

	private void OnPhaseChanged() {
		for (int i = 0, count = Count; i < count; i++) {
			Units[i].ResetIfDead(this);
		}
	}

	public void OnNationChangedSide(Nation nation) {
		if (nation == null) return;
		OnUnitsSideChangedEvent?.Invoke(WithNation(nation));
	}

	/// <summary>
	/// The event fires only when the status really changes.
	/// </summary>
	public void SetUnitStatus(Unit unit, UnitStatusType status) {
		if (unit == null || unit.PoolStatus == status) return;
		unit.SetStatus(status);
		OnUnitStatusChangedEvent?.Invoke(unit);
	}

	public void SetGarrison(List<Guid> ids) {
		if (ids == null) throw new ArgumentNullException("ids");
		foreach (var unitId in ids) {
			// Ids with no matching unit are skipped.
			this[unitId]?.SetGarrison();
		}
	}

	// Side param can be null
	public void UpdateMpBoosts(NationSide currentSide, DomainType domain) {
		if (currentSide == null || domain == DomainType.All || domain == DomainType.None) return;

		var side = GM.regions.getAlliedUnitAnchors(currentSide);
		for (int i = 0; i < side.Count; i++) {
			var a = side[i];
			// Disabled anchors and those of a different main move domain are skipped, and so are
			// empty ones.
			if (a == null || !a.enabled || a.mainMoveDomain != domain) continue;
			if (a.stackCount == 0) continue;
			for (int j = 0; j < a.stackCount; j++) {
				a.stacks[j].updateMPBoosts();
			}
		}

		var structure = GM.regions.getAlliedStructures(currentSide);
		for (int i = 0; i < structure.Count; i++) {
			UnitStackList stacks = structure[i].Stacks;
			if (stacks == null) continue;
			for (int j = 0; j < stacks.stackCount; j++) {
				stacks[j].updateMPBoosts();
			}
		}
	}

	// required by IEnumerable
	public IEnumerator<Unit> GetEnumerator() {
		return Units.AsEnumerable().GetEnumerator();
	}

	System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
		return GetEnumerator();
	}
}
