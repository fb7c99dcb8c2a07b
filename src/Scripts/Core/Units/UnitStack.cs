using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Text;
using UnityEngine;
using Sirenix.Utilities;

//! \brief The units groups
public class UnitStack : IModifiable, IEnumerable<Unit>, IEnumerable, Core.Units.IUnitContainer
{
	/// <summary>
	/// Order matters: index 0 is the front unit used for names, movement paths and hosts. addUnit
	/// keeps the best leader there and refuses duplicates, but the list constructors and
	/// InsertUnits copy units as given.
	/// </summary>
	protected List<Unit> pUnits { get; set; }
	protected ModificatorList pModificator { get; set; }
	/// <summary>
	/// While set, this overrides the normal selection in leader().
	/// </summary>
	protected Unit temporaryLeader { get; set; }

	#region Constructors progressive
	//! \brief Default constructor
	public UnitStack()
	{
		pUnits = new List<Unit>();
		pModificator = new ModificatorList();
	}
	//! \brief Copy constructor
	//! \param stack The copy
	public UnitStack(UnitStack stack) : this()
	{
		// A null source leaves the empty stack built by this(). Only the source's own modificator
		// list is copied, not its units' lists.
		if (stack != null)
		{
			// The list is copied, but the Unit instances are shared with the source stack.
			pUnits = new List<Unit>(stack.ToList());
			pModificator = new ModificatorList(stack.modificatorList());
		}
	}
	//! \brief Generic constructor
	//! \param unit The unit to add in the returned stack
	public UnitStack(Unit unit)
	{
		// This constructor does not go through addUnit, so no duplicate or leader check applies.
		pUnits = new List<Unit>();

		if (unit != null)
		{
			pUnits.Add(unit);
		}
		pModificator = new ModificatorList();
	}
	//! \brief Generator from list constructor
	//! \param units The list to add in the returned stack
	public UnitStack(List<Unit> units)
	{
		if (units != null)
		{
			// The units are copied as given, duplicates and order included, with no leader moved
			// to the front.
			pUnits = new List<Unit>(units);
		}
		else
		{
			pUnits = new List<Unit>();
		}
		pModificator = new ModificatorList();
	}
	//! \brief Generator from list constructor
	//! \param units The list to add in the returned stack
	public UnitStack(IEnumerable<Unit> units)
	{
		if (units != null)
		{
			pUnits = new List<Unit>(units);
		}
		else
		{
			pUnits = new List<Unit>();
		}
		pModificator = new ModificatorList();
	}
	//! \brief Generator from stacks
	//! \param stacks The stacks to merge in results
	public UnitStack(IEnumerable<UnitStack> stacks)
	{
		if (stacks != null)
		{
			pUnits = new List<Unit>();
			// A unit held by several of the stacks appears once per stack.
			foreach (UnitStack us in stacks)
			{
				pUnits.AddRange(us.ToList());
			}
		}
		else
		{
			pUnits = new List<Unit>();
		}
		pModificator = new ModificatorList();
	}
	#endregion

	#region toString
	//! \brief To String : "Stack 5 units, SV=12 InfAr, HQ"
	public string toString(string sep = ", ")
	{
		// At most five names are listed, and "..." follows the fifth whenever there are five or
		// more units. Example with 7 units: "Stack 7 units, SV=12 A, B, C, D, E...". An empty
		// stack gives an empty string, not a zero-unit text.
		StringBuilder sb = new StringBuilder();
		int nLen = this.count;
		if (nLen == 0)
		{ return string.Empty; }

		sb.Append(string.Format("Stack {0} units, SV={1} ", nLen, this.stackingValue));
		sb.AppendFormat("{0}", pUnits[0].name);

		for (int i = 1; i < nLen && i < 5; i++)
		{
			sb.AppendFormat("{0}{1}", sep, pUnits[i].name);
			if (i == 4)
				sb.Append("...");
		}
		return sb.ToString();
	}
	public override string ToString()
	{
		return toString(", ");
	}
	//! \brief To String Id : "08b7f09c-0dab-4543-93d7-a1e33f9d9fbe ba99c1f2-4078-4a2f-8ad5-069862af8ed9"
	public string toStringId(char sep = ' ')
	{
		StringBuilder sb = new StringBuilder();
		int nLen = this.count;
		if (nLen == 0)
		{ return string.Empty; }

		sb.AppendFormat("{0}", pUnits[0].id.ToString());
		for (int i = 1; i < nLen; i++)
		{
			sb.AppendFormat("{0}{1}", sep, pUnits[i].id.ToString());
		}
		return sb.ToString();
	}
	public Nation getOneNation()
	{
		if (this.count == 0)
			return null;
		int nLen = this.count;
		for (int i = 0; i < nLen; i++)
		{
			if (pUnits[i].Nation != null)
				return pUnits[i].Nation;
		}
		return null;
	}
	//! \brief Get the list of Nations.
	public List<Nation> nations
	{
		get
		{
			// Distinct nations in first-seen order; units without a nation are skipped.
			List<Nation> results = new List<Nation>();
			for (int i = 0; i < count; i++)
			{
				Nation nation = pUnits[i].Nation;
				if (nation != null)
				{
					if (!results.Contains(nation))
					{ results.Add(nation); }
				}
			}
			return results;
		}
	}
	public bool isEmpty
	{
		get { return this.count == 0; }
	}
	/// <summary>
	/// An out-of-range index returns null rather than throwing.
	/// </summary>
	public Unit this[int index]
	{
		get
		{
			if (index < 0 || index >= count)
			{ return null; }

			return pUnits[index];
		}
	}
	public Unit this[Guid id]
	{
		get
		{
			int nLen = this.count;
			for (int i = 0; i < nLen; i++)
			{
				if (pUnits[i].id == id)
					return pUnits[i];
			}
			return null;
		}
	}
	//! \brief Index of the unit with the same id, -1 if not found
	public int indexOf(Unit unit)
	{
		// Matches by id; unit must not be null.
		int nLen = this.count;
		for (int i = 0; i < nLen; i++)
		{
			if (pUnits[i].id == unit.id)
				return i;
		}
		return -1;
	}
	#endregion

	#region Operators
	/// <summary>
	/// Lets a stack be tested as a condition: null and empty both give false.
	/// </summary>
	public static implicit operator bool(UnitStack x)
	{
		return x != null && x.count != 0;
	}
	public static implicit operator int(UnitStack x)
	{
		if (x)
		{ return x.count; }
		return 0;
	}

	/// <summary>
	/// Equality goes by unit id, position by position: the same units in another order compare
	/// unequal. The casts to object keep the null checks from recursing into this operator.
	/// </summary>
	public static bool operator ==(UnitStack uA, UnitStack uB)
	{
		// Also covers both operands being null.
		if (System.Object.ReferenceEquals(uA, uB))
		{ return true; }
		if (((object)uA == null) || ((object)uB == null))
		{ return false; }

		if (uA.count != uB.count)
		{ return false; }

		int nLen = uA.count;
		for (int i = 0; i < nLen; i++)
		{
			if (uA[i].id != uB[i].id)
			{ return false; }
		}
		return true;
	}
	/// <summary>
	/// Same positional id comparison, against a plain list of units.
	/// </summary>
	public static bool operator ==(List<Unit> uA, UnitStack uB)
	{

		if (System.Object.ReferenceEquals(uA, uB))
		{ return true; }
		if (((object)uA == null) || ((object)uB == null))
		{ return false; }
		if (uA.Count != uB.count)
		{ return false; }

		int nLen = uA.Count;
		for (int i = 0; i < nLen; i++)
		{
			if (uA[i].id != uB[i].id)
			{ return false; }
		}
		return true;
	}

	public static bool operator !=(UnitStack uA, UnitStack uB)
	{
		return !(uA == uB);
	}
	public static bool operator !=(List<Unit> uA, UnitStack uB)
	{
		return !(uA == uB);
	}

	/// <summary>
	/// Mutates and returns uA. When uA is null or empty a fresh stack is built instead, so an empty
	/// instance held by the caller stays untouched and the caller must keep the result. A null unit
	/// returns uA as it was, possibly null.
	/// </summary>
	public static UnitStack operator +(UnitStack uA, Unit uB)
	{
		if (uB != null)
		{
			if (Util.isNullOrEmpty(uA))
			{ uA = new UnitStack(); }
			uA.addUnit(uB);
		}
		return uA;
	}
	/// <summary>
	/// Same rule as adding a unit: uA is changed in place unless it is null or empty, in which case
	/// a new stack is returned.
	/// </summary>
	public static UnitStack operator +(UnitStack uA, UnitStack uB)
	{
		if (!Util.isNullOrEmpty(uB))
		{
			if (Util.isNullOrEmpty(uA))
			{ uA = new UnitStack(); }
			uA.AddStack(uB);
		}
		return uA;
	}

	/// <summary>
	/// Removes from uA in place; a null or empty operand returns uA unchanged.
	/// </summary>
	public static UnitStack operator -(UnitStack uA, Unit uB)
	{
		if (uB != null && !Util.isNullOrEmpty(uA))
		{ uA.remove(uB); }
		return uA;
	}
	public static UnitStack operator -(UnitStack uA, UnitStack uB)
	{
		if (!Util.isNullOrEmpty(uB) && !Util.isNullOrEmpty(uA))
		{ uA.remove(uB); }
		return uA;
	}
	#endregion

	#region List of Basics


	//! \brief Gets the first 'number' Unit of the stack
	public UnitStack firstUnits(int number)
	{
		// A number at or above the count returns a full copy; zero or a negative number gives an
		// empty stack.
		if (number >= count)
			return new UnitStack(this);

		UnitStack firstUnits = new UnitStack();
		for (int i = 0; i < number; i++)
		{
			firstUnits.addUnit(pUnits[i]);
		}
		return firstUnits;
	}

	//! \brief Returns the Last Unit or null
	public Unit last
	{
		get
		{
			if (count > 0)
				return pUnits[count - 1];
			return null;
		}
	}
	public override bool Equals(System.Object u)
	{
		if (u == null)
			return false;

		UnitStack other = (UnitStack)u;

		return this.pUnits == other;
	}
	public override int GetHashCode()
	{
		return pUnits.GetHashCode();
	}

	public void clear()
	{
		pUnits.Clear();
		pModificator.clear(false);
	}

	//! \brief The sum of the power index for all the units of the stack
	public int sumPowerIndexes(BattleRole battleRole, int extraCF, int extraMorale)
	{
		// Uses this stack's own main move domain, so on a sub-stack such as the cavalry one it is
		// that sub-stack's shared domain, or None if mixed.
		int result = 0;
		for (int i = 0; i < count; i++)
		{
			result += pUnits[i].PowerIndex(this.mainMoveDomain, battleRole, extraCF, extraMorale);

		}
		return result;
	}

	//! \brief Powerindex of a stack: sum of the powerindex of its components, with a bonus for cavalry and artillery, weighted by the leader
	public int powerIndex(BattleRole battleRole, bool inBattle, DomainType domain = DomainType.None)
	{
		string pvPowerIndexDetails = null;
		return powerIndex(battleRole, inBattle, false, domain, ref pvPowerIndexDetails);
	}

	//! \brief Powerindex version with details
	//! \param details Details of the powerindex for debugging
	public int powerIndex(BattleRole battleRole, bool inBattle, ref string details)
	{
		return powerIndex(battleRole, inBattle, true, DomainType.None, ref details);
	}

	//! \brief internal or external, if internal, no extra
	protected int powerIndex(BattleRole battleRole, bool inBattle, bool computeDetails, DomainType domain, ref string details)
	{
		// Returns (cavalryMix + artilleryMix + sum of non-leader power indexes) * (1 + leaderValue
		// / 10), truncated toward zero. Example: 3 cavalry summing 10 give (3-1)*10*0.2 = 4, 2
		// artillery summing 6 give 2*6*0.2 = 2.4, all non-leaders together sum 46, leader value 5:
		// (4 + 2.4 + 46) * 1.5 = 78.6, returned as 78.
		float result = 0;

		// An explicit domain wins; None falls back to the stack's main move domain, which is
		// itself None for a mixed stack.
		DomainType curDomain = (domain == DomainType.None) ? this.mainMoveDomain : domain;
		// This leader skips units ignored for battle and just-wounded leaders, but may be a
		// transported leader.
		Unit leader = this.leader(true, false, true);//we mean leader without used modificator


		// Outside battle, the boosters' CF and morale bonuses are added to every unit's power
		// index; in battle both extras are 0.
		int extraCF = inBattle ? 0 : totalCFBoost(battleRole);
		int extraMorale = inBattle ? 0 : totalMoraleBoost();

		int leaderValue = 0;
		if (leader != null)
		{ leaderValue = leader.Morale(true, 0) + leader.CombatFactor(curDomain, battleRole, true, 0); }

		UnitStack cavalry = this.withRole(UnitRoleType.Cavalry);
		UnitStack artillery = this.withRole(UnitRoleType.Artillery);

		float cavalryMix = 0;
		// a mix means bonus
		if (cavalry.count > 1)
		{
			// The cavalry bonus needs a second cavalry unit and grows with each extra one; a
			// single cavalry unit adds nothing.
			cavalryMix = (cavalry.count - 1) * cavalry.sumPowerIndexes(battleRole, extraCF, extraMorale) * 0.2f;
		}

		// Artillery has no threshold: one unit already adds 0.2 times its own power index.
		float artilleryMix = artillery.count * artillery.sumPowerIndexes(battleRole, extraCF, extraMorale) * 0.2f;

		int sumPower = 0;
		Unit curUnit;
		for (int i = 0; i < count; i++)
		{
			curUnit = pUnits[i];
			// Leaders act only through the final multiplier and never add to the base sum.
			if (curUnit.Category == UnitCategoryType.Leader)
			{ continue; }
			sumPower += curUnit.PowerIndex(curDomain, battleRole, extraCF, extraMorale);
		}
		result = cavalryMix + artilleryMix + sumPower;

		if (computeDetails)
		{
			details = string.Format("(cavalryMix={0} " +
				"\n+ artilleryMix={1} \n+ sumPowerIndexes={2}) \n* (1 + {3}/10)",
				cavalryMix, artilleryMix, sumPower, leaderValue);
		}
		// The 10f keeps the division in float; with an int divisor a leader value of 5 would give
		// a factor of 1 instead of 1.5.
		return (int)(result * (1 + leaderValue / 10f));
	}

	//! \brief The sum of the CombatFactorBoosts for the chosen battle role (for all the units)
	public int totalCFBoost(BattleRole role)
	{
		// Both adds attacker and defender boosts; any role other than None, Both or Attacker sums
		// the defender boosts.
		int result = 0;
		if (role == BattleRole.None)
		{
			result = 0;
		}
		else if (role == BattleRole.Both)
		{
			result = totalCFBoost(BattleRole.Attacker) + totalCFBoost(BattleRole.Defender);
		}
		else if (role == BattleRole.Attacker)
		{
			Unit curUnit;
			for (int i = 0; i < count; i++)
			{
				curUnit = pUnits[i];
				if (curUnit.IsBooster)
				{
					result += curUnit.AtkCombatFactorBoost;
				}
			}
		}
		else
		{
			Unit curUnit;
			for (int i = 0; i < count; i++)
			{
				curUnit = pUnits[i];
				if (curUnit.IsBooster)
				{
					result += curUnit.DefCombatFactorBoost;
				}
			}
		}
		return result;
	}

	//! \brief The sum of the MoraleFactorBoosts (for all the units)
	public int totalMoraleBoost()
	{
		int result = 0;
		Unit curUnit;
		for (int i = 0; i < count; i++)
		{
			curUnit = pUnits[i];
			if (curUnit.IsBooster)
			{
				result += curUnit.MoraleFactorBoost;
			}
		}
		return result;
	}

	//! \brief Returns a subset of units so that the power index ratio is greater or equal to desiredRatio (defautl = 1)
	public UnitStack withPowerIndexGreaterOrEqual(BattleRole battleRole, int powerIndex, bool inBattle, float desiredRatio = 1.0f)
	{
		UnitStack result = new UnitStack();
		// Adds units in stack order until the partial stack's power divided by powerIndex reaches
		// desiredRatio or every unit is in. The partial power includes mix bonuses and the leader
		// multiplier, so each added unit can change it by more than its own index. A target of 0
		// or a non-positive ratio gives an empty stack.
		if (powerIndex == 0 || desiredRatio <= 0)
		{
			return result;
		}

		int i = 0;
		// Stop if we added all the units anyway
		while ((float)result.powerIndex(battleRole, inBattle) / powerIndex < desiredRatio && result.count != count)
		{
			result.addUnit(pUnits[i]);
			i++;
		}
		return result;
	}

	//! \brief (this.PowerIndex) / (pvEnemy).PowerIndex
	public float powerRatio(UnitStack stack, BattleRole battleRole, bool inBattle)
	{
		// A null opponent gives 1. An opponent of power 0 counts as 1 so the division is defined:
		// 30 against 0 gives 30. The opponent is evaluated with the opposite battle role.
		if (stack == null)
			return 1;
		int nOpposingForce = stack.powerIndex(LocalTypes.oppositeBattleRole(battleRole), inBattle);
		return (float)this.powerIndex(battleRole, inBattle) / (nOpposingForce == 0 ? 1 : nOpposingForce);
	}

	//! \brief True if all the Units share the Main move domain of the first Unit
	public bool hasHomogeneousMoveDomain()
	{
		// An empty stack gives false, so mainMoveDomain is None for it.
		int nLen = this.count;
		if (nLen == 0)
		{ return false; }

		DomainType moveDomain = pUnits[0].MainMoveDomain;
		for (int i = 1; i < nLen; i++)
		{
			if (pUnits[i].MainMoveDomain != moveDomain)
			{ return false; }
		}
		return true;
	}

	//! \brief Determines if the Stack units are all owned by the given Nation
	public bool isOwnedBy(NationSide side)
	{
		if (side == null || count == 0)
			return false;

		for (int i = 0; i < count; i++)
		{
			if (!side.contains(pUnits[i].Nation))
				return false;
		}
		return true;
	}

	//! \brief Gets the main move domain of the Stack: the one of the first unit, but only if they share it, else result is DomainType.None
	public DomainType mainMoveDomain
	{
		get
		{
			if (!hasHomogeneousMoveDomain())
			{ return DomainType.None; }

			return pUnits[0].MainMoveDomain;
		}
	}
	//! \brief Gets the main move domains available of the Stack: the one(s) of all the units
	public List<DomainType> mainMoveDomains
	{
		get
		{
			int nLen = this.count;
			List<DomainType> result = new List<DomainType>();
			Unit cur;
			for (int i = 0; i < nLen; i++)
			{
				cur = pUnits[i];
				if (cur == null) continue;
				if (cur.MainMoveDomain == DomainType.None) continue;
				if (result.Contains(cur.MainMoveDomain)) continue;
				result.Add(cur.MainMoveDomain);
			}
			return result;
		}
	}

	//! \brief Gets the minimal movement possible for that Stack
	public double moveRange()
	{
		int nLen = this.count;
		if (nLen == 0)
		{ return 0; }


		double moveRange = (int)pUnits[0].MovePointsLeft;
		for (int i = 1; i < nLen; i++)
		{
			double pts = pUnits[i].MovePointsLeft;
			if (pts < 0)
				pts = 0;
			moveRange = Mathf.Min((float)pts, (float)moveRange);
		}

		return moveRange;
	}

	//! \brief if all the units are immobile
	public bool allImmobile()
	{
		int nLen = this.count;
		if (nLen == 0)
			return false;

		for (int i = 0; i < nLen; i++)
		{
			if (!pUnits[i].IsImmobile)
				return false;
		}
		return true;
	}
	//! \brief if all the units have no move points left
	public bool allFixed()
	{
		int nLen = this.count;
		if (nLen == 0)
			return false;

		for (int i = 0; i < nLen; i++)
		{
			if (pUnits[i].MovePointsLeft > 0)
				return false;
		}
		return true;
	}

	//! \brief if at least one unit is immobile
	public bool hasImmobile()
	{
		int nLen = this.count;
		for (int i = 0; i < nLen; i++)
		{
			if (pUnits[i].IsImmobile)
				return true;
		}
		return false;
	}
	//! \brief if at least one unit has no move points left
	public bool hasFixed()
	{
		int nLen = this.count;
		for (int i = 0; i < nLen; i++)
		{
			if (pUnits[i].MovePointsLeft <= 0)
				return true;
		}
		return false;
	}
	//! \brief if all the units have infinite movement
	public bool infiniteMovement()
	{
		int nLen = this.count;
		for (int i = 0; i < nLen; i++)
		{
			if (!pUnits[i].InfiniteMovement)
				return false;
		}
		return true;
	}

	public bool acceptsLocomotionType(LocomotionType locomotionType)
	{
		int nLen = this.count;
		for (int i = 0; i < nLen; i++)
		{
			Unit unit = pUnits[i];
			// Units with no AuthorizedLocomotion list accept any type; an empty stack gives true.
			if (unit != null && (unit.AuthorizedLocomotion != null) && (!unit.AuthorizedLocomotion.Contains(locomotionType)))
				return false;
		}
		return true;
	}
	//! \brief Get Unit Count that belong to a nation
	public int countFor(Nation nation)
	{
		Unit u, uL;
		int result = 0, nTmp;
		int nLenT = this.count;
		int nLenL;
		for (int i = 0; i < nLenT; i++)
		{
			// Counts units and their direct passengers, one level deep; nation must not be null.
			u = pUnits[i];
			if (u == null) continue;
			if (u.Nation.id == nation.id)
			{ result++; }

			nTmp = u.TransportedCount;
			nLenL = nTmp;
			for (int j = 0; j < nLenL; j++)
			{
				uL = u.TransportedUnitAt(j);
				if (uL != null && nation.id == uL.Nation.id)
				{ result++; }
			}
		}
		return result;
	}
	//! \brief Get Unit Count that has a specific move domain
	public int countFor(DomainType domain)
	{
		int nLen = this.count;
		int result = 0;
		Unit curU;
		for (int i = 0; i < nLen; i++)
		{
			curU = pUnits[i];
			if (curU != null)
			{
				if (curU.HasMoveDomain(domain))
				{ result++; }
			}
		}

		return result;
	}
	public int countFor(UnitRoleType role, DomainType domain)
	{
		int nLen = this.count;
		int result = 0;
		Unit curU;
		for (int i = 0; i < nLen; i++)
		{
			curU = pUnits[i];
			if (curU != null)
			{
				if (curU.Role == role && curU.HasMoveDomain(domain))
				{ result++; }
			}
		}
		return result;
	}

	//! \brief Get the count of all stacking values of the units
	public int stackingValue
	{
		get
		{
			int nLen = this.count;
			int result = 0;
			Unit curU;
			for (int i = 0; i < nLen; i++)
			{
				curU = pUnits[i];
				if (curU != null)
				{
					// Dead units add nothing here, though minimumStackingValue still counts them.
					if (!curU.IsDead)
						result += curU.StackingValue;
				}
			}
			return result;
		}
	}

	//! \brief Get the minimum stacking value of the units
	public int minimumStackingValue
	{
		get
		{
			// An empty stack gives int.MaxValue.
			int result = int.MaxValue;
			int nLen = this.count;
			Unit curU;
			for (int i = 0; i < nLen; i++)
			{
				curU = pUnits[i];
				if (curU != null)
				{
					int stacking = curU.StackingValue;
					if (stacking < result)
						result = stacking;
				}
			}
			return result;
		}
	}

	//! \brief Get the count of all consumptions of the units
	public int forageConsumption
	{
		get
		{
			int nLen = this.count;
			int result = 0;
			Unit curU;
			for (int i = 0; i < nLen; i++)
			{
				curU = pUnits[i];
				if (curU != null)
				{
					result += curU.ForageConsumption;
				}
			}
			return result;
		}
	}

	//! \brief Get a sub Stack with a desired max stacking value
	public UnitStack getSubStack(float stackingValue)
	{
		// Greedy by descending stacking value: a unit that would overflow is skipped and smaller
		// ones are still tried. Example: values 5, 3, 2 with limit 7: takes 5, skips 3 (would be
		// 8), takes 2, total 7.
		int size = count;
		List<Unit> list = pUnits.OrderByDescending(u => u.StackingValue).ToList();

		UnitStack result = new UnitStack();
		float sv = 0;
		for (int i = 0; i < size; i++)
		{
			Unit unit = list[i];
			if ((unit.StackingValue + sv) <= stackingValue)
			{
				result.addUnit(unit);
				sv += unit.StackingValue;
			}
		}
		return result;
	}

	//! \brief Count the units with a specific role in all transported units
	public int countForTransportedUnits(UnitRoleType role)
	{
		UnitStack s = transportedUnits();
		if (s != null)
			return s.countFor(role);
		return 0;
	}

	//! \brief Count the units with a specific domain in all transported units
	public int countForTransportedUnits(DomainType domain)
	{
		UnitStack s = transportedUnits();
		if (s != null)
			return s.countFor(domain);
		return 0;
	}

	//! \brief count the units wit a given category in all transported units
	public int countForTransportedUnits(UnitCategoryType cat)
	{
		UnitStack s = transportedUnits();
		if (s != null)
			return s.countFor(cat);
		return 0;
	}

	//! \brief Add the transporters of the stack
	public UnitStack transporters()
	{
		UnitStack result = new UnitStack();
		int nLen = this.count;
		for (int i = 0; i < nLen; i++)
		{
			if (pUnits[i].LastTransporter != null)
			{ result.addUnit(pUnits[i].LastTransporter); }
		}
		return result;
	}

	//! \brief Get the last transporters of the units hosted in a units stack
	public UnitStack lastTransporters
	{
		get
		{
			UnitStack result = new UnitStack();
			int nLen = this.count;
			for (int i = 0; i < nLen; i++)
			{
				if (pUnits[i].LastHostType == RegionAnchorType.UnitsStack)
				{ result.addUnit(pUnits[i].LastTransporter); }
			}
			return result;
		}
	}

	//! \brief Count numbers for a specific category
	public int countFor(UnitCategoryType category)
	{
		return countFor(category, this);
	}
	public static int countFor(UnitCategoryType category, UnitStack units)
	{
		if (units == null)
		{ return 0; }

		int result = 0;

		int nLen = units.count;
		Unit u;
		for (int i = 0; i < nLen; i++)
		{
			u = units[i];
			if (u != null && u.Category == category)
			{ result++; }
		}
		return result;
	}
	//! \brief Count numbers for a specific role
	public int countFor(UnitRoleType role)
	{
		int result = 0;
		int nLen = this.count;
		Unit u;

		for (int i = 0; i < nLen; i++)
		{
			u = pUnits[i];
			if (u != null && u.Role == role)
			{ result++; }
		}
		return result;
	}
	//! \brief True if all the units have the move domain
	public bool hasMoveDomain(DomainType domain)
	{
		int nLen = this.count;

		for (int i = 0; i < nLen; i++)
		{
			if (!pUnits[i].HasMoveDomain(domain))
			{ return false; }
		}
		return true;
	}

	public bool hasOneMoveDomain(List<DomainType> domains)
	{
		return ListUtil.haveCommonElements(domains, this.commonMoveDomains());
	}

	public bool hasSingleCombatDomain(DomainType domainType)
	{
		// Support units are ignored; an empty stack or one of supports only gives false.
		int nLen = this.count;
		bool hasCombat = false;
		for (int i = 0; i < nLen; i++)
		{
			if (!pUnits[i].IsSupport)
			{
				hasCombat = true;
				if (!pUnits[i].HasSingleCombatDomain(domainType))
					return false;
			}
		}
		return hasCombat;
	}

	//! \brief True if at least one unit is immobile
	public bool hasImmobileUnit()
	{
		int nLen = this.count;
		for (int i = 0; i < nLen; i++)
		{
			if (pUnits[i].IsImmobile)
			{ return true; }
		}
		return false;
	}

	//! \brief Gets only the immobile units
	public UnitStack immobileUnits()
	{
		int nLen = this.count;
		UnitStack result = new UnitStack();
		for (int i = 0; i < nLen; i++)
		{
			if (pUnits[i].IsImmobile)
			{ result.addUnit(pUnits[i]); }
		}
		return result;
	}

	//! \brief Gets only the units with the specified domain
	public UnitStack withMainMoveDomain(DomainType firstDomain, params DomainType[] _domains)
	{
		UnitStack result = new UnitStack();
		int nLen = this.count;

		DomainType[] domains = null;
		// All skips the domain list and returns every unit.
		bool isAll = firstDomain == DomainType.All;
		if (!isAll)
		{
			if (ListUtil.isNotEmpty(_domains))
			{
				int extraCount1 = _domains.Length;
				domains = new DomainType[extraCount1 + 1];
				System.Array.Copy(_domains, domains, extraCount1);
				domains[extraCount1] = firstDomain;
			}
			else
			{
				domains = new DomainType[] { firstDomain };
			}
		}

		for (int i = 0; i < nLen; i++)
		{
			if (isAll || System.Array.Exists(domains, e => e == pUnits[i].MainMoveDomain))
				result.addUnit(pUnits[i]);
		}

		return result;
	}

	public UnitStack withOnlyMoveDomain(DomainType domain)
	{
		UnitStack result = new UnitStack();
		int nLen = this.count;
		Unit u;
		for (int i = 0; i < nLen; i++)
		{
			u = pUnits[i];
			if (u == null)
				continue;
			List<DomainType> domains = u.MoveDomains();
			if (!ListUtil.isNullOrEmpty(domains) && domains.Count <= 1 && domains[0] == domain)
				result.addUnit(u);
		}
		return result;
	}

	//! \brief Create a new stack with only the units whose inside structure state matches the parameter
	public UnitStack withInsideStructure(bool inside)
	{
		UnitStack result = new UnitStack();
		int nLen = this.count;
		for (int i = 0; i < nLen; i++)
		{
			if (pUnits[i].InsideStructure == inside)
			{ result.addUnit(pUnits[i]); }
		}
		return result;
	}
	//! \brief Create a new stack with only the units whose inside transport state matches the parameter
	public UnitStack withInsideTransport(bool inside)
	{
		UnitStack result = new UnitStack();
		int nLen = this.count;
		for (int i = 0; i < nLen; i++)
		{
			if (pUnits[i].InsideTransport == inside)
			{ result.addUnit(pUnits[i]); }
		}
		return result;
	}

	//! \brief Get all usable transported units in an stack
	public UnitStack unpacked()
	{
		// Holds this stack's units plus transported units at every depth.
		UnitStack result = new UnitStack(this);
		int nLen = this.count;
		for (int i = 0; i < nLen; i++)
		{
			UnitStack transUs = this[i].TransportedUnits;
			if (!Util.isNullOrEmpty(transUs))
			{
				result.AddStack(transUs.unpacked());
			}
		}
		return result;
	}
	//! \brief Create a new stack with only the units that has transport capacity
	public UnitStack withTransportCapacity()
	{
		UnitStack result = new UnitStack();
		int nLen = this.count;
		for (int i = 0; i < nLen; i++)
		{
			if (pUnits[i].IsTransport)
			{ result.addUnit(pUnits[i]); }
		}
		return result;
	}

	//! \brief Create a new stack with only the units that transport units
	public UnitStack withTransportedUnits()
	{
		UnitStack result = new UnitStack();
		int nLen = this.count;
		for (int i = 0; i < nLen; i++)
		{
			if (pUnits[i].TransportedCount != 0)
			{ result.addUnit(pUnits[i]); }
		}
		return result;
	}
	//! \brief Create a new stack with only the units that has transport capacity
	public UnitStack withTransport()
	{
		UnitStack result = new UnitStack();
		int nLen = this.count;
		for (int i = 0; i < nLen; i++)
		{
			if (pUnits[i].IsTransport)
			{
				result.addUnit(pUnits[i]);
			}
		}
		return result;
	}
	//! \brief Remaining display transport capacity : display Capacity - transported Units
	public int freeTransportCapacity(UnitStack ignored)
	{
		int nLen = this.count;
		int res = 0;
		for (int i = 0; i < nLen; i++)
		{
			res += pUnits[i].FreeTransportCapacity(ignored);
		}
		return res;
	}

	public TransportCasesType canTransportSome(UnitStack units)
	{
		if (Util.isNullOrEmpty(units))
		{ return TransportCasesType.NotAuthorized; }
		// Only asks whether at least one unit can be carried by some transporter; capacity is not
		// checked.
		int nLen = withTransportCapacity().count;
		if (nLen == 0)
			return TransportCasesType.NoTransportCapacity;

		int nUnits = units.count;
		for (int i = 0; i < nUnits; i++)
		{
			if (canTransport(units[i]) == TransportCasesType.Ok)
			{ return TransportCasesType.Ok; }
		}
		return TransportCasesType.NotAuthorized;
	}
	public TransportCasesType canTransport(UnitStack units)
	{
		if (Util.isNullOrEmpty(units))
		{ return TransportCasesType.NotAuthorized; }

		TransportCasesType transport = TransportCasesType.Ok;

		int nLen = units.count;
		if (nLen == 0)
			return TransportCasesType.NoTransport;

		for (int i = 0; i < nLen; i++)
		{
			transport = canTransport(units[i]);
			if (transport != TransportCasesType.Ok) return transport;
		}
		// The per-unit checks come first; only then is the summed transport cost compared with the
		// free capacity, with the units passed as the ignored set.
		if (units.transportCost > freeTransportCapacity(units))
			return TransportCasesType.NoTransportCapacity;
		return TransportCasesType.Ok;
	}
	public TransportCasesType canTransport(Unit u)
	{
		if (u == null)
		{ return TransportCasesType.NotAuthorized; }

		UnitStack us = withTransportCapacity();
		int nLen = us.count;
		if (nLen == 0)
			return TransportCasesType.NoTransportCapacity;

		for (int i = 0; i < nLen; i++)
		{
			if (us[i].CanTransport(u))
			{ return TransportCasesType.Ok; }
		}
		return TransportCasesType.NotAuthorized;
	}

	public Unit getTransporter(Unit unit)
	{
		if (unit == null) return null;
		int nLen = count;
		for (int i = 0; i < nLen; i++)
		{
			if (pUnits[i] != null && pUnits[i].CanTransport(unit))
				return pUnits[i];
		}
		return null;
	}

	//! \brief Give the total cost of transported units
	public int transportCost
	{
		get
		{
			int result = 0;
			int nLen = this.count;
			for (int i = 0; i < nLen; i++)
			{
				if (pUnits[i] != null)
					result += pUnits[i].TransportCost;
			}
			return result;
		}
	}

	//! \brief Gives the UnitStack of Units that can potentialy be transported
	public UnitStack transportableUnits(UnitStack unitsToLoad)
	{
		UnitStack res = new UnitStack();
		if (Util.isNullOrEmpty(unitsToLoad))
			return res;

		Unit u;
		bool bret;
		// Nothing is loaded here: capacities are tallied locally, starting from each transporter's
		// FreeTransportCapacity with the units to load passed as ignored. Units go heaviest
		// transport cost first, each to the first unit in stack order that can carry it and still
		// has room. Example: one transporter with 5 free and costs 4, 3, 1: 4 fits with 1 left, 3
		// is refused, 1 fits; the result holds the 4 and the 1.
		CountDictionary<Unit> freeTransp = new CountDictionary<Unit>();
		List<Unit> lu = unitsToLoad.ToList();
		lu.Sort((x, y) => y.TransportCost.CompareTo(x.TransportCost));

		for (int i = 0; i < lu.Count; i++)
		{
			u = lu[i];
			bret = false;
			if (u != null)
			{
				for (int j = 0; j < count; j++)
				{
					Unit uj = pUnits[j];
					if (uj != null)
					{
						if (!freeTransp.ContainsKey(uj))
							freeTransp.Add(uj, uj.FreeTransportCapacity(unitsToLoad));
						if (uj.CanTransport(u))
							if (freeTransp[uj] >= u.TransportCost)
							{
								// The tally is per transporter, so later units see the room
								// already taken by earlier ones.
								freeTransp[uj] -= u.TransportCost;
								bret = true;
								break;
							}
					}
				}
				if (bret)
					res.addUnit(u);
			}
		}
		return res;
	}

	//! \brief Use the stack as transporter for given units
	public UnitStack transportUnits(UnitController uc, UnitStack unitsToLoad)
	{
		// Actually loads units and changes the transporters. Pass one returns units to their last
		// transporter when it is in this stack, heaviest first; pass two puts the rest, largest
		// TransportCapacity first, on the first unit in stack order whose CanTransport accepts
		// them and records it as LastTransporter. Units nobody takes are left out of the result.
		UnitStack result = new UnitStack();
		// canTransportSome only needs one carriable unit, so a partial load can follow.
		if (Util.isNullOrEmpty(unitsToLoad) || canTransportSome(unitsToLoad) != TransportCasesType.Ok)
			return result;

		Unit unit;
		bool transported;
		List<Unit> units = unitsToLoad.ToList();

		var unitsToLoadList = units.Where(e => e.LastTransporter != null && this.contains(e.LastTransporter))
															.OrderByDescending(e => e.TransportCost).ToList();

		for (int i = 0; i < unitsToLoadList.Count; i++)
		{
			unit = unitsToLoadList[i];
			if (unit != null)
			{
				if (unit.LastTransporter.CanTransport(unit))
				{
					unit.LastTransporter.AddTransportedUnit(uc, unit);
					// A loaded unit leaves the list so pass two does not load it again.
					units.Remove(unit);
					result.addUnit(unit);
					continue;
				}
			}
		}

		units = units.OrderByDescending(e => e.TransportCapacity).ToList();
		for (int i = 0; i < units.Count; i++)
		{
			unit = units[i];
			transported = false;
			for (int j = 0; j < count; j++)
			{
				Unit curTrans = pUnits[j];
				if (curTrans != null)
				{
					if (curTrans.CanTransport(unit))
					{
						curTrans.AddTransportedUnit(uc, unit);
						unit.LastTransporter = curTrans;
						transported = true;
						break;
					}
				}
			}
			if (transported)
				result.addUnit(unit);
		}
		return result;
	}

	//! \brief if at least one unit of the stack can fight in a combat domain
	public bool oneUnitCanFightInDomain(DomainType domain)
	{
		int nLen = this.count;
		for (int i = 0; i < nLen; i++)
		{
			if (pUnits[i].CanFightInDomain(domain) || pUnits[i].IsLeaderInDomain(domain))
				return true;
		}
		return false;
	}

	//! \brief return true if one unit has a different AtkDefValue than the other
	public bool hasDifferentAtkDefValues(DomainType domain)
	{
		int nLen = this.count;
		for (int i = 0; i < nLen; i++)
		{
			if (pUnits[i].HasDifferentAtkDefValues(domain))
				return true;
		}
		return false;
	}

	public void sortByLeader()
	{
		UnitStack parser = new UnitStack();
		// The rebuilt list holds the best leader, then other leaders, then supports, then combat
		// units; units of any other category are not kept.
		UnitStack leaders = withCategory(UnitCategoryType.Leader);
		UnitStack supports = withCategory(UnitCategoryType.Support);
		UnitStack combats = withCategory(UnitCategoryType.Combat);

		if (leaders != null)
		{
			Unit leader = this.leader();
			// leader() can pick a transported unit; remove then fails and no leader is put first.
			if (leaders.remove(leader))
				parser.addUnit(leader);
			parser.AddStack(leaders);
		}
		if (supports != null)
		{ parser.AddStack(supports); }
		if (combats != null)
		{ parser.AddStack(combats); }
		this.pUnits = parser.ToList();
		parser = null;
		leaders = null;
		supports = null;
		combats = null;
	}

	//! \brief Copy of the stack in display order: main leader, other leaders, supports, then combat units
	public UnitStack orderForGUI()
	{
		UnitStack ordered = new UnitStack(this);
		ordered.sortByLeader();
		return ordered;
	}

	//! \brief Sort by ascending/descending morale
	// UnitStack with all units of ownStack sorted by morale (descending order)
	public UnitStack sortByMoral(bool ascending = true)
	{
		if (this.count == 0)
		{
			return new UnitStack();
		}
		if (ascending)
		{
			return new UnitStack(from u in pUnits
								 orderby u.Morale(true) ascending
								 select u);
		}
		return new UnitStack(from u in pUnits
							 orderby u.Morale(true) descending
							 select u);
	}

	public UnitStack sortByMoralAndCF(DomainType domain, BattleRole battleRole, bool ascending = true)
	{
		if (this.count == 0)
		{
			return new UnitStack();
		}

		if (ascending)
		{
			return new UnitStack(from u in this.pUnits
								 orderby u.Morale(true) ascending,
										 u.CombatFactor(domain, battleRole) ascending
								 select u);
		}
		return new UnitStack(from u in this.pUnits
							 orderby u.Morale(true) descending,
									 u.CombatFactor(domain, battleRole) descending
							 select u);
	}

	public UnitStack sortByMoralAndPowerIndex(DomainType domain, BattleRole battleRole, bool ascending = true)
	{
		if (this.count == 0)
		{
			return new UnitStack();
		}

		if (ascending)
		{
			return new UnitStack(from u in this.pUnits
								 orderby u.Morale(true) ascending,
										 u.PowerIndex(domain, battleRole) ascending
								 select u);
		}
		return new UnitStack(from u in this.pUnits
							 orderby u.Morale(true) descending,
									 u.PowerIndex(domain, battleRole) descending
							 select u);
	}

	public UnitStack sortByTranspCapAndPowerIndex(DomainType domain, BattleRole battleRole, bool transpCapAscending = true, bool powerIndexAscending = true)
	{
		if (this.count == 0)
		{
			return new UnitStack();
		}

		if (transpCapAscending)
		{
			if (powerIndexAscending)
			{
				return new UnitStack(from u in this.pUnits
									 orderby u.TransportCapacity ascending,
											 u.PowerIndex(domain, battleRole) ascending
									 select u);
			}
			return new UnitStack(from u in this.pUnits
								 orderby u.TransportCapacity ascending,
										 u.PowerIndex(domain, battleRole) descending
								 select u);
		}

		if (powerIndexAscending)
		{
			return new UnitStack(from u in this.pUnits
								 orderby u.TransportCapacity descending,
										 u.PowerIndex(domain, battleRole) ascending
								 select u);
		}
		return new UnitStack(from u in this.pUnits
							 orderby u.TransportCapacity descending,
									 u.PowerIndex(domain, battleRole) descending
							 select u);
	}

	public UnitStack sortByCF(DomainType domain, BattleRole battleRole, bool ascending = true)
	{
		if (count == 0)
		{
			return new UnitStack();
		}
		if (ascending)
		{
			return new UnitStack(from u in pUnits
								 orderby u.CombatFactor(domain, battleRole) ascending
								 select u);
		}

		return new UnitStack(from u in pUnits
							 orderby u.CombatFactor(domain, battleRole) descending
							 select u);
	}

	public UnitStack sortByPowerIndex(DomainType domain, BattleRole battleRole, bool ascending = true)
	{
		if (count == 0)
		{
			return new UnitStack();
		}
		if (ascending)
		{
			return new UnitStack(from u in pUnits
								 orderby u.PowerIndex(domain, battleRole) ascending
								 select u);
		}

		return new UnitStack(from u in pUnits
							 orderby u.PowerIndex(domain, battleRole) descending
							 select u);
	}

	//! \brief Reset the last movement path available for every unit, in incoming order
	public void resetLastMovementPath()
	{
		int nLen = this.count;
		for (int i = 0; i < nLen; i++)
		{
			pUnits[i].ResetLastMovementPath();
		}
	}
	//! \brief Set the last movement path available for every unit, in incoming order
	public void addLastMovementPath(RegionList regions)
	{
		int nLen = this.count;
		for (int i = 0; i < nLen; i++)
		{
			pUnits[i].AddLastMovementPath(regions);
		}
	}
	//! \brief Set the last movement path available for every unit, in incoming order
	public void addLastMovementPath(Region region)
	{
		int nLen = this.count;
		for (int i = 0; i < nLen; i++)
		{
			pUnits[i].AddLastMovementPath(region);
		}
	}
	//! \brief Set the last movement path available for every unit, in incoming order
	public void addLastMovementPath(RegionView region)
	{
		int nLen = this.count;
		for (int i = 0; i < nLen; i++)
		{
			pUnits[i].AddLastMovementPath(region);
		}
	}

	public int lastMovementPathCount
	{
		get
		{
			if (this.count == 0)
				return 0;
			if (pUnits[0].LastMovementPath != null)
				return pUnits[0].LastMovementPath.Count;
			else
				return 0;
		}
	}

	public RegionList lastMovementPath
	{
		get
		{
			if (this.count == 0)
				return null;
			return pUnits[0].LastMovementPath;
		}
	}

	public RegionList lastMovementPathReversed
	{
		get
		{
			if (this.count == 0)
				return null;

			var reversed = new RegionList(pUnits[0].LastMovementPath);
			reversed.reverse();
			return reversed;
		}

	}

	//! \brief True if all the units share the last movement path of the first unit, false for an empty stack
	public bool lastMovementPathHomogenous()
	{
		int nLen = this.count;
		if (this.count == 0)
			return false;
		for (int i = 1; i < nLen; i++)
		{
			if (!pUnits[0].IsLastMovementPath(pUnits[i].LastMovementPath))
				return false;
		}
		return true;
	}

	public Region lastMovementPathLastItem()
	{
		if (this.lastMovementPathCount == 0)
			return null;
		return this.lastMovementPath[this.lastMovementPathCount - 1];
	}
	public Region lastMovementPathPreLastItem()
	{
		if (this.lastMovementPathCount <= 1)
			return null;
		return this.lastMovementPath[this.lastMovementPathCount - 2];
	}

	//! \brief true if every unit has at least a camouflage
	public bool hasCamouflage()
	{
		int nLen = this.count;
		for (int i = 0; i < nLen; i++)
		{
			if (!pUnits[i].HasCamouflage)
			{ return false; }
		}
		return true;
	}

	public bool hasHelicopter()
	{
		int nLen = this.count;
		for (int i = 0; i < nLen; i++)
		{
			if (pUnits[i].IsHelicopter)
			{ return true; }
		}
		return false;
	}
	public bool isHelicopterStack()
	{
		int nLen = this.count;
		if (nLen == 0)
			return false;
		for (int i = 0; i < nLen; i++)
		{
			if (!pUnits[i].IsHelicopter)
			{ return false; }
		}
		return true;
	}

	public bool hasSubmarine()
	{
		int nLen = this.count;
		for (int i = 0; i < nLen; i++)
		{
			if (pUnits[i].IsSubmarine)
			{ return true; }
		}
		return false;
	}
	public bool hasAntiSubmarine()
	{
		int nLen = this.count;
		for (int i = 0; i < nLen; i++)
		{
			if (pUnits[i].IsAntiSubmarine)
			{ return true; }
		}
		return false;
	}
	public bool isSubmarine()
	{
		int nLen = this.count;
		if( nLen == 0)
			return false;

		for (int i = 0; i < nLen; i++)
		{
			if (!pUnits[i].IsSubmarine)
			{ return false; }
		}
		return true;
	}
	public UnitStack submarines()
	{
		UnitStack submarineStack = new UnitStack();
		int nLen = this.count;
		if (nLen == 0)
			return submarineStack;

		for (int i = 0; i < nLen; i++)
		{
			if (pUnits[i].IsSubmarine)
			{ submarineStack.addUnit(pUnits[i]); }
		}
		return submarineStack;
	}


	public bool hasBunker()
	{
		int nLen = this.count;
		for (int i = 0; i < nLen; i++)
		{
			if (pUnits[i].IsBunker)
			{ return true; }
		}
		return false;
	}


	public bool hasBreakthroughUnits(int maxBreakthroughs)
	{
		int nLen = this.count;
		for (int i = 0; i < nLen; i++)
		{
			if (pUnits[i].CanBreakthroughNow(maxBreakthroughs))
			{ return true; }
		}
		return false;
	}

	public UnitStack breakthroughUnits(int maxBreakthroughs)
	{
		UnitStack btU = new UnitStack();
		int nLen = this.count;
		for (int i = 0; i < nLen; i++)
		{
			if (pUnits[i].CanBreakthroughNow(maxBreakthroughs) ||
				 pUnits[i].CanAccompanyBreakthroughNow(maxBreakthroughs))
			{
				btU.addUnit(pUnits[i]);
			}
		}
		return btU;
	}
	public bool hasInBreakthrough
	{
		get
		{
			int nLen = this.count;
			for (int i = 0; i < nLen; i++)
			{
				if (pUnits[i] != null && pUnits[i].IsInBreakthrough)
				{ return true; }
			}
			return false;
		}
	}

	//! \brief Get the list of Units who can panic
	public UnitStack canPanicUnits()
	{
		UnitStack units = new UnitStack();
		int nLen = this.count;
		for (int i = 0; i < nLen; i++)
		{
			if (BattleRules.canPanic(pUnits[i]))
			{
				units.addUnit(pUnits[i]);
			}
		}
		return units;
	}

	//! \brief Get the list of Units who can receive Hits
	public UnitStack canBeHitUnits()
	{
		UnitStack units = new UnitStack();
		int nLen = this.count;
		for (int i = 0; i < nLen; i++)
		{
			if (BattleRules.canBeHit(pUnits[i]))
			{
				units.addUnit(pUnits[i]);
			}
		}
		return units;

	}

	//! \brief has at least one leader
	public bool hasLeader(bool inTransport = false)
	{
		UnitStack leaders = withCategory(UnitCategoryType.Leader);
		// Transported leaders are looked at only when no direct leader is found.
		if (inTransport && Util.isNullOrEmpty(leaders))
		{ leaders = transportedUnits().withCategory(UnitCategoryType.Leader); }

		return !Util.isNullOrEmpty(leaders);
	}
	public bool hasOnlyLeader()
	{
		UnitStack leaders = withCategory(UnitCategoryType.Leader);
		if (leaders == null || leaders.count == 0)
			return false;

		return this.count == leaders.count;
	}

	public bool hasVPValue
	{
		get
		{
			int nLen = this.count;
			for (int i = 0; i < nLen; i++)
			{
				Unit u = pUnits[i];
				if (u != null)
				{
					if (u.HasVpValue)
						return true;
				}
			}
			return false;
		}
	}
	public bool hasTreasuryValue
	{
		get
		{
			int nLen = this.count;
			for (int i = 0; i < nLen; i++)
			{
				Unit u = pUnits[i];
				if (u != null)
				{
					if (u.HasTreasuryValue)
						return true;
				}
			}
			return false;
		}
	}
	public bool hasLossValue
	{
		get
		{
			int nLen = this.count;
			for (int i = 0; i < nLen; i++)
			{
				Unit u = pUnits[i];
				if (u != null)
				{
					if (u.OnKilledVpLoss != 0 || u.OnKilledGoldLoss != 0)
						return true;
				}
			}
			return false;
		}
	}

	public bool hasSurvivalValue
	{
		get
		{
			int nLen = this.count;
			for (int i = 0; i < nLen; i++)
			{
				Unit u = pUnits[i];
				if (u != null)
				{
					if (u.OnSurvivalVpGain != 0)
						return true;
				}
			}
			return false;
		}
	}

	//! \brief True if any unit gives gains to the side that kills it
	public bool hasEnemyKillValue
	{
		get
		{
			int nLen = this.count;
			for (int i = 0; i < nLen; i++)
			{
				Unit u = pUnits[i];
				if (u != null && !ListUtil.isNullOrEmpty(u.KillerSideGains))
					return true;
			}
			return false;
		}
	}

	//! \brief Get the unit in front, the first Unit with Move domain if any
	public Unit frontUnit(DomainType moveDomain)
	{
		if (moveDomain == DomainType.All || count == 0)
			return null;

		Unit result = null;
		if (moveDomain != DomainType.None)
		{
			// With a domain, the choice is made among the units having that move domain; All gives
			// null.
			UnitStack units = withMoveDomain(moveDomain);
			if (units.count > 0)
			{
				result = units.frontUnit(DomainType.None);
				if (result != null)
					return result;
			}
		}
		// Fallback chain: the best leader if it has move points, else any leader with points, any
		// unit with points, any unit with a base move range, and finally the first unit.
		result=leader(false, false, false);
		if (result == null || result.MovePointsLeft <= 0)
			result = pUnits.FirstOrDefault((u)=> { return (u.Category == UnitCategoryType.Leader && u.MovePointsLeft > 0); });
		if (result == null)
			result = pUnits.FirstOrDefault((u) => { return u.MovePointsLeft > 0; });
		if (result == null)
			result = pUnits.FirstOrDefault((u) => { return u.BaseMoveRange > 0; });
		if (result == null)
			result = pUnits[0];
		return result;
	}

	//! \brief Get the unit in front : the first that has the specified move domain, all domains in default mode
	public string iconMain(DomainType moveDomain = DomainType.None)
	{
		Unit u = frontUnit(moveDomain);
		if (u != null)
		{ return u.MainPicture; }
		return string.Empty;
	}

	//! \brief Get the unit in front : the first that has the specified move domain, all units in default mode
	public string iconBackground(DomainType moveDomain)
	{
		// Falls back to the first unit with a nation when the front unit has none.
		Nation natio = frontUnit(moveDomain)?.Nation;
		if (natio == null)
			natio = getOneNation();
		if (natio != null)
			return natio.unitBackground;

		return string.Empty;
	}

	//! \brief Get the unit icon quantity nation background, one of is selected, usefull if we view combined force for an invasion
	public string iconQuantityBackground()
	{
		if (Util.isNullOrEmpty(this))
			return string.Empty;

		int count = this.count;
		for (int i = 0; i < count; i++)
		{
			if (pUnits[i] != null && pUnits[i].Nation != null)
			{
				return pUnits[i].Nation.stackQuantityBackground;
			}
		}
		return string.Empty;
	}

	//! \brief Special case for soft attack
	public UnitStack siegeUnits()
	{
		UnitStack results = new UnitStack();
		Unit result = null;
		int nLen = count;
		for (int i = 0; i < nLen; i++)
		{
			result = pUnits[i];
			if (result != null && result.SiegeBonus)
			{ results.addUnit(result); }
		}
		return results;
	}

	//! \brief Special case for Battle attacks
	public UnitStack suicideUnits()
	{
		UnitStack results = new UnitStack();
		Unit result = null;
		int nLen = count;
		for (int i = 0; i < nLen; i++)
		{
			result = pUnits[i];
			if (result != null && result.DestroyAfterAttack)
			{ results.addUnit(result); }
		}
		return results;
	}

	public UnitStack amphibiousUnits()
	{
		UnitStack results = new UnitStack();
		Unit result = null;
		int nLen = count;
		for (int i = 0; i < nLen; i++)
		{
			result = pUnits[i];
			if (result != null && result.IsAmphibious)
			{ results.addUnit(result); }
		}
		return results;
	}
	//! \brief Special case for Battle Defences
	public UnitStack aaUnits()
	{
		UnitStack results = new UnitStack();
		Unit result = null;
		int nLen = count;
		for (int i = 0; i < nLen; i++)
		{
			result = pUnits[i];
			if (result != null && result.IsAntiAircraft)
			{ results.addUnit(result); }
		}
		return results;
	}
	//! \brief Special case Defences
	public UnitStack airInterceptors()
	{
		// Recurses into transported units, so interceptors at any load depth are included.
		UnitStack results = withMainMoveDomain(DomainType.Air)
													 .withCombatDomain(DomainType.Air, true)
													 .NewStackWith(u => u.IsAirInterceptor);
		UnitStack ts = transportedUnits();
		if (Util.isNotEmpty(ts))
		{ results.AddStack(ts.airInterceptors()); }

		return results;
	}
	public bool cannotBeIntercepted
	{
		get
		{
			return this.All(u => u.CannotBeIntercepted);
		}
	}

	public UnitStack helicopters()
	{
		UnitStack results = new UnitStack();
		Unit result = null;
		int nLen = count;
		for (int i = 0; i < nLen; i++)
		{
			result = pUnits[i];
			if (result != null && result.IsHelicopter)
			{ results.addUnit(result); }
		}
		return results;
	}

	public UnitStack withoutHelicopters()
	{
		UnitStack results = new UnitStack();
		Unit result = null;
		int nLen = count;
		for (int i = 0; i < nLen; i++)
		{
			result = pUnits[i];
			if (result != null && !result.IsHelicopter)
			{ results.addUnit(result); }
		}
		return results;
	}

	public UnitStack canBeDropped()
	{
		UnitStack results = new UnitStack();
		Unit result = null;
		int nLen = count;
		for (int i = 0; i < nLen; i++)
		{
			result = pUnits[i];
			if (result != null && result.CanBeDropped)
			{ results.addUnit(result); }
		}
		return results;
	}

	//! \brief Special case for Battle returns
	public UnitStack aircraftCarrierUnits()
	{
		UnitStack results = new UnitStack();
		Unit result = null;
		int nLen = count;
		for (int i = 0; i < nLen; i++)
		{
			result = pUnits[i];
			if (result != null && result.IsAircraftCarrier)
			{ results.addUnit(result); }
		}
		return results;
	}

	//! \brief Special case for Battle returns
	public UnitStack decoyUnits()
	{
		UnitStack results = new UnitStack();
		Unit result = null;
		int nLen = count;
		for (int i = 0; i < nLen; i++)
		{
			result = pUnits[i];
			if (result != null && result.IsDecoy)
			{ results.addUnit(result); }
		}
		return results;
	}

	public UnitStack withCanBeDropped()
	{
		UnitStack results = new UnitStack();
		Unit result = null;
		int nLen = count;
		for (int i = 0; i < nLen; i++)
		{
			result = pUnits[i];
			if (result != null && result.TransportedUnits != null && !Util.isNullOrEmpty(result.TransportedUnits.canBeDropped()))
			{ results.addUnit(result); }
		}
		return results;
	}
	//! \brief Get UnitStack with a specific Move Domain available
	public UnitStack withMoveDomain(DomainType domain)
	{
		UnitStack results = new UnitStack();
		int nLen = this.count;
		Unit result;
		for (int i = 0; i < nLen; i++)
		{
			result = pUnits[i];
			if (result != null)
			{
				if (domain == DomainType.All || result.HasMoveDomain(domain))
				{ results.addUnit(result); }
			}
		}
		return results;
	}
	//! \brief Get UnitStack with a specific Move Domain available
	public UnitStack withSingleMoveDomain(DomainType domain)
	{
		UnitStack results = new UnitStack();
		Unit result = null;
		int nLen = count;
		for (int i = 0; i < nLen; i++)
		{
			result = pUnits[i];
			if (result != null && result.HasMoveDomain(domain) && result.MoveDomains().Count == 1)
			{ results.addUnit(result); }
		}
		return results;
	}
	//! \brief Get All UnitStack who do not have a specific Move Domain only
	public UnitStack withoutSingleMoveDomain(DomainType domain)
	{
		UnitStack results = new UnitStack();
		Unit result = null;
		int nLen = count;
		for (int i = 0; i < nLen; i++)
		{
			result = pUnits[i];
			if (result != null)
			{
				if (!result.HasMoveDomain(domain) || result.MoveDomains().Count != 1)
				{ results.addUnit(result); }
			}
		}
		return results;
	}
	//! \brief Get UnitStack with a specific Combat Domain available
	public UnitStack withSingleCombatDomain(DomainType domain, bool canFight)
	{
		UnitStack results = new UnitStack();
		Unit result = null;
		int nLen = count;
		for (int i = 0; i < nLen; i++)
		{
			result = pUnits[i];
			if (result != null && !result.HasSeveralCombatDomains() && result.HasCombatDomain(domain, canFight))
				results.addUnit(result);
		}
		return results;
	}
	//! \brief Get UnitStack with a specific Move Domain available
	public UnitStack withMoveDomain(List<DomainType> domain)
	{
		DomainType dt;
		UnitStack results = new UnitStack();
		if (domain == null)
		{ return results; }

		Unit result = null;
		int nLen = count;
		int nLenD = domain.Count;
		// A unit matching several listed domains is kept once, since addUnit skips units already
		// held; order follows the domain list first.
		for (int j = 0; j < nLenD; j++)
		{
			dt = domain[j];
			for (int i = 0; i < nLen; i++)
			{
				result = pUnits[i];
				if (result != null && result.HasMoveDomain(dt))
				{ results.addUnit(result); }
			}
		}
		return results;
	}

	public UnitStack withLeadersInDomain(DomainType domain)
	{
		UnitStack results = new UnitStack();
		Unit result = null;
		int nLen = count;
		for (int i = 0; i < nLen; i++)
		{
			result = pUnits[i];
			if (result != null && result.Category == UnitCategoryType.Leader)
			{
				if (result.CurrentCombatDomains.Any(e => e.domain == domain && e.isLeader))
				{
					results.addUnit(result);
				}
			}
		}
		return results;
	}

	//! \brief Get UnitStack with a specific Combat Domain available
	public UnitStack withCombatDomain(DomainType domain)
	{
		UnitStack results = new UnitStack();
		Unit result = null;
		int nLen = count;
		for (int i = 0; i < nLen; i++)
		{
			result = pUnits[i];
			if (result != null && result.HasCombatDomain(domain))
				results.addUnit(result);
		}
		return results;
	}
	//! \brief Get UnitStack with a specific Combat Domain available
	public UnitStack withCombatDomain(DomainType domain, bool canFight)
	{
		UnitStack results = new UnitStack();
		Unit result = null;
		int nLen = count;
		for (int i = 0; i < nLen; i++)
		{
			result = pUnits[i];
			if (result != null && result.CanFightInDomain(domain) == canFight)
				results.addUnit(result);
		}
		return results;
	}
	//! \brief Get UnitStack with a specific Combat Domain available
	public UnitStack withCombatDomain(List<DomainType> domain)
	{
		UnitStack results = new UnitStack();
		if (domain == null)
		{ return results; }
		Unit result = null;
		int nLen = count;
		DomainType dt;
		int nLenT = domain.Count;
		for (int j = 0; j < nLenT; j++)
		{
			dt = domain[j];
			for (int i = 0; i < nLen; i++)
			{
				result = pUnits[i];
				if (result != null && result.HasCombatDomain(dt))
					results.addUnit(result);
			}
		}
		return results;
	}
	//! \brief Get UnitStack with a specific Combat Domain available
	public UnitStack withCombatDomain(List<DomainType> domain, bool canFight)
	{
		UnitStack results = new UnitStack();
		if (domain == null)
		{ return results; }
		Unit result = null;
		int nLen = count;
		DomainType dt;
		int nLenT = domain.Count;
		for (int j = 0; j < nLenT; j++)
		{
			dt = domain[j];
			for (int i = 0; i < nLen; i++)
			{
				result = pUnits[i];
				if (result != null && result.CanFightInDomain(dt) == canFight)
					results.addUnit(result);
			}
		}
		return results;
	}

	public UnitStack leadersInCombatDomain(DomainType domain)
	{
		UnitStack results = new UnitStack();

		int nLen = count;
		Unit u;
		for (int i = 0; i < nLen; i++)
		{
			u = pUnits[i];
			if (u != null)
			{
				if (u.IsLeaderInDomain(domain))
				{ results.addUnit(u); }
			}
		}
		return results;
	}


	//! \brief Get UnitStack with a specific StatusType
	public UnitStack withStatus(UnitStatusType status)
	{
		UnitStack results = new UnitStack();
		int nLen = count;
		for (int i = 0; i < nLen; i++)
		{
			if (pUnits[i].HasStatus(status))
			{ results.addUnit(pUnits[i]); }
		}
		return results;
	}
	//! \brief Get UnitStack without the elite units
	public UnitStack withoutElite()
	{
		UnitStack results = new UnitStack();
		int nLen = count;
		for (int i = 0; i < nLen; i++)
		{
			Unit unit = pUnits[i];
			if (unit != null && !unit.IsElite)
			{ results.addUnit(unit); }
		}
		return results;
	}
	//! \brief Get UnitStack without the bunkers
	public UnitStack withoutBunker()
	{
		UnitStack results = new UnitStack();
		int nLen = count;
		for (int i = 0; i < nLen; i++)
		{
			Unit unit = pUnits[i];
			if (unit != null && !unit.IsBunker)
			{ results.addUnit(unit); }
		}
		return results;
	}
	//! \brief Get UnitStack of the dead units
	public UnitStack deadUnits()
	{
		UnitStack results = new UnitStack();
		int nLen = count;
		for (int i = 0; i < nLen; i++)
		{
			if (pUnits[i].IsDead)
			{ results.addUnit(pUnits[i]); }
		}
		return results;
	}
	//! \brief Get UnitStack of the reconstructable dead units
	public UnitStack reconstructibleUnits()
	{
		UnitStack results = new UnitStack();
		int nLen = count;
		for (int i = 0; i < nLen; i++)
		{
			Unit unit = pUnits[i];
			if (unit.ModificatorList != null && unit.PoolStatus == UnitStatusType.In_Force_Pool)
			{
				if (unit.ModificatorList.hasEffect(ModificatorEffectType.UnitDestroyedOnce))
				{ results.addUnit(unit); }
			}
		}
		return results;
	}
	//! \brief Get UnitStack without a specific StatusType
	public UnitStack withoutStatus(UnitStatusType status)
	{
		UnitStack results = new UnitStack();
		int nLen = count;
		for (int i = 0; i < nLen; i++)
		{
			if (!pUnits[i].HasStatus(status))
			{ results.addUnit(pUnits[i]); }
		}
		return results;
	}

	//! \brief Get UnitStack with a specific Supply Status
	public UnitStack withSupplyStatus(bool isSupplied)
	{
		UnitStack results = new UnitStack();
		int nLen = count;
		for (int i = 0; i < nLen; i++)
		{
			if (pUnits[i].IsSupplied() == isSupplied)
			{ results.addUnit(pUnits[i]); }
		}
		return results;
	}

	public UnitStack withSteps(int steps)
	{
		UnitStack results = new UnitStack();
		int nLen = count;
		for (int i = 0; i < nLen; i++)
		{
			if (pUnits[i].StepsCurrent == steps)
			{ results.addUnit(pUnits[i]); }
		}
		return results;
	}

	//! \brief Get UnitStack that has full Health
	public UnitStack withFullSteps()
	{
		UnitStack results = new UnitStack();
		int nLen = count;
		for (int i = 0; i < nLen; i++)
		{
			if (pUnits[i].IsFullHealth)
			{
				results.addUnit(pUnits[i]);
			}
		}
		return results;
	}

	//! \brief Get UnitStack without one or several units
	public UnitStack without(UnitStack stack)
	{
		UnitStack results = new UnitStack(this);
		if (stack != null)
		{
			int nLen = stack.count;
			for (int i = 0; i < nLen; i++)
			{
				results.remove(stack[i]);
			}
		}
		return results;
	}
	public UnitStack without(Unit unit)
	{
		UnitStack results = new UnitStack(this);
		if (unit != null)
		{
			results.remove(unit);
		}
		return results;
	}
	//! \brief Get Unit stack where the units are not Fullhealth (may be 0 steps).
	public UnitStack weakened()
	{
		UnitStack results = new UnitStack();
		int nLen = count;
		for (int i = 0; i < nLen; i++)
		{
			if (pUnits[i].IsWeakened)
			{
				results.addUnit(pUnits[i]);
			}
		}
		return results;
	}
	//! \brief units has always full health
	public bool isFullHealth()
	{
		int nLen = this.count;
		for (int i = 0; i < nLen; i++)
		{
			if (pUnits[i].IsWeakened)
			{
				return false;
			}
		}
		return true;
	}

	//! \brief Get only the upgradable/convertible Units
	public UnitStack convertibleUnits()
	{
		UnitStack results = new UnitStack();
		int nLen = this.count;
		Unit unit;
		for (int i = 0; i < nLen; i++)
		{
			unit = pUnits[i];
			if (unit != null)
			{
				if (unit.ConvertInto != null
					 && unit.ConvertInto != unit
					 && unit.Nation != null
					 && unit.ConvertInto.Nation != null
					 && unit.ConvertInto.PoolStatus != UnitStatusType.On_Map)
				{
					results.addUnit(unit);
				}
			}
		}
		return results;
	}
	//! \brief Get Unit stack that are in Stealth mode
	public UnitStack withStealth()
	{
		UnitStack results = new UnitStack();
		int nLen = count;
		for (int i = 0; i < nLen; i++)
		{
			if (pUnits[i].IsStealth)
			{ results.addUnit(pUnits[i]); }
		}
		return results;
	}
	//! \brief if the units are all in stealth
	public bool isStealth()
	{
		int nLen = this.count;
		if (nLen == 0)
			return false;
		for (int i = 0; i < nLen; i++)
		{
			if (!pUnits[i].IsStealth)
			{ return false; }
		}
		return true;
	}


	//! \brief Get Unit stack that are in Electronic Warfare mode
	public UnitStack withElectronicWarfare()
	{
		UnitStack results = new UnitStack();
		int nLen = count;
		for (int i = 0; i < nLen; i++)
		{
			if (pUnits[i].IsElectronicWarfare)
			{ results.addUnit(pUnits[i]); }
		}
		return results;
	}

	//! \brief Gets only the Units with the needed category
	public UnitStack withCategory(UnitCategoryType category)
	{
		UnitStack results = new UnitStack();

		Unit result = null;
		int nLen = count;
		for (int i = 0; i < nLen; i++)
		{
			result = pUnits[i];
			if (result != null && result.Category == category)
			{ results.addUnit(result); }
		}
		return results;
	}
	//! \brief Gets only the Units without the given category
	public UnitStack withoutCategory(UnitCategoryType category)
	{
		UnitStack results = new UnitStack();
		Unit result = null;
		int nLen = count;
		for (int i = 0; i < nLen; i++)
		{
			result = pUnits[i];
			if (result != null && result.Category != category)
			{ results.addUnit(result); }
		}
		return results;
	}
	//! \brief Gets only live Units
	public UnitStack withoutDead()
	{
		UnitStack results = new UnitStack();
		Unit result = null;
		int nLen = count;
		for (int i = 0; i < nLen; i++)
		{
			result = pUnits[i];
			if (result != null && !result.IsDead)
			{ results.addUnit(result); }
		}
		return results;
	}
	//! \brief Gets all the Units whose main move domain is not one of the specified domains
	public UnitStack withoutMainMoveDomain(params DomainType[] domain)
	{
		UnitStack results = new UnitStack();
		Unit result = null;
		int nLen = count;
		for (int i = 0; i < nLen; i++)
		{
			result = pUnits[i];
			if (result != null)
			{
				if (!System.Array.Exists(domain, e => e == result.MainMoveDomain))
					results.addUnit(result);
			}
		}
		return results;
	}

	//! \brief Gets all the Units with move domains without the specified domain
	public UnitStack withoutMoveDomain(DomainType domain)
	{
		UnitStack results = new UnitStack();
		int nLen = count;
		Unit result;
		for (int i = 0; i < nLen; i++)
		{
			result = pUnits[i];
			if (result != null && !result.HasMoveDomain(domain))
				results.addUnit(result);
		}
		return results;
	}

	//! \brief without move locked units
	public UnitStack withoutMoveLocked()
	{
		var result = new UnitStack(this);
		result.removeAll(u => u.IsMoveLocked);
		return result;
	}

	//! \brief without immobile units
	public UnitStack withoutImmobile()
	{
		var result = new UnitStack(this);
		result.removeAll(u => u.IsImmobile);
		return result;
	}
	//! \brief without units that cannot move anymore
	public UnitStack withoutFixed()
	{
		var result = new UnitStack(this);
		result.removeAll(u => u.MovePointsLeft <= 0);
		return result;
	}

	//! \brief Gets all the Units that are not ignored for battle
	public UnitStack withoutIgnoredForBattle()
	{
		UnitStack results = new UnitStack();
		Unit result = null;
		int nLen = count;
		for (int i = 0; i < nLen; i++)
		{
			result = pUnits[i];
			if (result != null && !result.GetModifiers().hasEffect(ModificatorEffectType.UnitIgnoredForBattle))
			{
				results.addUnit(result);
			}
		}
		return results;
	}

	public UnitStack withoutCanBeDropped()
	{
		UnitStack results = new UnitStack();
		Unit result = null;
		int nLen = count;
		for (int i = 0; i < nLen; i++)
		{
			result = pUnits[i];
			if (result != null && !result.CanBeDropped)
			{ results.addUnit(result); }
		}
		return results;
	}

	//! \brief Return true if all units are from the same category
	public bool isCategory(UnitCategoryType category)
	{
		int nLen = count;
		Unit result = null;
		for (int i = 0; i < nLen; i++)
		{
			// An empty stack gives true.
			result = pUnits[i];
			if (result != null && result.Category != category)
			{ return false; }
		}
		return true;
	}
	public UnitStack withoutRole(params UnitRoleType[] role)
	{
		UnitStack results = new UnitStack();
		Unit result = null;
		int nLen = count;
		for (int i = 0; i < nLen; i++)
		{
			result = pUnits[i];
			if (result != null)
			{
				if (!System.Array.Exists(role, e => e == result.Role))
				{ results.addUnit(result); }
			}
		}
		return results;
	}
	public UnitStack withRole(params UnitRoleType[] role)
	{
		UnitStack results = new UnitStack();

		Unit result = null;
		int nLen = count;
		for (int i = 0; i < nLen; i++)
		{
			result = pUnits[i];
			if (result != null)
			{
				if (System.Array.Exists(role, e => e == result.Role))
					results.addUnit(pUnits[i]);
			}
		}
		return results;
	}

	//! \brief Gets only the Units with a specified Color
	public UnitStack withSide(NationSide side)
	{
		// A null side gives null, not an empty stack.
		if (side == null)
		{ return null; }

		UnitStack results = new UnitStack();
		int nLen = count;
		for (int i = 0; i < nLen; i++)
		{
			if (side.contains(pUnits[i].Nation))
			{ results.addUnit(pUnits[i]); }
		}
		return results;
	}

	public UnitStack withNoSide()
	{
		UnitStack results = new UnitStack();

		int nLen = count;
		for (int i = 0; i < nLen; i++)
		{
			if (pUnits[i].Nation == null)
			{ results.addUnit(pUnits[i]); }
		}
		return results;
	}


	//! \brief Gets only the Units with a specified Color
	public UnitStack withoutSide(NationSide side)
	{
		if (side == null)
		{ return null; }

		UnitStack results = new UnitStack();
		int nLen = count;
		for (int i = 0; i < nLen; i++)
		{
			if (!side.contains(pUnits[i].Nation))
			{ results.addUnit(pUnits[i]); }
		}
		return results;
	}
	//! \brief Gets only the Units with a specified Color
	public UnitStack withNation(Nation nation)
	{
		if (nation == null)
		{ return null; }

		UnitStack results = new UnitStack();

		int nLen = count;
		for (int i = 0; i < nLen; i++)
		{
			if (pUnits[i].Nation == nation)
			{ results.addUnit(pUnits[i]); }
		}
		return results;
	}

	//! \brief Gets only the Units with a specified Color
	public UnitStack withoutNation(Nation nation)
	{
		// A null nation gives a full copy rather than null.
		if (nation == null)
		{ return new UnitStack(this); }

		UnitStack results = new UnitStack();

		int nLen = this.count;
		for (int i = 0; i < nLen; i++)
		{
			if (pUnits[i].Nation != nation)
			{ results.addUnit(pUnits[i]); }
		}
		return results;
	}

	//! \brief Gets the Units attached to non-AI players (humn team)
	public UnitStack getNotAIUnits(Player[] humanPlayers)
	{
		UnitStack results = new UnitStack();
		if (humanPlayers != null)
		{
			int nLenU = this.count;
			Unit cu;
			int nNLen = humanPlayers.Length;
			for (int i = 0; i < nLenU; i++)
			{
				cu = pUnits[i];
				if (cu != null)
				{
					for (int j = 0; j < nNLen; j++)
					{
						if (humanPlayers[j].nationSide.contains(cu.Nation))
						{
							results.addUnit(cu);
							break;
						}
					}
				}
			}
		}
		return results;
	}
	#endregion

	#region List of functions

	//! \brief Gets the number of Units in this UnitStack
	public int count
	{
		get { return pUnits.Count; }
	}

	public int CountAllUnits(DomainType domain)
	{
		return pUnits.Count(u => u.MainMoveDomain == domain);
	}

	public int stepsCurrent
	{
		get
		{
			int nLen = this.count;
			int result = 0;
			Unit u;
			for (int i = 0; i < nLen; i++)
			{
				u = pUnits[i];
				// Only combat units count toward current and maximum steps; stepsCurrentVirtual
				// counts every unit.
				if (u != null && u.IsCombat)
				{ result += u.StepsCurrent; }
			}
			return result;
		}
	}
	public int stepsMax
	{
		get
		{
			int nLen = this.count;
			int result = 0;
			Unit u;
			for (int i = 0; i < nLen; i++)
			{
				u = pUnits[i];
				if (u != null && u.IsCombat)
				{ result += u.StepsMax; }
			}
			return result;
		}
	}

	public int stepsCurrentVirtual
	{
		get
		{
			int nLen = this.count;
			int result = 0;
			Unit u;
			for (int i = 0; i < nLen; i++)
			{
				u = pUnits[i];
				if (u != null)
				{ result += u.StepsCurrentVirtual; }
			}
			return result;
		}
	}

	public bool isOnMap
	{
		get
		{
			if (this.count == 0)
				return false;
			int nLen = this.count;
			for (int i = 0; i < nLen; i++)
			{
				if (pUnits[i].PoolStatus != UnitStatusType.On_Map)
					return false;
			}
			return true;
		}
	}

	//! \brief Set the Status for the given unit : add in controller if needed
	public void setPoolStatus(UnitController uc, UnitStatusType status)
	{
		int nLen = this.count;
		for (int i = 0; i < nLen; i++)
		{ uc.SetUnitStatus(pUnits[i], status); }
	}

	//! \brief Gets all units that are loaded in the stack, and with no reference to him
	public UnitStack transportedUnits()
	{
		UnitStack results = new UnitStack();

		int nLen = this.count;
		Unit u;
		for (int i = 0; i < nLen; i++)
		{
			u = pUnits[i];
			if (u != null && u.TransportedCount != 0)
			{
				results.AddStack(u.TransportedUnits);
			}
		}
		return results;
	}

	//! \brief total number of transported units
	public int transportedUnitsCount
	{
		get
		{
			UnitStack transported = transportedUnits();
			if (transported != null)
				return transported.count;
			return 0;
		}
	}

	/// <summary>
	/// Null and already-held units are ignored. A leader that becomes the stack's best leader is
	/// moved to index 0, so the front unit stays the commander; every other unit is appended at the
	/// end.
	/// </summary>
	public void addUnit(Unit unit)
	{
		if (unit == null || pUnits.Contains(unit))
			return;

		pUnits.Add(unit);
		if (unit.IsLeader)
		{
			// leader() may return the temporary leader or a transported leader, in which case the
			// new unit is not it and stays at the end.
			Unit pvLeader = leader();
			if (unit == pvLeader)
			{
				pUnits.Remove(unit);
				pUnits.Insert(0, unit);
			}
		}
	}

	//! \brief Add a unit BEFORE another unit if exists else at the end
	public void InsertUnit(Unit unitFrom, Unit unitToInsert)
	{
		if (unitToInsert == null || pUnits.Contains(unitToInsert))
			return;

		int index = unitFrom == null ? -1 : pUnits.IndexOf(unitFrom);
		if (index >= 0)
			pUnits.Insert(index, unitToInsert);
		else
			pUnits.Add(unitToInsert);
	}

	/// <summary>
	/// Unlike InsertUnit, there is no duplicate check, so units already held get a second entry.
	/// </summary>
	public void InsertUnits(Unit unitFrom, List<Unit> unitsToInsert)
	{
		if (ListUtil.isNullOrEmpty(unitsToInsert))
			return;

		int index = unitFrom == null ? -1 : pUnits.IndexOf(unitFrom);
		if (index >= 0)
			pUnits.InsertRange(index, unitsToInsert);
		else
			pUnits.AddRange(unitsToInsert);
	}

	public void push(Unit unit)
	{
		addUnit(unit);
	}

	//! \brief Add a UnitStack to the box
	public UnitStack AddStack(UnitStack units)
	{
		// Skips units already present but, unlike addUnit, never moves a leader to the front.
		if (Util.isNullOrEmpty(units))
			return this;

		int nLen = units.count;
		for (int i = 0; i < nLen; i++)
		{
			if (!pUnits.Contains(units[i]))
				this.pUnits.Add(units[i]);
		}
		return this;
	}

	//! \brief Add units to the box
	public void AddUnits(IEnumerable<Unit> units)
	{
		foreach (Unit u in units)
			addUnit(u);
	}

	public Unit unitInFront
	{
		get
		{
			if (this.count == 0)
			{ return null; }
			return pUnits[0];
		}
	}

	public void removeAll(Predicate<Unit> match)
	{
		pUnits.RemoveAll(match);
	}

	public bool remove(Unit unit)
	{
		return pUnits.Remove(unit);
	}

	public void removeUnit(Guid id)
	{
		pUnits.RemoveAll(u => u.id == id);
	}

	//! \brief Remove a unit at an index : used for random units in Battle.
	public Unit removeAt(int i)
	{
		if (this.count == 0 || i >= this.count || i < 0)
		{ return null; }

		Unit result = pUnits[i];
		pUnits.RemoveAt(i);
		return result;
	}

	public Unit removeLast()
	{
		if (this.count == 0)
		{ return null; }

		Unit result = pUnits[count - 1];
		pUnits.RemoveAt(count - 1);
		return result;
	}

	//! \brief Remove 'num' random units
	public UnitStack removeRandom(int num)
	{
		// When num reaches the count, everything is returned and the stack is cleared,
		// modificators included. Otherwise one random unit is removed per step, over the shrinking
		// stack.
		UnitStack result = new UnitStack();
		if (num > 0)
		{
			if (num >= count)
			{
				result = new UnitStack(this);
				this.clear();
			}
			else
			{
				int nIndex;
				for (int i = 0; i < num; i++)
				{
					nIndex = SystemUtil.randomRange(0, count - 1);
					result.addUnit(removeAt(nIndex));
				}
			}
		}

		return result;
	}

	public Unit pop()
	{
		return removeLast();
	}

	public void removeTransportedUnit(Unit unit)
	{
		int nLen = this.count;
		for (int i = 0; i < nLen; i++)
		{
			pUnits[i].RemoveTransportedUnit(unit);
		}
	}

	public void removeTransportedUnit(UnitStack units)
	{
		if (units == null)
		{ return; }

		// Backward for the same reason as remove(UnitStack): it still works when units is this
		// stack.
		for (int i = units.count - 1; i >= 0; i--)
			removeTransportedUnit(units[i]);
	}

	//! \brief Remove a stack of units
	public void remove(UnitStack units)
	{
		if (units == null)
		{ return; }

		// Iterating from the end keeps this working when units is this same stack, as each removal
		// only shortens the part already visited.
		for (int i = units.count - 1; i >= 0; i--)
		{ remove(units[i]); }
	}

	//! \brief Remove all dead units from unitstack
	public void removeDeadUnits(UnitController uc)
	{
		Unit u;
		// Backward so removing the current unit does not shift units still to visit; the unit
		// leaves the stack before ResetIfDead runs.
		for (int i = this.count - 1; i >= 0; i--)
		{
			u = pUnits[i];
			if (u.IsDead)
			{
				this.remove(u);
				u.ResetIfDead(uc);
			}
		}

	}

	//! \brief Remove Enemy units from unitstack
	public void clearEnemyUnits(UnitController uc, NationSide ownSide)
	{
		if (uc == null || ownSide == null)
			return;

		// Backward because units are removed while looping; each enemy is taken out, marked dead,
		// then reset through the controller.
		for (int i = count - 1; i >= 0; i--)
		{
			Unit u = pUnits[i];
			if (!ownSide.contains(u.Nation))
			{
				remove(u);
				u.SetDead(true);
				u.ResetIfDead(uc);
			}
		}
	}

	//! \brief Reset shoots to forget about aministy shoots before battles
	public void resetShoots()
	{
		int nLen = this.count;
		if (nLen == 0)
		{ return; }

		for (int i = 0; i < nLen; i++)
		{
			pUnits[i].ResetShoots();
		}
	}

	//! \brief Spit the content of a UnitStack into a C# list
	//! \brief (public List=>UnitStack is in constructor)
	public List<Unit> ToList()
	{
		if (pUnits != null)
			return new List<Unit>(pUnits);
		return null;
	}
	public bool contains(Unit unit, bool inLoadedToo = false)
	{
		if (unit == null)
		{ return false; }

		// Units match by id. With inLoadedToo the search also goes through transported units,
		// recursively through each unit's TransportedUnits.
		if (inLoadedToo && transportedUnitsCount != 0 && transportedUnits().contains(unit))
		{ return true; }

		Unit curU;
		for (int i = 0; i < count; i++)
		{
			curU = pUnits[i];
			if (curU.id == unit.id)
			{ return true; }
			if (inLoadedToo && curU.TransportedUnits != null && curU.TransportedUnits.contains(unit))
			{ return true; }
		}
		return false;
	}
	/// <summary>
	/// True only if every unit of stack is found; a null or empty stack gives false.
	/// </summary>
	public bool contains(UnitStack stack, bool inLoadedToo = false)
	{
		if (Util.isNullOrEmpty(stack))
		{ return false; }

		int nLenI = stack.count - 1;
		//For all the Units in the test group
		UnitStack cloneS = new UnitStack(stack);
		for (int i = nLenI; i >= 0; i--)
		{
			if (this.contains(cloneS[i], inLoadedToo))
			{
				cloneS.remove(cloneS[i]);
			}
		}
		return cloneS.count == 0;
	}


	public UnitStack commonUnits(UnitStack stack, bool inLoadedToo = false)
	{
		UnitStack result = new UnitStack();
		if (Util.isNullOrEmpty(stack))
		{ return result; }

		int nLenI = stack.count;
		for (int i = 0; i < nLenI; i++)
		{
			if (this.contains(stack[i], inLoadedToo))
				result.addUnit(stack[i]);
		}

		return result;
	}
	public bool containsAtLeastOne(UnitStack stack, bool inLoadedToo = false)
	{
		if (Util.isNullOrEmpty(stack))
		{ return false; }

		int nLenI = stack.count - 1;
		for (int i = nLenI; i >= 0; i--)
		{

			if (this.contains(stack[i], inLoadedToo))
			{ return true; }
		}

		return false;
	}

	/// <summary>
	/// Each of the four rank/limit checks that applies subtracts 1, so the penalty runs from 0 down
	/// to -4. The stacking value counts live units only, and a stack without a leader gets 0.
	/// </summary>
	public int getGradePenalty(ScenarioModel scenario)
	{
		Unit l = this.leader();
		if (l == null)
			return 0;

		float sv = this.stackingValue;
		int malus = 0;
		if (l.LeaderRank <= LeaderRankType.Star_1 && sv > scenario.stackingLimit1StarLeader)
			--malus;
		if (l.LeaderRank <= LeaderRankType.Star_2 && sv > scenario.stackingLimit2StarLeader)
			--malus;
		if (l.LeaderRank <= LeaderRankType.Star_3 && sv > scenario.stackingLimit3StarLeader)
			--malus;
		if (l.LeaderRank <= LeaderRankType.Star_4 && sv > scenario.stackingLimitMonarch)
			--malus;
		return malus;
	}

	public void updateGradePenalty(ScenarioModel scenario)
	{
		int malus = this.getGradePenalty(scenario);
		Unit l = this.leader();
		if (l == null) return;
		if (malus == 0)
			l.RemoveModifiers(ModificatorEffectType.GradePenalty);
		else
		{
			// Any existing penalty is removed first, so repeated calls replace the modifier rather
			// than pile it up.
			l.RemoveModifiers(ModificatorEffectType.GradePenalty);
			{
				var m = new Modificator(ModificatorEffectType.GradePenalty,
												 ModificatorType.Malus,
												 ModificatorDurationType.Permanent,
												 "Grade Penalty", malus);
				l.AddModifier(m);
			}
		}
	}

	public void resetMove()
	{
		int nLen = this.count;
		for (int i = 0; i < nLen; i++)
		{
			pUnits[i].ResetMove();
		}
	}

	//! \brief Force move to 0 of the Unit Stack
	public void emptyMove()
	{
		int nLen = this.count;
		for (int i = 0; i < nLen; i++)
		{
			pUnits[i].EmptyMove();
		}
	}

	//! \brief Apply a movement of the given range to all the units
	public void Moved(double moveRange)
	{
		int nLen = this.count;
		for (int i = 0; i < nLen; i++)
		{
			pUnits[i].Moved(moveRange);
		}
	}

	public bool hasMoved()
	{
		int nLen = this.count;
		for (int i = 0; i < nLen; i++)
		{
			if (pUnits[i].HasMoved)
				return true;
		}
		return false;
	}

	public void updateMPBoosts()
	{
		Unit boosttoUse = getMoveBooster();
		int boost = (boosttoUse == null) ? 0 : boosttoUse.MovePointsBoost;
		// With no booster nothing changes, so boosts already set on the units stay.
		if (boost == 0) return;

		int nLen = this.count;
		for (int i = 0; i < nLen; i++)
		{
			pUnits[i].SetMpBoost(boost, boosttoUse);
		}
	}

	//! \brief To know which leader is the boosting UnitStack master for movement
	public Unit getMoveBooster()
	{
		// Keeps every unused booster sharing the highest MovePointsBoost; ties are broken at
		// random by the shuffle.
		UnitStack candidates = new UnitStack();

		int nLen = this.count;
		Unit us;
		for (int i = 0; i < nLen; i++)
		{
			us = pUnits[i];
			if (us.IsMovePointsBooster && !us.MoveBoostDone)
			{
				if (candidates.count == 0)
				{ candidates.addUnit(us); }
				else if (us.MovePointsBoost > candidates[0].MovePointsBoost)
				{
					candidates.clear();
					candidates.addUnit(us);
				}
				else if (us.MovePointsBoost == candidates[0].MovePointsBoost)
				{ candidates.addUnit(us); }
			}
		}

		if (candidates.count == 0)
			return null;

		candidates.shuffle();
		return candidates[0];
	}



	//! \brief Compute bonus/malus morale of a stack of Units, rounded to the nearest int
	public int battleMorale(ref int leaderMorale, bool withModificator = true)
	{
		// Averages the morale of Combat units not ignored for battle, rounds it, then adds the
		// leader's morale. Example: 3, 4 and 4 with a leader of 2: 11 / 3 = 3.67, rounded to 4,
		// result 6. With no combat unit the average part is 0.
		Unit c;
		int result = 0, components = 0;
		int nLen = this.count;
		for (int i = 0; i < nLen; i++)
		{
			c = pUnits[i];
			if (c != null && c.Category == UnitCategoryType.Combat && !c.GetModifiers().hasEffect(ModificatorEffectType.UnitIgnoredForBattle))
			{
				components++;
				result += c.Morale(withModificator);
			}
		}

		Unit ld = this.leader(true);
		// leaderMorale keeps the value passed in when the stack has no leader.
		if (ld != null)
			leaderMorale = ld.Morale(true);

		// The 1f turns the division into float so rounding sees the fraction; Mathf.RoundToInt
		// sends an exact .5 to the even integer.
		return Mathf.RoundToInt(result / (components == 0 ? 1f : components)) + (ld == null ? 0 : ld.Morale(true));
	}

	//! \brief get the max morale of the stack.
	public int moraleMax(bool withBonus = true)
	{
		// An empty stack gives 0, and so does a stack whose morale values are all below 0.
		int result = 0;
		int nLen = this.count;
		for (int i = 0; i < nLen; i++)
		{
			if (pUnits[i].Morale(withBonus) > result)
			{ result = pUnits[i].Morale(withBonus); }
		}
		return result;
	}

	//! \brief get the min morale of the stack.
	public int moraleMin(bool withBonus = true)
	{
		// An empty stack gives int.MaxValue.
		int result = int.MaxValue;
		int nLen = this.count;
		for (int i = 0; i < nLen; i++)
		{
			if (pUnits[i].Morale(withBonus) < result)
			{ result = pUnits[i].Morale(withBonus); }
		}
		return result;
	}

	public UnitStack NewStackWith(Predicate<Unit> p)
	{
		UnitStack results = new UnitStack();
		int nLen = this.count;
		Unit u;
		for (int i = 0; i < nLen; i++)
		{
			u = pUnits[i];
			if (p(u))
			{
				results.addUnit(u);
			}
		}
		return results;
	}

	public bool all(Predicate<Unit> p)
	{
		int nLen = this.count;
		Unit u;
		for (int i = 0; i < nLen; i++)
		{
			u = pUnits[i];
			if (!p(u))
			{
				return false;
			}
		}
		return true;
	}
	public void execute(Action<Unit> action)
	{
		if (action == null)
			return;
		int nLen = this.count;
		for (int i = 0; i < nLen; i++)
		{
			action(pUnits[i]);
		}
	}
	//! \brief Get UnitStack with a specific morale
	public UnitStack withMorale(int value, bool withBonus = true)
	{
		UnitStack results = new UnitStack();
		int nLen = this.count;
		for (int i = 0; i < nLen; i++)
		{
			if (pUnits[i].Morale(withBonus) == value)
			{
				results.addUnit(pUnits[i]);
			}
		}
		return results;
	}


	//! \brief Shuffle the units : because of the comparison and sort method, performed on an OrderedList by Id,
	//! and shuffle is PseudoRAndom and use a seed : the entropy is limited for those conditions
	public void shuffle()
	{
		// Sorting by id first makes the outcome depend only on the random sequence and not on the
		// incoming order, so the same units and seed give the same shuffle.
		if (ListUtil.isNullOrEmpty(this.pUnits))
			return;
		this.pUnits = this.pUnits.OrderBy((u) => { return u.id; }).ToList();
		ListUtil.shuffle(pUnits);
	}

	public UnitStack shuffled()
	{
		UnitStack u = new UnitStack(this);
		u.shuffle();
		return u;
	}

	//! \brief Sort by Nations, mostly used at the end of turn EOT or SOT Moves in Watch Mode
	public UnitStack sortByNation()
	{
		if (this.count == 0)
		{
			return new UnitStack();
		}

		return new UnitStack(from u in pUnits
							 orderby u.Nation.name
							 select u);

	}

	//! \brief get the max CF of the stack.
	public int combatFactorMax(DomainType domain, BattleRole battleRole, bool withBonus = true)
	{
		int maxCf = 0;
		int nLen = this.count;
		for (int i = 0; i < nLen; i++)
		{
			if (pUnits[i].CombatFactor(domain, battleRole, withBonus) > maxCf)
			{ maxCf = pUnits[i].CombatFactor(domain, battleRole, withBonus); }
		}
		return maxCf;
	}

	//! \brief get the min CF of the stack.
	public int combatFactorMin(DomainType domain, BattleRole battleRole, bool withBonus = true)
	{
		int val = int.MaxValue;
		int nLen = this.count;
		for (int i = 0; i < nLen; i++)
		{
			if (pUnits[i].CombatFactor(domain, battleRole, withBonus) < val)
			{ val = pUnits[i].CombatFactor(domain, battleRole, withBonus); }
		}
		return val;
	}

	//! \brief Get UnitStack with a specific combat factor
	public UnitStack withCombatFactor(DomainType domain, BattleRole battleRole, int value, bool withBonus = true)
	{
		UnitStack results = new UnitStack();
		int nLen = this.count;
		for (int i = 0; i < nLen; i++)
		{
			if (pUnits[i].CombatFactor(domain, battleRole, withBonus) == value)
			{
				results.addUnit(pUnits[i]);
			}
		}
		return results;
	}

	//! \brief Get UnitStack in panic
	public UnitStack panicked()
	{
		UnitStack results = new UnitStack();
		int nLen = this.count;
		for (int i = 0; i < nLen; i++)
		{
			if (pUnits[i].IsInPanic)
			{
				results.addUnit(pUnits[i]);
			}
		}
		return results;
	}
	//! \brief Get UnitStack without panic
	public UnitStack withoutPanicked()
	{
		UnitStack results = new UnitStack();
		int nLen = this.count;
		for (int i = 0; i < nLen; i++)
		{
			if (!pUnits[i].IsInPanic)
			{
				results.addUnit(pUnits[i]);
			}
		}
		return results;
	}
	//! \brief Reset Panic on the whole UnitStack
	public void resetPanics()
	{
		Unit u;
		int nLen = count;
		for (int i = 0; i < nLen; i++)
		{
			u = pUnits[i];
			if (u.IsInPanic)
			{ u.setOnPanic(false, false); }

			if (u.TransportedUnits != null)
			{ u.TransportedUnits.resetPanics(); }
		}
	}

	//! \brief All units of a stack are in panic
	public bool isInPanic()
	{
		int nLen = this.count;
		for (int i = 0; i < nLen; i++)
		{
			if (!pUnits[i].IsInPanic)
			{
				return false;
			}
		}
		return true;
	}
	//! \brief Units of a stack are in panic
	public int panicCount(bool withoutIgnoredForBattleMorale = false)
	{
		int nLen = this.count;
		int count = 0;
		for (int i = 0; i < nLen; i++)
		{
			if (pUnits[i].IsInPanic)
			{
				if (!withoutIgnoredForBattleMorale || !pUnits[i].GetModifiers().hasEffect(ModificatorEffectType.CasualtyIgnoredForBattleMorale))
					count++;
			}
		}
		return count;
	}

	public int neededReplacements()
	{
		int nLen = this.count;
		int count = 0;
		for (int i = 0; i < nLen; i++)
		{
			count += this[i].NeededReplacements();
		}
		return count;
	}

	public int scheduledReplacements()
	{
		int nLen = this.count;
		int count = 0;
		for (int i = 0; i < nLen; i++)
		{
			count += this[i].GetTotalScheduledReplacements();
		}
		return count;
	}

	//! \brief Units of a stack are dead
	public int deadCount(bool withoutIgnoredForBattleMorale = false)
	{
		int nLen = this.count;
		int count = 0;
		for (int i = 0; i < nLen; i++)
		{
			if (pUnits[i].IsDead)
			{
				if (!withoutIgnoredForBattleMorale || !pUnits[i].GetModifiers().hasEffect(ModificatorEffectType.CasualtyIgnoredForBattleMorale))
					count++;
			}
		}
		return count;
	}

	//! \ brief True if any dead unit in the stack
	public bool hasDead()
	{
		return deadCount() != 0;
	}

	//! \brief All units of a stack are dead : true for empty stacks
	public bool isDead()
	{
		return deadCount() == count;
	}

	//! \brief UnitStack without the leader
	public UnitStack withoutLeader()
	{
		// With no leader the stack itself is returned, not a copy, so changing the result changes
		// this stack.
		Unit l = leader();
		if (l == null)
		{ return this; }

		int nLen = this.count;
		UnitStack results = new UnitStack();
		Unit curU = null;
		for (int i = 0; i < nLen; i++)
		{
			curU = pUnits[i];
			if (curU != l)
			{
				results.addUnit(curU);
			}
		}
		return results;
	}
	//! \brief Get the best leader of the stack: a monarch, else the highest rank, then the lowest hierarchy
	public Unit leader(bool withoutIgnoredForBattle = false, bool withJustWounded=false, bool includeTransported=true, DomainType domain= DomainType.All, bool ignoreWound = false)
	{
		// The temporary leader wins over every other filter (domain, ignored for battle, even
		// membership in this stack) as long as it is not weakened, or is a just-wounded leader and
		// withJustWounded is set.
		if (temporaryLeader != null)
		{
			if(!temporaryLeader.IsWeakened || temporaryLeader.IsJustWoundedLeader && withJustWounded)
			{
				return temporaryLeader;
			}
		}
		Unit leader = null;
		int nLen = this.count;
		Unit curUnit = null;
		for (int i = 0; i < nLen; i++)
		{
			curUnit = pUnits[i];
			if (curUnit != null && curUnit.IsLeader)
			{
				if (ignoreWound || !curUnit.IsWeakened || (curUnit.IsJustWoundedLeader && withJustWounded))
				{
					if (!withoutIgnoredForBattle || !curUnit.GetModifiers().hasEffect(ModificatorEffectType.UnitIgnoredForBattle))
					{
						// Check combat domain
						if(domain != DomainType.All && domain != DomainType.None)
						{
							// For a specific domain, a leader counts only if one of its current
							// combat domains is that domain with the leader flag set.
							if (ListUtil.isNullOrEmpty(curUnit.CurrentCombatDomains))
								continue;
							
							if (!curUnit.CurrentCombatDomains.Any(e => e.domain == domain && e.isLeader == true))
								continue;
						}
						

						// A Monarch is returned at once; otherwise the highest LeaderRank wins,
						// and on equal rank the lower LeaderHierarchy value. Example: two leaders
						// of equal rank with hierarchy 3 and 1 give the one with 1.
						if (curUnit.LeaderRank == LeaderRankType.Monarch)
							return curUnit;
						if (leader == null)
						{
							leader = curUnit;
							continue;
						}

						if (curUnit.LeaderRank > leader.LeaderRank)
						{ leader = curUnit; }
						else if (curUnit.LeaderRank == leader.LeaderRank)
						{
							if (curUnit.LeaderHierarchy < leader.LeaderHierarchy)
								leader = curUnit;
						}
					}
				}
			}
		}
		
		if (includeTransported)
		{
			UnitStack transp = this.transportedUnits();
			if (!Util.isNullOrEmpty(transp))
			{
				// Only one transport level is searched, since includeTransported is passed as
				// false, and ignoreWound is not passed on.
				Unit tLeader = transp.leader(withoutIgnoredForBattle, withJustWounded, false, domain, false);
				if (tLeader != null)
				{
					if (leader == null)
					{ leader = tLeader; }
					else
					{
						// The direct and the transported candidates are compared by calling
						// leader() with default flags on a throwaway stack holding just the two.
						UnitStack us = new UnitStack();
						us.addUnit(leader);
						us.addUnit(tLeader);
						leader = us.leader();
					}
				}
			}
		}
		return leader;
	}

	public bool woundedLeader
	{
		get
		{
			// True when leaders exist but every one of them is excluded only because of its
			// wounds.
			return this.leader() == null && this.leader(false, false, true, DomainType.All, true) != null;
		}
	}

	public void setTemporaryLeader(Unit leader)
	{
		// Only Leader-category units are taken; null or other units leave the current temporary
		// leader in place.
		if (leader == null || leader.Category != UnitCategoryType.Leader)
			return;
		temporaryLeader = leader;
	}

	public void removeTemporaryLeader()
	{
		temporaryLeader = null;
	}

	//! \brief Add a modificator in the content modificator (for the moment : stacking)
	public void AddModifier(Modificator modif)
	{
		// Stored on the stack and pushed to every current unit; units added later do not receive
		// it.
		pModificator.Add(modif);
		int nLen = count;
		for (int i = 0; i < nLen; i++)
		{
			pUnits[i].AddModifier(modif);
		}
	}

	//! \brief Add all modificator in the content modificator (for the moment : stacking)
	public void AddModifiers(ModificatorList modList)
	{
		if (modList == null)
		{ return; }

		pModificator.add(modList);
		int nLen = count;
		for (int i = 0; i < nLen; i++)
		{
			pUnits[i].AddModifiers(modList);
		}
	}

	//! \brief Remove a modificator
	public void RemoveModifier(Modificator modif, bool force = false)
	{
		if (pModificator != null)
		{ pModificator.remove(modif, false); }
		int nLen = this.count;
		for (int i = 0; i < nLen; i++)
		{
			pUnits[i].RemoveModifier(modif, false);
		}
	}

	public void RemoveModifiers(ModificatorEffectType type, bool force = false)
	{
		if (pModificator != null)
		{ pModificator.remove(type, force); }
		int nLen = this.count;
		for (int i = 0; i < nLen; i++)
		{
			pUnits[i].RemoveModifiers(type, force);
		}
	}

	public void RemoveModifiers(CoreModel origin, bool force = false)
	{
		if (pModificator != null)
		{ pModificator.remove(origin, force); }
		int nLen = this.count;
		for (int i = 0; i < nLen; i++)
		{
			pUnits[i].RemoveModifiers(origin, force);
		}
	}

	//! \brief getter of a copy of the ModificatorList (empty if none)
	public ModificatorList GetModifiers()
	{
		if (pModificator == null)
		{ return new ModificatorList(); }
		return new ModificatorList(pModificator);
	}

	//! \brief returns the units in the stack that have a modificator with the asked effect
	public UnitStack unitsWithModificator(ModificatorEffectType type)
	{
		int countU = this.count;
		UnitStack result = new UnitStack();
		for (int i = 0; i < countU; i++)
		{
			if (!Util.isNullOrEmpty(this.pUnits[i].ModificatorsWithEffect(type)))
				result.addUnit(this.pUnits[i]);
		}
		return result;
	}
	//! \brief Remove a modificator
	public void removeModificators(GamePhaseType phase, bool force = false)
	{
		if (pModificator != null)
		{ pModificator.remove(phase, force); }
		int nLen = count;
		for (int i = 0; i < nLen; i++)
		{
			pUnits[i].RemoveModifiers(phase, force);
		}
	}
	/// <summary>
	/// The non-recursive form returns the live list, so changes to it reach the stack; GetModifiers
	/// gives a copy. The recursive form builds a copy with every unit's modificators added.
	/// </summary>
	public ModificatorList modificatorList(bool recursive = false)
	{
		if (!recursive)
			return pModificator;
		ModificatorList ml = new ModificatorList(pModificator);
		int nLen = count;
		Unit curU = null;
		for (int i = 0; i < nLen; i++)
		{
			curU = pUnits[i];
			if (curU.ModificatorCount != 0)
			{
				ml.add(curU.ModificatorList);
			}
		}
		return ml;
	}
	public int modificatorCount(bool recursive = false)
	{
		int nRet = pModificator == null ? 0 : pModificator.count;
		if (!recursive)
			return nRet;

		int nLen = count;
		for (int i = 0; i < nLen; i++)
		{
			nRet += pUnits[i].ModificatorCount;
		}
		return nRet;
	}
	public bool isHidden()
	{
		int nLen = count;
		Unit u = null;
		for (int i = 0; i < nLen; i++)
		{
			u = pUnits[i];
			if (u != null)
			{
				if (!u.Hidden)
					return false;
			}
		}
		return true;
	}
	public bool hasHiddenUnit()
	{
		int nLen = count;
		Unit u = null;
		for (int i = 0; i < nLen; i++)
		{
			u = pUnits[i];
			if (u != null)
			{
				if (u.Hidden)
					return true;
			}
		}
		return false;
	}
	public void setHidden(bool value)
	{
		int nLen = count;
		Unit u = null;
		for (int i = 0; i < nLen; i++)
		{
			u = pUnits[i];
			if (u != null)
			{
				u.Hidden = value;
			}
		}
	}

	public UnitStack withHidden()
	{
		int nLen = count;
		UnitStack results = new UnitStack();
		Unit u = null;
		for (int i = 0; i < nLen; i++)
		{
			u = pUnits[i];
			if (u != null)
			{
				if (u.Hidden)
					results.addUnit(u);
			}
		}
		return results;
	}

	public UnitStack withoutHidden()
	{
		int nLen = count;
		UnitStack results = new UnitStack();
		Unit u = null;
		for (int i = 0; i < nLen; i++)
		{
			u = pUnits[i];
			if (u != null)
			{
				if (!u.Hidden)
					results.addUnit(u);
			}
		}
		return results;
	}

	//! \brief Tell if the UnitStack can attempt to reveal a hidden unit
	public bool canAttackHidden()
	{
		int nLen = count;
		Unit u = null;
		for (int i = 0; i < nLen; i++)
		{
			u = pUnits[i];
			if (u != null)
			{
				if (!u.KeepCamouflageOnAttack)
					return false;
			}
		}
		return true;
	}

	//! \brief Tell if the UnitStack have a discovery bonus (used while defending against Camouflaged invaders)
	public bool hasSearchBonus()
	{
		int nLen = count;
		Unit u = null;
		for (int i = 0; i < nLen; i++)
		{
			u = pUnits[i];
			if (u != null)
			{
				if (u.SearchBonus)
					return true;
			}
		}
		return false;
	}

	//! \brief Set all the units of the stack as altered
	public void setAltered()
	{
		int nLen = this.count;
		Unit u;
		for (int i = 0; i < nLen; i++)
		{
			u = pUnits[i];
			if (u != null)
			{
				u.SetAltered();
			}
		}
	}

	public bool isEvading()
	{
		int nLen = this.count;
		Unit u;
		for (int i = 0; i < nLen; i++)
		{
			u = pUnits[i];
			if (u != null)
			{ }
		}
		return false;
	}

	public void setOnEvasion(bool value)
	{
		int nLen = this.count;
		Unit u;
		for (int i = 0; i < nLen; i++)
		{
			u = pUnits[i];
			if (u != null)
			{ }
		}
	}
	public bool hasAirInterceptor(bool includeTransported = false, bool includePanicked = false)
	{
		int nLen = this.count;
		Unit u;
		for (int i = 0; i < nLen; i++)
		{
			u = pUnits[i];
			if (u != null)
			{
				// Panicked units are skipped unless includePanicked is set; the transported check
				// goes one level deep and skips panicked units there.
				if (!(!includePanicked && u.IsInPanic))
				{
					if (u.IsAirInterceptor)
						return true;
					if (includeTransported && u.TransportedUnits != null && u.TransportedUnits.hasAirInterceptor(false, false))
						return true;
				}
			}
		}
		return false;

	}

	public bool hasAircraftCarrier()
	{
		int nLen = this.count;
		Unit u;
		for (int i = 0; i < nLen; i++)
		{
			u = pUnits[i];
			if (u != null)
			{
				if (u.IsAircraftCarrier)
					return true;
			}
		}
		return false;

	}

	public bool hasElectronicWarfare()
	{
		int nLen = this.count;
		Unit u;
		for (int i = 0; i < nLen; i++)
		{
			u = pUnits[i];
			if (u != null)
			{
				if (u.IsElectronicWarfare)
					return true;
			}
		}
		return false;
	}

	public bool hasAntiAircraft()
	{
		int nLen = this.count;
		Unit u;
		for (int i = 0; i < nLen; i++)
		{
			u = pUnits[i];
			if (u != null)
			{
				if (u.IsAntiAircraft)
					return true;
			}
		}
		return false;

	}

	public void setOnInterception(bool value)
	{
		int nLen = this.count;
		Unit u;
		for (int i = 0; i < nLen; i++)
		{
			u = pUnits[i];
			if (u != null)
			{ }
		}
	}
	//! \brief Count the number of Heavy Unites
	public int countForHeavy()
	{
		int result = 0;

		int nLen = this.count;
		Unit u;
		for (int i = 0; i < nLen; i++)
		{
			u = pUnits[i];
			if (u != null)
			{
				if (u.IsHeavy)
				{ result++; }
			}
		}
		return result;
	}
	//! \brief Count the number of AntiHeavy Units
	public int countForAntiHeavy()
	{
		int result = 0;

		int nLen = this.count;
		Unit u;
		for (int i = 0; i < nLen; i++)
		{
			u = pUnits[i];
			if (u != null)
			{
				if (u.IsAntiHeavy)
				{ result++; }
			}
		}
		return result;
	}
	//! \brief Count the number of AntiCavalry Units
	public int countForAntiCavalry()
	{
		int result = 0;

		int nLen = this.count;
		Unit u;
		for (int i = 0; i < nLen; i++)
		{
			u = pUnits[i];
			if (u != null)
			{
				if (u.IsAntiCavalry)
				{ result++; }
			}
		}
		return result;
	}

	//! \brief Extract the Units with Heavy weight only
	public UnitStack heavy()
	{
		UnitStack results = new UnitStack();
		Unit result = null;
		int nLen = count;
		for (int i = 0; i < nLen; i++)
		{
			result = pUnits[i];
			if (result != null && result.IsHeavy)
			{ results.addUnit(result); }
		}
		return results;
	}

	//! \brief Count the number of Missile Units
	public int countForMissile()
	{
		int result = 0;

		int nLen = this.count;
		Unit u;
		for (int i = 0; i < nLen; i++)
		{
			u = pUnits[i];
			if (u != null)
			{
				if (u.IsMissile)
				{ result++; }
			}
		}
		return result;
	}

	//! \brief Extract the Missile Units only
	public UnitStack missile()
	{
		UnitStack results = new UnitStack();
		Unit result = null;
		int nLen = count;
		for (int i = 0; i < nLen; i++)
		{
			result = pUnits[i];
			if (result != null && result.IsMissile)
			{ results.addUnit(result); }
		}
		return results;
	}

	//! \brief Extract the Supply Units only
	public UnitStack supply()
	{
		UnitStack results = new UnitStack();
		Unit result = null;
		int nLen = count;
		for (int i = 0; i < nLen; i++)
		{
			result = pUnits[i];
			if (result != null && result.IsSupply)
			{ results.addUnit(result); }
		}
		return results;
	}

	//! \brief true if all have enough supply points
	public bool isSupplied()
	{
		int nLen = count;
		Unit result = null;
		for (int i = 0; i < nLen; i++)
		{
			result = pUnits[i];
			if (result != null && !result.IsSupplied())
			{ return false; }
		}
		return true;
	}

	public bool needsSupply()
	{
		int nLen = count;
		Unit result = null;
		for (int i = 0; i < nLen; i++)
		{
			result = pUnits[i];
			if (result != null && result.IsSupplyDependant && !result.IsSupply)
			{ return true; }
		}
		return false;
	}

	public bool hasBeenIntercepted()
	{
		int nLen = this.count;
		Unit u;
		for (int i = 0; i < nLen; i++)
		{
			u = pUnits[i];
			if (u != null)
			{
			}
		}
		return false;
	}

	public void setIntercepted(bool value)
	{
		int nLen = this.count;
		Unit u;
		for (int i = 0; i < nLen; i++)
		{
			u = pUnits[i];
			if (u != null)
			{
			}
		}
	}

	public bool discoverySucceeded()
	{
		int nLen = this.count;
		Unit u;
		for (int i = 0; i < nLen; i++)
		{
			u = pUnits[i];
			if (u != null)
			{
			}
		}
		return false;

	}
	public void setDiscoverySucceeded(bool value)
	{
		int nLen = this.count;
		Unit u;
		for (int i = 0; i < nLen; i++)
		{
			u = pUnits[i];
			if (u != null)
			{
			}
		}
	}

	public bool discoveryAttempted()
	{
		int nLen = this.count;
		Unit u;
		for (int i = 0; i < nLen; i++)
		{
			u = pUnits[i];
			if (u != null)
			{
			}
		}
		return false;

	}
	public void setDiscoveryAttempted(bool value)
	{
		int nLen = this.count;
		Unit u;
		for (int i = 0; i < nLen; i++)
		{
			u = pUnits[i];
			if (u != null)
			{
			}
		}
	}

	public bool airSupportActivated()
	{
		int nLen = this.count;
		Unit u;
		for (int i = 0; i < nLen; i++)
		{
			u = pUnits[i];
			if (u != null)
			{
			}
		}
		return false;

	}

	public void setAirSupportActivated(bool value)
	{
		int nLen = this.count;
		Unit u;
		for (int i = 0; i < nLen; i++)
		{
			u = pUnits[i];
			if (u != null)
			{
			}
		}
	}

	public bool airEscortActivated()
	{
		int nLen = this.count;
		Unit u;
		for (int i = 0; i < nLen; i++)
		{
			u = pUnits[i];
			if (u != null)
			{
			}
		}
		return false;

	}

	public void setAirEscortActivated(bool value)
	{
		int nLen = this.count;
		Unit u;
		for (int i = 0; i < nLen; i++)
		{
			u = pUnits[i];
			if (u != null)
			{
			}
		}
	}

	public bool airRebasingActivated()
	{
		int nLen = this.count;
		Unit u;
		for (int i = 0; i < nLen; i++)
		{
			u = pUnits[i];
			if (u != null)
			{
			}
		}
		return false;

	}

	public void setAirRebasingActivated(bool value)
	{
		int nLen = this.count;
		Unit u;
		for (int i = 0; i < nLen; i++)
		{
			u = pUnits[i];
			if (u != null)
			{
			}
		}
	}

	//! \brief True if all units share the same last host
	public bool hasHomogeneousLastHost()
	{
		int nLen = count;
		if (nLen < 1)
			return false;

		Unit u = null;
		Guid guid = Guid.Empty;
		for (int i = 0; i < nLen; i++)
		{
			u = pUnits[i];
			if (u != null)
			{
				// Null units are skipped, any unit without a host gives false, and hosts are
				// compared by id. An empty stack gives false.
				if (u.LastHost == null)
					return false;
				if (guid == Guid.Empty)
				{
					guid = u.LastHost.id;
				}
				else if (guid != u.LastHost.id)
					return false;
			}
		}
		return true;
	}

	//! \brief True if all units share the same previous region
	public bool hasHomogenesousPreviousRegion()
	{
		int nLen = count;
		if (nLen < 1)
			return false;

		Unit u = null;
		Region guid = null;
		for (int i = 0; i < nLen; i++)
		{
			u = pUnits[i];
			if (u != null)
			{
				if (u.PreviousRegion == null)
					return false;
				if (guid == null)
				{
					guid = u.PreviousRegion;
				}
				else if (guid != u.PreviousRegion)
					return false;
			}
		}
		return true;
	}

	//! \brief True if all units are inside a structure
	public bool insideStructure
	{
		get
		{
			if (count == 0)
				return false;
			Unit u = null;
			for (int i = count - 1; i >= 0; --i)
			{
				u = pUnits[i];
				if (u != null)
				{
					if (!u.InsideStructure)
						return false;
				}
			}
			return true;
		}
		set
		{
			int nLen = this.count;
			for (int i = 0; i < nLen; i++)
			{
				pUnits[i].SetInsideStructure(value);
			}
		}
	}

	//! \brief True if all units are inside a transport
	public bool insideTransport
	{
		get
		{
			if (count == 0)
				return false;
			Unit u = null;
			int nLen = count;
			for (int i = 0; i < nLen; ++i)
			{
				u = pUnits[i];
				if (u != null)
				{
					if (!u.InsideTransport)
						return false;
				}
			}
			return true;
		}
		set
		{
			int nLen = this.count;
			for (int i = 0; i < nLen; i++)
			{
				pUnits[i].SetInsideTransport(value);
			}
		}
	}

	//! \brief Return structure if all units are in the same structure
	public Structure structureStackIsIn
	{
		get
		{
			if (this.insideStructure && this.lastStructures.Count == 1)
			{ return this.lastStructures[0]; }

			return null;
		}
	}

	public UnitStack unitsReturningToBase
	{
		get
		{
			UnitStack result = new UnitStack();
			int nLen = count;
			for (int i = 0; i < nLen; i++)
			{
				if (pUnits[i] != null)
				{
					if (pUnits[i].MustReturnToBase)
					{ result.addUnit(pUnits[i]); }
				}
			}
			return result;
		}
	}

	//! \brief Get the Last host if homogenous hosts only
	public CoreModel lastHost
	{
		get
		{
			if (hasHomogeneousLastHost())
			{ return pUnits[0].LastHost; }
			return null;
		}
	}

	//! \brief Get the previous region if homogenous regions only
	public Region previousRegion
	{
		get
		{
			if (hasHomogenesousPreviousRegion())
			{ return pUnits[0].PreviousRegion; }
			return null;
		}
	}

	//! \brief Get the list of Last Structures. Empty if not defined
	public List<Structure> lastStructures
	{
		get
		{
			int nLen = count;
			List<Structure> results = new List<Structure>();
			for (int i = 0; i < nLen; i++)
			{
				if (pUnits[i].LastHostType == RegionAnchorType.Structure)
				{
					if (!results.Contains(pUnits[i].LastHost as Structure))
					{
						results.Add(pUnits[i].LastStructure);
					}
				}
			}
			return results;
		}
	}

	//! \brief Setter for last structure if needed, overiding their FormerStructure
	public void setLastStructure(Structure s)
	{
		int nLen = count;
		for (int i = 0; i < nLen; i++)
		{
			pUnits[i].LastStructure = s;
		}
	}

	//! \brief no check if they are alone in their host
	public void removeFromHost()
	{
		int nLen = this.count;
		for (int i = nLen - 1; i >= 0; --i)
		{
			pUnits[i].RemoveFromHost();
		}
	}

	//! \brief Group in UnitStacks by LastHost, each stack is homogenous
	public UnitStackList groupByLastHost()
	{
		UnitStackList result = new UnitStackList();

		if (Util.isNullOrEmpty(this))
			return result;

		UnitStack us = new UnitStack(this);
		CoreModel host = null;
		UnitStack stack = null;

		// Each round takes the first remaining unit's host and pulls every unit with the same
		// host, compared by reference. Within a group the first unit leads and the others follow
		// in reverse order.
		while (!Util.isNullOrEmpty(us))
		{
			host = us[0].LastHost;
			stack = new UnitStack();
			stack.addUnit(us[0]);
			us.removeAt(0);
			// Backward so removeAt does not skip the unit after each one taken.
			for (int i = us.count - 1; i >= 0; i--)
			{
				if (us[i].LastHost == host)
				{
					stack.addUnit(us[i]);
					us.removeAt(i);
				}
			}
			result.addStack(stack);
		}
		return result;
	}

	//! \brief Group in UnitStacks by PreviousRegion, each stack is homogenous
	public UnitStackList groupByPreviousRegion()
	{
		UnitStackList result = new UnitStackList();

		if (Util.isNullOrEmpty(this))
			return result;

		UnitStack us = new UnitStack(this);
		Region host = null;
		UnitStack stack = null;

		while (!Util.isNullOrEmpty(us))
		{
			host = us[0].PreviousRegion;
			stack = new UnitStack();
			stack.addUnit(us[0]);
			us.removeAt(0);
			for (int i = us.count - 1; i >= 0; i--)
			{
				if (us[i].PreviousRegion == host)
				{
					stack.addUnit(us[i]);
					us.removeAt(i);
				}
			}
			result.addStack(stack);
		}
		return result;
	}

	//! \brief Group all units by their main move domain
	public Dictionary<DomainType, UnitStack> groupByMainMoveDomain()
	{
		// Gives null, not an empty dictionary, for an empty stack.
		if (count == 0)
			return null;

		Dictionary<DomainType, UnitStack> result = new Dictionary<DomainType, UnitStack>();
		int nLen = this.count;
		for (int i = 0; i < nLen; i++)
		{
			if (!result.ContainsKey(pUnits[i].MainMoveDomain))
			{
				result[pUnits[i].MainMoveDomain] = new UnitStack();
			}
			result[pUnits[i].MainMoveDomain].addUnit(pUnits[i]);
		}
		return result;
	}

	//! \brief Get the last host type shared by all the units, Undefined if mixed
	public RegionAnchorType lastHostType
	{
		get
		{
			int nLen = this.count;
			if (nLen == 0)
			{ return RegionAnchorType.Undefined; }

			RegionAnchorType lastHost = pUnits[0].LastHostType;
			for (int i = 1; i < nLen; i++)
			{
				if (pUnits[i].LastHostType != lastHost)
				{ return RegionAnchorType.Undefined; }
			}
			return lastHost;
		}
	}

	//! \brief True if all units are inside a host
	public bool insideHost
	{
		get
		{
			if (this.count == 0)
				return false;
			int nLen = this.count;
			for (int i = 0; i < nLen; i++)
			{
				if (pUnits[i] != null)
				{
					if (!pUnits[i].InsideHost)
						return false;
				}
			}
			return true;
		}
	}

	//! \brief enter a unitstack inside a unit or structure, as a passenger
	public void enterIn(UnitController uc, RegionAnchor structOrUnit)
	{
		// Nothing happens when the target already holds this stack or is neither a structure
		// anchor nor a unit anchor.
		if (structOrUnit is RegionAnchorStructure && !((RegionAnchorStructure)structOrUnit).contains(this))
		{
			((RegionAnchorStructure)structOrUnit).addStack(uc, this);
		}
		else if (structOrUnit is RegionAnchorUnit && !((RegionAnchorUnit)structOrUnit).contains(this))
		{
			((RegionAnchorUnit)structOrUnit).addTransportedUnit(uc, this);
		}
	}

	public bool isEntrenched()
	{
		int nLen = this.count;
		Unit u;
		for (int i = 0; i < nLen; i++)
		{
			u = pUnits[i];
			if (u != null)
			{
				if (u.IsEntrenched())
					return true;
			}
		}
		return false;
	}

	public TrenchLevelType entrenchedLevel()
	{
		int nLen = this.count;
		Unit u;
		for (int i = 0; i < nLen; i++)
		{
			u = pUnits[i];
			if (u != null)
			{
				if (u.IsEntrenched())
					return u.EntrenchedLevel();
			}
		}
		return TrenchLevelType.None;
	}

	public void setEntrenched(bool state)
	{
		int nLen = this.count;
		Unit u;
		for (int i = 0; i < nLen; i++)
		{
			u = pUnits[i];
			if (u != null)
			{
				u.SetEntrenched(state);
			}
		}
	}

	public void setBombing(bool state)
	{
		// Switching on is all-or-nothing: one unit unable to bomb leaves the whole stack
		// unchanged. Switching off always applies.
		if (state && !canGoBombing()) return;
		int nLen = this.count;
		Unit u;
		for (int i = 0; i < nLen; i++)
		{
			u = pUnits[i];
			if (u != null)
			{
				u.SetBombing(state);
			}
		}
	}

	public bool canGoBombing()
	{
		int nLen = this.count;
		Unit u;
		for (int i = 0; i < nLen; i++)
		{
			u = pUnits[i];
			if (u != null)
			{
				if (!u.CanGoBombing())
					return false;
			}
		}
		return true;
	}

	public UnitStack bombing()
	{
		UnitStack result = new UnitStack();
		int nLen = this.count;
		Unit u;
		for (int i = 0; i < nLen; i++)
		{
			u = pUnits[i];
			if (u != null)
			{
				if (u.IsBombing)
					result.addUnit(u);
			}
		}
		return result;
	}
	public UnitStack withoutBombing()
	{
		UnitStack result = new UnitStack();
		int nLen = this.count;
		Unit u;
		for (int i = 0; i < nLen; i++)
		{
			u = pUnits[i];
			if (u != null)
			{
				if (!u.IsBombing)
					result.addUnit(u);
			}
		}
		return result;
	}

	public bool isBombing
	{
		get
		{
			int nLen = this.count;
			Unit u;
			for (int i = 0; i < nLen; i++)
			{
				u = pUnits[i];
				if (u != null)
				{
					if (!u.IsBombing)
						return false;
				}
			}
			return true;
		}
	}

	public bool hasBombing
	{
		get
		{
			int nLen = this.count;
			Unit u;
			for (int i = 0; i < nLen; i++)
			{
				u = pUnits[i];
				if (u != null)
				{
					if (u.IsBombing)
						return true;
				}
			}
			return false;
		}
	}

	public bool hasRadar
	{
		get
		{
			int nLen=this.count;
			for (int i = 0; i < nLen; i++)
			{
				bool? hasRadar = pUnits[i]?.Nation?.hasRadar;
				if (hasRadar.GetValueOrDefault())
					return true; 
			}
			return false;
		}
	}

	//! \brief Get all the combat domains available in the stack
	public List<DomainType> combatDomains()
	{
		List<DomainType> results = new List<DomainType>();
		List<DomainType> domainTmp = null;
		int nLenD = 0;
		int nLen = this.count;
		Unit u = null;
		for (int i = 0; i < nLen; i++)
		{
			u = pUnits[i];
			if (u != null)
			{
				domainTmp = u.CombatDomains();
				if (domainTmp != null)
				{
					nLenD = domainTmp.Count;
					for (int j = 0; j < nLenD; j++)
					{
						if (!results.Contains(domainTmp[j]))
						{ results.Add(domainTmp[j]); }
					}
				}
			}
		}
		u = null;
		return results;
	}

	public List<DomainType> commonCombatDomains()
	{
		List<DomainType> results = new List<DomainType>();
		results.Add(DomainType.Air);
		results.Add(DomainType.Sea);
		results.Add(DomainType.Land);

		int nLen = this.count;
		int nLenR = results.Count;
		bool isOut = false;
		// Starts from Air, Sea and Land and drops each one some unit cannot fight in; backward so
		// RemoveAt leaves the indices still to visit in place. An empty stack keeps all three, and
		// Space is never returned.
		for (int i = nLenR - 1; i >= 0; i--)
		{
			for (int j = 0; j < nLen && !isOut; j++)
			{
				if (!pUnits[j].CanFightInDomain(results[i]))
				{
					results.RemoveAt(i);
					isOut = true;
				}
			}
			isOut = false;
		}
		return results;
	}

	//! \brief get the common move domain
	public List<DomainType> commonMoveDomains()
	{
		List<DomainType> results = new List<DomainType>();
		results.Add(DomainType.Air);
		results.Add(DomainType.Sea);
		results.Add(DomainType.Land);

		int nLen = this.count;
		int nLenR = results.Count;
		bool isOut = false;
		// Same filtering as commonCombatDomains, on move domains: an empty stack keeps Air, Sea
		// and Land.
		for (int i = nLenR - 1; i >= 0; i--)
		{
			for (int j = 0; j < nLen && !isOut; j++)
			{
				if (!pUnits[j].HasMoveDomain(results[i]))
				{
					results.RemoveAt(i);
					isOut = true;
				}
			}
			isOut = false;
		}
		return results;
	}

	public bool allUnitsHaveDomain(DomainType domain)
	{
		int nLen = this.count;
		Unit u = null;
		for (int i = 0; i < nLen; i++)
		{
			u = pUnits[i];
			if (u != null)
			{
				if (!u.HasMoveDomain(domain))
					return false;
			}
		}
		return true;
	}

	public Unit randomUnit()
	{
		int len = this.count;
		if (len == 0)
			return null;

		return (pUnits[SystemUtil.randomRange(0, len - 1)]);
	}

	//! \brief Sort the stack by the given nation list. Null for null sides
	public UnitStackList splitByNationSide(List<NationSide> sides)
	{
		if (sides == null)
			return null;

		UnitStackList result = new UnitStackList();
		UnitStack temp;
		int nNLen = sides.Count;
		for (int n = 0; n < nNLen; n++)
		{
			temp = withSide(sides[n]);
			if (!Util.isNullOrEmpty(temp))
			{ result.addStack(temp); }
		}
		return result;
	}

	//! \brief Get all the nations from a stack, one result by nation
	public UnitStackList splitByNation()
	{
		UnitStackList result = new UnitStackList();
		List<Nation> nations = this.nations;
		// Returns null, not an empty list, when no unit has a nation; units without one are absent
		// from the result.
		if (ListUtil.isNullOrEmpty(nations))
		{ return null; }

		int nLen = nations.Count;
		for (int i = 0; i < nLen; i++)
		{ result.addStack(withNation(nations[i])); }
		return result;
	}

	public UnitStackList splitByMoveDomain()
	{
		UnitStack temp = new UnitStack(this);
		UnitStackList result = new UnitStackList();

		// The main move domain decides first; leftovers go by any move domain in the order Land,
		// Air, Sea, Space. The output order is air, land, sea, space, with empty groups left out.
		UnitStack air = temp.withMainMoveDomain(DomainType.Air);
		if (air.count > 0)
			temp.remove(air);
		UnitStack sea = temp.withMainMoveDomain(DomainType.Sea);
		if (sea.count > 0)
			temp.remove(sea);
		UnitStack space = temp.withMainMoveDomain(DomainType.Space);
		if (space.count > 0)
			temp.remove(space);
		UnitStack land = temp.withMainMoveDomain(DomainType.Land);
		if (land.count > 0)
			temp.remove(land);

		if (temp.count > 0)
		{
			UnitStack lLand = temp.withMoveDomain(DomainType.Land);
			land.AddStack(lLand);
			temp.remove(lLand);

			lLand = temp.withMoveDomain(DomainType.Air);
			air.AddStack(lLand);
			temp.remove(lLand);
			lLand = temp.withMoveDomain(DomainType.Sea);
			sea.AddStack(lLand);
			temp.remove(lLand);
			lLand = temp.withMoveDomain(DomainType.Space);
			space.AddStack(lLand);
			temp.remove(lLand);
		}
		if (air.count > 0)
			result.addStack(air);
		if (land.count > 0)
			result.addStack(land);
		if (sea.count > 0)
			result.addStack(sea);
		if (space.count > 0)
			result.addStack(space);

		return result;
	}

	//! \brief Group a Stack by PreviousRegions
	public Dictionary<Region, UnitStack> splitByPreviousRegion()
	{
		Dictionary<Region, UnitStack> gStack = new Dictionary<Region, UnitStack>();
		UnitStack lStack;

		// Units with no path or a one-step path go under a key made by new Region(); the others
		// group by the second-to-last region of their path.
		lStack = NewStackWith(u => Util.isNullOrEmpty(u.LastMovementPath) || u.LastMovementPath.Count == 1);
		if (Util.isNotEmpty(lStack))
			gStack[new Region()] = lStack;

		UnitStack nTnp = NewStackWith(u => Util.isNotEmpty(u.LastMovementPath) && u.LastMovementPath.Count > 1);
		Region pR;
		Unit curUnit;
		int nLen = nTnp.count;
		for (int i = 0; i < nLen; i++)
		{
			curUnit = nTnp[i];
			pR = curUnit.LastMovementPath.secondToLast;
			if (!gStack.ContainsKey(pR))
			{ gStack[pR] = new UnitStack(); }
			gStack[pR].addUnit(curUnit);
		}
		return gStack;
	}

	public TriStateBool isInProduction()
	{
		int cpt = 0;
		int nLen = this.count;
		for (int i = 0; i < nLen; i++)
		{
			if (pUnits[i].IsInProduction)
				cpt++;

		}
		// An empty stack meets cpt == nLen first and gives True.
		if (cpt == nLen)
			return TriStateBool.True;
		if (cpt == 0)
			return TriStateBool.False;
		return TriStateBool.Maybe;
	}

	public void setInProduction(bool state)
	{
		int nLen = this.count;
		for (int i = 0; i < nLen; i++)
		{
			pUnits[i].SetInProduction(state);
		}
	}

	public Unit minIncomeProductionCost()
	{
		Unit u = null;
		// Ties keep the first unit; an empty stack gives null.
		int nMin = int.MaxValue;
		int nLen = this.count;
		for (int i = 0; i < nLen; i++)
		{
			if (pUnits[i].ProductionCost.gold < nMin)
			{
				nMin = pUnits[i].ProductionCost.gold;
				u = pUnits[i];
			}
		}
		return u;
	}
	public Unit maxIncomeProductionCost()
	{
		Unit u = null;
		// Starting at 0 means a stack whose units all cost 0 gold gives null.
		int nMax = 0;
		int nLen = this.count;
		for (int i = 0; i < nLen; i++)
		{
			if (pUnits[i].ProductionCost.gold > nMax)
			{
				nMax = pUnits[i].ProductionCost.gold;
				u = pUnits[i];
			}
		}
		return u;
	}

	public UnitStack sortByIncomeProductionCost(bool ascending = true)
	{
		List<Unit> lu = this.ToList();

		if (ascending)
			lu.Sort((x, y) => x.ProductionCost.gold.CompareTo(y.ProductionCost.gold));
		else
			lu.Sort((x, y) => y.ProductionCost.gold.CompareTo(x.ProductionCost.gold));

		return new UnitStack(lu);
	}

	public int incomeProductionCost()
	{
		int nRet = 0;
		int nLen = this.count;
		for (int i = 0; i < nLen; i++)
		{
			nRet += pUnits[i].ProductionCost.gold;
		}
		return nRet;
	}

	public UnitEliminationGains getEliminationGains(NationSide side)
	{
		if(side==null)
			return new UnitEliminationGains();
		UnitEliminationGains result =new UnitEliminationGains(side, new BasicResources());
		int nLen = this.count;
		for (int i = 0; i < nLen; i++)
		{
			Unit unit = pUnits[i];
			if (unit!=null && unit.IsDead)
			{
				UnitEliminationGains res;
				// Dead units of side subtract their kill losses (gold 3 and VP 1 become -3 and
				// -1); dead units of other sides add their KillerSideGains entries meant for side.
				// Live units add nothing.
				if (side.contains(unit.Nation))
				{
					res = new UnitEliminationGains(side, new BasicResources(- unit.OnKilledGoldLoss, -unit.OnKilledVpLoss));
					result.Add(res);
				}
				else if (!ListUtil.isNullOrEmpty(unit.KillerSideGains))
				{
					for (int j = 0; j < unit.KillerSideGains.Count; j++)
					{
						res = unit.KillerSideGains[j];
						if (res.side == side)
							result.Add(res);
					}
				}
			}
		}
		return result;
	}


	//! \brief Converter for Hashtable integration
	public System.Collections.Generic.List<object> toList()
	{
		int count = this.count;
		System.Collections.Generic.List<object> res = new System.Collections.Generic.List<object>(count);
		for (int i = 0; i < count; i++)
		{
			res.Add(this.pUnits[i].id.ToString());
		}
		return res;
	}
	//! \brief Converter to guid list
	public System.Collections.Generic.List<System.Guid> toGuid()
	{
		int count = this.count;
		var res = new System.Collections.Generic.List<System.Guid>(count);
		for (int i = 0; i < count; i++)
		{
			if (this.pUnits[i] != null)
				res.Add(this.pUnits[i].id);
		}
		return res;
	}
	//! \brief Converter from Hashtable integration
	public bool fromList(System.Collections.Generic.List<System.Guid> ids)
	{
		// A null or empty list returns false without clearing. Ids go through UnitSets.expand, so
		// one id may yield several units; each is built from its id alone until updateIdModels
		// swaps in the scenario's instances.
		if (ListUtil.isNullOrEmpty(ids))
		{ return false; }
		this.clear();
		var toSet = GM.sc.UnitSets.expand(ids);
		int countToSet = toSet.Count;
		for (int i = 0; i < countToSet; i++)
		{
			this.addUnit(new Unit(toSet[i]));
		}
		return true;
	}

	//! \brief Converter from Hashtable integration
	public bool fromList(System.Collections.Generic.List<object> parser)
	{
		// Unlike the Guid overload, an empty list clears the stack and returns true. Each entry
		// must be a Guid string.
		if (parser == null)
			return false;
		this.clear();
		var ids = System.Linq.Enumerable.Select(parser, o => new Guid((string)o)).ToList();
		var toSet = GM.sc.UnitSets.expand(ids);
		int countToSet = toSet.Count;
		for (int i = 0; i < countToSet; i++)
		{
			this.addUnit(new Unit(toSet[i]));
		}
		return true;
	}

	public string unitsNames()
	{
		var sb = new System.Text.StringBuilder();
		int nLen = this.count;
		for (int i = 0; i < nLen; ++i)
		{
			sb.AppendFormat("{0} ", this.pUnits[i].name);
		}

		return sb.ToString();
	}

	public void hasFusioned()
	{
	}
	public string name
	{
		get
		{
			if (count == 0)
			{ return string.Empty; }

			return pUnits[0].name;
		}
	}

	//! \brief Converter from Hashtable integration
	public bool fromDictionary(Dictionary<string, object> parser)
	{
		if (parser == null)
			return false;
		List<Guid> units = null;
		// The "unitsId" key is required; without it the stack is left untouched and false is
		// returned.
		if (parser.ContainsKey("unitsId"))
		{
			units = ParserUtil.GetGuidList(parser, "unitsId");
		}
		else
		{
			return false;
		}
		units = GM.sc.UnitSets.expand(units);
		this.clear();
		int nCountUnits = units.Count;
		for (int i = 0; i < nCountUnits; i++)
		{
			this.addUnit(new Unit(new System.Guid(units[i].ToString())));
		}
		return true;
	}

	public IEnumerator<Unit> GetEnumerator()
	{
		return this.pUnits.GetEnumerator();
	}

	IEnumerator IEnumerable.GetEnumerator()
	{
		return this.GetEnumerator();
	}

	//! \brief update units when loaded from serialisation
	public void updateIdModels(ScenarioController sc)
	{
		// Ids the scenario does not know are dropped from the stack.
		if (sc == null || pUnits == null)
			return;
		int nLen = this.count;
		var units = new List<Unit>();
		for (int i = 0; i < nLen; i++)
		{
			Unit uIn = pUnits[i];
			if (uIn != null)
			{
				Unit u = sc.Units[uIn.id];
				if (u != null)
				{
					units.Add(u);
				}
			}
		}
		this.pUnits = units;
	}

	#endregion

}
