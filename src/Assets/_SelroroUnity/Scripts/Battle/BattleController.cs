/*
 * Runs one battle between two sides in a region and keeps all of its state between the calls of an
 * outside battle flow. The constructor records the engaged units, their starting steps, the
 * leaders and the starting morale. For each round, AddRound queues the shooters, and each shot
 * goes through three calls. AttackResultForCurrentUnit turns a dice into a result,
 * AddCurrentShotAsHit stores the shooter against the side it hit, and OnUnitFired moves the queue
 * on. ComputeLosses and ComputePanics turn stored hits and event panics into step losses and
 * panicked units, with the battle-wide and per-side modifier lists feeding every dice, loss, panic
 * and morale value. UpdateBattlePhase picks the next phase after each step, and Winner and
 * VictoryPoints read the final state.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// One battle between two sides in a region: the engaged units, the rounds and their shots, the hits and step losses,
/// the panics, the battle morale, the rout and pursuit, the modifiers and the outcome. The rules are in BattleRules.
/// </summary>
public class BattleController
{
	#region sides
	public Player Attacker { get; protected set; }
	public Player Defender { get; protected set; }
	public Region Region { get; protected set; }
	public DomainType Domain { get; protected set; }
	/// <summary>
	/// Read through the region on every access, so it follows the region's current terrain and is
	/// null when there is no region.
	/// </summary>
	public Terrain Terrain { get { return Region?.currentTerrain; } }
	/// <summary>
	/// When set, TryCreateBattleController takes the defenders from this structure's stack instead
	/// of all enemy units in the region.
	/// </summary>
	public Structure AssaultedFortress { get; protected set; }
	public bool IsFortressAssault { get { return AssaultedFortress != null; } }
	public BattleType CurrentBattleType { get; protected set; }

	/// <summary>All the units engaged by each side (leaders and support included).</summary>
	public UnitStack AttackerUnits { get; protected set; }
	public UnitStack DefenderUnits { get; protected set; }

	/// <summary>Engaged units that are not set aside for this battle.</summary>
	public UnitStack AttackerActualUnits { get { return AttackerUnits?.withoutIgnoredForBattle(); } }
	public UnitStack DefenderActualUnits { get { return DefenderUnits?.withoutIgnoredForBattle(); } }

	/// <summary>Units still fighting: alive, not in panic, not leaders, not decoys.</summary>
	public UnitStack AttackerUnitsOnBattlefield { get { return BattleRules.onBattleField(AttackerActualUnits, false); } }
	public UnitStack DefenderUnitsOnBattlefield { get { return BattleRules.onBattleField(DefenderActualUnits, false); } }
	#endregion

	#region state
	/// <summary>
	/// Moved by UpdateBattlePhase, by AddRound (Start or NoValidTarget) and by outside callers
	/// through the public setter.
	/// </summary>
	public BattlePhaseType CurrentBattlePhase { get; set; }
	public BattleRound CurrentRound { get; protected set; }
	/// <summary>
	/// Recomputed each time RoleDemoralizedOrInRout runs; RoutTest reads it, so that method must
	/// run first.
	/// </summary>
	public BattleRole DemoralizedRole { get; protected set; }
	public BattleRole RoutedRole { get; set; }
	/// <summary>
	/// DiceResult holds the last dice given to AttackResultForCurrentUnit or RoutTest. Dices keeps
	/// every dice of the battle, leader rolls included.
	/// </summary>
	public int DiceResult { get; set; }
	public List<int> Dices { get; protected set; }
	public FileLogger Logger { get; protected set; }

	protected readonly List<BattleRound> pRounds = new List<BattleRound>();
	/// <summary>
	/// The shooting queue of the current round, ordered by SetShootingUnits; ShootingUnitIndex is
	/// its cursor.
	/// </summary>
	protected UnitStack PShootingUnits;
	public int ShootingUnitIndex { get; protected set; }
	/// <summary>
	/// Per targeted side, the shooters that scored a hit on it, one addUnit per hit; critical hits
	/// are also added to the critical stacks below.
	/// </summary>
	protected UnitStack PAttackerHitsToDistribute = new UnitStack();
	protected UnitStack PDefenderHitsToDistribute = new UnitStack();
	protected UnitStack PAttackerCriticalHitsToDistribute = new UnitStack();
	protected UnitStack PDefenderCriticalHitsToDistribute = new UnitStack();
	/// <summary>
	/// Step losses per unit, added up by each ComputeLosses call (and by a cancelled pursuit) until
	/// ClearHitsToDistribute empties them.
	/// </summary>
	protected CountDictionary<Unit> pAttackerStepLosses = new CountDictionary<Unit>();
	protected CountDictionary<Unit> pDefenderStepLosses = new CountDictionary<Unit>();
	/// <summary>
	/// Event panics waiting for ComputePanics, which assigns them and sets the counter back to
	/// zero.
	/// </summary>
	protected int pAttackerExtraPanics;
	protected int pDefenderExtraPanics;
	/// <summary>
	/// Set by Retreat; retreatingRole also checks the side retreat cards when this is still None.
	/// </summary>
	protected BattleRole pRetreatingRole = BattleRole.None;
	/// <summary>
	/// Set by GetPursuingUnits or by the Elimination phase. Once true, the routed side's panicked
	/// units can be targeted, and a Start-like phase goes straight to LeaderLoss.
	/// </summary>
	protected bool pPursuitStarted;
	/// <summary>
	/// A queue of forced dice values, filled by BattleForceDices modifiers and taken from the front
	/// by AttackResultForCurrentUnit.
	/// </summary>
	protected readonly List<int> pForcedDices = new List<int>();
	/// <summary>
	/// Lets CancelConnectionsEffect strip each connection's modifiers only once.
	/// </summary>
	protected readonly List<RegionConnection> pCancelledConnections = new List<RegionConnection>();
	/// <summary>
	/// The leaders are chosen in the constructor. The replacement fields, set by
	/// ReplaceLeaderForSide, take precedence over them in CombatLeader.
	/// </summary>
	protected Unit pAttackerLeader;
	protected Unit pDefenderLeader;
	protected Unit pAttackerReplacementLeader;
	protected Unit pDefenderReplacementLeader;
	/// <summary>
	/// Morale taken once in the constructor; battleMorale applies all later changes on top of this
	/// value.
	/// </summary>
	protected int pAttackerInitialMorale;
	protected int pDefenderInitialMorale;

	/// <summary>
	/// pModifiers applies to both sides and the two others each to one side. GetModifiers merges
	/// all three, while BonusList merges the battle-wide list with one side's list.
	/// </summary>
	protected readonly ModificatorList pModifiers = new ModificatorList();
	protected readonly ModificatorList pAttackerModifiers = new ModificatorList();
	protected readonly ModificatorList pDefenderModifiers = new ModificatorList();
	#endregion

	#region statistics
	/// <summary>
	/// Set only when a main round starts, from the side attack modifiers in force at that moment.
	/// </summary>
	public int StatMainRoundCfModAttacker { get; protected set; }
	public int StatMainRoundCfModDefender { get; protected set; }
	public CardDeck StatPlayedCards { get; protected set; }
	public UnitStack StatEngagedUnits { get; protected set; }
	/// <summary>
	/// Kept parallel to StatEngagedUnits: both are filled in the same constructor loop, so index i
	/// of one matches index i of the other.
	/// </summary>
	public List<int> StatEngagedUnitsInitialSteps { get; protected set; }
	/// <summary>
	/// The units reported through OnUnitKilled, each recorded once.
	/// </summary>
	protected readonly UnitStack pKilledUnits = new UnitStack();

	public UnitStack StatKilledUnits
	{
		get
		{
			// Reported kills come first, then any engaged unit that is dead but was never
			// reported, so that no unit is listed twice.
			UnitStack killed = new UnitStack(pKilledUnits);
			killed.AddStack(StatEngagedUnits.deadUnits().without(pKilledUnits));
			return killed;
		}
	}

	public UnitStack StatWoundedUnits
	{
		get
		{
			UnitStack wounded = new UnitStack();
			for (int i = 0; i < StatEngagedUnits.count; i++)
			{
				Unit u = StatEngagedUnits[i];
				// Example: a unit that started with 4 steps and now has 3 is wounded. A dead unit
				// goes to StatKilledUnits instead, even if it lost steps.
				if (!u.IsDead && u.StepsCurrent < StatEngagedUnitsInitialSteps[i])
					wounded.addUnit(u);
			}
			return wounded;
		}
	}
	#endregion

	#region creation
	/// <summary>
	/// Fails with outBc null when the region or side is null, when either stack is empty, when no
	/// attacking player can be found, or when the attacker stack is empty.
	/// </summary>
	public static bool TryCreateBattleController(Region battleRegion, NationSide attackerSide, out BattleController outBc, Structure assaultedFortress = null)
	{
		outBc = null;
		if (battleRegion == null || attackerSide == null)
			return false;

		UnitStack attackers;
		UnitStack defenders;
		// With a fortress, only the units in it defend, not every enemy unit in the region; the
		// attackers are taken the same way in both branches.
		if (assaultedFortress != null)
		{
			attackers = battleRegion.unitsAllied(attackerSide);
			defenders = assaultedFortress.ToStack;
		}
		else
		{
			attackers = battleRegion.unitsAllied(attackerSide);
			defenders = battleRegion.unitsEnemy(attackerSide);
		}

		if (Util.isNullOrEmpty(attackers) || Util.isNullOrEmpty(defenders))
			return false;

		BattleController bc = new BattleController(attackers, defenders, battleRegion, battleRegion.domain);
		bc.AssaultedFortress = assaultedFortress;
		// Set after the constructor, so it overrides the Regular or AerialInterception type chosen
		// there.
		if (assaultedFortress != null)
			bc.CurrentBattleType = BattleType.FortressAssault;

		// The constructor leaves a side's player null when playerFor finds none, so the controller
		// is dropped in that case.
		if (bc.Attacker == null || bc.Defender == null || Util.isNullOrEmpty(bc.AttackerUnits))
			return false;

		outBc = bc;
		return true;
	}

	/// <summary>
	/// bombing gives Bombing; otherwise the Air domain gives AerialInterception and every other
	/// domain gives Regular.
	/// </summary>
	protected BattleController(UnitStack attackers, UnitStack defenders, Region region, DomainType domain, bool bombing = false)
	{
		Region = region;
		Domain = domain;
		AttackerUnits = new UnitStack(attackers);
		DefenderUnits = new UnitStack(defenders);
		Attacker = playerFor(AttackerUnits);
		Defender = playerFor(DefenderUnits);
		CurrentBattleType = bombing ? BattleType.Bombing : (domain == DomainType.Air ? BattleType.AerialInterception : BattleType.Regular);
		CurrentBattlePhase = BattlePhaseType.Start;
		DemoralizedRole = BattleRole.None;
		RoutedRole = BattleRole.None;
		Dices = new List<int>();
		StatPlayedCards = new CardDeck();
		PShootingUnits = new UnitStack();

		StatEngagedUnits = new UnitStack(AttackerUnits);
		StatEngagedUnits.AddStack(DefenderUnits);
		StatEngagedUnitsInitialSteps = new List<int>();
		// Each engaged unit is told the battle has started and has its round hit counter reset,
		// and its steps are recorded at the same index for the loss counts.
		for (int i = 0; i < StatEngagedUnits.count; i++)
		{
			StatEngagedUnits[i].OnBattleStart();
			StatEngagedUnits[i].ResetRoundHitCounter();
			StatEngagedUnitsInitialSteps.Add(StatEngagedUnits[i].StepsCurrent);
		}

		// The leaders are picked once, here; CombatLeader falls back to them whenever no card has
		// set a replacement.
		pAttackerLeader = AttackerUnits.leader(true, true, true, domain);
		pDefenderLeader = DefenderUnits.leader(true, true, true, domain);
		int leaderMorale = 0;
		// An empty stack gets a starting morale of 0 without calling battleMorale.
		pAttackerInitialMorale = AttackerUnits.count == 0 ? 0 : AttackerUnits.battleMorale(ref leaderMorale);
		pDefenderInitialMorale = DefenderUnits.count == 0 ? 0 : DefenderUnits.battleMorale(ref leaderMorale);
	}

	/// <summary>
	/// Looks first for the player that matches the stack, then for the player of the side of one of
	/// the stack's nations. Returns null when the stack is empty or there is no player list.
	/// </summary>
	private static Player playerFor(UnitStack stack)
	{
		if (Util.isNullOrEmpty(stack) || GM.players == null)
			return null;

		Player player = GM.players.with(stack);
		if (player == null && GM.nationSides != null)
			player = GM.players.with(GM.nationSides.sideFor(stack.getOneNation()));
		return player;
	}
	#endregion

	#region roles
	protected NationSide NationSide(BattleRole role)
	{
		// Null for None or Both, or when that side has no player.
		return role == BattleRole.Attacker ? Attacker?.nationSide : (role == BattleRole.Defender ? Defender?.nationSide : null);
	}

	/// <summary>
	/// A player of the same nation side counts as the attacker or the defender, not only the main
	/// player; the attacker is checked first.
	/// </summary>
	public BattleRole BattleRoleFor(Player player)
	{
		if (player == null)
			return BattleRole.None;
		if (player == Attacker || (Attacker != null && player.nationSide == Attacker.nationSide))
			return BattleRole.Attacker;
		if (player == Defender || (Defender != null && player.nationSide == Defender.nationSide))
			return BattleRole.Defender;
		return BattleRole.None;
	}

	protected BattleRole roleForSide(NationSide side)
	{
		if (side == null)
			return BattleRole.None;
		if (side == NationSide(BattleRole.Attacker))
			return BattleRole.Attacker;
		if (side == NationSide(BattleRole.Defender))
			return BattleRole.Defender;
		return BattleRole.None;
	}

	/// <summary>
	/// Membership in the engaged stacks decides first. A unit that is not engaged, such as the one
	/// given to AddStepLoss, falls back to its nation's side.
	/// </summary>
	protected BattleRole roleOf(Unit unit)
	{
		if (unit == null)
			return BattleRole.None;
		if (AttackerUnits.contains(unit))
			return BattleRole.Attacker;
		if (DefenderUnits.contains(unit))
			return BattleRole.Defender;
		return roleForSide(GM.nationSides?.sideFor(unit.Nation));
	}

	protected static BattleRole opposite(BattleRole role)
	{
		// None and Both map to themselves.
		return role == BattleRole.Attacker ? BattleRole.Defender : (role == BattleRole.Defender ? BattleRole.Attacker : role);
	}

	protected UnitStack unitsOf(BattleRole role)
	{
		// Any other role gets a new empty stack, so callers never receive null.
		return role == BattleRole.Attacker ? AttackerUnits : (role == BattleRole.Defender ? DefenderUnits : new UnitStack());
	}

	/// <summary>
	/// The fighting (non leader) units of a side that are not set aside, with or without the panicked and the dead ones.
	/// </summary>
	public UnitStack CombatUnits(BattleRole role, bool withPanicked = false, bool withDead = false)
	{
		// Both gives the attacker's units followed by the defender's.
		if (role == BattleRole.Both)
		{
			UnitStack both = CombatUnits(BattleRole.Attacker, withPanicked, withDead);
			both.AddStack(CombatUnits(BattleRole.Defender, withPanicked, withDead));
			return both;
		}

		UnitStack units = unitsOf(role).withoutIgnoredForBattle().withoutCategory(UnitCategoryType.Leader);
		if (!withDead)
			units = units.withoutDead();
		if (!withPanicked)
			units = units.withoutPanicked();
		return units;
	}

	/// <summary>
	/// The leader of a side: the one given by a card, else the best leader at the start of the battle.
	/// </summary>
	public Unit CombatLeader(BattleRole role, bool withDead = false, bool withJustWounded = false)
	{
		// A leader set by a card replaces the one picked at the start.
		Unit leader = role == BattleRole.Attacker ? (pAttackerReplacementLeader ?? pAttackerLeader) :
			(role == BattleRole.Defender ? (pDefenderReplacementLeader ?? pDefenderLeader) : null);
		if (leader == null)
			return null;
		// A dead leader counts only when withDead is set. A living leader with JustWounded is
		// hidden unless withJustWounded is set, which is how LeaderLossDraw still finds one.
		if (leader.IsDead && !withDead)
			return null;
		if (!withJustWounded && !leader.IsDead && leader.GetModifiers().hasEffect(ModificatorEffectType.JustWounded))
			return null;
		return leader;
	}

	public void ReplaceLeaderForSide(BattleRole role, Unit leader)
	{
		// Only units of the Leader category are accepted, and any role other than Attacker or
		// Defender is ignored.
		if (leader == null || leader.Category != UnitCategoryType.Leader)
			return;

		if (role == BattleRole.Attacker)
		{
			pAttackerReplacementLeader = leader;
			AttackerUnits.setTemporaryLeader(leader);
		}
		else if (role == BattleRole.Defender)
		{
			pDefenderReplacementLeader = leader;
			DefenderUnits.setTemporaryLeader(leader);
		}
	}

	public List<RegionConnection> GetAttackerConnections()
	{
		// ComputeAttackerConnections maps each crossed connection to the units that cross it; a
		// null map gives an empty list.
		Dictionary<RegionConnection, UnitStack> conns = BattleRules.ComputeAttackerConnections(Region, AttackerActualUnits, false);
		return conns == null ? new List<RegionConnection>() : new List<RegionConnection>(conns.Keys);
	}

	public RegionConnection GetMainAttackerConnection()
	{
		// The connection returned is the same one whose defense modifier UpdateModificators gives
		// to the defenders.
		return BattleRules.computeDefenderModifier(BattleRules.ComputeAttackerConnections(Region, AttackerActualUnits, false));
	}

	public List<Region> AttackRegions { get { return BattleRules.ComputeAttackRegions(Region, AttackerActualUnits, true); } }

	public float RolePower(BattleRole role)
	{
		return BattleRules.rolePower(this, role);
	}

	public bool SideShootsFirst(BattleRole role)
	{
		return BonusList(role).hasEffect(ModificatorEffectType.BattleSideShootsFirst);
	}
	#endregion

	#region modifiers
	/// <summary>Adds a modifier to the whole battle (no role) or to one side.</summary>
	public void AddModifier(Modificator mod, BattleRole role = BattleRole.None)
	{
		if (role == BattleRole.Attacker)
			pAttackerModifiers.Add(mod);
		else if (role == BattleRole.Defender)
			pDefenderModifiers.Add(mod);
		else
			pModifiers.Add(mod);

		// Strips terrain modifiers already given to that side, panicked units included.
		// UpdateModificators does not add them again while such a modifier is in the battle-wide
		// list.
		if (mod.effect == ModificatorEffectType.BattleIgnoreDefenderTerrainBonus || mod.effect == ModificatorEffectType.BattleIgnoreAttackerTerrainBonus)
			CombatUnits(mod.effect == ModificatorEffectType.BattleIgnoreDefenderTerrainBonus ? BattleRole.Defender : BattleRole.Attacker, true).execute(u => u.RemoveModifiers(ModificatorEffectType.TerrainCFModifier, true));

		// Each string of the modifier that parses as an int joins the forced-dice queue in order.
		// Example: strings "5", "x", "2" queue 5 then 2.
		if (mod.effect == ModificatorEffectType.BattleForceDices && mod.hasStrings())
		{
			for (int i = 0; i < mod.countStrings; i++)
			{
				if (int.TryParse(mod.getString(i), out int value))
					pForcedDices.Add(value);
			}
		}
	}

	public void RemoveModifiers(CoreModel origin, BattleRole role = BattleRole.Both, bool force = false)
	{
		if (role == BattleRole.Attacker || role == BattleRole.Both)
			pAttackerModifiers.remove(origin, force);
		if (role == BattleRole.Defender || role == BattleRole.Both)
			pDefenderModifiers.remove(origin, force);
		// The battle-wide list is always cleaned, whatever role is given.
		pModifiers.remove(origin, force);
	}

	/// <summary>All the modifiers of the battle, both sides included.</summary>
	public ModificatorList GetModifiers()
	{
		// Used wherever a card effect counts whichever side played it.
		ModificatorList all = new ModificatorList(pModifiers);
		all.add(pAttackerModifiers);
		all.add(pDefenderModifiers);
		return all;
	}

	/// <summary>The modifiers that apply to one side: its own and the battle-wide ones.</summary>
	public ModificatorList BonusList(BattleRole role)
	{
		// For Both, both side lists are added but no side cards; for None, only the battle-wide
		// modifiers remain.
		ModificatorList list = new ModificatorList(pModifiers);
		if (role == BattleRole.Attacker || role == BattleRole.Both)
			list.add(pAttackerModifiers);
		if (role == BattleRole.Defender || role == BattleRole.Both)
			list.add(pDefenderModifiers);
		if (role == BattleRole.Attacker || role == BattleRole.Defender)
			list.add(sideCards(role));
		return list;
	}

	/// <summary>The side attack and morale changes of a side's cards that count in this battle (in their zone, if any).</summary>
	private ModificatorList sideCards(BattleRole role)
	{
		// Keeps the side's attack and morale effects whose refIds are null (valid everywhere) or
		// include this region's id. The list is empty when the role has no nation side.
		List<ModificatorEffectType> types = new List<ModificatorEffectType>(role == BattleRole.Attacker ? Modificator.sideAttackModificatorsAttacker : Modificator.sideAttackModificatorsDefender);
		types.AddRange(role == BattleRole.Attacker ? Modificator.sideMoraleModificatorsAttacker : Modificator.sideMoraleModificatorsDefender);
		return NationSide(role)?.GetModifiers().with(m => types.Contains(m.effect) && (m.refIds == null || m.refIds.Contains(Region.id))) ?? new ModificatorList();
	}

	/// <summary>
	/// Takes the modifiers kept by the battle phase, and gives the units the battle's own combat factor modifiers:
	/// terrain, connection crossed by the attack and concentric attack.
	/// </summary>
	public void UpdateModificators(ModificatorList phaseModifiers)
	{
		// The phase modifiers go into the battle-wide list through AddModifier, so that forced
		// dice and ignored terrain bonuses are handled there.
		if (phaseModifiers != null)
		{
			for (int i = 0; i < phaseModifiers.count; i++)
				AddModifier(phaseModifiers[i]);
		}

		Terrain terrain = Terrain;
		if (terrain != null)
		{
			// The terrain bonus goes to every defender, panicked ones included, unless a
			// battle-wide modifier cancels it.
			if (terrain.defenseModifier != 0 && !pModifiers.hasEffect(ModificatorEffectType.BattleIgnoreDefenderTerrainBonus))
				addUnitsModifier(CombatUnits(BattleRole.Defender, true), ModificatorEffectType.TerrainCFModifier, terrain.defenseModifier, "Battle_Modificator_Terrain");
			if (terrain.attackModifier != 0 && !pModifiers.hasEffect(ModificatorEffectType.BattleIgnoreAttackerTerrainBonus))
				addUnitsModifier(CombatUnits(BattleRole.Attacker, true), ModificatorEffectType.TerrainCFModifier, terrain.attackModifier, "Battle_Modificator_Terrain");
		}

		Dictionary<RegionConnection, UnitStack> conns = BattleRules.ComputeAttackerConnections(Region, AttackerActualUnits, false);
		if (conns != null)
		{
			// Each connection's attack modifier goes only to the units that cross it, with the
			// connection as origin, so that CancelConnectionsEffect can remove it later.
			foreach (KeyValuePair<RegionConnection, UnitStack> conn in conns)
			{
				if (conn.Key.attackCFModifier != 0)
					addUnitsModifier(conn.Value, ModificatorEffectType.ConnectionCFModifier, conn.Key.attackCFModifier, "Battle_Modificator_Connection", conn.Key);
			}

			RegionConnection main = BattleRules.computeDefenderModifier(conns);
			if (main != null && main.defenseCFModifier != 0)
				addUnitsModifier(CombatUnits(BattleRole.Defender, true), ModificatorEffectType.ConnectionCFModifier, main.defenseCFModifier, "Battle_Modificator_Connection", main);
		}

		// Example: on land, attackers coming from two regions give a count of 2, so every attacker
		// gets the concentric attack bonus.
		if (Domain == DomainType.Land && BattleRules.ComputeAttackRegions(Region, AttackerActualUnits, false).Count > 1)
			addUnitsModifier(CombatUnits(BattleRole.Attacker, true), ModificatorEffectType.MultiRegionCFModifier, BattleRules.concentricAttackCFBonus, "Battle_Modificator_Concentric_Attack");
	}

	private void addUnitsModifier(UnitStack units, ModificatorEffectType effect, int value, string descKey, CoreModel origin = null)
	{
		if (Util.isNullOrEmpty(units) || value == 0)
			return;

		// A positive value makes a Bonus and a negative one a Malus, lasting to the next phase. A
		// single instance is given to all units.
		Modificator mod = new Modificator(effect, value > 0 ? ModificatorType.Bonus : ModificatorType.Malus, ModificatorDurationType.NextPhase,
			L.str(descKey), value, GamePhaseType.Battle, origin);
		units.execute(u => u.AddModifier(mod));
	}

	/// <summary>The combat factor modifiers given by these connections no longer apply.</summary>
	public void CancelConnectionsEffect(List<RegionConnection> connections)
	{
		if (ListUtil.isNullOrEmpty(connections))
			return;

		// Null and already cancelled connections are skipped. Every modifier whose origin is the
		// connection is removed from all engaged units.
		for (int i = 0; i < connections.Count; i++)
		{
			RegionConnection conn = connections[i];
			if (conn == null || pCancelledConnections.Contains(conn))
				continue;
			pCancelledConnections.Add(conn);
			StatEngagedUnits.execute(u => u.RemoveModifiers(conn, true));
		}
	}

	/// <summary>The attack modifiers of a card that apply in the main round only.</summary>
	protected int mainRoundModifier(Unit unit)
	{
		// Zero outside the main round.
		if (CurrentRound == null || !CurrentRound.isMain || unit == null)
			return 0;

		int extra = 0;
		ModificatorList mods = GetModifiers().withEffect(ModificatorEffectType.BattleMainRoundAttackChange);
		for (int i = 0; i < mods.count; i++)
		{
			// A modifier with no refIds counts for every unit, otherwise only for the listed ids.
			// Example: +1 without refIds and +2 for another unit give 1.
			if (mods[i].refIds == null || mods[i].refIds.Contains(unit.id))
				extra += mods[i].valueAsInt();
		}
		return extra;
	}

	public void AddPursuitModifier(BattleRole role, UnitStack pursuers)
	{
		// No modifier is added when there are no pursuers, no terrain, or a zero pursuit modifier.
		if (Util.isNullOrEmpty(pursuers) || Terrain == null || Terrain.pursuitModifier == 0)
			return;
		addUnitsModifier(pursuers, ModificatorEffectType.TerrainCFModifier, Terrain.pursuitModifier, "Battle_Modificator_Pursuit");
	}
	#endregion

	#region rounds and shots
	public bool MainRoundExecuted
	{
		// A main round is marked shotsDone when its queue runs out or when the next round is
		// added.
		get { return pRounds.Exists(r => r.isMain && r.shotsDone); }
	}

	/// <summary>Starts a round: its shooters fire in turn, side shooting first (card) before the other.</summary>
	public void AddRound(BattleRound round)
	{
		// Adding a round closes the one before it.
		if (CurrentRound != null)
			CurrentRound.shotsDone = true;

		CurrentRound = round;
		// A null round clears CurrentRound without being recorded.
		if (round == null)
			return;

		pRounds.Add(round);
		// UpdateBattlePhase treats NoValidTarget the same as Start.
		CurrentBattlePhase = round.executable ? BattlePhaseType.Start : BattlePhaseType.NoValidTarget;
		StatEngagedUnits.execute(u => u.ResetRoundHitCounter());

		UnitStack shooters = new UnitStack();
		if (round.shootingRoles == BattleRole.Attacker || round.shootingRoles == BattleRole.Both)
			shooters.AddStack(round.attackerActualShooters);
		if (round.shootingRoles == BattleRole.Defender || round.shootingRoles == BattleRole.Both)
			shooters.AddStack(round.defenderActualShooters);
		// Shot counts are reset before queuing, so each shooter starts the round with its full
		// rate of fire.
		shooters.resetShoots();
		SetShootingUnits(shooters);

		if (round.isMain)
		{
			StatMainRoundCfModAttacker = (int)BonusList(BattleRole.Attacker).value(Modificator.sideAttackModificatorsAttacker);
			StatMainRoundCfModDefender = (int)BonusList(BattleRole.Defender).value(Modificator.sideAttackModificatorsDefender);
		}
	}

	/// <summary>Sets the units that fire next; a side that shoots first (card) fires before the other.</summary>
	public void SetShootingUnits(UnitStack shooters)
	{
		// The queue and its cursor are rebuilt on every call.
		PShootingUnits = new UnitStack();
		ShootingUnitIndex = 0;
		if (Util.isNullOrEmpty(shooters))
			return;

		UnitStack alive = shooters.NewStackWith(u => !u.IsDead && !u.IsInPanic && !u.IsLeader);
		// The defender fires first only when it shoots first and the attacker does not. If both or
		// neither have the card, the attacker fires first.
		BattleRole first = SideShootsFirst(BattleRole.Defender) && !SideShootsFirst(BattleRole.Attacker) ? BattleRole.Defender : BattleRole.Attacker;
		PShootingUnits.AddStack(alive.NewStackWith(u => roleOf(u) == first));
		PShootingUnits.AddStack(alive.NewStackWith(u => roleOf(u) != first));
	}

	public bool NoMoreShootingUnit
	{
		// Also true for an empty queue, which AttackResultForCurrentUnit and CurrentShootingUnit
		// rely on.
		get { return PShootingUnits == null || ShootingUnitIndex >= PShootingUnits.count; }
	}

	public Unit CurrentShootingUnit()
	{
		return NoMoreShootingUnit ? null : PShootingUnits[ShootingUnitIndex];
	}

	public BattleRole ShootingUnitRole()
	{
		return roleOf(CurrentShootingUnit());
	}

	public BattleRole CurrentTargetedRole
	{
		get { return opposite(ShootingUnitRole()); }
	}

	/// <summary>The dice result of the current shooter (a card may force the dice), recorded for the statistics.</summary>
	public AttackResultType AttackResultForCurrentUnit(int dice)
	{
		Unit shooter = CurrentShootingUnit();
		// With no shooter, no dice is recorded.
		if (shooter == null)
			return AttackResultType.None;

		// A forced dice replaces the rolled one: the first queued value, clamped to the range 0 to
		// DiceMaxValue, and then removed from the queue.
		if (pForcedDices.Count > 0)
		{
			dice = Mathf.Clamp(pForcedDices[0], 0, GM.sc.DiceMaxValue);
			pForcedDices.RemoveAt(0);
		}

		// The dice is recorded even when the shot then fails for lack of targets.
		DiceResult = dice;
		Dices.Add(dice);

		BattleRole role = ShootingUnitRole();
		if (Util.isNullOrEmpty(targetsFor(opposite(role))))
			return AttackResultType.Fail;

		// The side cards of the battle's domain are added to the main-round modifier before
		// BattleRules judges the dice.
		int side = (int)sideCards(role).with(m => Modificator.getDomainForEffect(m.effect) == Domain).value();
		return BattleRules.attackResult(dice, shooter, role, Domain, mainRoundModifier(shooter) + side);
	}

	public void AddCurrentShotAsHit(AttackResultType result)
	{
		Unit shooter = CurrentShootingUnit();
		BattleRole shooterRole = ShootingUnitRole();
		// With BattleFriendlyFire and a last dice of 0, the hit falls on the shooter's own side.
		BattleRole target = BonusList(shooterRole).hasEffect(ModificatorEffectType.BattleFriendlyFire) && DiceResult == 0 ? shooterRole : opposite(shooterRole);
		if (shooter == null || (target != BattleRole.Attacker && target != BattleRole.Defender))
			return;

		// A critical hit is stored in both stacks: as a hit and as a panic test.
		hitsOn(target).addUnit(shooter);
		if (result == AttackResultType.CriticalHit)
			CriticalHitsToDistribute(target).addUnit(shooter);
	}

	/// <summary>Moves to the next shooter once the current one has no trial (elite) nor shot (rate of fire) left.</summary>
	public void OnUnitFired(Unit unit, AttackResultType result)
	{
		if (unit == null)
			return;

		// A miss with a trial left keeps the same shot. A hit, or a miss with no trial left, uses
		// the shot, and the cursor moves only once no shot is left. Example: a unit with 2 shots
		// whose first shot hits fires again.
		unit.OnFired();
		if (result == AttackResultType.Hit || result == AttackResultType.CriticalHit || !unit.HasTrialLeft())
		{
			unit.ShiftShot();
			if (!unit.HasShootLeft(Domain, roleOf(unit)))
				ShootingUnitIndex++;
		}

		// Emptying the queue closes the round.
		if (NoMoreShootingUnit && CurrentRound != null)
			CurrentRound.shotsDone = true;
	}

	protected UnitStack hitsOn(BattleRole role)
	{
		// Any role but Attacker gives the defender's stack, so callers pass only Attacker or
		// Defender.
		return role == BattleRole.Attacker ? PAttackerHitsToDistribute : PDefenderHitsToDistribute;
	}

	/// <summary>The shooters whose critical hits fall on this side (they test its units for panic).</summary>
	public UnitStack CriticalHitsToDistribute(BattleRole role)
	{
		return role == BattleRole.Attacker ? PAttackerCriticalHitsToDistribute : PDefenderCriticalHitsToDistribute;
	}

	/// <summary>The units of a side that can take the hits (in pursuit, the panicked ones too).</summary>
	protected UnitStack targetsFor(BattleRole role)
	{
		// During pursuit the routed side's panicked units become targets too; canBeHitUnits then
		// narrows the list.
		UnitStack targets = BattleRules.onBattleField(unitsOf(role).withoutIgnoredForBattle(), pPursuitStarted && role == RoutedRole);
		targets = targets?.canBeHitUnits();
		if (Util.isNullOrEmpty(targets))
			return targets;

		// Each ForceTargets modifier narrows the result of the ones before it. A filter that
		// matches nothing leaves the list as it was.
		ModificatorList mods = BonusList(role).withEffect(ModificatorEffectType.ForceTargets);
		for (int i = 0; i < mods.count; i++)
		{
			UnitStack forced = InflictDamagesBeforeBattleEffect.filterVictims(targets, mods[i]);
			if (!Util.isNullOrEmpty(forced))
				targets = forced;
		}
		return targets;
	}
	#endregion

	#region losses and panics
	/// <summary>A step loss caused by an event: the unit given is the one that inflicts it.</summary>
	public void AddStepLoss(Unit inflictingUnit)
	{
		// The hit lands on the side opposite the inflicting unit's nation side; a null unit or a
		// side outside the battle adds nothing.
		BattleRole target = opposite(roleForSide(GM.nationSides?.sideFor(inflictingUnit?.Nation)));
		if (target == BattleRole.Attacker || target == BattleRole.Defender)
			hitsOn(target).addUnit(inflictingUnit);
	}

	public void AddPanics(NationSide side, int count)
	{
		// A side outside the battle is ignored; the count waits for ComputePanics.
		BattleRole role = roleForSide(side);
		if (role == BattleRole.Attacker)
			pAttackerExtraPanics += count;
		else if (role == BattleRole.Defender)
			pDefenderExtraPanics += count;
	}

	/// <summary>Distributes the hits of the shots among the targets of each side, with the cards' extra and cancelled losses.</summary>
	public void ComputeLosses()
	{
		computeLosses(BattleRole.Attacker);
		computeLosses(BattleRole.Defender);
	}

	private void computeLosses(BattleRole role)
	{
		// BattleRules spreads the hits stored against this side over its current targets.
		UnitStack targets = targetsFor(role);
		CountDictionary<Unit> losses = BattleRules.computeLosses(hitsOn(role), targets);
		ModificatorList bonus = BonusList(role);

		// BattleExtraStepLosses always adds losses, while the OnlyRuleBased kind adds them only
		// when the rules already caused one. Each extra loss falls on a random target.
		int extra = (int)bonus.value(ModificatorEffectType.BattleExtraStepLosses);
		if (losses.Sum > 0)
			extra += (int)bonus.value(ModificatorEffectType.BattleExtraStepLossesOnlyRuleBased);
		for (int i = 0; i < extra && !Util.isNullOrEmpty(targets); i++)
			losses.Increment(targets.randomUnit(), 1);

		// BattleCancelStepLoss is used first, then BattleCancelPanicAndLoss for the rest, never
		// beyond the total. Example: 3 losses, one cancel and a panic-and-loss card worth 5 give
		// 1+2; the card keeps 3.
		int cancel = consume(role, ModificatorEffectType.BattleCancelStepLoss, losses.Sum);
		cancel += consume(role, ModificatorEffectType.BattleCancelPanicAndLoss, losses.Sum - cancel);
		List<Unit> hit = new List<Unit>(losses.Keys);
		// Cancellations empty units in key order, one step at a time.
		for (int i = 0; i < hit.Count && cancel > 0; i++)
		{
			while (cancel > 0 && losses[hit[i]] > 0)
			{
				losses[hit[i]]--;
				cancel--;
			}
		}
		// Only the units left at zero stay in hit, and those are then dropped from the losses.
		hit.RemoveAll(u => losses[u] > 0);
		hit.ForEach(u => losses.Remove(u));

		CountDictionary<Unit> stepLosses = role == BattleRole.Attacker ? pAttackerStepLosses : pDefenderStepLosses;
		// Added to the running totals, so several calls add up until ClearHitsToDistribute.
		foreach (KeyValuePair<Unit, int> loss in losses)
			stepLosses.Increment(loss.Key, loss.Value);
	}

	/// <summary>Uses up to max of the value of a side's cancel modifiers, and returns what was used.</summary>
	private int consume(BattleRole role, ModificatorEffectType effect, int max)
	{
		// Only the side's own lists are used, not the battle-wide one. Each used modifier is
		// replaced by one holding what remains, so its value runs out over later calls. Example:
		// value 2, max 1 uses 1 and leaves 1.
		ModificatorList list = role == BattleRole.Attacker ? pAttackerModifiers : pDefenderModifiers;
		int used = 0;
		for (int i = 0; i < list.count && used < max; i++)
		{
			Modificator mod = list[i];
			if (mod.effect != effect || mod.valueAsInt() <= 0)
				continue;
			int take = Math.Min(mod.valueAsInt(), max - used);
			used += take;
			list.replace(mod, new Modificator(mod, mod.valueAsInt() - take));
		}
		return used;
	}

	public CountDictionary<Unit> StepLossDistribution(BattleRole role)
	{
		return role == BattleRole.Attacker ? pAttackerStepLosses : (role == BattleRole.Defender ? pDefenderStepLosses : null);
	}

	public void ClearHitsToDistribute(BattleRole role)
	{
		hitsOn(role).clear();
		CriticalHitsToDistribute(role).clear();
		// Step losses are cleared only for Attacker or Defender, since StepLossDistribution is
		// null for the others.
		StepLossDistribution(role)?.Clear();
	}

	/// <summary>Panics caused by events: the units of lowest morale panic.</summary>
	public void ComputePanics()
	{
		computePanics(BattleRole.Attacker, ref pAttackerExtraPanics);
		computePanics(BattleRole.Defender, ref pDefenderExtraPanics);
	}

	private void computePanics(BattleRole role, ref int extraPanics)
	{
		// Nothing happens when no event panic is pending.
		if (extraPanics <= 0)
			return;

		// BattleRules picks the panicked among the side's unpanicked combat units, and cancel
		// cards then take some out; the counter is reset before the units are set in panic.
		UnitStack panicked = CancelPanics(role, BattleRules.assignPanics(CombatUnits(role), extraPanics));
		extraPanics = 0;
		panicked.execute(u => u.setOnPanic(true));
		Log(string.Format("\t{0} event panics on {1}\n", panicked.count, role));
	}

	/// <summary>The cards that cancel panics of this side take units out of the panicked list.</summary>
	public UnitStack CancelPanics(BattleRole role, UnitStack panicked)
	{
		if (Util.isNullOrEmpty(panicked))
			return panicked ?? new UnitStack();

		// Cancels use BattleCancelPanic first, then BattleCancelPanicAndLoss, up to the number
		// panicked. Example: 3 panicked and one cancel leave 2, chosen at random.
		int cancel = consume(role, ModificatorEffectType.BattleCancelPanic, panicked.count);
		cancel += consume(role, ModificatorEffectType.BattleCancelPanicAndLoss, panicked.count - cancel);
		if (cancel <= 0)
			return panicked;

		UnitStack result = new UnitStack(panicked);
		result.removeRandom(cancel);
		return result;
	}

	public void OnUnitKilled(Unit unit)
	{
		// A unit is recorded only once; the log line is written even for a null unit.
		if (unit != null && !pKilledUnits.contains(unit))
			pKilledUnits.addUnit(unit);
		Log(string.Format("\t\t{0} is killed\n", L.str(unit?.name)));
	}

	public void OnUnitWounded(Unit unit)
	{
		Log(string.Format("\t\t{0} is wounded ({1} steps left)\n", L.str(unit?.name), unit?.StepsCurrent));
	}

	public UnitStack DeadUnits(BattleRole role)
	{
		return unitsOf(role).deadUnits();
	}

	public UnitStack PanickedUnits(BattleRole role)
	{
		return unitsOf(role).withoutDead().panicked();
	}

	public bool HasOnlyPanickedUnits(BattleRole role)
	{
		// Also true when every unit is dead. RoleDemoralizedOrInRout therefore also checks that
		// some panicked unit is still alive.
		return CombatUnits(role).count == 0;
	}

	public int StepsLostDuringBattleCount(BattleRole role)
	{
		UnitStack units = unitsOf(role);
		int lost = 0;
		// Only units engaged at the start count: starting steps minus current steps, with all
		// steps lost for a dead or reported-killed unit. Example: a 4-step unit at 1 and a killed
		// 3-step unit give 6.
		for (int i = 0; i < StatEngagedUnits.count; i++)
		{
			Unit u = StatEngagedUnits[i];
			if (units.contains(u))
				lost += StatEngagedUnitsInitialSteps[i] - (u.IsDead || pKilledUnits.contains(u) ? 0 : u.StepsCurrent);
		}
		return Math.Max(0, lost);
	}
	#endregion

	#region leader loss
	/// <summary>First leader survival roll: a leader whose side lost steps or was routed may be lost.</summary>
	public bool LeaderLossDraw(BattleRole role)
	{
		// withJustWounded is true, so a leader wounded earlier still rolls.
		Unit leader = CombatLeader(role, false, true);
		if (leader == null)
			return false;

		// A skip card that lists the leader's id spares it the roll.
		ModificatorList skip = GetModifiers().withEffect(ModificatorEffectType.BattleSkipLeaderSurvivalRoll);
		for (int i = 0; i < skip.count; i++)
		{
			if (skip[i].refIds != null && skip[i].refIds.Contains(leader.id))
				return false;
		}

		// No roll when the side lost no step and is not routed.
		if (StepsLostDuringBattleCount(role) == 0 && RoutedRole != role)
			return false;

		// The leader is lost only when the modified roll reaches DiceMaxValue.
		return leaderRoll(role) >= GM.sc.DiceMaxValue;
	}

	/// <summary>Second roll once the leader is hit: killed on the upper half of the dice, else wounded.</summary>
	public bool LeaderLoss2NdDraw(BattleRole role)
	{
		// Integer half. Example: with DiceMaxValue 9, modified rolls of 5 and up kill the leader.
		return leaderRoll(role) > GM.sc.DiceMaxValue / 2;
	}

	private int leaderRoll(BattleRole role)
	{
		int dice = SystemUtil.randomRange(0, GM.sc.DiceMaxValue);
		Dices.Add(dice);
		// The raw dice is recorded, then BattleLeaderRollModifier is subtracted, so a positive
		// modifier makes a loss less likely.
		return dice - (int)BonusList(role).value(ModificatorEffectType.BattleLeaderRollModifier);
	}
	#endregion

	#region morale, rout and pursuit
	/// <summary>Battle morale of a side: its morale at the start, the side's morale cards, minus its dead and panicked units.</summary>
	public int BattleMorale(BattleRole role)
	{
		List<string> details = null;
		return battleMorale(role, ref details);
	}

	private int battleMorale(BattleRole role, ref List<string> details)
	{
		UnitStack units = unitsOf(role);
		int initial = role == BattleRole.Attacker ? pAttackerInitialMorale : pDefenderInitialMorale;
		int cards = (int)BonusList(role).value(role == BattleRole.Attacker ? Modificator.sideMoraleModificatorsAttacker : Modificator.sideMoraleModificatorsDefender);
		int dead = units.deadCount(true);
		int panics = units.panicCount(true);
		// The massive-loss value is added when more than half of the side's maximum steps were
		// lost; Max(1, …) keeps an empty stack from dividing the test. Example: 10 max steps and 6
		// lost gives 12 > 10.
		int massive = StepsLostDuringBattleCount(role) * 2 > Math.Max(1, units.stepsMax) ? BattleRules.massiveLossBattleMoralePenalty : 0;
		// Example: starting morale 6, cards +1, 2 dead and 1 panic give 4, before any massive-loss
		// value.
		int morale = initial + cards - dead - panics + massive;

		// BattleMorale passes null, so the text lines are built only for BattleMoraleDetails.
		if (details != null)
		{
			details.Add(string.Format("{0}: {1}", L.str("Battle_Morale_Initial"), initial));
			if (cards != 0) details.Add(string.Format("{0}: {1}", L.str("Battle_Morale_Cards"), TextUtil.intToDeltaString(cards)));
			if (dead != 0) details.Add(string.Format("{0}: {1}", L.str("Battle_Morale_Dead"), TextUtil.intToDeltaString(-dead)));
			if (panics != 0) details.Add(string.Format("{0}: {1}", L.str("Battle_Morale_Panics"), TextUtil.intToDeltaString(-panics)));
			if (massive != 0) details.Add(string.Format("{0}: {1}", L.str("Battle_Morale_Massive_Losses"), TextUtil.intToDeltaString(massive)));
			details.Add(string.Format("= {0}", morale));
		}
		return morale;
	}

	public List<string> BattleMoraleDetails(BattleRole role)
	{
		List<string> details = new List<string>();
		battleMorale(role, ref details);
		return details;
	}

	/// <summary>The side in rout, else the demoralized side (lowest morale at or below zero), else none.</summary>
	public BattleRole RoleDemoralizedOrInRout()
	{
		// A routed side takes precedence, and DemoralizedRole is left unchanged then.
		if (RoutedRole != BattleRole.None)
			return RoutedRole;

		int atk = BattleMorale(BattleRole.Attacker);
		int def = BattleMorale(BattleRole.Defender);
		// A side with only panicked units left demoralizes first, attacker checked before
		// defender. After that comes the lowest morale at or below zero, with the attacker losing
		// ties. Example: attacker -1 and defender -3 demoralize the defender.
		if (HasOnlyPanickedUnits(BattleRole.Attacker) && CombatUnits(BattleRole.Attacker, true).count > 0)
			DemoralizedRole = BattleRole.Attacker;
		else if (HasOnlyPanickedUnits(BattleRole.Defender) && CombatUnits(BattleRole.Defender, true).count > 0)
			DemoralizedRole = BattleRole.Defender;
		else if (atk <= 0 && atk <= def)
			DemoralizedRole = BattleRole.Attacker;
		else if (def <= 0)
			DemoralizedRole = BattleRole.Defender;
		else
			DemoralizedRole = BattleRole.None;
		return DemoralizedRole;
	}

	/// <summary>Rout test of the demoralized side: routs if all its units panic, else if the dice beats its leader's morale.</summary>
	public bool RoutTest(int dice)
	{
		// The dice is recorded even when no side is demoralized; RoutedRole is not set here.
		DiceResult = dice;
		Dices.Add(dice);
		if (DemoralizedRole != BattleRole.Attacker && DemoralizedRole != BattleRole.Defender)
			return false;
		if (HasOnlyPanickedUnits(DemoralizedRole))
			return true;

		Unit leader = CombatLeader(DemoralizedRole);
		// The hold value is the leader's morale times DiceScale, truncated; with no leader it is
		// 0. Example: morale 3 and scale 2 give 6, so a 7 routs.
		int hold = leader == null ? 0 : (int)(leader.Morale(true) * GM.sc.DiceScale);
		return dice > hold;
	}

	public UnitStack StackInRout()
	{
		// With no routed side, unitsOf gives an empty stack.
		return unitsOf(RoutedRole).withoutIgnoredForBattle().withoutDead();
	}

	/// <summary>The winner's units that pursue the routed side (all its combat units with a card), none if a card cancels the pursuit.</summary>
	public UnitStack GetPursuingUnits()
	{
		if (RoutedRole != BattleRole.Attacker && RoutedRole != BattleRole.Defender)
			return null;

		// The flag is set before targetsFor, so that the losses of a cancelled pursuit can also
		// fall on panicked routed units.
		pPursuitStarted = true;
		ModificatorList cancel = GetModifiers().withEffect(ModificatorEffectType.BattleCancelPursuit);
		if (cancel.count > 0)
		{
			// The first cancel card's value becomes step losses spread at random over the routed
			// side, and no unit pursues.
			int cost = cancel.first().valueAsInt();
			UnitStack routed = targetsFor(RoutedRole);
			for (int i = 0; i < cost && !Util.isNullOrEmpty(routed); i++)
				StepLossDistribution(RoutedRole).Increment(routed.randomUnit(), 1);
			return null;
		}

		BattleRole pursuer = opposite(RoutedRole);
		// The pursuers are the winner's combat units of the battle's domain, limited to those that
		// CanPursue unless a card lets all of them pursue.
		UnitStack units = CombatUnits(pursuer).withCombatDomain(Domain, true);
		if (!BonusList(pursuer).hasEffect(ModificatorEffectType.BattleAllCUCanPursue))
			units = units.NewStackWith(u => u.CanPursue);
		return units;
	}

	public bool CanPlayPursuitCards
	{
		// Also requires an empty shooting queue.
		get { return RoutedRole != BattleRole.None && !VoluntaryRetreat && (CurrentBattlePhase == BattlePhaseType.Rout || CurrentBattlePhase == BattlePhaseType.Pursuit) && PShootingUnits.count == 0; }
	}

	public bool CanPlayNonPursuitCards
	{
		get
		{
			// Non-pursuit cards can be played only in the Start phase, before the round's cards
			// and shots are done.
			if (VoluntaryRetreat || RoutedRole != BattleRole.None || CurrentBattlePhase != BattlePhaseType.Start)
				return false;
			return CurrentRound == null || (!CurrentRound.cardsDone && !CurrentRound.shotsDone);
		}
	}

	/// <summary>A side leaves the battle of its own will (retreat button or card).</summary>
	public void Retreat(BattleRole role)
	{
		if (role != BattleRole.Attacker && role != BattleRole.Defender)
			return;
		pRetreatingRole = role;
		// The retreat malus goes to all the side's combat units, panicked ones included.
		addUnitsModifier(CombatUnits(role, true), ModificatorEffectType.VoluntaryRetreatCFModifier, BattleRules.voluntaryRetreatCFMalus, "Battle_Modificator_Voluntary_Retreat");
	}

	protected BattleRole retreatingRole
	{
		get
		{
			// Retreat overrides first, then the retreat cards, the attacker's before the
			// defender's.
			if (pRetreatingRole != BattleRole.None)
				return pRetreatingRole;
			if (pAttackerModifiers.hasEffect(ModificatorEffectType.BattleRetreatCard, ModificatorEffectType.BattleRetreatVoluntary))
				return BattleRole.Attacker;
			if (pDefenderModifiers.hasEffect(ModificatorEffectType.BattleRetreatCard, ModificatorEffectType.BattleRetreatVoluntary))
				return BattleRole.Defender;
			return BattleRole.None;
		}
	}

	public bool VoluntaryRetreat { get { return retreatingRole != BattleRole.None; } }
	#endregion

	#region phases
	/// <summary>
	/// Next phase of the battle: after the shots of a round come elimination or rout, then another round if there is one
	/// (moreRounds), else the leader loss; the rout leads to the pursuit, the pursuit and the elimination to the leader loss,
	/// the leader loss to the retreat that ends the battle.
	/// </summary>
	public void UpdateBattlePhase(bool moreRounds)
	{
		BattlePhaseType phase = CurrentBattlePhase;
		// A voluntary retreat jumps to LeaderLoss from any phase that has not reached it yet.
		if (VoluntaryRetreat && phase != BattlePhaseType.LeaderLoss && phase != BattlePhaseType.Retreat)
		{
			CurrentBattlePhase = BattlePhaseType.LeaderLoss;
			return;
		}

		switch (phase)
		{
			case BattlePhaseType.Start:
			case BattlePhaseType.Losses:
			case BattlePhaseType.Panics:
			case BattlePhaseType.NoValidTarget:
				// The order is: pursuit already started, then elimination, then rout or
				// demoralization, then another round. Example: after Losses, with nobody
				// eliminated and the defender demoralized, the phase becomes Rout.
				if (pPursuitStarted)
					CurrentBattlePhase = BattlePhaseType.LeaderLoss;
				else if (eliminatedRole() != BattleRole.None)
					CurrentBattlePhase = BattlePhaseType.Elimination;
				else if (RoleDemoralizedOrInRout() != BattleRole.None)
					CurrentBattlePhase = BattlePhaseType.Rout;
				else
					CurrentBattlePhase = moreRounds ? BattlePhaseType.Start : BattlePhaseType.LeaderLoss;
				break;
			case BattlePhaseType.Elimination:
				// An elimination counts as a rout of the eliminated side and starts the pursuit,
				// with no Pursuit phase.
				if (RoutedRole == BattleRole.None)
					RoutedRole = eliminatedRole();
				pPursuitStarted = true;
				CurrentBattlePhase = BattlePhaseType.LeaderLoss;
				break;
			case BattlePhaseType.Rout:
				// RoutedRole is set outside after RoutTest; if it was not set, the battle goes on.
				if (RoutedRole != BattleRole.None)
					CurrentBattlePhase = BattlePhaseType.Pursuit;
				else
					CurrentBattlePhase = moreRounds ? BattlePhaseType.Start : BattlePhaseType.LeaderLoss;
				break;
			case BattlePhaseType.Pursuit:
				CurrentBattlePhase = BattlePhaseType.LeaderLoss;
				break;
			// LeaderLoss and any other phase lead to Retreat.
			default:
				CurrentBattlePhase = BattlePhaseType.Retreat;
				break;
		}
	}

	/// <summary>The side with no unit left able to fight.</summary>
	protected BattleRole eliminatedRole()
	{
		// A side is eliminated when it has no unit on the battlefield and no living combat unit,
		// even a panicked one.
		bool atk = AttackerUnitsOnBattlefield.count == 0 && CombatUnits(BattleRole.Attacker, true).count == 0;
		bool def = DefenderUnitsOnBattlefield.count == 0 && CombatUnits(BattleRole.Defender, true).count == 0;
		if (atk && !def)
			return BattleRole.Attacker;
		if (def && !atk)
			return BattleRole.Defender;
		// When both sides are eliminated, the attacker counts as eliminated.
		return atk ? BattleRole.Attacker : BattleRole.None;
	}
	#endregion

	#region outcome
	/// <summary>
	/// The winner: the other side of the one that retreats, routs or is eliminated; else the side that lost fewer steps,
	/// the defender holding on a draw.
	/// </summary>
	public BattleRole Winner()
	{
		// The loser is found by retreat, then rout, then elimination.
		BattleRole loser = retreatingRole;
		if (loser == BattleRole.None)
			loser = RoutedRole;
		if (loser == BattleRole.None)
			loser = eliminatedRole();
		if (loser == BattleRole.Attacker || loser == BattleRole.Defender)
			return opposite(loser);

		// Fewer steps lost wins, and a tie goes to the defender. Example: 2 and 2 give the
		// defender.
		return StepsLostDuringBattleCount(BattleRole.Attacker) < StepsLostDuringBattleCount(BattleRole.Defender) ? BattleRole.Attacker : BattleRole.Defender;
	}

	public BattleRole Loser()
	{
		return opposite(Winner());
	}

	/// <summary>
	/// Both are recomputed through Winner on every read.
	/// </summary>
	public Player WinnerPlayer { get { return Winner() == BattleRole.Attacker ? Attacker : Defender; } }
	public Player LooserPlayer { get { return Winner() == BattleRole.Attacker ? Defender : Attacker; } }

	/// <summary>Victory points of the winner: the steps the loser lost beyond its own, one more for a rout, with the VP cards.</summary>
	public int VictoryPoints(BattleRole winner)
	{
		if (winner != BattleRole.Attacker && winner != BattleRole.Defender)
			return 0;

		BattleRole loser = opposite(winner);
		// Example: the loser lost 5 and the winner 2, giving 3; +1 for a rout that is not a
		// voluntary retreat gives 4; an AddToVP of 1 gives 5; a ×1.5 card gives Math.Round(7.5) =
		// 8.
		int vp = Math.Max(0, StepsLostDuringBattleCount(loser) - StepsLostDuringBattleCount(winner));
		if (RoutedRole == loser && !VoluntaryRetreat)
			vp += 1;

		ModificatorList mods = GetModifiers();
		vp += (int)mods.value(ModificatorEffectType.BattleAddToVP);
		ModificatorList multipliers = mods.withEffect(ModificatorEffectType.BattleMultiplyVP);
		// Multipliers apply in list order, with rounding after each one; the result never goes
		// below 0.
		for (int i = 0; i < multipliers.count; i++)
			vp = (int)Math.Round(vp * multipliers[i].valueAsDouble());
		return Math.Max(0, vp);
	}
	#endregion

	#region log
	public void Log(string text)
	{
		// Does nothing when no logger is set.
		Logger?.write(text, false);
	}

	public void CloseLogFile()
	{
		Logger?.closeLogFile();
		// Clearing the logger makes later Log calls do nothing.
		Logger = null;
	}
	#endregion
}
