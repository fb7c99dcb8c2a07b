using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using Core.Units;

/// <summary>
/// Unit class.
/// </summary>
public class Unit : CoreModel, IModifiable, IUnitContainer
{
	#region Fields
	private int shotsFired;
	private int eliteTrials;
	private string unitGuardEliteIcon;
	private List<Unit> projectiles;
	private bool pCanBeBought;
	private List<DomainType> pMoveDomains;
	private List<CombatDomainInfos> pCombatDomains;
	private List<CombatDomainInfos> pCombatDomainsAltered;
	private List<DomainType> pTransportableDomains;
	private List<DomainType> pTransportableInDomains;
	private List<Terrain> pIgnoreTerrains;
	private ModificatorList pModificators;
	private bool pCanBreakthrough;
	private bool pCanBreakthroughAltered;
	private bool pCanAccompanyBreakthrough;
	private int pBaseStackingValue;
	private string stamp;
	private List<int> scheduledReplacements;
	private int virtualHits;
	private bool pCanFly;
	private List<string> sounds;
	private BasicResources pProductionCost;
	private Vector3 position;
	private UnitStack pUntransportableUnits;
	private UnitStack scheduledLoad;
	private List<Region> nativeRegions;

	/// <summary>
	/// Information about the last damage taken by this unit.
	/// </summary>
	public UnitDamageInfo LastDamageInfo;

	/// <summary>
	/// Information about the last death of this unit.
	/// </summary>
	public UnitDeathInfo LastDeathInfo;
	#endregion

	#region Modeled data
	/// <summary>
	/// Gets the nation side.
	/// </summary>
	/// <value>The side.</value>
	public Nation Nation { get; private set; }
	
	#region Stack position
	/// <summary>
	/// Gets the last host. It can be a structure or an unit.
	/// </summary>
	/// <value>The last host.</value>
	public CoreModel LastHost { get; private set; }
	
	/// <summary>
	/// Gets a value indicating whether this instance is inside a structure for stacking.
	/// </summary>
	/// <value><c>true</c> if this instance is hosted; otherwise, <c>false</c>.</value>
	public bool InsideStructure { get; private set; }
	
	/// <summary>
	/// Gets a value indicating whether this instance is inside an unit to retrieve it loaded units.
	/// </summary>
	/// <value><c>true</c> if this instance is inside transport; otherwise, <c>false</c>.</value>
	public bool InsideTransport { get; private set; }
	#endregion
	
	#region Display
	/// <summary>
	/// Gets the name of the short.
	/// </summary>
	/// <value>The name of the short.</value>
	public string ShortName { get; private set; }
	
	/// <summary>
	/// Gets the description.
	/// </summary>
	/// <value>The description.</value>
	public string Description { get; private set; }
	
	/// <summary>
	/// Gets a value indicating this unit affects battle morale.
	/// </summary>
	/// <value><c>true</c> if affect battle morale; otherwise, <c>false</c>.</value>
	public bool AffectBattleMorale { get; private set; }
	#endregion
	#endregion
	
	#region Stats
	private int pMoralFactor;
	private int pMoralFactorAltered;
	private int CurrentMoralFactor
	{
		get
		{
			if (IsAltered && Category == UnitCategoryType.Combat)
				return pMoralFactorAltered;
			return pMoralFactor;
		}
	}
	
	private double pMoveRange;
	private double pMoveRangeAltered;
	private double CurrentMoveRange
	{
		get
		{
			if (IsAltered && Category == UnitCategoryType.Combat)
				return pMoveRangeAltered;
			return pMoveRange;
		}
	}
	
	// unit damage: count of rounds inflicted per hit (the bigger, the worst)
	/// <summary>
	/// Gets the damage per hit.
	/// </summary>
	/// <value>The damage per hit.</value>
	public int DamagePerHit { get; private set; }
	
	/// <summary>
	/// Gets a value indicating whether this <see cref="Unit"/> takes hits first.
	/// </summary>
	/// <value><c>true</c> if takes hits first; otherwise, <c>false</c>.</value>
	public bool TakesHitsFirst { get; private set; }
	
	/// <summary>
	/// Gets a value indicating whether this <see cref="Unit"/> takes hits last.
	/// </summary>
	/// <value><c>true</c> if takes hits last; otherwise, <c>false</c>.</value>
	public bool TakesHitsLast { get; private set; }
	
	/// <summary>
	/// Gets a value indicating whether this instance has infinite movement.
	/// </summary>
	/// <value><c>true</c> if this instance has infinite movement; otherwise, <c>false</c>.</value>
	public bool InfiniteMovement { get; private set; }
	
	/// <summary>
	/// Gets a value indicating whether this instance is a guard, thus cannot attack or be attacked.
	/// </summary>
	/// <value><c>true</c> if this instance is a guard; otherwise, <c>false</c>.</value>
	public bool IsGuard { get; private set; }
	
	/// <summary>
	/// Gets a value indicating whether this instance is a garrison. This property can only be set trough <see cref="SetGarrison ()"/>.
	/// </summary>
	/// <value><c>true</c> if this instance is a garrison; otherwise, <c>false</c>.</value>
	public bool IsGarrison { get; private set; }

	bool pIsElite;
	/// <summary>
	/// Gets a value indicating whether this instance is an elite. Elite units have more probably to hit and more chance to destroy another unit when wounded or replaced.
	/// </summary>
	/// <value><c>true</c> if this instance is elite; otherwise, <c>false</c>.</value>
	public bool IsElite
	{
		get { return pIsElite || GetModifiers().hasEffect(ModificatorEffectType.SetEliteUnit); }
	}

	/// <summary>
	/// Gets the current attempt of attack in the battle context. This property should not be of any interest out of this context.
	/// </summary>
	/// <value>The trigger state.</value>
	public int TrialsCurrentShot { get; private set; }
	
	/// <summary>
	/// Gets a value indicating whether this units is stealth.
	/// </summary>
	/// <value><c>true</c> if this instance is stealth; otherwise, <c>false</c>.</value>
	public bool IsStealth { get; private set; }
	
	/// <summary>
	/// Gets a value indicating whether this instance cannot be intercepted.
	/// </summary>
	/// <value><c>true</c> if this instance cannot be intercepted; otherwise, <c>false</c>.</value>
	public bool CannotBeIntercepted { get; private set; }
	
	/// <summary>
	/// Gets a value indicating whether this unit is submarine.
	/// </summary>
	/// <value><c>true</c> if this instance is submarine; otherwise, <c>false</c>.</value>
	public bool IsSubmarine { get; private set; }
	
	/// <summary>
	/// Gets a value indicating whether this instance is anti-submarine.
	/// </summary>
	/// <value><c>true</c> if this instance is anti submarine; otherwise, <c>false</c>.</value>
	public bool IsAntiSubmarine { get; private set; }
	
	/// <summary>
	/// Gets a value indicating whether this unit is heavy.
	/// </summary>
	/// <value><c>true</c> if this instance is heavy; otherwise, <c>false</c>.</value>
	public bool IsHeavy { get; private set; }
	
	/// <summary>
	/// Gets a value indicating whether this unit is Anti-Heavy.
	/// </summary>
	/// <value><c>true</c> if this instance is Anti-Heavy; otherwise, <c>false</c>.</value>
	public bool IsAntiHeavy { get; private set; }
	
	/// <summary>
	/// Gets a value indicating whether this unit is Anti-Cavalry.
	/// </summary>
	/// <value><c>true</c> if this instance is Anti-Cavalry; otherwise, <c>false</c>.</value>
	public bool IsAntiCavalry { get; private set; }
	
	/// <summary>
	/// Gets a value indicating whether this instance is missile.
	/// </summary>
	/// <value><c>true</c> if this instance is missile; otherwise, <c>false</c>.</value>
	public bool IsMissile { get; private set; }
	
	/// <summary>
	/// Gets a value indicating whether this instance is projectile.
	/// </summary>
	/// <value><c>true</c> if this instance is projectile; otherwise, <c>false</c>.</value>
	public bool IsProjectile { get; private set; }
	
	/// <summary>
	/// Gets a value indicating whether this instance is projectile launcher.
	/// </summary>
	/// <value><c>true</c> if this instance is projectile launcher; otherwise, <c>false</c>.</value>
	public bool IsProjectileLauncher { get; private set; }
	
	/// <summary>
	/// Gets a value indicating whether this instance is helicopter.
	/// </summary>
	/// <value><c>true</c> if this instance is helicopter; otherwise, <c>false</c>.</value>
	public bool IsHelicopter { get; private set; }
	
	/// <summary>
	/// Gets a value indicating whether this instance is electronic warfare.
	/// </summary>
	/// <value><c>true</c> if this instance is electronic warfare; otherwise, <c>false</c>.</value>
	public bool IsElectronicWarfare { get; private set; }
	
	/// <summary>
	/// Gets a value indicating whether this instance is anti aircraft.
	/// </summary>
	/// <value><c>true</c> if this instance is anti aircraft; otherwise, <c>false</c>.</value>
	public bool IsAntiAircraft { get; private set; }
	
	/// <summary>
	/// Gets a value indicating whether this unit is an Aircraft Carrier.
	/// </summary>
	/// <value><c>true</c> if this instance is an Aircraft Carrier; otherwise, <c>false</c>.</value>
	public bool IsAircraftCarrier { get; private set; }
	
	/// <summary>
	/// Gets a value indicating whether this instance is bombing. Only air combat unit can fall in that category. Also, cannot be marked as bunker, as that unit cannot move.
	/// </summary>
	/// <value><c>true</c> if this instance is bombing; otherwise, <c>false</c>.</value>
	public bool IsBombing { get; private set; }
	
	/// <summary>
	/// Gets a value indicating whether this instance violently die after the end of the combat sequence.
	/// </summary>
	/// <value><c>true</c> if this instance must die after the attack; otherwise, <c>false</c>.</value>
	public bool DestroyAfterAttack { get; private set; }
	
	/// <summary>
	/// Gets the unit suicide icon (in borders of attack).
	/// </summary>
	/// <value>The unit suicide icon.</value>
	public string UnitSuicideIcon { get; private set; }
	
	/// <summary>
	/// Gets the unit info icon (in backpack).
	/// </summary>
	/// <value>The backpack unit info icon.</value>
	public string UnitInfoIcon { get; private set; }
	
    /// <summary>
    /// Gets the unit NATO icon sprite path (Only for Combat units; Overrides <see cref="stamp"/> regarding display preference).
    /// </summary>
    /// <value>The unit NATO icon sprite path.</value>
	public string UnitNatoIcon { get; private set; }

    /// <summary>
    /// Gets the unit special battle icon sprite path.
    /// </summary>
    /// <value>The unit special battle icon sprite path.</value>
	public string SpecialBattleIcon { get; private set; }
	
    /// <summary>
    /// Gets the tooltip of unit special battle icon.
    /// </summary>
    /// <value>The tooltip of unit special battle icon.</value>
	public string SpecialBattleIconTooltip { get; private set; }
	
	/// <summary>
	/// Gets the unit leader rank.
	/// </summary>
	/// <value>The unit leader rank.</value>
	public LeaderRankType LeaderRank { get; private set; }
	
	/// <summary>
	/// Gets the unit leader hierarchy.
	/// </summary>
	/// <value>The unit leader hierarchy.</value>
	public LeaderHierarchyType LeaderHierarchy { get; private set; }
	
	/// <summary>
	/// Gets the unit status in pool.
	/// </summary>
	/// <value>The unit status in pool.</value>
	public UnitStatusType PoolStatus { get; private set; }
	
	/// <summary>
	/// Gets a value indicating whether this <see cref="Unit"/> produce everywhere.
	/// </summary>
	/// <value><c>true</c> if this instance produce everywhere; otherwise, <c>false</c>.</value>
	public bool ProduceEverywhere { get; private set; }
	
	/// <summary>
	/// Gets a value indicating whether this instance has moved.
	/// </summary>
	/// <value><c>true</c> if this instance has moved; otherwise, <c>false</c>.</value>
	public bool HasMoved
	{
		get
		{
			return ModificatorsWithEffect(ModificatorEffectType.MoveModifier).value() != 0d || GetModifiers().hasEffect(ModificatorEffectType.EmptyMoveModifier);
		}
	}

	/// <summary>
	/// Gets the main move domain of this unit.
	/// </summary>
	/// <value>The main move domain of this unit.</value>
	public DomainType MainMoveDomain { get; private set; }
	
	/// <summary>
	/// Gets this unit attack domains (DomainType -> CombatDomainInfo).
	/// </summary>
	/// <value>The combat domains.</value>
	public List<CombatDomainInfos> CurrentCombatDomains
	{
		get
		{
			if (IsAltered && !ListUtil.isNullOrEmpty(pCombatDomainsAltered) && Category == UnitCategoryType.Combat)
				return pCombatDomainsAltered;
			else
				return pCombatDomains;
		}
	}

    /// <summary>
    /// Gets the authorized locomotion of this unit.
    /// </summary>
    /// <value>The authorized locomotion of this unit.</value>
	public List<LocomotionType> AuthorizedLocomotion { get; private set; }

    /// <summary>
    /// Gets a value indicating whether gets unit has camouflage.
    /// </summary>
    /// <value><c>true</c> if this instance has camouflage; otherwise, <c>false</c>.</value>
	public bool HasCamouflage { get; private set; }
	
	/// <summary>
	/// Gets a value indicating whether the successful attack of this unit causes enemy unit to be in panic.
	/// </summary>
	/// <value><c>true</c> if success attack is panic; otherwise, <c>false</c>.</value>
	public bool SuccessAttackIsPanic { get; private set; }

    /// <summary>
    /// Gets a value indicating whether the successful attack of this unit causes enemy unit to be lost.
    /// </summary>
    /// <value><c>true</c> if success attack is loss; otherwise, <c>false</c>.</value>
	public bool SuccessAttackIsLoss { get; private set; }
	
	/// <summary>
	/// Gets a value indicating whether this <see cref="Unit"/> can breakthrough.
	/// </summary>
	/// <value><c>true</c> if can breakthrough; otherwise, <c>false</c>.</value>
	public bool CanBreakthrough
	{
		get
		{
			if (IsAltered && Category == UnitCategoryType.Combat)
				return pCanBreakthroughAltered;
			return pCanBreakthrough;
		}
	}
	
	/// <summary>
	/// Gets a value indicating whether this <see cref="Unit"/> can accompany breakthrough.
	/// </summary>
	/// <value><c>true</c> if can accompany breakthrough; otherwise, <c>false</c>.</value>
	public bool CanAccompanyBreakthrough
	{
		get
		{
			return pCanAccompanyBreakthrough;
		}
	}
	
	/// <summary>
	/// Gets a value indicating whether this <see cref="Unit"/> can pursue.
	/// </summary>
	/// <value><c>true</c> if can pursue; otherwise, <c>false</c>.</value>
	public bool CanPursue { get; private set; }

	/// <summary>
	/// Gets a value indicating whether this <see cref="Unit"/> can be dropped.
	/// </summary>
	/// <value><c>true</c> if can be dropped; otherwise, <c>false</c>.</value>
	public bool CanBeDropped { get; private set; }
	
	/// <summary>
	/// Gets a value indicating whether this instance can keep the camouflage while attacking.
	/// </summary>
	/// <value><c>true</c> if this instance can keep the camouflage while attacking; otherwise, <c>false</c>.</value>
	public bool KeepCamouflageOnAttack { get; private set; }
	
	/// <summary>
	/// Gets a value indicating whether this unit is immobile.
	/// </summary>
	/// <value><c>true</c> if this instance is immobile; otherwise, <c>false</c>.</value>
	public bool IsImmobile { get; private set; }
	
	/// <summary>
	/// Gets a value indicating whether this instance is bunker.
	/// </summary>
	/// <value><c>true</c> if this instance is bunker; otherwise, <c>false</c>.</value>
	public bool IsBunker { get; private set; }
	
	/// <summary>
	/// Gets a value indicating whether this instance is supply.
	/// </summary>
	/// <value><c>true</c> if this instance is supply; otherwise, <c>false</c>.</value>
	public bool IsSupply { get; private set; }
	
	/// <summary>
	/// Gets a value indicating whether this unit is a infantry.
	/// </summary>
	/// <value><c>true</c> if this instance is a infantry; otherwise, <c>false</c>.</value>
	public bool IsInfantry { get; private set; }
	
	/// <summary>
	/// Gets a value indicating whether this unit is an air interceptor.
	/// </summary>
	/// <value><c>true</c> if this instance is an air interceptor; otherwise, <c>false</c>.</value>
	public bool IsAirInterceptor { get; private set; }
	
	/// <summary>
	/// Gets a value indicating whether this unit is a naval interceptor.
	/// </summary>
	/// <value><c>true</c> if this instance is a naval interceptor; otherwise, <c>false</c>.</value>
	public bool IsNavalInterceptor { get; private set; }

	/// <summary>
	/// Gets the maintenance cost reduction.
	/// </summary>
	/// <value>The maintenance cost reduction.</value>
	public int MaintenanceCostReduction { get; private set; }
	
	/// <summary>
	/// Gets a value indicating whether this unit is a decoy.
	/// </summary>
	/// <value><c>true</c> if this instance is a decoy; otherwise, <c>false</c>.</value>
	public bool IsDecoy { get; private set; }

	/// <summary>
	/// Gets a value indicating whether this instance is in production.
	/// </summary>
	/// <value><c>true</c> if this instance is in production; otherwise, <c>false</c>.</value>
	public bool IsInProduction { get; private set; }
	
	/// <summary>
	/// Gets a value indicating whether this instance is in panic.
	/// </summary>
	/// <value><c>true</c> if this instance is in panic; otherwise, <c>false</c>.</value>
	public bool IsInPanic { get; private set; }
	
	/// <summary>
	/// Gets the unit category.
	/// </summary>
	/// <value>The unit category.</value>
	public UnitCategoryType Category { get; private set; }
	
	/// <summary>
	/// Gets the unit role type.
	/// </summary>
	/// <value>The unit role type.</value>
	public UnitRoleType Role { get; private set; }

	/// <summary>
	/// Gets the transport capacity.
	/// </summary>
	/// <value>The transport capacity.</value>
	public int TransportCapacity { get; private set; }
	
	/// <summary>
	/// Gets the transport cost.
	/// </summary>
	/// <value>The transport cost.</value>
	public int TransportCost { get; private set; }
	
	/// <summary>
	/// Gets the stacking value.
	/// </summary>
	/// <value>The stacking value.</value>
	public int StackingValue
	{
		get
		{
			if (pBaseStackingValue == 0)
				return 0;

			if(StepsMax == 0)
				return pBaseStackingValue;
			
			var value = (int)Math.Round((float)(pBaseStackingValue) / (float)(StepsMax) * StepsCurrent);
			if (value == 0)
			{
				if (pBaseStackingValue < 0)
					return -1;
				else
					return 1;
			}
			
			return value;
		}
	}
	
	/// <summary>
	/// Gets the forage consumption.
	/// </summary>
	/// <value>The forage consumption.</value>
	public int ForageConsumption { get; private set; }
	
	/// <summary>
	/// Gets a value indicating whether this unit is motorized.
	/// </summary>
	/// <value><c>true</c> if this instance is motorized; otherwise, <c>false</c>.</value>
	public bool IsMotorized { get; private set; }
	
	/// <summary>
	/// Gets the unit role icon.
	/// </summary>
	/// <value>The unit role icon.</value>
	public string UnitRoleIcon { get; private set; }
	
	/// <summary>
	/// Gets the stamp.
	/// </summary>
	/// <value>The stamp.</value>
	public string Stamp
	{
		get
		{
			return stamp;
		}
	}

	/// <summary>
	/// Gets the main picture.
	/// </summary>
	/// <value>The main picture.</value>
	public string MainPicture
	{
		get
		{
			var up = GM.userProfile;
			
			if (up != null && up.useNatoIcons && UnitNatoIcon.isNotEmpty())
			{
				return UnitNatoIcon;
			}
			
			return stamp;
		}
	}
	
	/// <summary>
	/// Gets the stamp whole.
	/// </summary>
	/// <value>The stamp whole.</value>
	public string StampWhole { get; private set; }
	
	/// <summary>
	/// Gets the maximum number of the steps.
	/// </summary>
	/// <value>The maximum number of the steps.</value>
	public int StepsMax { get; private set; }
	
	/// <summary>
	/// Gets the current steps number of the unit.
	/// </summary>
	/// <value>The current steps number of the unit.</value>
	public int StepsCurrent { get; private set; }
	
	/// <summary>
	/// Gets the percent indicator of steps.
	/// </summary>
	/// <value>The percent indicator of steps.</value>
	public int StepsPercent
	{
		get
		{
			if (StepsMax == 0)
				return 0;
			
			return (int)((float)StepsCurrent / (float)StepsMax * 100);
		}
	}
	
	/// <summary>
	/// Gets the replacement steps needed.
	/// </summary>
	/// <value>If set to true blocks all possibility to give replacement steps.</value>
	public bool NoReplacements { get; private set; }
	
	/// <summary>
	/// Gets the replacement steps needed.
	/// </summary>
	/// <value>The replacement steps needed.</value>
	public int ReplacementValueForSteps { get; private set; }
	
	/// <summary>
	/// Gets the number of steps gained when opt for reconstruction with replacements.
	/// </summary>
	/// <value>The number of steps gained when opt for reconstruction with replacements.</value>
	public int StepValueForReplacements { get; private set; }
	
	/// <summary>
	/// Gets a value indicating whether this unit is supply dependant.
	/// </summary>
	/// <value><c>true</c> if this instance is supply dependant; otherwise, <c>false</c>.</value>
	public bool IsSupplyDependant { get; private set; }
	
	/// <summary>
	/// Gets a value indicating whether this unit is amphibious unit.
	/// </summary>
	/// <value><c>true</c> if this instance is amphibious unit; otherwise, <c>false</c>.</value>
	public bool IsAmphibious { get; private set; }
	
	#region Booster
	/// <summary>
	/// Gets a value indicating whether this instance is booster.
	/// </summary>
	/// <value><c>true</c> if this instance is booster; otherwise, <c>false</c>.</value>
	public bool IsBooster { get; private set; }
	
	/// <summary>
	/// Gets the attack cf booster value.
	/// </summary>
	/// <value>The attack cf booster value.</value>
	public int AtkCombatFactorBoost { get; private set; }
	
	/// <summary>
	/// Gets the defense cf booster value.
	/// </summary>
	/// <value>The defense cf booster value.</value>
	public int DefCombatFactorBoost { get; private set; }
	
	/// <summary>
	/// Gets the morale booster value.
	/// </summary>
	/// <value>The morale booster value.</value>
	public int MoraleFactorBoost { get; private set; }
	
	/// <summary>
	/// Gets the MP booster value.
	/// </summary>
	/// <value>The MP booster value.</value>
	public int MovePointsBoost { get; private set; }
	
	/// <summary>
	/// Gets a value indicating whether this instance is booster attack CF.
	/// </summary>
	/// <value><c>true</c> if this instance is booster attack CF; otherwise, <c>false</c>.</value>
	public bool IsAttackCfBooster
	{
		get { return IsBooster && AtkCombatFactorBoost != 0; }
	}

	/// <summary>
	/// Gets a value indicating whether this instance is booster in defense CF.
	/// </summary>
	/// <value><c>true</c> if this instance is booster defense CF; otherwise, <c>false</c>.</value>
	public bool IsDefenseCfBooster
	{
		get { return IsBooster && DefCombatFactorBoost != 0; }
	}

	/// <summary>
	/// Gets a value indicating whether this instance is booster morale.
	/// </summary>
	/// <value><c>true</c> if this instance is booster morale; otherwise, <c>false</c>.</value>
	public bool IsMoraleBooster
	{
		get { return IsBooster && MoraleFactorBoost != 0; }
	}

	/// <summary>
	/// Gets a value indicating whether this instance is booster movement points.
	/// </summary>
	/// <value><c>true</c> if this instance is booster movement points; otherwise, <c>false</c>.</value>
	public bool IsMovePointsBooster
	{
		get { return IsBooster && MovePointsBoost != 0 && !MoveBoostDone; }
	}
	#endregion

	#region Battle and elimination
	/// <summary>
	/// Gets the hits taken during the current battle round.
	/// </summary>
	public int RoundHitCounter { get; private set; }

	/// <summary>
	/// Gets the hits taken during the last battle.
	/// </summary>
	public int LastBattleHitCounter { get; private set; }

	/// <summary>
	/// Gets the unit this unit converts into.
	/// </summary>
	public Unit ConvertInto { get; private set; }

	/// <summary>
	/// Gets the death sounds.
	/// </summary>
	public List<string> DeathSounds { get; private set; }

	/// <summary>
	/// Gets the fight sounds.
	/// </summary>
	public List<string> FightSounds { get; private set; }

	/// <summary>
	/// Gets the move sounds.
	/// </summary>
	public List<string> MoveSounds { get; private set; }

	/// <summary>
	/// Gets the panic sounds.
	/// </summary>
	public List<string> PanicSounds { get; private set; }

	/// <summary>
	/// Gets the victory points lost by the owner when this unit is killed.
	/// </summary>
	public int OnKilledVpLoss { get; private set; }

	/// <summary>
	/// Gets the gold lost by the owner when this unit is killed.
	/// </summary>
	public int OnKilledGoldLoss { get; private set; }

	/// <summary>
	/// Gets the victory points gained by the owner when this unit survives.
	/// </summary>
	public int OnSurvivalVpGain { get; private set; }

	/// <summary>
	/// Gets the gains of the sides killing this unit.
	/// </summary>
	public List<UnitEliminationGains> KillerSideGains { get; private set; }

	/// <summary>
	/// Gets a value indicating whether this air unit must return to its base.
	/// </summary>
	public bool MustReturnToBase
	{
		get
		{
			if (MainMoveDomain != DomainType.Air)
				return false;

			return (!IsHelicopter && !IsProjectile) || GetModifiers().hasEffect(ModificatorEffectType.ForceReturnToBase);
		}
	}
	#endregion
	#endregion

	#region Native regions
	/// <summary>
	/// Gets a value indicating whether this unit is native from some regions.
	/// </summary>
	public bool Indigenous
	{
		get { return ListUtil.isNotEmpty<Region>(nativeRegions); }
	}

	/// <summary>
	/// Determines whether this unit is native from the given region.
	/// </summary>
	/// <param name="r">Region.</param>
	public bool NativeFrom(Region r)
	{
		return ListUtil.isNotEmpty<Region>(nativeRegions) && nativeRegions.Contains(r);
	}

	/// <summary>
	/// Adds a native region.
	/// </summary>
	/// <param name="r">Region.</param>
	public void AddNativeRegion(Region r)
	{
		if (r == null)
			return;

		if (nativeRegions == null)
			nativeRegions = new List<Region>();

		ListUtil.AddUnique<Region>(nativeRegions, r);
	}
	#endregion

	#region Constructors
	public Unit()
		: this(Guid.NewGuid())
	{
	}

	public Unit(Guid id)
		: base(id)
	{
		AffectBattleMorale = true;
		AtkCombatFactorBoost = 0;
		AuthorizedLocomotion = null;
		CanBeDropped = false;
		CanPursue = false;
		Category = UnitCategoryType.Combat;
		ConvertInto = null;
		DamagePerHit = 0;
		TakesHitsFirst = false;
		TakesHitsLast = false;
		DefCombatFactorBoost = 0;
		Description = string.Empty;
		DestroyAfterAttack = false;
		eliteTrials = SharedData.unitDefaultEliteTrials;
		ForageConsumption = 1;
		HasCamouflage = false;
		CannotBeIntercepted = false;
		InfiniteMovement = false;
		InsideStructure = false;
		InsideTransport = false;
		IsAmphibious = false;
		IsAntiCavalry = false;
		IsAntiHeavy = false;
		IsAntiSubmarine = false;
		IsBooster = false;
		IsBunker = false;
		IsDecoy = false;
		IsElectronicWarfare = false;
		IsGarrison = false;
		IsGuard = false;
		IsHeavy = false;
		IsImmobile = false;
		IsInfantry = false;
		IsInPanic = false;
		IsMissile = false;
		IsMotorized = false;
		IsProjectile = false;
		IsProjectileLauncher = false;
		IsStealth = false;
		IsSubmarine = false;
		IsSupply = false;
		IsSupplyDependant = false;
		KeepCamouflageOnAttack = false;
		KillerSideGains = null;
		LastBattleHitCounter = 0;
		LastDamageInfo = default(UnitDamageInfo);
		LastDeathInfo = default(UnitDeathInfo);
		LastHost = null;
		LastMovementPath = null;
		LeaderHierarchy = LeaderHierarchyType.A;
		LeaderRank = LeaderRankType.None;
		MaintenanceCostReduction = 0;
		MoraleFactorBoost = 0;
		MovePointsBoost = 0;
		Nation = null;
		NoReplacements = false;
		OnKilledGoldLoss = 0;
		OnKilledVpLoss = 0;
		OnSurvivalVpGain = 0;
		pCanAccompanyBreakthrough = false;
		pCanBeBought = false;
		pCanBreakthrough = false;
		pCanBreakthroughAltered = false;
		pCanFly = false;
		pCombatDomains = null;
		pCombatDomainsAltered = null;
		pIgnoreTerrains = null;
		pIsElite = false;
		pModificators = new ModificatorList();
		pMoralFactor = 0;
		pMoralFactorAltered = 0;
		pMoveDomains = null;
		pMoveRange = 0d;
		pMoveRangeAltered = 0d;
		projectiles = null;
		pTransportableDomains = null;
		pTransportableInDomains = null;
		PoolStatus = UnitStatusType.In_Force_Pool;
		ProduceEverywhere = false;
		ReplacementValueForSteps = -1;
		Role = UnitRoleType.None;
		ShortName = string.Empty;
		shotsFired = 0;
		sounds = null;
		SpecialBattleIcon = string.Empty;
		SpecialBattleIconTooltip = string.Empty;
		StepValueForReplacements = -1;
		pBaseStackingValue = 1;
		stamp = string.Empty;
		StampWhole = string.Empty;
		StepsCurrent = 1;
		StepsMax = 1;
		SuccessAttackIsLoss = false;
		SuccessAttackIsPanic = false;
		TransportCapacity = 0;
		TransportCost = 1;
		TransportedUnits = new UnitStack();
		TrialsCurrentShot = 0;
		unitGuardEliteIcon = string.Empty;
		UnitInfoIcon = string.Empty;
		UnitNatoIcon = string.Empty;
		UnitRoleIcon = string.Empty;
		UnitSuicideIcon = string.Empty;
		virtualHits = 0;
		scheduledLoad = null;
	}

	/// <summary>
	/// Creates a dummy copy of this unit able to fight in the given domain.
	/// </summary>
	/// <returns>The dummy unit.</returns>
	/// <param name="atkDomain">Attack domain.</param>
	public Unit DummyUnit(DomainType atkDomain)
	{
		var dummy = new Unit
		{
			Nation = this.Nation,
			ShortName = this.ShortName,
			name = this.name,
			DamagePerHit = 1,
			Role = this.Role,
			IsHeavy = this.IsHeavy,
			IsAntiHeavy = this.IsAntiHeavy,
			IsAntiCavalry = this.IsAntiCavalry
		};
		dummy.AddCombatDomain(atkDomain, 0, 0, 1, 1, true, false);
		dummy.AddMoveDomain(MainMoveDomain, true);
		return dummy;
	}
	#endregion
	
	#region Model control
	#region Movement
	/// <summary>
	/// Gets the last movement path.
	/// </summary>
	/// <value>The last movement path.</value>
	public RegionList LastMovementPath { get; private set; }
	
	/// <summary>
	/// Gets the first region of the last movement path.
	/// </summary>
	/// <value>The previous region.</value>
	public Region PreviousRegion
	{
		get
		{
			if (Util.isNullOrEmpty(LastMovementPath))
				return null;
			
			return LastMovementPath[0];
		}
	}

	/// <summary>
	/// Gets the base move range.
	/// </summary>
	/// <value>The base move range.</value>
	public double BaseMoveRange
	{
		get
		{
			if (IsImmobile)
				return 0;
			
			if (InfiniteMovement)
				return 2147483647; // 2147483647 = Mathf.Infinity, but cannot compare Mathf.Infinity float and double values
			
			return pMoveRange;
		}
	}
	
	/// <summary>
	/// Gets the move range, with bonus and malus. (must be used for false the range at battle)
	/// </summary>
	/// <value>The move range.</value>
	public double MoveRange
	{
		get
		{
			return ComputeMoveRange(false);
		}
	}

	/// <summary>
	/// Gets the move points left for this turn.
	/// </summary>
	/// <value>The move points left.</value>
	public double MovePointsLeft
	{
		get
		{
			return ComputeMoveRange(true);
		}
	}

	double ComputeMoveRange(bool withActualMoveModifiers)
	{
		if (IsImmobile || IsMoveLocked)
			return 0d;
		
		var mods = GetModifiers();
		if (withActualMoveModifiers && mods.hasEffect(ModificatorEffectType.EmptyMoveModifier))
			return 0d;
		
		var moveRange = CurrentMoveRange;
		if (mods.hasEffect(ModificatorEffectType.SupplyMovementPenaltySetValue))
		{
			var moveRangeMax = (int)mods.value(ModificatorEffectType.SupplyMovementPenaltySetValue, false);
			moveRange = Math.Min(moveRange, moveRangeMax);
		}
		if (InfiniteMovement || mods.hasEffect(ModificatorEffectType.UnlimitedMove))
		{
			moveRange = 2147483647; // 2147483647 = Mathf.Infinity, but cannot compare Mathf.Infinity float and double values
		}
		else if (mods.count > 0)
		{
			if (withActualMoveModifiers)
				moveRange += ModificatorsWithEffect(ModificatorEffectType.MoveModifier).value();
			
			moveRange += ModificatorsWithEffect(ModificatorEffectType.MoveBoost).value();
			moveRange += ModificatorsWithEffect(ModificatorEffectType.GenericMoveModifier).value();
			moveRange += ModificatorsWithEffect(ModificatorEffectType.SupplyMovementPenaltyChangeValue).value();
		}
		
		if (moveRange < 0.0d)
			return 0d;

		return moveRange;
	}
	
	/// <summary>
	/// Determines whether this instance is locked.
	/// </summary>
	/// <returns><c>true</c> if this instance is locked; otherwise, <c>false</c>.</returns>
	public bool IsMoveLocked
	{
		get
		{
			if (pModificators != null)
			{
				for (int i = pModificators.count - 1; i >= 0; i--)
				{
					var m = pModificators[i];
					if (m.effect == ModificatorEffectType.LockMoveModifier && m.valueAsBool())
						return true;
					if (m.effect == ModificatorEffectType.LockMoveModifier && !m.valueAsBool())
						return false;
				}
			}
			
			return false;
		}
	}
	#endregion
	
	/// <summary>
	/// Gets the rate of fire for the given domain.
	/// </summary>
	/// <returns>The rate of fire for the given domain.</returns>
	/// <param name="domain">Domain.</param>
	/// <param name="role">Battle role for the unit.</param>
	public int RateOfFire(DomainType domain, BattleRole role)
	{
		CombatDomainInfos info = GetCombatDomainInfo(domain);
		
		if (info.domain == DomainType.None)
			return 0;
        
        if (role == BattleRole.Attacker)
            return info.atkRateOfFire;
        if (role == BattleRole.Defender)
            return info.defRateOfFire;
        
        return 0;
	}
	
	/// <summary>
	/// Apply the used Movement Points (mp), deducting first the mp boost value.
	/// </summary>
	/// <param name="usedMp">Value.</param>
	public void Moved(double usedMp)
	{
		if (usedMp == 0)
			return;
		
		double byMpBoost = 0d;
		byMpBoost = Mathf.Min((float)CurrentMpBoost, (float)usedMp);
		double standardMp = usedMp - byMpBoost;
		
		if (standardMp != 0)
		{
			var mod = new Modificator(ModificatorEffectType.MoveModifier, ModificatorType.Malus, ModificatorDurationType.Permanent, "Move", -standardMp, true);
			AddModifier(mod);
		}
		
		if (byMpBoost != 0)
			RemoveMpBoost(byMpBoost);
	}
	
	/// <summary>
	/// Gets the current MP boost.
	/// </summary>
	/// <value>The current mp boost.</value>
	double CurrentMpBoost
	{
		get
		{
			if (Util.isNullOrEmpty(pModificators))
				return 0;
			
			var modifierFilteredList = pModificators.withEffect(ModificatorEffectType.MoveBoost);
			if (Util.isNullOrEmpty(modifierFilteredList))
				return 0;

			return modifierFilteredList.last().valueAsDouble();
		}
	}

	/// <summary>
	/// Sets or clears the flag telling the MP boost has been consumed.
	/// </summary>
	/// <param name="state">If set to <c>true</c> state.</param>
	void SetMoveBoostDone(bool state)
	{
		if(state)
		{
			var modif = new Modificator(ModificatorEffectType.MoveBoostDone, ModificatorType.Alteration, ModificatorDurationType.Permanent, "Unit_MPBoost_Done".str(), 0, GamePhaseType.None, true);
			AddModifier(modif);
		}
		else
			RemoveModifiers(ModificatorEffectType.MoveBoostDone);
	}
	
	/// <summary>
	/// Gets a flag to know if the MP Booster has already carried out his infinite movement.
	/// </summary>
	/// <value><c>true</c> if move boost done; otherwise, <c>false</c>.</value>
	public bool MoveBoostDone
	{
		get { return Util.isNotEmpty(ModificatorsWithEffect(ModificatorEffectType.MoveBoostDone)); }
	}
	
	/// <summary>
	/// Sets the mp boost.
	/// </summary>
	/// <param name="boost">Value.</param>
	/// <param name="originObject">Origin object.</param>
	public void SetMpBoost(int boost, CoreModel originObject)
	{
		if (IsMovePointsBooster)
		{
			SetMoveBoostDone(true); // Boosters with Infinite Movement ignore other boosters
			return;
		}

		RemoveMpBoost();
		AddMpBoost(boost, originObject);
		
		if (Util.isNotEmpty(TransportedUnits)) // Update transported units boost (in case of SupplyHQ)
			TransportedUnits.updateMPBoosts();
	}
	
	void AddMpBoost(double value, CoreModel originObject)
	{
		if (value == 0)
			return;
		
		var mod = new Modificator(ModificatorEffectType.MoveBoost, ModificatorType.Alteration, ModificatorDurationType.Permanent, ("Unit_MPBoost".str() + " (" + originObject.name.str() + ")"), value, GamePhaseType.None, originObject, true);
		AddModifier(mod);
	}
	
	void RemoveMpBoost()
	{
		RemoveModifiers(ModificatorEffectType.MoveBoost, true);
	}

	void RemoveMpBoost(double value)
	{
		if (Util.isNullOrEmpty(pModificators))
			return;
			
		var modifierFilteredList = pModificators.withEffect(ModificatorEffectType.MoveBoost);
		if (Util.isNullOrEmpty(modifierFilteredList))
			return;

		var m = modifierFilteredList.last();
		RemoveModifiers(ModificatorEffectType.MoveBoost, true);
		if (value < m.valueAsFloat())
			AddMpBoost(m.valueAsFloat() - value, m.originObject);
	}
	
	/// <summary>
	/// Resets the move (useful for creating new turns).
	/// </summary>
	/// <param name="factoryReset">If true, keep the information and modificators.</param>
	public void ResetMove(bool factoryReset = false)
	{
		if (IsProjectile && !factoryReset)
		{
			EmptyMove();
			return;
		}
		
		RemoveModifiers(ModificatorEffectType.MoveModifier);
		RemoveModifiers(ModificatorEffectType.MoveBoost);
		RemoveModifiers(ModificatorEffectType.MoveBoostDone);
		RemoveModifiers(ModificatorEffectType.EmptyMoveModifier);
	}
	
	#region botch
	/// <summary>
	/// Use to make all mp lost when a unit used as projectile attackis not launcher.
	/// </summary>
	public void EmptyMove()
	{
		var mod = new Modificator(ModificatorEffectType.EmptyMoveModifier, ModificatorType.Malus, ModificatorDurationType.Permanent, "Move empty", 0, true);
		AddModifier(mod);
	}
	
	/// <summary>
	/// Gets a value indicating whether this unit has move points left.
	/// </summary>
	/// <value><c>true</c> if this instance has move points left; otherwise, <c>false</c>.</value>
	public bool HasMovePointsLeft
	{
		get
		{
			return MovePointsLeft > 0;
		}
	}
	#endregion
	
	#region Unit characteristics
	/// <summary>
	/// Gets a value indicating whether this instance can be bought.
	/// </summary>
	/// <value><c>true</c> if this instance can be bought; otherwise, <c>false</c>.</value>
	public bool CanBeBought
	{
		get
		{
			return pCanBeBought && !IsGarrison;
		}
		set
		{
			pCanBeBought = value;
		}
	}
	
	/// <summary>
	/// Gets or sets a value indicating whether this instance can fly.
	/// </summary>
	/// <value><c>true</c> if this instance can fly; otherwise, <c>false</c>.</value>
	public bool CanFly
	{
		get
		{
			return HasMoveDomain(DomainType.Air) && ModificatorsWithEffect(ModificatorEffectType.SupplyPenalty).count == 0 && ModificatorsWithEffect(ModificatorEffectType.FlyPenalty).count == 0;
		}
		set
		{
			if (!value && ModificatorsWithEffect(ModificatorEffectType.FlyPenalty).count == 0)
				AddModifier(new Modificator(ModificatorEffectType.FlyPenalty, ModificatorType.Malus, ModificatorDurationType.Permanent, "FlyPenalty", 0, GamePhaseType.Maintenance, false));
			else if (value)
				RemoveModifiers(ModificatorEffectType.FlyPenalty);
		}
	}

	/// <summary>
	/// Gets a value indicating whether this instance is weakened.
	/// </summary>
	/// <value><c>true</c> if this instance is weakened; otherwise, <c>false</c>.</value>
	public bool IsWeakened
	{
		get
		{
			return StepsCurrent < StepsMax && StepsCurrent > 0;
		}
	}

	/// <summary>
	/// Gets a value indicating whether this instance is altered.
	/// </summary>
	/// <value><c>true</c> if this instance is altered; otherwise, <c>false</c>.</value>
	public bool IsAltered
	{
		get
		{
			return (StepsMax > 1) && (StepsCurrent > 0) && (StepsCurrent < StepsMax / 2f);
		}
	}
	
	/// <summary>
	/// Determines whether this instance has the specified status in the pool.
	/// </summary>
	/// <returns><c>true</c> if this instance has the status the specified status; otherwise, <c>false</c>.</returns>
	/// <param name="status">Status.</param>
	public bool HasStatus(UnitStatusType status)
	{
		return PoolStatus == status;
	}

	/// <summary>
	/// Determines whether this instance's category is the specified category.
	/// </summary>
	/// <returns><c>true</c> if this instance is category type specified; otherwise, <c>false</c>.</returns>
	/// <param name="category">Category.</param>
	public bool IsCategory(UnitCategoryType category)
	{
		return Category == category;
	}

	/// <summary>
	/// Gets a value indicating whether this instance is hidden.
	/// </summary>
	/// <value><c>true</c> if this instance is hidden; otherwise, <c>false</c>.</value>
	public bool Hidden
	{
		get
		{
			if (pModificators == null)
				return false;

			return !Util.isNullOrEmpty(pModificators.withEffect(ModificatorEffectType.HiddenAlteration));
		}
		
		set
		{
			if(value && HasCamouflage)
			{
				if(!Hidden)
				{
					if(pModificators == null)
						pModificators = new ModificatorList();
					else if(!Util.isNullOrEmpty(pModificators.withEffect(ModificatorEffectType.HiddenAlteration)))
						return;

					var mod = new Modificator(ModificatorEffectType.HiddenAlteration, ModificatorType.Alteration, ModificatorDurationType.Permanent, "Hidden", 0, false);
					pModificators.Add(mod);
				}
			}
			else
			{
				if(pModificators != null)
					pModificators.remove(ModificatorEffectType.HiddenAlteration, false);
			}
		}
	}

	/// <summary>
	/// Determines whether this unit is entrenched.
	/// </summary>
	/// <returns><c>true</c> if this instance is entrenched; otherwise, <c>false</c>.</returns>
	public bool IsEntrenched()
	{
		return
			!Util.isNullOrEmpty(ModificatorsWithEffect(ModificatorEffectType.EntrenchedLow)) ||
			!Util.isNullOrEmpty(ModificatorsWithEffect(ModificatorEffectType.EntrenchedMedium)) ||
			!Util.isNullOrEmpty(ModificatorsWithEffect(ModificatorEffectType.EntrenchedHigh));
	}

	/// <summary>
	/// Gets the trench level.
	/// </summary>
	/// <returns>The trench level or <c>TrenchLevelType.None</c> it the unit is not entrenched.</returns>
	public TrenchLevelType EntrenchedLevel()
	{
		if (!Util.isNullOrEmpty(ModificatorsWithEffect(ModificatorEffectType.EntrenchedLow)))
			return TrenchLevelType.Low;
		else if (!Util.isNullOrEmpty(ModificatorsWithEffect(ModificatorEffectType.EntrenchedMedium)))
			return TrenchLevelType.Medium;
		else if (!Util.isNullOrEmpty(ModificatorsWithEffect(ModificatorEffectType.EntrenchedHigh)))
			return TrenchLevelType.High;
		else
			return TrenchLevelType.None;
	}

	/// <summary>
	/// Sets this unit as entrenched or not.
	/// </summary>
	/// <param name="state">If set to <c>true</c> state.</param>
	public void SetEntrenched(bool state)
	{
		if (state)
		{
			if (IsEntrenched())
				return;
			
			var modif = new Modificator(ModificatorEffectType.EntrenchedLow, ModificatorType.Alteration, ModificatorDurationType.Permanent, "Unit_EntrenchedLow_Status_Title".str(), 0, true);
			AddModifier(modif);
		}
		else
		{
			RemoveModifiers(ModificatorEffectType.EntrenchedLow);
			RemoveModifiers(ModificatorEffectType.EntrenchedMedium);
			RemoveModifiers(ModificatorEffectType.EntrenchedHigh);
		}
	}
	
	/// <summary>
	/// Sets this unit as garrison (is an unit that cannot leave the structure).
	/// </summary>
	public void SetGarrison()
	{
		IsGarrison = true;
	}

	/// <summary>
	/// Sets the bombing state for an air unit with land combat role.
	/// </summary>
	/// <param name="state">If set to <c>true</c> state.</param>
	public void SetBombing(bool state)
	{
		if (state && CanGoBombing())
			IsBombing = true;
		else
			IsBombing = false;
	}
	
	/// <summary>
	/// Determines whether this instance can go bombing.
	/// </summary>
	/// <returns><c>true</c> if this instance can go bombing; otherwise, <c>false</c>.</returns>
	public bool CanGoBombing()
	{
		return HasMoveDomain(DomainType.Air) && HasCombatDomain(DomainType.Land, true);
	}

	/// <summary>
	/// Determines whether this instance is supplied.
	/// </summary>
	/// <returns><c>true</c> if this instance is supplied; otherwise, <c>false</c>.</returns>
	public bool IsSupplied()
	{
		if (HasMoveDomain(DomainType.Sea) || !IsSupplyDependant || GetModifiers().hasEffect(ModificatorEffectType.SuppliedByCard))
			return true;

		return ModificatorsWithEffect(ModificatorEffectType.SupplyPenalty).count == 0;
	}
	
	/// <summary>
	/// Gets a value indicating whether this instance is a leader.
	/// </summary>
	/// <value><c>true</c> if this instance is leader; otherwise, <c>false</c>.</value>
	public bool IsLeader
	{
		get
		{
			return Category == UnitCategoryType.Leader;
		}
	}
	
	/// <summary>
	/// Gets a value indicating whether this instance is a combat unit.
	/// </summary>
	/// <value><c>true</c> if this instance is combat; otherwise, <c>false</c>.</value>
	public bool IsCombat
	{
		get
		{
			return Category == UnitCategoryType.Combat;
		}
	}

	/// <summary>
	/// Gets a value indicating whether this instance is a support.
	/// </summary>
	/// <value><c>true</c> if this instance is support; otherwise, <c>false</c>.</value>
	public bool IsSupport
	{
		get
		{
			return Category == UnitCategoryType.Support;
		}
	}


	/// <summary>
	/// Determines whether the specified lastMovement is equal to <see cref="LastMovementPath"/>.
	/// </summary>
	/// <returns><c>true</c> if the specified lastMovement is equal to <see cref="LastMovementPath"/>; otherwise, <c>false</c>.</returns>
	/// <param name="lastMovement">Last movement.</param>
	public bool IsLastMovementPath(RegionList lastMovement)
	{
		if (LastMovementPath == null || lastMovement == null || LastMovementPath.Count != lastMovement.Count)
			return false;
		
		for (int i = lastMovement.Count; i-- > 0; )
			if (LastMovementPath[i] != lastMovement[i])
				return false;
		
		return true;
	}
	
	/// <summary>
	/// Sets state of this unit as if it was supplied. (Restore original values altered by supply penalty)
	/// </summary>
	public void SetSupplied()
	{
		var penaltyLevel = GetCurrentPenaltyModificator().originObject as SupplyPenaltyLevel;
		if (penaltyLevel != null)
			RemoveModifiers(penaltyLevel);

		if (MainMoveDomain == DomainType.Air)
			RemoveModifiers(ModificatorEffectType.SupplyMovementPenaltySetValue);
	}
	
	/// <summary>
	/// Sets state of this unit as if it was unsupplied. (Alter values like supply penalty)
	/// </summary>
	/// <param name="sc">Scenario.</param>
	/// <param name="leaderMorale">Leader morale.</param>
	/// <param name="testModifier">Test modifier.</param>
	/// <param name="unitDies">Whether the unit dies.</param>
	/// <param name="hits">Hits taken by the unit.</param>
	public void SetUnsupplied(ScenarioController sc, int leaderMorale, int testModifier, out bool unitDies, out int hits)
	{
		unitDies = false;
		hits = 0;
		
		if (!IsSupplyDependant || IsSupply)
			return;

		var phaseSupply = sc.Phases.getPhase(GamePhaseType.Supply) as PhaseSupply;
		if (GetModifiers().hasEffect(ModificatorEffectType.SuppliedByCard))
			return;

		SupplyPenaltyLevel penaltyLevel = null;
		if (!IsSupplied())
		{
			Modificator currentModif = GetCurrentPenaltyModificator();
			int fortificationDelay = 0;
			if (InsideStructure && LastHost is Structure structure && structure.IsFortification)
				fortificationDelay = 1;
		    penaltyLevel = phaseSupply.GetPenaltyLevel(sc.CurrentTurn - currentModif.valueAsInt() - fortificationDelay);
			
			if (penaltyLevel == null) // Unsupplied penalty level was at max, removing its modifier
			{
				RemoveModifiers(currentModif.originObject, true);
			}
			else if (penaltyLevel != currentModif.originObject)
			{
				RemoveModifiers(currentModif.originObject, true);
				ApplyPenaltyLevel(penaltyLevel, currentModif.valueAsInt());
			}
		}
		else
		{
		    var penaltyLevels = phaseSupply.GetPenaltyLevels();
			penaltyLevel = penaltyLevels.isNullOrEmpty() ? null : penaltyLevels[0];
			
			if (penaltyLevel != null)
				ApplyPenaltyLevel(penaltyLevel, sc.CurrentTurn);
		}
		
		if (MainMoveDomain == DomainType.Air && !GetModifiers().hasEffect(ModificatorEffectType.SupplyMovementPenaltySetValue))
		{
			var mod = new Modificator(ModificatorEffectType.SupplyMovementPenaltySetValue, ModificatorType.Malus, ModificatorDurationType.Permanent, "Supply_Penalty".str(), 0, GamePhaseType.Supply, false);
			AddModifier(mod);
		}
		
		if (penaltyLevel != null && !IsLeader)
		{
			unitDies = !penaltyLevel.testUnitSurvival(sc, this, leaderMorale, testModifier, out hits);
		}
	}
	
	/// <summary>
	/// Gets the current penalty level modificators.
	/// </summary>
	/// <returns>The current penalty modificators.</returns>
	public Modificator GetCurrentPenaltyModificator()
	{
		return GetModifiers().withEffect(ModificatorEffectType.SupplyPenalty).last();
	}

	/// <summary>
	/// Applies the supply penalty level to this unit and updates state variables.
	/// </summary>
	/// <param name="penaltyLevel">Penalty level.</param>
	/// <param name="turnFirstPenalty">Turn first penalty.</param>
	void ApplyPenaltyLevel(SupplyPenaltyLevel penaltyLevel, int turnFirstPenalty)
	{
		if (penaltyLevel == null)
			return;
		
        SupplyPenaltyLevelUnitGroup group = penaltyLevel.getGroupsForUnit(this);
		if (group == null)
			return;
		
		var mods = new ModificatorList();
		
		var mod = new Modificator(ModificatorEffectType.SupplyPenalty, ModificatorType.Malus, ModificatorDurationType.Permanent, "Supply_Penalty", turnFirstPenalty, GamePhaseType.Supply, penaltyLevel, false);
		mods.Add(mod);

		if (group.attackCFModifier != 0)
		{
			mod = new Modificator(ModificatorEffectType.SupplyAttackCFPenalty, ModificatorType.Malus, ModificatorDurationType.Permanent, "Supply_Penalty".str(), group.attackCFModifier, GamePhaseType.Supply, penaltyLevel, false);
			mods.Add(mod);
		}

		if (group.defenseCFModifier != 0)
		{
			mod = new Modificator(ModificatorEffectType.SupplyDefenseCFPenalty, ModificatorType.Malus, ModificatorDurationType.Permanent, "Supply_Penalty".str(), group.defenseCFModifier, GamePhaseType.Supply, penaltyLevel, false);
			mods.Add(mod);
		}

		if (group.moraleModifier != 0)
		{
			mod = new Modificator(ModificatorEffectType.SupplyMoralePenalty, ModificatorType.Malus, ModificatorDurationType.Permanent, "Supply_Penalty".str(), group.moraleModifier, GamePhaseType.Supply, penaltyLevel, false);
			mods.Add(mod);
		}
		
		if (group.affectMovement && MainMoveDomain != DomainType.Air)
		{
			if(group.movementModifier >= 0)
			{
				if(this.BaseMoveRange > group.movementModifier)
				{
					mod = new Modificator(ModificatorEffectType.SupplyMovementPenaltySetValue, ModificatorType.Malus, ModificatorDurationType.Permanent, "Supply_Penalty".str(), group.movementModifier, GamePhaseType.Supply, penaltyLevel, false);
					mods.Add(mod);
				}
			}
			else
			{
				mod = new Modificator(ModificatorEffectType.SupplyMovementPenaltyChangeValue, ModificatorType.Malus, ModificatorDurationType.Permanent, "Supply_Penalty".str(), group.movementModifier, GamePhaseType.Supply, penaltyLevel, false);
				mods.Add(mod);
			}
		}
		
		AddModifiers(mods);
	}
	
	/// <summary>
	/// Sets the category.
	/// </summary>
	/// <param name="c">C.</param>
	public void SetCategory(UnitCategoryType c)
	{
		Category = c;	
	}
	
	/// <summary>
	/// Sets the nation.
	/// </summary>
	/// <param name="n">N.</param>
	public void SetNation(Nation n)
	{
		Nation = n;
	}
	
	/// <summary>
	/// Sets the short name.
	/// </summary>
	/// <param name="s">S.</param>
	public void SetShortName(string s)
	{
		ShortName = s;
	}

	/// <summary>
	/// Sets the hit count per round.
	/// </summary>
	/// <param name="d">D.</param>
	public void SetDamagePerHit(int d)
	{
		DamagePerHit = d;
	}
	
	/// <summary>
	/// Sets a boolean that indicates this unit is inside a structure.
	/// </summary>
	/// <param name="i">if set to <c>true</c> [i].</param>
	public void SetInsideStructure(bool i)
	{
		InsideStructure = i;
	}
	
	/// <summary>
	/// Sets a boolean that indicates this unit is inside a transport unit or not.
	/// </summary>
	/// <param name="i">if set to <c>true</c> [i].</param>
	public void SetInsideTransport(bool i)
	{
		InsideTransport = i;
	}

	/// <summary>
	/// Sets the on panic for that unit.
	/// </summary>
	/// <param name="state">If set to <c>true</c> state.</param>
	/// <param name="ignorePanicForBattleMorale">
	/// If set to <c>true</c> this is a real panic.
	/// false happen when the result of the battle indicate it is the case. (atk / def air can't genererate battle casualties)
	/// </param>
	public void setOnPanic(bool state, bool ignorePanicForBattleMorale = false)
	{
		if (state && BattleRules.canPanic(this))
		{
			IsInPanic = true;
			if (ignorePanicForBattleMorale)
			{
				var mod = new Modificator(ModificatorEffectType.CasualtyIgnoredForBattleMorale, ModificatorType.Alteration, ModificatorDurationType.NextPhase, string.Empty, true, GamePhaseType.Battle, true);
				AddModifier(mod);
			}
		}
		else
		{
			IsInPanic = false;
		}
	}

	/// <summary>
	/// Mark the unit as being in production.
	/// </summary>
	/// <param name="state">If set to <c>true</c> state.</param>
	public void SetInProduction(bool state)
	{
		IsInProduction = state;
	}

	/// <summary>
	/// Sets the dead state for this unit.
	/// </summary>
	/// <param name="state">If set to <c>true</c> state.</param>
	public void SetDead(bool state = true)
	{
		if (state)
		{
			StepsCurrent = 0;
			
			if (pModificators == null || pModificators.withEffect(ModificatorEffectType.UnitDestroyedOnce).count == 0)
			{
				var mod = new Modificator(ModificatorEffectType.UnitDestroyedOnce, ModificatorType.Alteration, ModificatorDurationType.Permanent, "Unit has already been destroyed at least once", true, GamePhaseType.None, null, true);
				mod.removable = false;
				AddModifier(mod);
			}
			
			if (Util.isNotEmpty(TransportedUnits))
			{
				for (int i = 0, limiti = TransportedUnits.count; i < limiti; i++)
				{
					var u = TransportedUnits[i];
					if (u != null)
						u.SetDead(true);
				}
			}
		}
		else
		{
			if (StepsCurrent == 0)
				StepsCurrent = 1;
		}
	}
	
	/// <summary>
	/// Resets this dead unit, status and counters (typically used by the host at the start of a new battle round).
	/// </summary>
	/// <param name="uc">The unit container</param>
	public void ResetIfDead(UnitController uc)
	{
		if (IsDead && PoolStatus == UnitStatusType.On_Map)
			Reset(uc);
	}
	
	/// <summary>
	/// Resets this unit, status and counters (typically used to reset it for a new scenario).
	/// </summary>
	/// <param name="uc"></param>
	public void Reset(UnitController uc)
	{
		if (CanBeBought)
			uc.SetUnitStatus(this, UnitStatusType.In_Force_Pool);
		else
			uc.SetUnitStatus(this, UnitStatusType.Not_Available);

		SetDead(false);
		StepsCurrent = StepsMax;
		shotsFired = 0;
		TrialsCurrentShot = 0;
		virtualHits = 0;
		setOnPanic(false);
		ResetMove(true);
		ResetLastMovementPath();
		ResetModificators();
		ResetRoundHitCounter();
		ResetLastBattleHitCounter();
		ResetVirtualHits();
		RemoveFromHost();
		LastHost = null;
		if (Util.isNotEmpty(TransportedUnits))
		{
			foreach (var u in TransportedUnits.ToList())
				u.ResetIfDead(uc);

			TransportedUnits?.clear();
		}
	}
	
	/// <summary>
	/// Gets or sets the last structure.
	/// </summary>
	/// <value>The last structure.</value>
	public Structure LastStructure
	{
		get
		{
			if (LastHost is Structure structure)
				return structure;
			
			return null;
		}
		
		set
		{
			LastHost = value;
		}
	}
	
	/// <summary>
	/// Removes this unit from its structure or transport after a fight or after a reset.
	/// </summary>
	public void RemoveFromHost()
	{
		if (InsideStructure)
		{
			InsideStructure = false;
			if (LastStructure != null)
				LastStructure.RemoveUnit(this);
		}
			
		if (InsideTransport)
		{
			InsideTransport = false;
			if (LastTransporter != null)
				LastTransporter.RemoveTransportedUnit(this);
		}
	}
	
	/// <summary>
	/// Gets a value indicating whether this instance is inside host.
	/// </summary>
	/// <value><c>true</c> if this instance is hosted; otherwise, <c>false</c>.</value>
	public bool InsideHost
	{
		get
		{
			return InsideStructure || InsideTransport;
		}
	}
	
	/// <summary>
	/// Takes the hits.
	/// </summary>
	/// <param name="count">Count of hit to take.</param>
	/// <param name="inBattle">If set to <c>true</c> in battle.</param>
	/// <returns>Unconsummed hits.</returns>
	public int TakeHit(int count, bool inBattle)
	{
		int toTakeCount = count;
		if (IsHeavy && !HasAvoidedStepHit && inBattle)
		{
			toTakeCount--;
			OnStepHitAvoided(1);
		}
		
		if (toTakeCount > 0)
		{
			// Adding to hit counters
			AddToHitCounters(toTakeCount);
			if (IsDead)
				return toTakeCount;
			
			// Applying damages
			StepsCurrent -= toTakeCount;
			if (StepsCurrent < 0)
				StepsCurrent = 0;
			
			if (StepsCurrent == 0)
				SetDead(true);
		}
		
		return count - toTakeCount;
	}
	
	/// <summary>
	/// Takes a new Virtual hit.
	/// </summary>
	/// <param name="count">Count.</param>
	public void TakeVirtualHit(int count = 1)
	{
		virtualHits += count;
	}

	/// <summary>
	/// Gets a value indicating whether this instance has avoided step hit.
	/// </summary>
	/// <value><c>true</c> if this instance has avoided step hit; otherwise, <c>false</c>.</value>
	public bool HasAvoidedStepHit
	{
		get
		{
			return GetModifiers().withEffect(ModificatorEffectType.BattleUnitHitsAvoided).count > 0;
		}
	}

	void OnStepHitAvoided(int number)
	{
		var m = new Modificator(ModificatorEffectType.BattleUnitHitsAvoided, ModificatorType.Alteration, ModificatorDurationType.NextPhase, "Hits Avoided", number, GamePhaseType.Battle, null, true);
		m.removable = false;
		AddModifier(m);
	}
	
	/// <summary>
	/// Gets the current steps virtual (used in Battle).
	/// </summary>
	/// <value>The current steps virtual.</value>
	public int StepsCurrentVirtual
	{
		get
		{
			return StepsCurrent - virtualHits;
		}
	}

	/// <summary>
	/// Adds the replacements.
	/// </summary>
	/// <param name="number">Number.</param>
	public void AddReplacements(int number)
	{
		if (scheduledReplacements == null)
			scheduledReplacements = new List<int>();

		scheduledReplacements.Add(number);
	}

	/// <summary>
	/// Removes the last replacements.
	/// </summary>
	/// <returns>The last replacements.</returns>
	public int RemoveLastReplacements()
	{
		if (scheduledReplacements.isNullOrEmpty())
			return 0;

		int i = scheduledReplacements[scheduledReplacements.Count - 1];
		scheduledReplacements.RemoveAt(scheduledReplacements.Count - 1);
		return i;
	}

	/// <summary>
	/// Gets the steps available from scheduled replacements points.
	/// </summary>
	/// <returns>The steps from replacements.</returns>
	public int GetStepsFromReplacements()
	{
		if (scheduledReplacements.isNullOrEmpty())
			return 0;
		
		int repl = GetTotalScheduledReplacements();
		if (StepValueForReplacements == -1)
		{
			if (repl >= ReplacementValueForSteps)
				return StepsMax - StepsCurrent;
			
			return 0;
		}
		else
		{
			return (int)(repl * ((float)StepValueForReplacements / (float)ReplacementValueForSteps));
		}
	}

	/// <summary>
	/// Gets the total scheduled replacements.
	/// </summary>
	/// <returns>The total scheduled replacements.</returns>
	public int GetTotalScheduledReplacements()
	{
		if (scheduledReplacements.isNullOrEmpty())
			return 0;

		int r = 0;
		for (int i = 0; i < scheduledReplacements.Count; i++)
			r += scheduledReplacements[i];
		return r;
	}

	/// <summary>
	/// Gets the replacements needed to restore the unit.
	/// </summary>
	/// <returns>The replacements.</returns>
	public int NeededReplacements()
	{
		if (StepsCurrent == StepsMax)
			return 0;
		
		if (StepValueForReplacements == -1)
		{
			return ReplacementValueForSteps;
		}
		else
		{
			return (int)Mathf.Ceil((StepsMax - StepsCurrent) * ((float)ReplacementValueForSteps / (float)StepValueForReplacements));
		}
	}
	
	/// <summary>
	/// Validates the replacements.
	/// </summary>
	public void ValidateReplacements()
	{
		if (scheduledReplacements.isNullOrEmpty())
			return;
		
		if (StepValueForReplacements == -1)
		{
			if (GetTotalScheduledReplacements() >= ReplacementValueForSteps)
				StepsCurrent = StepsMax;
			scheduledReplacements.Clear();
		}
		else
		{
			StepsCurrent += GetStepsFromReplacements();
			if (StepsCurrent > StepsMax)
				StepsCurrent = StepsMax;
			scheduledReplacements.Clear();
		}
	}
	
	/// <summary>
	/// Sets the status for the unit.
	/// </summary>
	/// <param name="status">Status.</param>
	public void SetStatus(UnitStatusType status)
	{
		PoolStatus = status;
	}

	/// <summary>
	/// Sets the unit current step number to its alteration state (the most steps below half the max steps value, at least one).
	/// </summary>
	public void SetAltered()
	{
		if (IsDead)
			return;

		StepsCurrent = Mathf.Max(1, Mathf.CeilToInt(StepsMax / 2f) - 1);
	}

	/// <summary>
	/// Fill this unit to it's max step value.
	/// </summary>
	public void FillMaxSteps()
	{
		StepsCurrent = StepsMax;
	}

	/// <summary>
	/// Sets the maximum number of steps.
	/// </summary>
	/// <param name="steps">Steps.</param>
	public void SetMaxSteps(int steps)
	{
		StepsMax = steps;
	}

	/// <summary>
	/// Sets the current number of steps.
	/// </summary>
	/// <param name="steps">Steps.</param>
	public void SetSteps(int steps)
	{
		StepsCurrent = steps;
	}
	
	/// <summary>
	/// Gets a value indicating whether this instance is dead.
	/// </summary>
	/// <value><c>true</c> if this instance is dead; otherwise, <c>false</c>.</value>
	public bool IsDead
	{
		get
		{
			return StepsCurrent == 0;
		}
	}
	
	/// <summary>
	/// Gets a value indicating whether this instance is fully healed.
	/// </summary>
	/// <value><c>true</c> if this instance is fully healed; otherwise, <c>false</c>.</value>
	public bool IsFullHealth
	{
		get
		{
			return StepsCurrent == StepsMax;
		}
	}

	/// <summary>
	/// Determines whether this instance can breakthrough now.
	/// </summary>
	/// <param name="maxBreakthroughs">Max breakthroughs.</param>
	/// <returns><c>true</c> if this instance can breakthrough now; otherwise, <c>false</c>.</returns>
	public bool CanBreakthroughNow(int maxBreakthroughs)
	{
		return CanBreakthrough && ModificatorsWithEffect(ModificatorEffectType.BreakthroughCounter).count < maxBreakthroughs;
	}

	/// <summary>
	/// Determines whether this instance can accompany breakthrough now.
	/// </summary>
	/// <param name="maxBreakthroughs">Max breakthroughs.</param>
	/// <returns><c>true</c> if this instance can accompany breakthrough now; otherwise, <c>false</c>.</returns>
	public bool CanAccompanyBreakthroughNow(int maxBreakthroughs)
	{
		return pCanAccompanyBreakthrough && ModificatorsWithEffect(ModificatorEffectType.BreakthroughCounter).count < maxBreakthroughs;
	}

	/// <summary>
	/// Returns the number of breakthroughs left for this unit.
	/// </summary>
	/// <returns>The breakthrough left.</returns>
	public int BreakthroughLeft(int maxBreakthroughs)
	{
		if (!CanBreakthrough && !CanAccompanyBreakthrough)
			return 0;

		return Math.Max(0, maxBreakthroughs - ModificatorsWithEffect(ModificatorEffectType.BreakthroughCounter).count);
	}
	
	/// <summary>
	/// Gets a value indicating whether this instance is in breakthrough.
	/// </summary>
	/// <value><c>true</c> if this instance is in breakthrough; otherwise, <c>false</c>.</value>
	public bool IsInBreakthrough
	{
		get { return !Util.isNullOrEmpty(ModificatorsWithEffect(ModificatorEffectType.BreakthroughCounter)); }
	}

	/// <summary>
	/// Determines whether this unit has trial left.
	/// </summary>
	/// <returns><c>true</c> if this instance has trial left; otherwise, <c>false</c>.</returns>
	public bool HasTrialLeft()
	{
		if (IsElite)
			return (TrialsCurrentShot < eliteTrials + 1);
		else
			return TrialsCurrentShot < 1;
	}

	/// <summary>
	/// Determines whether this unit has shoot left.
	/// </summary>
	/// <returns><c>true</c> if this instance has shoot left; otherwise, <c>false</c>.</returns>
	/// <param name="domain">Domain.</param>
	/// <param name="role">Role.</param>
	public bool HasShootLeft(DomainType domain, BattleRole role)
	{
		return (shotsFired < RateOfFire(domain, role));
	}

	/// <summary>
	/// Call on battle start event.
	/// </summary>
	public void OnBattleStart()
	{
		ResetLastBattleHitCounter();
	}
	
	/// <summary>
	/// Count of shot count per turn.
	/// </summary>
	public void OnFired()
	{
		TrialsCurrentShot++;
	}
	
	/// <summary>
	/// Change the trigger state, telling the unit has finished its trial.
	/// </summary>
	public void ShiftShot()
	{
		TrialsCurrentShot = 0;
		shotsFired++;
	}
	
	void AddToHitCounters(int hits)
	{
		RoundHitCounter += hits;
		LastBattleHitCounter += hits;
	}
	
	/// <summary>
	/// Gets a value indicating whether this instance has search bonus.
	/// </summary>
	/// <value><c>true</c> if search bonus; otherwise, <c>false</c>.</value>
	public bool SearchBonus
	{
		get
		{
			return !Util.isNullOrEmpty(ModificatorsWithEffect(ModificatorEffectType.SearchBonus));
		}
		
		private set
		{
			if(value)
			{
				if(!SearchBonus)
					AddModifier(new Modificator(ModificatorEffectType.SearchBonus, ModificatorType.Bonus, ModificatorDurationType.Permanent, "Unit_Search_Bonus_Title".str(), 0f, false));
			}
			else
			{
				RemoveModifiers(ModificatorEffectType.SearchBonus);
			}
		}
	}
	
	/// <summary>
	/// Gets a value indicating whether this instance has siege bonus.
	/// </summary>
	/// <value><c>true</c> if siege bonus; otherwise, <c>false</c>.</value>
	public bool SiegeBonus
	{
		get
		{
			return !Util.isNullOrEmpty(ModificatorsWithEffect(ModificatorEffectType.SiegeBonus));
		}
		
		private set
		{
			if(value)
			{
				if(!SiegeBonus)
					AddModifier(new Modificator(ModificatorEffectType.SiegeBonus, ModificatorType.Bonus, ModificatorDurationType.Permanent, "Unit_Siege_Bonus_Title".str(), 0f, false));
			}
			else
			{
				RemoveModifiers(ModificatorEffectType.SiegeBonus);
			}
		}
	}
	
	/// <summary>
	/// Resets the shoots for this unit. (for new turn)
	/// </summary>
	public void ResetShoots()
	{
		shotsFired = 0;
		TrialsCurrentShot = 0;
	}
	
	/// <summary>
	/// Resets the hit counter between two rounds.
	/// </summary>
	public void ResetRoundHitCounter()
	{
		RoundHitCounter = 0;
	}
	
	/// <summary>
	/// Resets the hit counter between two battles.
	/// </summary>
	public void ResetLastBattleHitCounter()
	{
		LastBattleHitCounter = 0;
	}
	
	/// <summary>
	/// Resets the virtual hits.
	/// </summary>
	public void ResetVirtualHits()
	{
		virtualHits = 0;
	}
	
	/// <summary>
	/// Resets the last movement path.
	/// </summary>
	public void ResetLastMovementPath()
	{
		if (LastMovementPath != null)
			LastMovementPath.clear();
	}
	
	/// <summary>
	/// Adds the last movement paths.
	/// </summary>
	/// <param name="regions">Regions.</param>
	public void AddLastMovementPath(RegionList regions)
	{
		for (int i = 0, limiti = regions == null ? 0 : regions.Count; i < limiti; i++)
			AddLastMovementPath(regions[i]);
	}
	
	/// <summary>
	/// Adds the last movement paths.
	/// </summary>
	/// <param name="region">Region.</param>
	public void AddLastMovementPath(Region region)
	{
		if (region == null)
			return;
		
		if (LastMovementPath != null && LastMovementPath.contains(region))
			return;
		
		if (LastMovementPath == null)
			LastMovementPath = new RegionList();
		
		LastMovementPath += region;
	}
	
	/// <summary>
	/// Adds the last movement paths.
	/// </summary>
	/// <param name="region">Region.</param>
	public void AddLastMovementPath(RegionView region)
	{
		if (region == null)
			return;
		
		AddLastMovementPath(region.region);
	}

	/// <summary>
	/// Gets the moral factor, usefull for battle when context.
	/// </summary>
	/// <returns>The morale.</returns>
	/// <param name="withBonus">If set to <c>true</c> with bonus.</param>
	/// <param name="extra">Extra.</param>
	public int Morale(bool withBonus = true, int extra = 0)
	{
		if (!withBonus || pModificators == null)
			return CurrentMoralFactor;
		
		return Math.Max(Math.Min(CurrentMoralFactor + (int)pModificators.value(Modificator.unitMoraleModificators, false) + extra, 9), 0);
	}
	
	/// <summary>
	/// Gets the combat factor for the given domain and kind of combat.
	/// </summary>
	/// <returns>If equals to 0, the action is not possible for this unit.</returns>
	/// <param name="domain">Const.domainAir, Const.domainGround or Const.domainSea</param>
	/// <param name="battleRole">Attacker, Defender or Both</param>
	/// <param name="withBonus">If set to <c>true</c> with bonus.</param>
	/// <param name="extra">Extra.</param>
	public int CombatFactor(DomainType domain, BattleRole battleRole, bool withBonus = true, int extra = 0)
	{
		if (IsGarrison && battleRole == BattleRole.Attacker)
			return -1;
		
		if (!HasCombatDomain(domain) || battleRole == BattleRole.Both || battleRole == BattleRole.None)
			return 0;
		
		var cf = 0;
		var limiti = CurrentCombatDomains?.Count ?? 0;
		for (int i = 0; i < limiti; i++)
		{
            if (CurrentCombatDomains[i].domain == domain)
			{
				if (battleRole == BattleRole.Attacker)
                    cf = CurrentCombatDomains[i].attackFactor;
				else
                    cf = CurrentCombatDomains[i].defenseFactor;
			}
		}
		
		if (!withBonus || pModificators == null)
			return cf;
		
		var isAirDomain = domain == DomainType.Air;
		
		int cfBonus = (int)pModificators.value(Modificator.cfModificatorEffectTypesFor(battleRole, domain), isAirDomain);
		cfBonus += (int)pModificators.value(Modificator.cfModificatorEffectTypesFor(battleRole, DomainType.All), isAirDomain);
		cfBonus = Math.Max(Math.Min(cfBonus, SharedData.combatFactorMaxModificator), SharedData.combatFactorMinModificator);
		
		cf += cfBonus;
		cf += extra;
		return Math.Max(Math.Min(cf, GM.sc.DiceMaxValue), 0);
	}

	/// <summary>
	/// Computes the combat factor with elite bonus
	/// </summary>
	/// <returns>The combat factor aiv.</returns>
	/// <param name="domain">Domain.</param>
	/// <param name="role">Battle role.</param>
	/// <param name="extra">Additional modifiers.</param>
	int CombatFactorAiv(DomainType domain, BattleRole role, int extra = 0)
	{
		int cfAiv;
		int cf = CombatFactor(domain, role, true, extra);
		
		if (!IsElite)
			cfAiv = cf + 1;
		else
		{
			float fPrct = (cf + 1) / 10f;
			cfAiv = (int)Math.Round((float)(1 - Math.Pow((1f - fPrct), (eliteTrials + 1))) * 10f);
		}
		
		return cfAiv;
	}
	
	/// <summary>
	/// Returns the first combat domain that can fight.
	/// </summary>
	/// <returns>Domain Type.</returns>
	public DomainType FirstCanFightCombatDomain()
	{
		var limiti = CurrentCombatDomains?.Count ?? 0;
		
		for (int i = 0; i < limiti; i++)
		{
			if (CurrentCombatDomains[i].canFight)
				return CurrentCombatDomains[i].domain;
		}
		
		return DomainType.None;
	}
	
	/// <summary>
	/// Sets no hit modifier.
	/// </summary>
	/// <param name="enable">If set to <c>true</c> enable.</param>
	public void SetNoHit(bool enable, GamePhaseType phase, bool removable = false)
	{
		var hasNoHitModif = GetModifiers().hasEffect(ModificatorEffectType.UnitNoHit);
		
		if (enable && !hasNoHitModif)
		{
			var modif = new Modificator(ModificatorEffectType.UnitNoHit, ModificatorType.Bonus, ModificatorDurationType.NextPhase, "This unit cannot be hit during the current battle", 0, phase, true);
			modif.removable = removable;
			AddModifier(modif);
		}
		else if (!enable & hasNoHitModif)
		{
			RemoveModifiers(ModificatorEffectType.UnitNoHit);
		}
	}
	#endregion
	
	#region Combat Domains
	/// <summary>
	/// Adds the combat domain.
	/// </summary>
	/// <param name="domain">DomaneType.</param>
	/// <param name="atkFactor">Atk factor.</param>
	/// <param name="defFactor">Def factor.</param>
	/// <param name="atkRoF">The rate of fire when attacking.</param>
	/// <param name="defRoF">The rate of fire when defending.</param>
	/// <param name="canFight">If set to <c>true</c> can fight.</param>
	/// <param name="isLeader">If set to <c>true</c> is leader.</param>
	public void AddCombatDomain(DomainType domain, int atkFactor, int defFactor, int atkRoF, int defRoF, bool canFight, bool isLeader)
	{
		if (pCombatDomains == null)
			pCombatDomains = new List<CombatDomainInfos>();
		
		if (PHasCombatDomain(domain))
			RemoveCombatDomain(domain);
		
		var cdi = new CombatDomainInfos(domain, atkFactor, defFactor, atkRoF, defRoF, canFight, isLeader);
        pCombatDomains.Add(cdi);
	}

	void AddCombatDomainAltered(DomainType domain, int atkFactor, int defFactor, int atkRoF, int defRoF, bool canFight, bool isLeader)
	{
		if (pCombatDomainsAltered == null)
			pCombatDomainsAltered = new List<CombatDomainInfos>();
		
		if (PHasCombatDomainAltered(domain))
			RemoveCombatDomainAltered(domain);
		
		var cdi = new CombatDomainInfos(domain, atkFactor, defFactor, atkRoF, defRoF, canFight, isLeader);
        pCombatDomainsAltered.Add(cdi);
	}

	/// <summary>
	/// Adds the defense domain.
	/// </summary>
	/// <param name="domain">Domain.</param>
	/// <param name="defFactor">Def factor.</param>
	void AddDefenseDomain(DomainType domain, int defFactor, int defRoF)
	{
		if (pCombatDomains == null)
			pCombatDomains = new List<CombatDomainInfos>();
			
		bool defenseOnly = false;

        for (int i = 0; i < pCombatDomains.Count; i++)
		{
            if (pCombatDomains[i].domain == domain)
			{
				defenseOnly = true;
                CombatDomainInfos cdi = pCombatDomains[i];
				RemoveCombatDomain(domain);
				AddCombatDomain(domain, cdi.attackFactor, defFactor, cdi.atkRateOfFire, defRoF, cdi.canFight, cdi.isLeader);
				break;
			}
		}
		
		if (!defenseOnly)
			AddCombatDomain(domain, 0, defFactor, 1, defRoF, true, false);
	}

	void AddDefenseDomainAltered(DomainType domain, int defFactor, int defRoF)
	{
		if (pCombatDomainsAltered == null)
			pCombatDomainsAltered = new List<CombatDomainInfos>();
			
		bool defenseOnly = false;

        for (int i = 0; i < pCombatDomainsAltered.Count; i++)
		{
            if (pCombatDomainsAltered[i].domain == domain)
			{
				defenseOnly = true;
                CombatDomainInfos cdi = pCombatDomainsAltered[i];
				RemoveCombatDomainAltered(domain);
				AddCombatDomainAltered(domain, cdi.attackFactor, defFactor, cdi.atkRateOfFire, defRoF, cdi.canFight, cdi.isLeader);
				break;
			}
		}
		
		if (!defenseOnly)
			AddCombatDomainAltered(domain, 0, defFactor, 1, defRoF, true, false);
	}

	/// <summary>
	/// Removes this unit combat domain.
	/// </summary>
	/// <param name="domain">Domain.</param>
	void RemoveCombatDomain(DomainType domain)
	{
		if (pCombatDomains == null)
			return;
		
		for (int i = pCombatDomains.Count, j = 0; j < i; j++)
		{
			if (pCombatDomains[j].domain == domain)
			{
				pCombatDomains.RemoveAt(j);
				return;
			}
		}
	}
	
	void RemoveCombatDomainAltered(DomainType domain)
	{
		if (pCombatDomainsAltered == null)
			return;
		
		for (int i = pCombatDomainsAltered.Count, j = 0; j < i; j++)
		{
			if (pCombatDomainsAltered[j].domain == domain)
			{
				pCombatDomainsAltered.RemoveAt(j);
				return;
			}
		}
	}

	/// <summary>
	/// Retrun list of all combat domains of this unit.
	/// </summary>
	/// <returns></returns>
	public List<DomainType> CombatDomains()
	{
		if (CurrentCombatDomains == null)
			return null;

		var l = new List<DomainType>();
        int count = CurrentCombatDomains.Count;
        for (int i = 0; i < count; i++)
            l.Add(CurrentCombatDomains[i].domain);
		return l;
	}
	
	/// <summary>
	/// Gets all combat domains of this unit.
	/// </summary>
	/// <returns><see cref="List{DomainType}"/></returns>
	/// <param name="canFight">If set to <c>true</c> can fight.</param>
	public List<DomainType> CombatDomains(bool canFight)
	{
		if (CurrentCombatDomains == null)
			return null;

		var l = new List<DomainType>();
        int count = CurrentCombatDomains.Count;
		for (int i = 0; i < count; i++)
        {
            if (canFight == CurrentCombatDomains[i].canFight)
                l.Add(CurrentCombatDomains[i].domain);
        }
		return l;
	}
	
	/// <summary>
	/// Gets the domains where this unit leads.
	/// </summary>
	/// <returns>List of domains.</returns>
	public List<DomainType> LeadingDomains()
	{
		if (!IsLeader || CurrentCombatDomains == null)
			return null;

		var l = new List<DomainType>();
        int count = CurrentCombatDomains.Count;
		
		for (int i = 0; i < count; i++)
        {
			if (CurrentCombatDomains[i].isLeader)
                l.Add(CurrentCombatDomains[i].domain);
        }
		return l;
	}

	/// <summary>
	/// Determines whether this unit has given move domain.
	/// </summary>
	/// <returns><c>true</c> if this instance has move domain; otherwise, <c>false</c>.</returns>
	/// <param name="domain">Domain.</param>
	public bool HasMoveDomain(DomainType domain)
	{
		return pMoveDomains?.Contains(domain) ?? false;
	}
	
	/// <summary>
	/// Determines whether this unit has single move domain of the given type.
	/// </summary>
	/// <returns><c>true</c> if this instance has single move domain the specified domain; otherwise, <c>false</c>.</returns>
	/// <param name="domain">Domain type.</param>
	public bool HasSingleMoveDomain(DomainType domain)
	{
		return pMoveDomains != null && pMoveDomains.Count == 1 && pMoveDomains[0] == domain;
	}
	
	/// <summary>
	/// Determines whether this unit has move domain in the specified domains.
	/// </summary>
	/// <returns><c>true</c> if this instance has move domain; otherwise, <c>false</c>.</returns>
	/// <param name="domains">Domains.</param>
	public bool HasMoveDomain(List<DomainType> domains)
	{
		if (ListUtil.isNullOrEmpty(pMoveDomains))
			return false;
		
		for (int i = 0; i < domains.Count; i++)
			if (pMoveDomains.Contains(domains[i]))
				return true;
		
		return false;
	}

	/// <summary>
	/// Determines whether this unit has a given combat domain.
	/// </summary>
	/// <returns><c>true</c> if this instance has attack domain the specified domain; otherwise, <c>false</c>.</returns>
	/// <param name="domain">Domain.</param>
	public bool HasCombatDomain(DomainType domain)
	{
		var limiti = CurrentCombatDomains?.Count ?? 0;
		for (int i = 0; i < limiti; i++)
            if (CurrentCombatDomains[i].domain == domain)
                return true;
		return false;
	}
	
	CombatDomainInfos GetCombatDomainInfo(DomainType domain)
	{
		var limiti = CurrentCombatDomains?.Count ?? 0;
		for (int i = 0; i < limiti; i++)
            if (CurrentCombatDomains[i].domain == domain)
                return CurrentCombatDomains[i];
		return new CombatDomainInfos(DomainType.None, -1, -1, 0, 0, false, false);
	}

	/// <summary>
	/// Return whether this unit as a combat domain to using in many battle context.
	/// </summary>
	/// <param name="domain">Domain.</param>
	bool PHasCombatDomain(DomainType domain)
	{
		var limiti = pCombatDomains?.Count ?? 0;
		for (int i = 0; i < limiti; i++)
            if (pCombatDomains[i].domain == domain)
                return true;
		return false;
	}
	
	bool PHasCombatDomainAltered(DomainType domain)
	{
		var limiti = pCombatDomainsAltered?.Count ?? 0;
		for (int i = 0; i < limiti; i++)
            if (pCombatDomainsAltered[i].domain == domain)
                return true;
		return false;
	}

	/// <summary>
	/// Determines whether this unit has attack domain the specified domain and can fight (canFight parameter).
	/// </summary>
	/// <returns><c>true</c> if this instance has attack domain the specified domain canFight; otherwise, <c>false</c>.</returns>
	/// <param name="domain">Domain.</param>
	/// <param name="canFight">If set to <c>true</c> can fight.</param>
	public bool HasCombatDomain(DomainType domain, bool canFight)
	{
		var limiti = CurrentCombatDomains?.Count ?? 0;
		for (int i = 0; i < limiti; i++)
		{
            if (CurrentCombatDomains[i].domain == domain)
			{
                if(CurrentCombatDomains[i].canFight == canFight)
					return true;
			}
		}
		
		return false;
	}
	
	/// <summary>
	/// Determines whether this unit has single combat domain the specified domainType.
	/// </summary>
	/// <returns><c>true</c> if this instance has single combat domain the specified domainType; otherwise, <c>false</c>.</returns>
	/// <param name="domainType">Domain type.</param>
	public bool HasSingleCombatDomain(DomainType domainType)
	{
		if (CurrentCombatDomains != null && CurrentCombatDomains.Count == 1)
			return CurrentCombatDomains[0].domain == domainType;

		return false;
	}
	
	/// <summary>
	/// Determines whether this unit has at least two combat domains.
	/// </summary>
	/// <returns><c>true</c> if this instance has several combat domains; otherwise, <c>false</c>.</returns>
	public bool HasSeveralCombatDomains()
	{
		var limiti = CurrentCombatDomains?.Count ?? 0;
		int domainNumber = 0;
		for (int i = 0; i < limiti; i++)
		{
            if (CurrentCombatDomains[i].canFight)
				domainNumber++;
			
			if (domainNumber == 2)
				return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Determines whether this unit can fight in the specified domain.
	/// </summary>
	/// <returns><c>true</c> if this instance can fight in domain the specified domain; otherwise, <c>false</c>.</returns>
	/// <param name="domain">Domain.</param>
	public bool CanFightInDomain(DomainType domain)
	{
		var limiti = CurrentCombatDomains?.Count ?? 0;
		for (int i = 0; i < limiti; i++)
		{
            if (CurrentCombatDomains[i].domain == domain)
			{
				if (CurrentCombatDomains[i].canFight)
					return true;
			}
		}
		
		return false;
	}
	
	/// <summary>
	/// Determines whether this unit can fight in specified domains.
	/// </summary>
	/// <returns><c>true</c> if this instance can fight in domain the specified domain; otherwise, <c>false</c>.</returns>
	/// <param name="domains">Domains.</param>
	public bool CanFightInDomain(List<DomainType> domains)
	{
		if (ListUtil.isNullOrEmpty(domains))
			return false;
		
		var limiti = CurrentCombatDomains?.Count ?? 0;
		for (int i = 0; i < limiti; i++)
		{
			if (domains.Contains(CurrentCombatDomains[i].domain))
			{
				if (CurrentCombatDomains[i].canFight)
					return true;
			}
		}
		
		return false;
	}

	/// <summary>
	/// Determines whether this unit can lead in specified attack domain.
	/// </summary>
	/// <returns><c>true</c> if this instance is leader in domain the specified domain; otherwise, <c>false</c>.</returns>
	/// <param name="domain">Domain.</param>
	public bool IsLeaderInDomain(DomainType domain)
	{
		if (!IsLeader)
            return false;
		
		var limiti = CurrentCombatDomains?.Count ?? 0;
		for (int i = 0; i < limiti; i++)
		{
            if (CurrentCombatDomains[i].domain == domain)
			{
                if (CurrentCombatDomains[i].isLeader)
					return true;
			}
		}
		
		return false;
	}
	
	/// <summary>
	/// Determines whether this unit is different attack and defense value in the specified domain.
	/// </summary>
	/// <returns><c>true</c> if this instance is different atk def values in domain the specified domain; otherwise, <c>false</c>.</returns>
	/// <param name="domain">Domain.</param>
	public bool HasDifferentAtkDefValues(DomainType domain)
	{
		var limiti = CurrentCombatDomains?.Count ?? 0;
		for (int i = 0; i < limiti; i++)
		{
            if (CurrentCombatDomains[i].domain == domain)
			{
                return CurrentCombatDomains[i].attackFactor != CurrentCombatDomains[i].defenseFactor;
			}
		}
		
		return false;
	}
	#endregion
	#endregion
	
	#region Thresholds
	/// <summary>
	/// Computes the power index.
	/// </summary>
	/// <returns>The power index.</returns>
	/// <param name="domain">Domain.</param>
	/// <param name="battleRole">Battle role.</param>
	/// <param name="extraCf">Extra cf: ex: flank, attack over river, ...</param>
	/// <param name="extraMorale">Extra morale.</param>
	public int PowerIndex(DomainType domain, BattleRole battleRole, int extraCf = 0, int extraMorale = 0)
	{
		var powerDomain = domain == 0 ? MainMoveDomain : domain;

		int indexPower = CombatFactorAiv(powerDomain, battleRole, extraCf);
		indexPower *= RateOfFire(powerDomain, battleRole);
		indexPower += Morale(true, extraMorale);
		
		if (domain == DomainType.Land && Role == UnitRoleType.Cavalry)
			indexPower += SharedData.unitPowerIndexRoleCBonus;
		
		if (domain == DomainType.Air && Role == UnitRoleType.Fighter)
			indexPower += SharedData.unitPowerIndexRoleFBonus;
		
		if (domain == DomainType.Sea)
			indexPower -= 2 * (TransportCapacity - 1);
		
		if (IsBooster)
			indexPower += SharedData.unitPowerIndexBoosterBonus;
		
		if (IsBunker)
			indexPower += SharedData.unitPowerIndexBoosterBunker;

		return (indexPower < 0 ? 0 : indexPower) * (IsCombat ? StepsCurrent : 5 /*MAXIMIZE_POWER_FOR_NON_COMBAT*/);
	}
	
	/// <summary>
	/// Power ratio between the current unit and the given unit.
	/// </summary>
	/// <returns>The ratio.</returns>
	/// <param name="domain">Where fight.</param>
	/// <param name="battleRole">Battle role.</param>
	/// <param name="unit">Other unit.</param>
	public float PowerRatio(DomainType domain, BattleRole battleRole, Unit unit)
	{
		if (unit == null)
			return 1;
		
		int indexPowerOther = unit.PowerIndex(domain, battleRole);
        int indexPowerThis = PowerIndex(domain, battleRole);
		
		return (float)indexPowerThis / (float)(indexPowerOther == 0 ? 1 : indexPowerOther);
	}
	#endregion
	
	#region Production cost management
	/// <summary>
	/// Gets the Production cost.
	/// </summary>
	/// <value>The Production cost.</value>
	public BasicResources ProductionCost
	{
		get
		{
			if (pModificators == null)
				return pProductionCost;

			var pc = new BasicResources(pProductionCost);
			var incPC = (float)pProductionCost.gold;
			
			for (int i = 0; i < pModificators.count; i++)
			{
				var m = pModificators[i];
				switch (m.effect)
				{
					case ModificatorEffectType.UnitProdCostSet:
						incPC = m.valueAsFloat();
						break;
					case ModificatorEffectType.UnitProdCostAdd:
						incPC += m.valueAsFloat();
						break;
					case ModificatorEffectType.UnitProdCostAddPercent:
						incPC += (m.valueAsFloat() / 100) * incPC;
						break;
				}
			}
			
			pc.gold = Math.Max(0, (int)incPC);
			return pc;
		}
	}
	#endregion
	
	#region Transport
    /// <summary>
    /// Gets the free transport capacity of the current unit.
    /// </summary>
    /// <param name="ignored">An array of units to ignore (ex: to plan the operation of unloading).</param>
    /// <returns>Free space</returns>
	public int FreeTransportCapacity(UnitStack ignored)
	{
		return TransportCapacity - ScheduledTransportedCost(ignored);
	}
	
	/// <summary>
	/// Gets or sets the last transport.
	/// </summary>
	/// <value>The last transport.</value>
	public Unit LastTransporter
	{
		get
		{
			if (LastHost == null)
				return null;
			
			if (LastHost is Unit)
				return (Unit)LastHost;
			
			return null;
		}
		
		set
		{
			LastHost = value;
		}
	}
	
	/// <summary>
	/// Gets the transported units.
	/// </summary>
	/// <value>The transported units.</value>
	public UnitStack TransportedUnits { get; private set; }
	
	/// <summary>
	/// Gets the transported unit at index.
	/// </summary>
	/// <returns>The transported unit.</returns>
	/// <param name="index">Index.</param>
	public Unit TransportedUnitAt(int index)
	{
		if (TransportedUnits != null)
			return TransportedUnits[index];
		
		return null;
	}
	
	/// <summary>
	/// Checks if a unit can be added to this unit then adds it.
	/// </summary>
	/// <param name="uc">The unit container</param>
	/// <param name="unit">Unit.</param>
	public bool AddTransportedUnit(UnitController uc, Unit unit)
	{
		if (unit == null)
			return false;
		
		if (TransportedUnits == null)
			TransportedUnits = new UnitStack();
		else if (TransportedUnits.contains(unit, false))
			return false;
		
        if (CanTransport(unit))
		{
			unit.LastHost = this;
			unit.InsideTransport = true;
			uc.SetUnitStatus(unit, UnitStatusType.On_Map);
			
			TransportedUnits.addUnit(unit);
			return true;
		}
		
		return false;
	}

	public void AddScheduledLoad(UnitStack load)
	{
		if (Util.isNullOrEmpty(load))
			return;

		if (scheduledLoad == null)
			scheduledLoad = new UnitStack();
		
		scheduledLoad.AddStack(load);
	}
	
	public void ClearScheduledLoad()
	{
		scheduledLoad = null;
	}

	/// <summary>
	/// Adds the transported unit.
	/// </summary>
	/// <param name="uc">Uc.</param>
	/// <param name="units">Units.</param>
	public UnitStack AddTransportedUnit(UnitController uc, UnitStack units)
	{
		var overs = new UnitStack();

        int count = units.count;
        for (int i = 0; i < count; i++)
		{
			if (!AddTransportedUnit(uc, units[i]))
                overs.addUnit(units[i]);
		}
		
		return overs;
	}
	
	/// <summary>
	/// Removes the transported unit.
	/// </summary>
	/// <param name="unit">Unit.</param>
	public void RemoveTransportedUnit(Unit unit)
	{
		if (TransportedUnits == null || unit == null)
			return;

		TransportedUnits.remove(unit);
		unit.InsideTransport = false;
		if (TransportedUnits.count == 0)
			TransportedUnits = null;
	}
	
	void UnloadTransportedUnits()
	{
		if (Util.isNullOrEmpty(TransportedUnits))
			return;

		for (int i = TransportedCount - 1; i >= 0; i--)
			RemoveTransportedUnit(TransportedUnits[i]);
	}
	
	/// <summary>
	/// Gets the transported count.
	/// </summary>
	/// <value>The transported count.</value>
	public int TransportedCount
	{
		get
		{
			if (TransportedUnits != null)
				return TransportedUnits.count;
			
			return 0;
		}
	}

	/// <summary>
	/// Gets the number of loaded units of the given domain
	/// </summary>
	/// <returns>Count.</returns>
	/// <param name="domain">Domain.</param>
	public int CountAllUnits(DomainType domain)
	{
		if (TransportedUnits != null)
			return TransportedUnits.CountAllUnits(domain);

		return 0;
	}
	
	/// <summary>
	/// Gets the actual transported cost.
	/// </summary>
	/// <value>The real transported cost.</value>
	public int ActualTransportedCost
	{
		get
		{
			int cost = 0;
			
            int count = TransportedUnits == null ? 0 : TransportedUnits.count;
			for (int i = 0; i < count; i++)
				cost += TransportedUnits[i].TransportCost;
			
			return cost;
		}
	}
	
	/// <summary>
	/// Gets the transported cost. (with steps / displayable)
	/// </summary>
	/// <value>The transported cost.</value>
	int ScheduledTransportedCost(UnitStack ignored)
	{
		int cost = ActualTransportedCost;
		
		if (scheduledLoad != null)
		{
			var withoutIgnored = scheduledLoad.without(ignored);
			cost += withoutIgnored.transportCost; // += is accurate instead of = : should take into account double transport mode
		}
		
		return cost;
	}
	
	/// <summary>
	/// Gets a value indicating whether this instance is transport.
	/// </summary>
	/// <value><c>true</c> if this instance is transport; otherwise, <c>false</c>.</value>
	public bool IsTransport
	{
		get
		{
			return !ListUtil.isNullOrEmpty(pTransportableDomains);
		}
	}
	
	/// <summary>
	/// Determines whether this unit will become an excess load unit with the given unit added to it.
	/// </summary>
	/// <returns><c>true</c> if this unit will be an excess load unit; otherwise, <c>false</c>.</returns>
	/// <param name="unit">Unit.</param>
	bool WillBeTransportExcessLoad(Unit unit)
	{
		return ScheduledTransportedCost(new UnitStack(unit)) + unit.TransportCost > TransportCapacity;
	}
	
	/// <summary>
	/// Determines whether this unit will become an excess load unit with the given unit array added to him.
	/// </summary>
	/// <returns><c>true</c> if this unit will be an excess load unit; otherwise, <c>false</c>.</returns>
	/// <param name="stack">Stack.</param>
	bool WillBeTransportExcessLoad(UnitStack stack)
	{
		return ScheduledTransportedCost(stack) + stack.transportCost > TransportCapacity;
	}

	/// <summary>
	/// Determines whether this instance is transport the specified domain as a transport domain.
	/// </summary>
	/// <returns><c>true</c> if this instance is transport the specified domain; otherwise, <c>false</c>.</returns>
	/// <param name="domain">Domain.</param>
	bool CanTransport(DomainType domain)
	{
		return pTransportableDomains?.Contains(domain) ?? false;
	}
	
	/// <summary>
	/// Determines whether this instance can load the given unit in terms of domains as well as free space.
	/// </summary>
	/// <returns><c>true</c> if this instance can transport the specified unit; otherwise, <c>false</c>.</returns>
	/// <param name="unit">Unit.</param>
	public bool CanTransport(Unit unit)
	{
		if (unit == null || id == unit.id)
			return false;
		
		if (!CanTransport(unit.pMoveDomains))
			return false;

		if (IsUntransportable(unit))
			return false;
		
		if (!unit.CanBeTransportedBy(this))
			return false;
		
		if (WillBeTransportExcessLoad(unit))
			return false;
		
		// Already loaded
		if (TransportedUnits != null && TransportedUnits.contains(unit, false))
			return false;
		
		return true;
	}
	
	/// <summary>
	/// Determines whether this instance can load the given unit array in terms of domains as well as free space.
	/// </summary>
	/// <returns><c>true</c> if this instance can transport the specified units; otherwise, <c>false</c>.</returns>
	/// <param name="stack">Stack.</param>
	public bool CanTransport(UnitStack stack)
	{
		if (stack == null)
			return false;
		
		int limiti = stack.count;
		
		if (WillBeTransportExcessLoad(stack))
			return false;

		for (int i = 0; i < limiti; i++)
			if (!CanTransport(stack[i]))
				return false;
		
		return true;
	}
	
	/// <summary>
	/// Determines whether this instance transport the specified domain.
	/// </summary>
	/// <returns><c>true</c> if this instance is transport the specified domain; otherwise, <c>false</c>.</returns>
	/// <param name="domain">Domain.</param>
	bool CanTransport(List<DomainType> domain)
	{
		if (domain == null)
			return false;
		
		for (int i = domain.Count, j = 0; j < i; j++)
		{
            if (CanTransport(domain[j]))
				return true;
		}
		
		return false;
	}

	/// <summary>
	/// Determines whether this instance is loadable into the specified domain as a transport' load domains.
	/// </summary>
	/// <returns><c>true</c> if this instance is loadable into the specified domain; otherwise, <c>false</c>.</returns>
	/// <param name="domain">Domain.</param>
	bool CanBeTransportedBy(DomainType domain)
	{
        return pTransportableInDomains?.Contains(domain) ?? false;
	}
	
	/// <summary>
	/// Determines whether this unit can be loaded inside the given unit.
	/// </summary>
	/// <returns><c>true</c> if this unit can be transported by the specified unit; otherwise, <c>false</c>.</returns>
	/// <param name="unit">Unit.</param>
	bool CanBeTransportedBy(Unit unit)
	{
		return CanBeTransportedBy(unit.pMoveDomains) && TransportedCount == 0;
	}
	
	/// <summary>
	/// Determines whether this instance is loadable into the specified domain. See <see cref="CanBeTransportedBy(DomainType)"/>
	/// </summary>
	/// <returns><c>true</c> if this instance is loadable into the specified domain; otherwise, <c>false</c>.</returns>
	/// <param name="domain">Domain.</param>
	bool CanBeTransportedBy(List<DomainType> domain)
	{
		if (domain == null)
			return false;
		
		for (int i = domain.Count, j = 0; j < i; j++)
		{
            if (CanBeTransportedBy(domain[j]))
				return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Determines whether this instance is untransportable for the given unit.
	/// </summary>
	/// <returns><c>true</c> if this instance is untransportable for the specified unit; otherwise, <c>false</c>.</returns>
	/// <param name="unit">Unit.</param>
	bool IsUntransportable(Unit unit)
	{
		if (pUntransportableUnits == null)
			return false;
		
		return pUntransportableUnits.contains(unit, false);
	}

	/// <summary>
	/// Adds the untransportable unit.
	/// </summary>
	/// <param name="unit">Unit.</param>
	public void AddUntransportableUnit(Unit unit)
	{
		if (unit == null)
			return;
		
		if (pUntransportableUnits == null)
			pUntransportableUnits = new UnitStack();
		else if (pUntransportableUnits.contains(unit, false))
			return;
		
		pUntransportableUnits.addUnit(unit);
	}
	
	/// <summary>
	/// Removes the untransportable unit.
	/// </summary>
	/// <returns><c>true</c>, if untransportable unit was removed, <c>false</c> otherwise.</returns>
	/// <param name="unit">Unit.</param>
	public bool RemoveUntransportableUnit(Unit unit)
	{
		if (pUntransportableUnits == null)
			return false;
		
		return pUntransportableUnits.remove(unit);
	}

	/// <summary>
	/// Adds the transportable domain.
	/// </summary>
	/// <param name="type">Type.</param>
	void AddTransportableDomain(DomainType type)
	{
		if (type == DomainType.None)
			return;
		if (pTransportableDomains == null)
			pTransportableDomains = new List<DomainType>();
		else if (pTransportableDomains.Contains(type))
			return;
		
		pTransportableDomains.Add(type);
	}
	
	/// <summary>
	/// Removes the type of the transportable domain.
	/// </summary>
	/// <param name="type">Type.</param>
	public void RemoveTransportableDomain(DomainType type)
	{
		if (pTransportableDomains == null)
			return;
		
		pTransportableDomains.Remove(type);
	}

    /// <summary>
    /// Gets the domains transportable by this unit.
    /// </summary>
    public List<DomainType> TransportableDomains
    {
        get
        {
            return pTransportableDomains;
        }
    }
	#endregion
	
	#region Hosting functions
	/// <summary>
	/// Gets the last host of this unit.
	/// </summary>
	/// <value>The last host.</value>
	public RegionAnchorType LastHostType
	{
		get
		{
			if (LastHost == null)
				return RegionAnchorType.Undefined;
			
			if (LastHost is Unit)
				return RegionAnchorType.UnitsStack;
			
			if (LastHost is Structure)
				return RegionAnchorType.Structure;
			
			return RegionAnchorType.Undefined;
		}
	}
	
	/// <summary>
	/// Adds the transportable type.
	/// </summary>
	/// <param name="type">Type.</param>
	void AddTransportableInDomain(DomainType type)
	{
		if (type == DomainType.None)
			return;
		if (pTransportableInDomains == null)
			pTransportableInDomains = new List<DomainType>();
		else if (pTransportableInDomains.Contains(type))
			return;
		
		pTransportableInDomains.Add(type);
	}
	
	/// <summary>
	/// Removes the transport in type.
	/// </summary>
	/// <param name="type">Type.</param>
	public void RemoveTransportableInDomain(DomainType type)
	{
		if (pTransportableInDomains == null)
			return;
		
		pTransportableInDomains.Remove(type);
	}

	/// <summary>
	/// Gets the domains that can transport this unit.
	/// </summary>
	public List<DomainType> TransportableInDomains
	{
		get
		{
			return pTransportableInDomains;
		}
	}
	#endregion

	#region Move functions
	/// <summary>
	/// Adds the move domain.
	/// </summary>
	/// <param name="type">Type.</param>
	/// <param name="setMain">If set to <c>true</c> set main.</param>
	public void AddMoveDomain(DomainType type, bool setMain = false)
	{
		if (type == DomainType.None)
			return;
		if (pMoveDomains == null)
			pMoveDomains = new List<DomainType>();
		else if (pMoveDomains.Contains(type))
			return;
		
		pMoveDomains.Add(type);
		if (setMain) MainMoveDomain = type;
	}
	
	/// <summary>
	/// Removes the type of the move domain.
	/// </summary>
	/// <param name="type">Type.</param>
	public void RemoveMoveDomain(DomainType type)
	{
		if (pMoveDomains == null)
			return;
		
		pMoveDomains.Remove(type);
	}
	
	/// <summary>
	/// Gets the move domains.
	/// </summary>
	/// <returns>The move domains.</returns>
	public List<DomainType> MoveDomains()
	{
		return pMoveDomains;
	}
	#endregion

	#region Modificators
	/// <summary>
	/// Adds a modificator to this unit.
	/// </summary>
	/// <param name="modificator">Modificator.</param>
	public void AddModifier(Modificator modificator)
	{
		if (!AcceptModifier(modificator))
			return;

		if (pModificators == null)
			pModificators = new ModificatorList();

		pModificators.Add(modificator);
	}

	/// <summary>
	/// Adds the given modificators to this unit.
	/// </summary>
	/// <param name="modList">Modificators.</param>
	public void AddModifiers(ModificatorList modList)
	{
		if (Util.isNullOrEmpty(modList))
			return;

		for (int i = 0, limiti = modList.count; i < limiti; i++)
			AddModifier(modList[i]);
	}

	/// <summary>
	/// Determines whether the given modificator can be applied to this unit (a booster does not boost itself).
	/// </summary>
	bool AcceptModifier(Modificator mod)
	{
		if (ReferenceEquals(mod.originObject, this))
		{
			var effect = mod.effect;
			return effect != ModificatorEffectType.BoosterCFModifier && effect != ModificatorEffectType.BoosterMoraleModifier;
		}

		return true;
	}

	/// <summary>
	/// Removes the given modificator.
	/// </summary>
	public void RemoveModifier(Modificator modificator, bool force = false)
	{
		pModificators?.remove(modificator, force);
	}

	/// <summary>
	/// Removes all removable modificators (or all of them if forced).
	/// </summary>
	public void RemoveAllModifiers(bool force = false)
	{
		pModificators?.removeAll(m => m.removable | force);
	}

	/// <summary>
	/// Removes the given modificators.
	/// </summary>
	public void RemoveModifiers(ModificatorList modificatorList, bool force = false)
	{
		if (pModificators == null || modificatorList == null)
			return;

		for (int i = 0, limiti = modificatorList.count; i < limiti; i++)
			RemoveModifier(modificatorList[i], force);
	}

	/// <summary>
	/// Removes the modificators with the given effect.
	/// </summary>
	public void RemoveModifiers(ModificatorEffectType effectType, bool force = false)
	{
		pModificators?.remove(effectType, force);
	}

	/// <summary>
	/// Removes the modificators with the given duration.
	/// </summary>
	public void RemoveModifiers(ModificatorDurationType durationType, bool force = false)
	{
		pModificators?.remove(durationType, force);
	}

	/// <summary>
	/// Removes the modificators coming from the given origin.
	/// </summary>
	public void RemoveModifiers(CoreModel origin, bool force = false)
	{
		if (pModificators != null && origin != null)
			pModificators.remove(origin, force);
	}

	/// <summary>
	/// Removes the modificators bound to the given phase.
	/// </summary>
	public void RemoveModifiers(GamePhaseType phase, bool force = false)
	{
		if (pModificators != null)
			pModificators.remove(phase, force);
	}

	/// <summary>
	/// Gets the modificators with the given effect.
	/// </summary>
	public ModificatorList ModificatorsWithEffect(ModificatorEffectType effect)
	{
		if (pModificators == null)
			return new ModificatorList();

		return pModificators.withEffect(effect);
	}

	/// <summary>
	/// Gets a copy of the modificators of this unit.
	/// </summary>
	public ModificatorList GetModifiers()
	{
		if (pModificators == null)
			return new ModificatorList();

		return new ModificatorList(pModificators);
	}

	/// <summary>
	/// Gets the number of modificators.
	/// </summary>
	public int ModificatorCount
	{
		get { return pModificators?.count ?? 0; }
	}

	/// <summary>
	/// Gets the modificators of this unit.
	/// </summary>
	public ModificatorList ModificatorList
	{
		get { return pModificators; }
	}

	/// <summary>
	/// Clears the modificators, keeping the destruction flag and production cost ones.
	/// </summary>
	void ResetModificators()
	{
		var kept = GetModifiers().withEffect(ModificatorEffectType.UnitDestroyedOnce);
		kept.add(GetModifiers().withEffect(ModificatorEffectType.UnitProdCostSet));
		kept.add(GetModifiers().withEffect(ModificatorEffectType.UnitProdCostAdd));
		kept.add(GetModifiers().withEffect(ModificatorEffectType.UnitProdCostAddPercent));

		if (pModificators != null)
		{
			pModificators.clear(true);
			if (!Util.isNullOrEmpty(kept))
				pModificators.add(kept);
		}
	}

	/// <summary>
	/// Gets a value indicating whether this unit has already been destroyed once.
	/// </summary>
	public bool DestroyedOnce
	{
		get { return Util.isNotEmpty(GetModifiers().withEffect(ModificatorEffectType.UnitDestroyedOnce)); }
	}

	/// <summary>
	/// Removes the combat factor modificators that don't apply to air combat.
	/// </summary>
	public void RemoveNotAirCfModifiers()
	{
		RemoveModifiers(ModificatorEffectType.AssaultAttackCFModifier);
		RemoveModifiers(ModificatorEffectType.AssaultDefenseCFModifier);
		RemoveModifiers(ModificatorEffectType.TacticalCFModifier);
		RemoveModifiers(ModificatorEffectType.LeaderMoraleCFModifier);
		RemoveModifiers(ModificatorEffectType.CavalryCFModifier);
		RemoveModifiers(ModificatorEffectType.MissileCFModifier);
		RemoveModifiers(ModificatorEffectType.TerrainCFModifier);
		RemoveModifiers(ModificatorEffectType.ConnectionCFModifier);
	}
	#endregion
	
	#region Dump and test functions
	/// <summary>
	/// Logs the unit.
	/// </summary>
	/// <returns>The unit.</returns>
	public string LOG()
	{
		var info = new StringBuilder();
		
		info.AppendFormat("\nID ................................ {0}", id.ToString());
		info.AppendFormat("\nShortName ......................... {0}", ShortName);
		info.AppendFormat("\nDescription ....................... {0}", Description);
		info.AppendFormat("\nDamage Per Hit .................... {0}", DamagePerHit);
		info.AppendFormat("\nInfinite Mvt ...................... {0}", InfiniteMovement);
		info.AppendFormat("\nCan Accompany Breakthrough ........ {0}", pCanAccompanyBreakthrough);
		info.AppendFormat("\nCan Pursue ........................ {0}", CanPursue);
		info.AppendFormat("\nCan Be Bought ..................... {0}", CanBeBought);
		info.AppendFormat("\nCan Be Dropped .................... {0}", CanBeDropped);
		info.AppendFormat("\nCan Breakthrough .................. {0}", pCanBreakthrough);
		info.AppendFormat("\nCan Fly ........................... {0}", CanFly);
		info.AppendFormat("\nIsImmobile ........................ {0}", IsImmobile);
		info.AppendFormat("\nCan Panic ......................... {0}", BattleRules.canPanic(this));
		info.AppendFormat("\nCategory .......................... {0}", Category.ToString());
		
		info.AppendFormat("\nCombat Factor Air (Atk).............{0} / {1}", CombatFactor(DomainType.Air, BattleRole.Attacker), CombatFactor(DomainType.Air, BattleRole.Attacker, false, 0));
		info.AppendFormat("\nCombat Factor Land (Atk)............{0} / {1}", CombatFactor(DomainType.Land, BattleRole.Attacker), CombatFactor(DomainType.Land, BattleRole.Attacker, false, 0));
		info.AppendFormat("\nCombat Factor Sea (Atk).............{0} / {1}", CombatFactor(DomainType.Sea, BattleRole.Attacker), CombatFactor(DomainType.Sea, BattleRole.Attacker, false, 0));
		info.AppendFormat("\nCombat Factor Space (Atk)...........{0} / {1}", CombatFactor(DomainType.Space, BattleRole.Attacker), CombatFactor(DomainType.Space, BattleRole.Attacker, false, 0));
		info.AppendFormat("\nCombat Factor Air (Def).............{0} / {1}", CombatFactor(DomainType.Air, BattleRole.Defender), CombatFactor(DomainType.Air, BattleRole.Defender, false, 0));
		info.AppendFormat("\nCombat Factor Land (Def)............{0} / {1}", CombatFactor(DomainType.Land, BattleRole.Defender), CombatFactor(DomainType.Land, BattleRole.Defender, false, 0));
		info.AppendFormat("\nCombat Factor Sea (Def).............{0} / {1}", CombatFactor(DomainType.Sea, BattleRole.Defender), CombatFactor(DomainType.Sea, BattleRole.Defender, false, 0));
		info.AppendFormat("\nCombat Factor Space (Def)...........{0} / {1}", CombatFactor(DomainType.Space, BattleRole.Defender), CombatFactor(DomainType.Space, BattleRole.Defender, false, 0));
		info.AppendFormat("\nCombat Fight Air .................. {0}", CanFightInDomain(DomainType.Air));
		info.AppendFormat("\nCombat Fight Land ................. {0}", CanFightInDomain(DomainType.Land));
		info.AppendFormat("\nCombat Fight Sea .................. {0}", CanFightInDomain(DomainType.Sea));
		info.AppendFormat("\nCombat Fight Space ................ {0}", CanFightInDomain(DomainType.Space));
		info.AppendFormat("\nConvert Into ...................... {0}", ConvertInto == null ? "Nothing" : ConvertInto.name);
		info.AppendFormat("\nDestroy After Attack .............. {0}", DestroyAfterAttack);
		info.AppendFormat("\nHas Attack Domain Air ............. {0}", HasCombatDomain(DomainType.Air));
		info.AppendFormat("\nHas Attack Domain Land ............ {0}", HasCombatDomain(DomainType.Land));
		info.AppendFormat("\nHas Attack Domain Sea ............. {0}", HasCombatDomain(DomainType.Sea));
		info.AppendFormat("\nHas Attack Domain Space ........... {0}", HasCombatDomain(DomainType.Space));
		info.AppendFormat("\nHas Camouflage .................... {0}", HasCamouflage);
		info.AppendFormat("\nHas Moved ......................... {0}", HasMoved);
		info.AppendFormat("\nHas Move Domain Air ............... {0}", HasMoveDomain(DomainType.Air));
		info.AppendFormat("\nHas Move Domain Land .............. {0}", HasMoveDomain(DomainType.Land));
		info.AppendFormat("\nHas Move Domain Sea ............... {0}", HasMoveDomain(DomainType.Sea));
		info.AppendFormat("\nHas Move Domain Space ............. {0}", HasMoveDomain(DomainType.Space));
		info.AppendFormat("\nHidden ............................ {0}", Hidden);
		info.AppendFormat("\nInside Structure .................. {0}", InsideStructure);
		info.AppendFormat("\nInside Transport .................. {0}", InsideTransport);
		info.AppendFormat("\nIs Air Interceptor ................ {0}", IsAirInterceptor);
		info.AppendFormat("\nIs Amphibious ..................... {0}", IsAmphibious);
		info.AppendFormat("\nIs AntiAircraft ................... {0}", IsAntiAircraft);
		info.AppendFormat("\nIs Aircraft Carrier................ {0}", IsAircraftCarrier);
		info.AppendFormat("\nIs Bunker ......................... {0}", IsBunker);
		info.AppendFormat("\nIs Immobile ....................... {0}", IsImmobile);
		info.AppendFormat("\nIs Dead ........................... {0}", IsDead);
		info.AppendFormat("\nIs Decoy .......................... {0}", IsDecoy);
		info.AppendFormat("\nIs Electronic Warfare ............. {0}", IsElectronicWarfare);
		info.AppendFormat("\nIs Elite .......................... {0}", pIsElite);
		info.AppendFormat("\nIs Entrenched ..................... {0}", IsEntrenched());
		info.AppendFormat("\nIs Guard .......................... {0}", IsGuard);
		info.AppendFormat("\nIs Garrison ....................... {0}", IsGarrison);
		info.AppendFormat("\nIs Heavy .......................... {0}", IsHeavy);
		info.AppendFormat("\nIs Anti-Heavy ..................... {0}", IsAntiHeavy);
		info.AppendFormat("\nIs Anti-Cavalry ................... {0}", IsAntiCavalry);
		info.AppendFormat("\nIs Helicopter ..................... {0}", IsHelicopter);
		info.AppendFormat("\nIs In Panic ....................... {0}", IsInPanic);
		info.AppendFormat("\nIs In Production .................. {0}", IsInProduction);
		info.AppendFormat("\nIs Leader ......................... {0}", IsLeader);
		info.AppendFormat("\nIs Leader In Attack Domain Air .... {0}", IsLeaderInDomain(DomainType.Air));
		info.AppendFormat("\nIs Leader In Attack Domain Land ... {0}", IsLeaderInDomain(DomainType.Land));
		info.AppendFormat("\nIs Leader In Attack Domain Sea .... {0}", IsLeaderInDomain(DomainType.Sea));
		info.AppendFormat("\nIs Leader In Attack Domain Space .. {0}", IsLeaderInDomain(DomainType.Space));
		info.AppendFormat("\nIs Missile ........................ {0}", IsMissile);
		info.AppendFormat("\nIs Naval Interceptor .............. {0}", IsNavalInterceptor);
		info.AppendFormat("\nIs Stealth ........................ {0}", IsStealth);
		info.AppendFormat("\nCannot be intercepted ............. {0}", CannotBeIntercepted);
		info.AppendFormat("\nIs Supplied ....................... {0}", IsSupplied());
		info.AppendFormat("\nIs Supply ......................... {0}", IsSupply);
		info.AppendFormat("\nIs Supply Dependant ............... {0}", IsSupplyDependant);
		info.AppendFormat("\nIs Transport ...................... {0}", IsTransport);
		info.AppendFormat("\nIs Transported .................... {0}", InsideTransport);
		info.AppendFormat("\nKeep Camouflage On Attack ......... {0}", KeepCamouflageOnAttack);
		info.AppendFormat("\nLeader Hierarchy .................. {0}", LeaderHierarchy.ToString());
		info.AppendFormat("\nLeader Rank ....................... {0}", LeaderRank.ToString());
		info.AppendFormat("\nLoaded Count ...................... {0}", TransportedCount);
		info.AppendFormat("\nMain Move Domain .................. {0}", MainMoveDomain);
		info.AppendFormat("\nMaintenance Cost Reduction ........ {0}", MaintenanceCostReduction);
		info.AppendFormat("\nMoral Factor ...................... {0} / {1}", Morale(), Morale(false));
		info.AppendFormat("\nMove Points Left .................. {0} / {1}", MovePointsLeft, BaseMoveRange);
		info.AppendFormat("\nNation ............................ {0}", Nation == null ? "No Nation" : Nation.name);
		info.AppendFormat("\nPool Status ....................... {0}", PoolStatus.ToString());
		info.AppendFormat("\nPosition .......................... {0}", position);
		info.AppendFormat("\nProduction Cost Income............. {0}", pProductionCost.gold);
		info.AppendFormat("\nProduction Cost VP ................ {0}", pProductionCost.victoryPoints);
		info.AppendFormat("\nProduce Everywhere ................ {0}", ProduceEverywhere);
		info.AppendFormat("\nRole .............................. {0}", Role.ToString());
		info.AppendFormat("\nSearch Bonus ...................... {0}", SearchBonus);
		info.AppendFormat("\nShots Fired ....................... {0}", shotsFired);
		info.AppendFormat("\nStamp ............................. {0}", stamp);
		info.AppendFormat("\nStep Current ...................... {0}", StepsCurrent);
		info.AppendFormat("\nStep Max .......................... {0}", StepsMax);
		info.AppendFormat("\nSuccess Attack Is Lost ............ {0}", SuccessAttackIsLoss);
		info.AppendFormat("\nSuccess Attack Is Panic ........... {0}", SuccessAttackIsPanic);
		info.AppendFormat("\nTransport Capacity ................ {0}", TransportCapacity);
		info.AppendFormat("\nTransport Cost .................... {0}", TransportCost);
		info.AppendFormat("\nTransported Cost .................. {0}", ActualTransportedCost);
		info.AppendFormat("\nHosted By ......................... {0}", LastHost == null ? "None" : LastHost.name);
		info.AppendFormat("\nUnit Guard Elite Icon ............. {0}", unitGuardEliteIcon);
		info.AppendFormat("\nUnit Info Icon .................... {0}", UnitInfoIcon);
		info.AppendFormat("\nUnit Suicide Icon ................. {0}", UnitSuicideIcon);
		info.AppendFormat("\nWeakened .......................... {0}", IsWeakened);
		info.AppendFormat("\nAltered ........................... {0}", IsAltered);
		
		return info.ToString();
	}

	public override Dictionary<string, object> toDictionary()
	{
		var ret = base.toDictionary();
		int orig = ret.Count;

		if (Nation != null && Nation.hasValidID())
			ret["nationId"] = Nation.id.ToString();

		if (LastHost != null && LastHost.hasValidID())
			ret["TransporterId"] = LastHost.id.ToString();

		if (pModificators != null && pModificators.count > 0)
			ret["bonus"] = pModificators.toDictionary();
		
		if (!Util.isNullOrEmpty(LastMovementPath))
		{
			var gl = new List<Guid>();
            for (int i = 0; i < LastMovementPath.Count; i++)
            {
                if (LastMovementPath[i] != null)
                    gl.Add(LastMovementPath[i].id);
            }
			ret["lastMovementPath"] = gl;
		}
		
		if (LastDamageInfo.unitId == id)
			ret["lastDamage"] = LastDamageInfo.toDictionary();
		
		if(LastDeathInfo.unitId == id)
			ret["lastDeath"] = LastDeathInfo.toDictionary();
		
		if (Util.isNotEmpty(TransportedUnits))
			ret["unitLoadedUnits"] = TransportedUnits.toGuid();

		ret["shotsFired"] = shotsFired;
		ret["stepsCurrent"] = StepsCurrent;
		ret["inPanic"] = IsInPanic;
		ret["isDead"] = IsDead;
		ret["insideStructure"] = InsideStructure;
		ret["insideTransport"] = InsideTransport;
		ret["poolStatus"] = PoolStatus;
		ret["trenchLevel"] = EntrenchedLevel();
		ret["bombing"] = IsBombing;
		ret["lastHits"] = LastBattleHitCounter;
		
		if (ret.Count != orig)
			return ret;

		return null;
	}
	
	public override bool fromDictionary(Dictionary<string, object> parser, bool fromSave)
	{
		if (parser == null)
			return false;

		base.fromDictionary(parser, fromSave);
		
		// If from save, the unit is restored to its saved state, not factory
		if (!fromSave)
		{
			HasCamouflage = ParserUtil.GetBoolean(parser, "hasCamouflage", HasCamouflage);
			SearchBonus = ParserUtil.GetBoolean(parser, "searchBonus", SearchBonus);
			Hidden = ParserUtil.GetBoolean(parser, "isHidden", Hidden);
			SiegeBonus = ParserUtil.GetBoolean(parser, "siegeBonus", SiegeBonus);
			ReplacementValueForSteps = ParserUtil.GetInt32(parser, "replacementValueForSteps", ReplacementValueForSteps);
			if (ReplacementValueForSteps <= 0)
				ReplacementValueForSteps = 1;
			StepValueForReplacements = ParserUtil.GetInt32(parser, "stepValueForReplacements", StepValueForReplacements);
		}
		else
		{
			SearchBonus = false;
			Hidden = false;
			SiegeBonus = false;
		}
		
		#region Init the unit directly from JSON file (without save management)
		LastBattleHitCounter = ParserUtil.GetInt32(parser, "lastHits", LastBattleHitCounter);
		Nation = new Nation(ParserUtil.GetGuid(parser, "nationId"));

		if (parser.ContainsKey("convertInto"))
			ConvertInto = new Unit(ParserUtil.GetGuid(parser, "convertInto"));

		if (parser.ContainsKey("TransporterId"))
			LastHost = new CoreModel(ParserUtil.GetGuid(parser, "TransporterId"));

		ShortName = ParserUtil.GetString(parser, "shortName", ShortName);
		Description = ParserUtil.GetString(parser, "description", Description);
		SpecialBattleIconTooltip = ParserUtil.GetString(parser, "specialBattleIconTooltip", SpecialBattleIconTooltip);
		stamp = ParserUtil.GetPath(parser, "stamp", stamp);
		StampWhole = ParserUtil.GetPath(parser, "stampWhole", StampWhole);
		UnitRoleIcon = ParserUtil.GetPath(parser, "unitRoleIcon", UnitRoleIcon);
		UnitSuicideIcon = ParserUtil.GetPath(parser, "unitSuicideIcon", UnitSuicideIcon);
		UnitInfoIcon = ParserUtil.GetPath(parser, "unitInfoIcon", UnitInfoIcon);
		UnitNatoIcon = ParserUtil.GetPath(parser, "unitNATOIcon", UnitNatoIcon);
		SpecialBattleIcon = ParserUtil.GetPath(parser, "specialBattleIcon", SpecialBattleIcon);
		
		pMoralFactor = ParserUtil.GetInt32(parser, "moraleFactor", pMoralFactor);
		pMoralFactorAltered = ParserUtil.GetInt32(parser, "moralFactorAltered", pMoralFactorAltered);
		pMoveRange = ParserUtil.GetDouble(parser, "movementFactor", pMoveRange);
		pMoveRangeAltered = ParserUtil.GetDouble(parser, "movementFactorAltered", pMoveRangeAltered);
		
		StepsMax = ParserUtil.GetInt32(parser, "steps", StepsMax);
		StepsCurrent = ParserUtil.GetInt32(parser, "stepsCurrent", StepsCurrent);
		shotsFired = ParserUtil.GetInt32(parser, "shotsFired", shotsFired);
		
		DamagePerHit = ParserUtil.GetInt32(parser, "damagePerHit", DamagePerHit);
		TransportCapacity = ParserUtil.GetInt32(parser, "transportCapacity", TransportCapacity);
		TransportCost = ParserUtil.GetInt32(parser, "transportCost", TransportCost);
		MaintenanceCostReduction = ParserUtil.GetInt32(parser, "maintenanceCostReduction", MaintenanceCostReduction);
		OnKilledVpLoss = ParserUtil.GetInt32(parser, "onKillSideVPLoss", OnKilledVpLoss);
		OnKilledGoldLoss = ParserUtil.GetInt32(parser, "onKillSideGoldLoss", OnKilledGoldLoss);
		OnSurvivalVpGain = ParserUtil.GetInt32(parser, "onSurvivalVPGain", OnSurvivalVpGain);
		ForageConsumption = ParserUtil.GetInt32(parser, "forageConsumption", ForageConsumption);
		pBaseStackingValue = ParserUtil.GetInt32(parser, "stackingValue", pBaseStackingValue);
		eliteTrials = ParserUtil.GetInt32(parser, "shots", eliteTrials);
		
		AffectBattleMorale = ParserUtil.GetBoolean(parser, "affectBattleMorale", AffectBattleMorale);
		IsBombing = ParserUtil.GetBoolean(parser, "bombing", IsBombing);
		IsElectronicWarfare = ParserUtil.GetBoolean(parser, "isElectronicWarfare", IsElectronicWarfare);
		IsHelicopter = ParserUtil.GetBoolean(parser, "isHelicopter", IsHelicopter);
		pIsElite = ParserUtil.GetBoolean(parser, "isElite", pIsElite);
		IsGarrison = ParserUtil.GetBoolean(parser, "isGarrison", IsGarrison);
		IsGuard = ParserUtil.GetBoolean(parser, "isGuard", IsGuard);
		IsHeavy = ParserUtil.GetBoolean(parser, "isHeavy", IsHeavy);
		IsAntiHeavy = ParserUtil.GetBoolean(parser, "isAntiHeavy", IsAntiHeavy);
		IsAntiCavalry = ParserUtil.GetBoolean(parser, "isAntiCavalry", IsAntiCavalry);
		IsMissile = ParserUtil.GetBoolean(parser, "isMissile", IsMissile);
		IsProjectile = ParserUtil.GetBoolean(parser, "isProjectile", IsProjectile);
		IsProjectileLauncher = ParserUtil.GetBoolean(parser, "isProjectileLauncher", IsProjectileLauncher);
		IsSupplyDependant = ParserUtil.GetBoolean(parser, "isSupplyDependant", IsSupplyDependant);
		if (!IsSupplyDependant)
			ForageConsumption = 0;
		
		TakesHitsFirst = ParserUtil.GetBoolean(parser, "takesHitsFirst", TakesHitsFirst);
		TakesHitsLast = ParserUtil.GetBoolean(parser, "takesHitsLast", TakesHitsLast);
		DestroyAfterAttack = ParserUtil.GetBoolean(parser, "isSuicide", DestroyAfterAttack);
		InfiniteMovement = ParserUtil.GetBoolean(parser, "infiniteMovement", InfiniteMovement);
		SuccessAttackIsPanic = ParserUtil.GetBoolean(parser, "successAttackIsPanic", SuccessAttackIsPanic);
		SuccessAttackIsLoss = ParserUtil.GetBoolean(parser, "successAttackIsLost", SuccessAttackIsLoss);
		pCanBreakthrough = ParserUtil.GetBoolean(parser, "canBreakthrough", pCanBreakthrough);
		pCanBreakthroughAltered = ParserUtil.GetBoolean(parser, "canBreakthroughAltered", pCanBreakthroughAltered);
		pCanAccompanyBreakthrough = ParserUtil.GetBoolean(parser, "canAccompanyBreakthrough", pCanAccompanyBreakthrough);
		CanPursue = ParserUtil.GetBoolean(parser, "canPursue", CanPursue);
		IsAirInterceptor = ParserUtil.GetBoolean(parser, "isAirInterceptor", IsAirInterceptor);
		IsNavalInterceptor = ParserUtil.GetBoolean(parser, "isNavalInterceptor", IsNavalInterceptor);
		CanBeDropped = ParserUtil.GetBoolean(parser, "canBeDropped", CanBeDropped);
		KeepCamouflageOnAttack = ParserUtil.GetBoolean(parser, "keepCamouflageOnAttack", KeepCamouflageOnAttack);
		IsBunker = ParserUtil.GetBoolean(parser, "isBunker", IsBunker);
		IsImmobile = ParserUtil.GetBoolean(parser, "isImmobile", IsImmobile);
		IsInfantry = ParserUtil.GetBoolean(parser, "infantry", IsInfantry);
		IsSupply = ParserUtil.GetBoolean(parser, "isSupply", IsSupply);
		IsAntiAircraft = ParserUtil.GetBoolean(parser, "isAntiAircraft", IsAntiAircraft);
		IsAircraftCarrier = ParserUtil.GetBoolean(parser, "isAircraftCarrier", IsAircraftCarrier);
		IsDecoy = ParserUtil.GetBoolean(parser, "isDecoy", IsDecoy);
		IsInPanic = ParserUtil.GetBoolean(parser, "inPanic", IsInPanic);
		IsAmphibious = ParserUtil.GetBoolean(parser, "isAmphibious", IsAmphibious);
		
		pCanFly = ParserUtil.GetBoolean(parser, "canFly", pCanFly);
		pCanBeBought = ParserUtil.GetBoolean(parser, "canBeBought", pCanBeBought);
		IsStealth = ParserUtil.GetBoolean(parser, "isStealth", IsStealth);
		CannotBeIntercepted = ParserUtil.GetBoolean(parser, "cannotBeIntercepted", CannotBeIntercepted);
		IsSubmarine = ParserUtil.GetBoolean(parser, "isSubmarine", IsSubmarine);
		IsAntiSubmarine = ParserUtil.GetBoolean(parser, "isAntiSubmarine", IsAntiSubmarine);
		ProduceEverywhere = ParserUtil.GetBoolean(parser, "produceEverywhere", ProduceEverywhere);
		
		InsideStructure = ParserUtil.GetBoolean(parser, "insideStructure", InsideStructure);
		InsideTransport = ParserUtil.GetBoolean(parser, "insideTransport", InsideTransport);
		
		IsMotorized = ParserUtil.GetBoolean(parser, "isMotorised", IsMotorized);
		
		NoReplacements = ParserUtil.GetBoolean(parser, "noReplacements", NoReplacements);
		
		IsBooster = ParserUtil.GetBoolean(parser, "isBooster", IsBooster);
		if (IsBooster)
		{
			AtkCombatFactorBoost = ParserUtil.GetInt32(parser, "atkCombatFactorBoost", AtkCombatFactorBoost);
			DefCombatFactorBoost = ParserUtil.GetInt32(parser, "defCombatFactorBoost", DefCombatFactorBoost);
			MoraleFactorBoost = ParserUtil.GetInt32(parser, "moraleFactorBoost", MoraleFactorBoost);
			MovePointsBoost = ParserUtil.GetInt32(parser, "movePointsBoost", MovePointsBoost);
		}
		
		LeaderRank = ParserUtil.GetString(parser, "leaderRank", LeaderRank.ToString()).str2EnumType(LeaderRank);
		
		if(parser.ContainsKey ("productionCost"))
		{
			pProductionCost = new BasicResources();
			pProductionCost.fromDictionary(parser["productionCost"] as Dictionary<string, object>);
		}
		
		if (parser.ContainsKey("attackDomains"))
		{
			var l = parser["attackDomains"] as List<object>;
			var limiti = l?.Count ?? 0;
			var rof = SharedData.unitDefaultRateOfFire;
			for (int i = 0; i < limiti; i++)
			{
				var att = l[i] as Dictionary<string, object>;
				var dt = ParserUtil.GetString(att, "domain", DomainType.None.ToString()).str2EnumType<DomainType>();
				int atkf = ParserUtil.GetInt32(att, "attack");
				rof = ParserUtil.GetInt32(att, "rof", rof);
				var cf = ParserUtil.GetBoolean(att, "canFight");
				var ld = ParserUtil.GetBoolean(att, "isLeader");
				AddCombatDomain(dt, atkf, atkf, rof, rof, cf, ld);
			}
		}
		
		if (parser.ContainsKey("defenseDomains"))
		{
			var l = parser["defenseDomains"] as List<object>;
			var limiti = l?.Count ?? 0;
			DomainType dt = DomainType.None;
			int defense = 0;
			int rof = SharedData.unitDefaultRateOfFire;
			for (int i = 0; i < limiti; i++)
			{
				var all = l[i] as Dictionary<string, object>;
				dt = ParserUtil.GetString(all, "domain", DomainType.None.ToString()).str2EnumType<DomainType>();
				defense = ParserUtil.GetInt32(all, "defense");
				rof = ParserUtil.GetInt32(all, "rof", rof);
				AddDefenseDomain(dt, defense, rof);
			}
		}
		
		if (parser.ContainsKey("attackDomainsAltered"))
		{
			var l = parser["attackDomainsAltered"] as List<object>;
			var limiti = l?.Count ?? 0;
			DomainType dt = DomainType.None;
			int atkf = 0;
			int rof = SharedData.unitDefaultRateOfFire;
			bool canFigth = false;
			bool leader = false;
			for (int i = 0; i < limiti; i++)
			{
				var att = l[i] as Dictionary<string, object>;
				dt = ParserUtil.GetString(att, "domain", DomainType.None.ToString()).str2EnumType<DomainType>();
				atkf = ParserUtil.GetInt32(att, "attack");
				rof = ParserUtil.GetInt32(att, "rof", rof);
				canFigth = ParserUtil.GetBoolean(att, "canFight");
				leader = ParserUtil.GetBoolean(att, "isLeader");
				AddCombatDomainAltered(dt, atkf, atkf, rof, rof, canFigth, leader);
			}
		}
		
		if (parser.ContainsKey("defenseDomainsAltered"))
		{
			var l = parser["defenseDomainsAltered"] as List<object>;
			var limiti = l?.Count ?? 0;
			DomainType dt = DomainType.None;
			int defense = 0;
			int rof = SharedData.unitDefaultRateOfFire;
			for (int i = 0; i < limiti; i++)
			{
				var all = l[i] as Dictionary<string, object>;
				dt = ParserUtil.GetString(all, "domain", DomainType.None.ToString()).str2EnumType<DomainType>();
				defense = ParserUtil.GetInt32(all, "defense");
				rof = ParserUtil.GetInt32(all, "rof", rof);
				AddDefenseDomainAltered(dt, defense, rof);
			}
		}

		if (parser.ContainsKey("poolStatus"))
		{
			PoolStatus = ParserUtil.GetString(parser, "poolStatus", "").str2EnumType(PoolStatus);
		}
		else if (parser.ContainsKey("availableAtStart"))
		{
			if (ParserUtil.GetBoolean(parser, "availableAtStart", false))
				PoolStatus = UnitStatusType.In_Force_Pool;
			else
				PoolStatus = UnitStatusType.Not_Available;
		}
		else
			PoolStatus = UnitStatusType.Not_Available;

		if (parser.ContainsKey("unitMoveDomains"))
		{
			var l = parser["unitMoveDomains"] as List<object>;
			int i = l.Count;
            DomainType dt = DomainType.None;
			if (pMoveDomains != null)
				pMoveDomains.Clear();
			for (int j = 0; j < i; j++)
            {
                dt = l[j].ToString().str2EnumType<DomainType>(DomainType.None);
                AddMoveDomain(dt);
            }
		}

		var u1_mainMD = MainMoveDomain == DomainType.None || MainMoveDomain == DomainType.All ? DomainType.None : MainMoveDomain;
		if (u1_mainMD == DomainType.None && pMoveDomains != null && pMoveDomains.Count > 0)
			u1_mainMD = pMoveDomains[0];

		MainMoveDomain = ParserUtil.GetString(parser, "mainMoveDomain", u1_mainMD.ToString()).str2EnumType(u1_mainMD);
		
		if (parser.ContainsKey("bonus"))
		{
			if (pModificators == null)
				pModificators = new ModificatorList();
			
			pModificators.fromDictionary(parser["bonus"] as Dictionary<string, object>);
		}

		SetEntrenched(false);
		var trenchLevel = ParserUtil.GetString(parser, "trenchLevel", TrenchLevelType.None.ToString()).str2EnumType<TrenchLevelType>();
		if (trenchLevel != TrenchLevelType.None)
		{
			ModificatorEffectType modifType = ModificatorEffectType.None;
			string modifDesc = string.Empty;
			switch (trenchLevel)
			{
				case TrenchLevelType.High:
					modifType = ModificatorEffectType.EntrenchedHigh;
					modifDesc = "Unit_EntrenchedHigh_Status_Title".str();
					break;
				case TrenchLevelType.Medium:
					modifType = ModificatorEffectType.EntrenchedMedium;
					modifDesc = "Unit_EntrenchedMedium_Status_Title".str();
					break;
				case TrenchLevelType.Low:
					modifType = ModificatorEffectType.EntrenchedLow;
					modifDesc = "Unit_EntrenchedLow_Status_Title".str();
					break;
			}
				
			AddModifier(new Modificator(modifType, ModificatorType.Alteration, ModificatorDurationType.Permanent, modifDesc, 0, false));
		}	

		if (parser.ContainsKey("transportableDomains"))
		{
			var l = parser["transportableDomains"] as List<object>;
			int i = l.Count;
			var lt = DomainType.None;
			if (pTransportableDomains != null)
				pTransportableDomains.Clear();
			for (int j = 0; j < i; j++)
			{
				lt = l[j].ToString().str2EnumType<DomainType>(DomainType.None);
				AddTransportableDomain(lt);
			}
		}
			
		if (parser.ContainsKey("transportableInDomains"))
		{
			var l = parser["transportableInDomains"] as List<object>;
			int i = l.Count;
			var lt = DomainType.None;
			if (pTransportableInDomains != null)
				pTransportableInDomains.Clear();
			for (int j = 0; j < i; j++)
			{
				lt = l[j].ToString().str2EnumType<DomainType>(DomainType.None);
				AddTransportableInDomain(lt);
			}
		}
			
		if (parser.ContainsKey("unitMoveDomains"))
		{
			var l = parser["unitMoveDomains"] as List<object>;
			int i = l.Count;
            DomainType dt = DomainType.None;
			if (pMoveDomains != null)
				pMoveDomains.Clear();
			for (int j = 0; j < i; j++)
            {
                dt = l[j].ToString().str2EnumType<DomainType>(DomainType.None);
                AddMoveDomain(dt);
            }
		}
		
		if (parser.ContainsKey("authorizedLocomotion"))
		{
			AuthorizedLocomotion = new List<LocomotionType>();
			var l = parser["authorizedLocomotion"] as List<object>;
			int i = l.Count;
			for (int j = 0; j < i; j++)
				AuthorizedLocomotion.Add(l[j].ToString().str2EnumType<LocomotionType>(LocomotionType.None));
		}

		if (parser.ContainsKey("unitUntransportableUnits"))
		{
            if (pUntransportableUnits == null)
                pUntransportableUnits = new UnitStack();
            var item = parser["unitUntransportableUnits"];
            if (!pUntransportableUnits.fromDictionary(item as Dictionary<string, object>))
            {
                pUntransportableUnits.fromList(item as List<object>);
            }
		}

		UnloadTransportedUnits();

		if (parser.ContainsKey("unitLoadedUnits"))
		{
			if (TransportedUnits == null)
				TransportedUnits = new UnitStack();
			if (parser["unitLoadedUnits"] is Dictionary<string, object>)
			{
				TransportedUnits.fromDictionary(parser["unitLoadedUnits"] as Dictionary<string, object>);
			}
			else if (parser["unitLoadedUnits"] is List<object>)
			{
				TransportedUnits.fromList(parser["unitLoadedUnits"] as List<object>);
			}
		}

		if (IsProjectileLauncher && parser.ContainsKey("projectiles"))
		{
			var l = ParserUtil.GetGuidList(parser, "projectiles", null);
			projectiles = Util.createModelListFromGuids<Unit>(l, new List<Unit>());
        }

		if (parser.ContainsKey("lastMovementPath"))
		{
			var gl = ParserUtil.GetGuidList(parser, "lastMovementPath", null);
			if (!ListUtil.isNullOrEmpty(gl))
			{
				var c = gl.Count;
				LastMovementPath = new RegionList(c);
				for (int i = 0; i < c; i++)
					LastMovementPath += new Region(gl[i]);
			}
		}

		if (parser.ContainsKey("killerSideGains"))
		{
			var l = parser["killerSideGains"] as List<object>;
			if (l != null && KillerSideGains == null)
			{
				KillerSideGains = new List<UnitEliminationGains>();
				for (int i = 0; i < l.Count; i++)
				{
					var gains = new UnitEliminationGains();
					if (gains.fromDictionary(l[i] as Dictionary<string, object>))
						KillerSideGains.Add(gains);
				}
			}
		}

		if (parser.ContainsKey("lastDamage"))
		{
			LastDamageInfo = new UnitDamageInfo();
			LastDamageInfo.fromDictionary(parser["lastDamage"] as Dictionary<string, object>);
		}

		if (parser.ContainsKey("lastDeath"))
		{
			LastDeathInfo = new UnitDeathInfo();
			LastDeathInfo.fromDictionary(parser["lastDeath"] as Dictionary<string, object>);
		}
		#endregion
		
		Category = ParserUtil.GetString(parser, "category", Category.ToString()).str2EnumType(Category);
		Role = ParserUtil.GetString(parser, "role", Role.ToString()).str2EnumType(Role);
        LeaderHierarchy = ParserUtil.GetString(parser, "leaderHierarchy", LeaderHierarchy.ToString()).str2EnumType(LeaderHierarchy);

        // If this is a leader, make sure it's not destroyed or in replacement mode (something must be wrong in Unity datas)
        if (IsLeader && StepsMax < 2)
            StepsMax = StepsCurrent = 2;
		
		// Sound settings
		DeathSounds = ParserUtil.GetStringList(parser, "deathSounds", DeathSounds);
		FightSounds = ParserUtil.GetStringList(parser, "fightSounds", FightSounds);
		MoveSounds = ParserUtil.GetStringList(parser, "moveSounds", MoveSounds);
		PanicSounds = ParserUtil.GetStringList(parser, "panicSounds", PanicSounds);

		return true;
	}

	/// <summary>
	/// Updates the identifier models (links to another unit : projectiles, transported units, ... ) with unit data loaded at the scenario loading
	/// </summary>
	/// <param name="sc">Sc.</param>
	public void UpdateIdModels(ScenarioController sc)
	{
		if (sc == null)
			return;

		if (Nation != null)
			Nation = sc.NationSides.nationFor(Nation.id);

		if (Nation == null)
			PoolStatus = UnitStatusType.Not_Available;

		if (pUntransportableUnits != null)
        {
            var untransportables = new UnitStack();
			for (int i = 0; i < pUntransportableUnits.count; i++)
			{
				var unit = sc.Units[pUntransportableUnits[i].id];
                if (unit != null)
                {
                    untransportables.addUnit(unit);
                }
			}
			pUntransportableUnits = untransportables;
        }

		if (projectiles != null)
			for (int i = 0; i < projectiles.Count; i++)
				projectiles[i] = sc.Units[projectiles[i].id];

		if (LastHost != null && LastHost.hasValidID())
        {
            Unit u = sc.Units[LastHost.id];
            if (u == null)
            {
                var s = sc.Structures[LastHost.id];
				LastHost = s;
			}
            else
            {
                LastHost = u;
            }
        }

		if (TransportedUnits != null)
		{
			var tu = new UnitStack(TransportedUnits);
            TransportedUnits.clear();
            Unit u;
            int count = tu.count;
			for (int i = 0; i < count; i++) {
				u = sc.Units[tu[i].id];
				if (u != null)
                {
                    AddTransportedUnit(sc.Units, u);
                }
            }
		}
		
		if (ConvertInto != null)
			ConvertInto = sc.Units[ConvertInto.id];

		if (!Util.isNullOrEmpty(LastMovementPath))
		{
			var rl = new RegionList();
            Region r;
            for (int i = 0; i < LastMovementPath.Count; i++)
			{
				r = sc.Regions[LastMovementPath[i].id];
				if (r != null)
					rl += r;
			}

			if (rl.Count == 0)
				LastMovementPath = null;
			else
				LastMovementPath = rl;
		}

		if (!ListUtil.isNullOrEmpty(KillerSideGains))
		{
			for (int i = 0; i < KillerSideGains.Count; i++)
			{
				var g = KillerSideGains[i];
				g.updateIdModels(sc);
				KillerSideGains[i] = g;
			}
		}
		
		pModificators?.updateIdModels(sc);
		pModificators.removeAll(m => m.effect == ModificatorEffectType.GenericMoveModifier && m.originObject == null);
	}
	
	/// <summary>
	/// Returns the first projectile available, null if none available.
	/// </summary>
	/// <returns>The projectile.</returns>
	public Unit NextProjectile(DomainType domain)
	{
		if (!IsProjectileLauncher || ListUtil.isNullOrEmpty(projectiles))
			return null;
		
		return projectiles.FirstOrDefault(u => u.PoolStatus != UnitStatusType.On_Map && u.HasMoveDomain(domain));
	}

	/// <summary>
	/// Gets the available projectile.
	/// </summary>
	/// <returns>The available projectile.</returns>
	/// <param name="domain">Domain.</param>
	public List<Unit> GetAvailableProjectiles(DomainType domain)
	{
		if (!IsProjectileLauncher || ListUtil.isNullOrEmpty(projectiles))
			return new List<Unit>();
		
		return projectiles.Where(u => u.PoolStatus != UnitStatusType.On_Map && u.HasMoveDomain(domain)).ToList();
	}

	/// <summary>
	/// Counts the projectiles available for the given domain.
	/// </summary>
	/// <returns>The projectiles.</returns>
	/// <param name="domain">Domain.</param>
	/// <param name="onlyAvailable">If set to <c>true</c> only available.</param>
	public int CountProjectiles(DomainType domain, bool onlyAvailable)
	{
		if (!IsProjectileLauncher || ListUtil.isNullOrEmpty(projectiles))
			return 0;
		
		if (onlyAvailable)
			return projectiles.Count(u => u.PoolStatus != UnitStatusType.On_Map && u.HasMoveDomain(domain));

		return projectiles.Count;
	}
	#endregion
	
	#region ToString
	public override string ToString()
	{
		return string.Format("[Unit: name={0}, id={1}, category={2} role={3}]", name, id, Category, Role);
	}
	#endregion
	
	#region IUnitContainer Implementation
	/// <summary>
	/// Gets a value indicating whether this unit has a resource value for its owner.
	/// </summary>
	/// <value><c>true</c> if this unit has a value for its owner; otherwise, <c>false</c>.</value>
	public bool HasValueForOwner
	{
		get
		{
			return OnKilledVpLoss != 0 || OnKilledGoldLoss != 0 || OnSurvivalVpGain != 0;
		}
	}
	
	public bool HasResourcesValue
	{
		get
		{
			return HasVpValue || HasTreasuryValue;
		}
	}
	
	public bool HasVpValue
	{
		get
		{
			if (OnKilledVpLoss != 0 || OnSurvivalVpGain != 0)
				return true;
			
			if (!ListUtil.isNullOrEmpty(KillerSideGains))
			{
				for (int i = 0; i < KillerSideGains.Count; i++)
				{
					var g = KillerSideGains[i];
					if (g.side != null && g.resources.victoryPoints != 0)
						return true;
				}
			}
			
			return false;
		}
	}
	
	public bool HasTreasuryValue
	{
		get
		{
			if (OnKilledGoldLoss != 0)
				return true;
			
			if (!ListUtil.isNullOrEmpty(KillerSideGains))
			{
				for (int i = 0; i < KillerSideGains.Count; i++)
				{
					var g = KillerSideGains[i];
					if (g.side != null && g.resources.gold != 0)
						return true;
				}
			}
			
			return false;
		}
	}
	#endregion

	/// <summary>
	/// Gets a value indicating whether this unit is a leader that has just been wounded.
	/// </summary>
	public bool IsJustWoundedLeader
	{
		get
		{
			return Category == UnitCategoryType.Leader && GetModifiers().hasEffect(ModificatorEffectType.JustWounded);
		}
	}
}
