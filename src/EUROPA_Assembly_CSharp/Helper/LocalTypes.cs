/*
 * Static helpers that turn game enums and states into display or localisation text, and do small
 * enum conversions. Most messages come from L.str with a fixed key. The type loca helpers instead
 * build a key from a SharedData prefix plus the enum member name. The dice helpers convert between
 * DiceType, its integer value and its name, and draw a random roll bounded by that integer. The
 * methods keep no state of their own apart from the shared separator character, so they can be
 * called in any order.
 */
using System;

public static class LocalTypes
{
	public static char defaultStrSeparator = '|';

	/// <summary>
	/// Converts a LeaderRankType into a string
	/// </summary>
	/// <returns>The rank to string.</returns>
	/// <param name="rank">Type.</param>
	public static string leaderRankToString(LeaderRankType rank) {
		// Each rank maps to a count of star glyphs, from one for Star_1 up to four for Monarch.
		// None and any unlisted value give an empty string, so callers can concatenate the result
		// without checks.
		switch (rank)
		{
			case LeaderRankType.None:
				return string.Empty;

			case LeaderRankType.Star_1:
				return "★";

			case LeaderRankType.Star_2:
				return "★★";

			case LeaderRankType.Star_3:
				return "★★★";

			case LeaderRankType.Monarch:
				return "★★★★";

			default: return string.Empty;
		}
	}

	public static string naturalTypeLocaString(NaturalType natType)
	{
		// The key is the SharedData prefix followed by the member name from ToString, so renaming
		// a NaturalType member changes the key looked up. A value with no named member contributes
		// its number instead.
		return SharedData.locaNaturalTypePrefix + natType.ToString();
	}

	public static string locomotionTypeLocaString(LocomotionType locoType)
	{
		// Same prefix-plus-member-name scheme as naturalTypeLocaString, using the locomotion
		// prefix.
		return SharedData.locaLocomotionTypePrefix + locoType.ToString();
	}

	public static string domainTypeLocaString(DomainType domainType)
	{
		// Same prefix-plus-member-name scheme, using the domain prefix.
		return SharedData.locaDomainTypePrefix + domainType.ToString();
	}

	/// <summary>
	/// Returns a string with given the potential error message for entry in a structure
	/// </summary>
	/// <returns>The entrance error message.</returns>
	/// <param name="structure">Structure.</param>
	/// <param name="entrance">Type of entrance.</param>
	/// <param name="moveDomain">Move domain.</param>
	/// <param name="value"></param>
	public static string structureEntranceErrorMsg(Structure structure, StructureEntrance entrance, DomainType moveDomain, int value = 0) {
		if (structure == null) {
			// The null check runs before the switch, so a null structure throws even for entrance
			// results that never read it.
			throw new ArgumentNullException();
		}

		switch (entrance) {
			case StructureEntrance.AccessClosed:
				return L.str("StructureEntrance_AccessClosed");
				

			case StructureEntrance.AlreadyInside:
				return L.str("StructureEntrance_AlreadyInside");
				

			case StructureEntrance.Full:
				// Only the Full case reads the structure, taking the stacking cap for the mover's
				// domain. A domain other than Air, Land or Sea leaves the cap at 0.
				int max = 0;
				switch (moveDomain)
				{
					case DomainType.Air:
						max = structure.MaxStackingAir;
						break;
					case DomainType.Land:
						max = structure.MaxStackingLand;
						break;
					case DomainType.Sea:
						max = structure.MaxStackingSea;
						break;
				}
				// Both format arguments receive the same cap, so the localised text may use {0},
				// {1} or both.
				return string.Format(L.str("StructureEntrance_Full"), max, max);

			case StructureEntrance.NotAirport:
				return L.str("StructureEntrance_NotAirport");
				
			case StructureEntrance.NotPort:
				return  L.str("StructureEntrance_NotPort");
		
			case StructureEntrance.WrongSide:
				return L.str("StructureEntrance_WrongSide");
				

			default: return string.Empty;
		}
	}

	/// <summary>
	/// Returns the next domain type
	/// Air > Land > Sea > Air
	/// </summary>
	/// <returns>The domain type.</returns>
	/// <param name="domain">Domain.</param>
	public static DomainType nextDomainType(DomainType domain) {
		switch (domain)
		{
			case DomainType.Air: return DomainType.Land;
			case DomainType.Land: return DomainType.Sea;
			case DomainType.Sea: return DomainType.Air;
			// Values outside the cycle Air to Land to Sea to Air come back unchanged.
			default: return domain;
		}
	}

	/// <summary>
	/// Gets the loca string string for region state.
	/// </summary>
	/// <returns>The loca string for region state.</returns>
	/// <param name="region">Region.</param>
	/// <param name="domain">Domain.</param>
	public static string locaStringForRegionState(Region region, DomainType domain) {
		// A null region returns before the stacking limit is computed, so GM.currentScenario is
		// not touched in that case.
		if (region == null) {
			return string.Empty;
		}

		string text;
        // The limit is computed once for every state but only fed to the four overstacking
        // messages. Air movement uses the scenario's per-region air limit, while land and sea use
        // the region's own limit.
        int stackingLimit = (domain == DomainType.Air ? GM.currentScenario.RegionAirStackingLimit(region) : region.GetStackingLimit);
        switch(region.state) {
			case RegionState.MoveNotPlayable:
				text = L.str ("Movement_Region_Not_Playable");
				break;

			case RegionState.MoveSelectedNoCombatUnit:
				text = L.str ("Movement_Stack_Has_No_UC");
				break;

			case RegionState.MoveSelectedCrush:
				text = L.str ("Movement_Stack_Crush_Enemy");
				break;

			case RegionState.MoveSelectedCrushNoCombatUnit:
				// This state shares its message key with MoveSelectedCrush.
				text = L.str ("Movement_Stack_Crush_Enemy");
				break;

			case RegionState.MoveSelectedBattle:
				text = L.str ("Movement_Engage_Battle");
				break;

			case RegionState.MoveSelectedBattleAndOverstacking:
				text = string.Format (L.str ("Movement_Battle_And_Overstacking"), stackingLimit);
				break;

			case RegionState.MoveSelectedNoLeader:
				text = L.str ("Movement_Stack_Leader_Needed");
				break;

			case RegionState.MoveSelectedIsolatedSeaLeaders:
				text = L.str ("Movement_Stack_SeaLeaders_Isolated");
				break;

			case RegionState.MoveSelectedNoUnitCanFight:
				text = L.str ("Movement_No_Unit_Can_Fight");
				break;

			case RegionState.MoveSelectedNoMoveLeft:
				text = L.str ("Movement_No_More_Remaining_Moves");
				break;

			case RegionState.MoveSelectedSiege:
				text = L.str ("Movement_Engage_Siege");
				break;

			case RegionState.MoveSelectedBlockade:
				text = L.str ("Movement_Engage_Blocus");
				break;

			case RegionState.MoveSelectedBreaksBlockade:
				text = L.str ("Movement_Breaks_Blocus");
				break;

			case RegionState.MoveSelectedConquer:
				text = L.str ("Movement_Conquer_Region");
				break;

			case RegionState.MoveSelectedPass:
				text = L.str ("Movement_Valid_Move");
				break;

			case RegionState.MoveSelectedPassLoadInUnit:
				text = L.str ("Movement_Load_In_Unit");
				break;

			case RegionState.MoveSelectedPassLoadInStructure:
				text = L.str ("Movement_Load_In_Structure");
				break;

			case RegionState.MoveSelectedPassFromPort:
				text = L.str ("Movement_From_Port");
				break;

			case RegionState.MoveSelectedPassToPort:
				text = L.str ("Movement_To_Port");
				break;

			case RegionState.MoveSelectedPassEmbark:
				text = L.str ("Movement_Embark");
				break;

			case RegionState.MoveSelectedPassDisembark:
				text = L.str ("Movement_Disembark");
				break;

			case RegionState.MoveSelectedOverstacking:
				text = string.Format (L.str ("Movement_Region_Is_Difficult"), stackingLimit);
				break;

			case RegionState.MoveSelectedCrossedEnemy:
				text = L.str ("Movement_Stack_Cross_Enemy");
				break;

			case RegionState.MoveSelectedRegionInBattle:
				text = L.str ("Movement_Stack_Allied_In_Battle");
				break;

			case RegionState.MoveUnitNotAccepted:
				text = L.str ("Movement_Stack_Not_Accepted");
				break;

			case RegionState.MoveUnitIndigenousCannotLeave:
				text = L.str("Movement_Stack_Indigenous_Cannot_Leave");
				break; 

			case RegionState.MoveUnitNotAcceptedDiplomacy:
				// Diplomatic refusal and unauthorised moves reuse the generic not-accepted message
				// key.
				text = L.str ("Movement_Stack_Not_Accepted");
				break;

			case RegionState.MoveNotAuthorized:
				text = L.str("Movement_Stack_Not_Accepted");
				break;

			case RegionState.MoveSelectedInvalidDomain:
				text = L.str ("Movement_Domain_Invalid");
				break;

			case RegionState.MoveSelectedInvalidDisembark:
				text = L.str ("Movement_Disembark_Invalid");
				break;

			case RegionState.MoveSelectedAntiAircraft:
				text = L.str ("Movement_AntiAircraft_Presence");
				break;

			case RegionState.MoveSelectedAntiAircraftAndOverstacking:
				text = string.Format (L.str ("Movement_AntiAircraftAndOverstacking_Presence"), stackingLimit);
				break;

			case RegionState.MoveSelectedIntercept:
				text = L.str("Movement_Possible_Interception");
				break;

			case RegionState.MoveSelectedInterceptAndOverstacking:
				text = string.Format(L.str("Movement_Possible_InterceptionAndOverstacking"), stackingLimit);
				break;

			case RegionState.MoveSelectedInvalidConnection:
				text = L.str ("Movement_Connexion_Invalid");
				break;

			case RegionState.MoveSelectedFail:
				text = L.str ("Movement_Not_Valid_Move");
				break;

			// Any other region state produces an empty string.
			default: text = string.Empty;
				break;

			}

		return text;
	}

	/// <summary>
	/// Returns the opposite battle role of the entry one
	/// Attacker > Defender
	/// Defender > Attacker
	/// None > Both
	/// Both > None
	/// </summary>
	/// <returns>The BattleRole.</returns>
	/// <param name="battleRole">Battle role type.</param>
	public static BattleRole oppositeBattleRole(BattleRole battleRole) {
		switch (battleRole)
		{
			case BattleRole.Attacker: return BattleRole.Defender;
			case BattleRole.Both: return BattleRole.None;
			case BattleRole.Defender: return BattleRole.Attacker;
			case BattleRole.None: return BattleRole.Both;
			// Unlisted values fall back to None.
			default: return BattleRole.None;
		}
	}

	/// <summary>
	/// Convert a dice to an int
	/// </summary>
	/// <returns>The type2 int.</returns>
	/// <param name="d">D.</param>
	public static int diceType2Int(DiceType d) {
		// The enum's underlying integer is used directly as the die size by diceRandomValue.
		return (int)d;
	}

	/// <summary>
	/// Parse an integer to a dice type
	/// </summary>
	/// <returns>The type.</returns>
	/// <param name="d">The integer.</param>
	public static DiceType int2DiceType(int d) {
		// Enum.ToObject does not check that the integer names a defined member, so out-of-range
		// numbers still produce a DiceType value.
		return (DiceType)Enum.ToObject(typeof(DiceType), d);
	}

	public static DiceType str2DiceType(string d) {
		try
		{
			// Enum.Parse is case-sensitive here and also accepts numeric strings. Null, empty or
			// unknown text throws, and the catch below turns that into DICE_Undefined.
			return (DiceType)Enum.Parse(typeof(DiceType), d);
		}
		catch {
			return DiceType.DICE_Undefined;
		}
	}

	/// <summary>
	/// Returns a value between 1 and entry dice
	/// </summary>
	/// <returns>The random value.</returns>
	/// <param name="d">D.</param>
	public static int diceRandomValue(DiceType d) {
		// An undefined die rolls 0, which lies below the smallest possible roll of 1.
		if (d == DiceType.DICE_Undefined)
			return 0;

		// The roll range passed to SystemUtil.randomRange runs from 1 to the die's numeric value.
		return SystemUtil.randomRange(1, LocalTypes.diceType2Int(d));
	}
}
