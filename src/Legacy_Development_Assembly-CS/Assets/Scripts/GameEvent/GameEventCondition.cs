using System;

using System.Linq;
using System.Collections.Generic;

/// <summary>
/// Counts selected units that are on a region and, when a location condition is set, inside the
/// zone or one of the structures. The operator then tests that count.
/// </summary>
public class UnitExistenceCond : GameEventCondition {

	/// <summary>Units whose existence/location determine this condition status. Set to null to have no initial unit-based 
	/// condition, but section must be non-null to evaluate this condition.</summary>
	public UnitSelection unitSelection {get; protected set;}

	/// <summary>Operator used to evaluate unit tests.</summary>
	public ConditionOptionsOperator op {get; protected set;}

	/// <summary>Minimum number of units that need to pass tests. Only used when op == InRange.</summary>
	public int minNumberUnits {get; protected set;}

	/// <summary>Maximum number of units that can pass tests. Only used when op == InRange.</summary>
	public int maxNumberUnits {get; protected set;}

	/// <summary>If false, the evaluation will not go through the location section of this condition.</summary>
	public bool withLocationCondition {get; protected set;}

	/// <summary>Type of location taken into account by this condition.</summary>
	public LocationType locationType {get; protected set;}

	/// <summary>Zone used by this condition to determine location of units. Used when locationType == Regions.</summary>
	public MapZone locationZone {get; protected set;}

	/// <summary>Structures used by this condition to determine location of units. Used when locationType == Structure.</summary>
	public List<Structure> locationStructures {get; protected set;}

	public UnitExistenceCond() {
		unitSelection = null;
		op = ConditionOptionsOperator.AllOptions;
		minNumberUnits = 0; maxNumberUnits = 0;
		withLocationCondition = false;
		locationType = LocationType.None; 
		locationZone = null; locationStructures = null;
	}

	public override bool fromDictionary(Dictionary<string, object> parser) {
		if (parser == null) {return false;}
		base.fromDictionary(parser);

		if (parser.ContainsKey("unitSelection")) {
			this.unitSelection = new UnitSelection();
			this.unitSelection.fromDictionary(ParserUtil.GetGeneric<Dictionary<string, object>>(parser, "unitSelection"));
		}

		// A missing or unknown operator string falls back to AllOptions.
		this.op = EnumTypes.str2EnumType<ConditionOptionsOperator>(ParserUtil.GetString(parser, "operator"), ConditionOptionsOperator.AllOptions);
		// Bounds are only read for InRange. Otherwise they keep their constructor values.
		if (this.op == ConditionOptionsOperator.InRange) {
			this.minNumberUnits = ParserUtil.GetInt32(parser, "minNumUnits");
			this.maxNumberUnits = ParserUtil.GetInt32(parser, "maxNumUnits");
		}

		this.withLocationCondition = ParserUtil.GetBoolean(parser, "withLocCondition");
		if (this.withLocationCondition) {
			this.locationType = EnumTypes.str2EnumType<LocationType>(ParserUtil.GetString(parser, "locType"), LocationType.None);
			if (this.locationType == LocationType.Regions) {
				this.locationZone = new MapZone();
				this.locationZone.fromDictionary(ParserUtil.GetGeneric<Dictionary<string, object>>(parser, "zone"));
			}
			else if (this.locationType == LocationType.Structures) {
				// The list is created even when no ids are given, so evaluate's null check passes
				// but no unit can match.
				this.locationStructures = new List<Structure>();
				List<Guid> realIds = ParserUtil.GetGuidList(parser, "structureIds");
				if (realIds != null) {
					for (int i = 0; i < realIds.Count; i++) {
						locationStructures.Add(new Structure(realIds[i]));
					}
				}
			}
		}
		return true;
	}

	public override void updateIdModels(ScenarioController sc) {
		if (this.unitSelection != null) {this.unitSelection.updateIdModels(sc);}
		if (locationType == LocationType.Regions && this.locationZone != null) {
			this.locationZone.updateIdModels(sc);
		}
		else if (locationType == LocationType.Structures && this.locationStructures != null) {
			for (int i = 0; i < this.locationStructures.Count; i++) {
				// Swaps each placeholder built from an id for the scenario's own Structure, the
				// same source evaluate's withUnit reads.
				locationStructures[i] = sc.Structures[locationStructures[i].id];
			}
			// Runs after the whole pass so that indexes stay stable while entries are replaced. It
			// drops entries the lookup left null.
			this.locationStructures.RemoveAll(e => e == null);
		}
	}

    public override bool evaluate(NationSide cardSide, ScenarioController sc, BattleController bc) {
		int numUnitsPassingTest = 0;

		if (unitSelection == null) { return false; }
		if (withLocationCondition) {
			// With a location condition but locationType None, neither branch below counts
			// anything, so AnyOption is false and NoneOption is true.
			if (locationType == LocationType.Regions && this.locationZone == null) { return false; }
			if (locationType == LocationType.Structures && this.locationStructures == null) { return false; }
		}
		
		UnitStack units = unitSelection.units();
		for (int i = 0; i < units.count; i++) {
			// A unit that is on no region never counts, even without a location condition. So
			// AllOptions fails when any selected unit is off the map.
			Region region = sc.Regions.regionWith(units[i], true, true);
			if (region != null) {
				if (withLocationCondition) {
					if (locationType == LocationType.Regions) {
						if (locationZone.contains(region)) { numUnitsPassingTest++; }
					}
					else if (locationType == LocationType.Structures) {
						Structure uStruct = sc.Structures.withUnit(units[i]);
						if (this.locationStructures.Contains(uStruct)) { numUnitsPassingTest++; }
					}
				}
				else {
					numUnitsPassingTest++;
				}
			}
		}

		switch (this.op) {
			// An empty selection passes AllOptions and NoneOption (0 == 0) and fails AnyOption.
			case ConditionOptionsOperator.AllOptions: return numUnitsPassingTest == units.count;
			case ConditionOptionsOperator.AnyOption: return numUnitsPassingTest > 0;
			// Both bounds are inclusive. With min 1 and max 3, one to three passing units succeed.
			// Unparsed bounds stay 0, so only zero passes.
			case ConditionOptionsOperator.InRange: return numUnitsPassingTest >= this.minNumberUnits && numUnitsPassingTest <= maxNumberUnits;
			case ConditionOptionsOperator.NoneOption: return numUnitsPassingTest == 0;
		}
		// An operator value not handled above fails the condition.
		return false;
    }
}

/// <summary>
/// Counts selected units present in the battle stack chosen relative to the card's side, optionally
/// gated by stack size and by one of them leading the stack.
/// </summary>
public class UnitsInBattleCond : GameEventCondition {

	/// <summary>Stack of units that will be taking into account for evaluating this condition.</summary>
	public CardPlaySide stackSide {get; protected set;}

	/// <summary>Units whose existence/location determine this condition status. Set to null to have no initial unit-based 
	/// condition, but section must be non-null to evaluate this condition.</summary>
	public UnitSelection unitSelection {get; protected set;}

	/// <summary>Operator used to evaluate unit tests.</summary>
	public ConditionOptionsOperator op {get; protected set;}

	/// <summary>Minimum number of units that need to pass tests. Only used when op == InRange.</summary>
	public int minNumberUnits {get; protected set;}

	/// <summary>Maximum number of units that can pass tests. Only used when op == InRange.</summary>
	public int maxNumberUnits {get; protected set;}

	/// <summary>True if the unit must command their stack to pass this condition.</summary>
	public bool unitMustCommand {get; protected set;}

	/// <summary>True if a max and min stack size limits are included for this condition.</summary>
	public bool withStackSizeCondition {get; protected set;}

	/// <summary>Minimum number of units in the stack allowed to conduct this test.</summary>
	public int minStackSize {get; protected set;}

	/// <summary>Maximum number of units in the stack allowed to conduct this test.</summary>
	public int maxStackSize {get; protected set;}

	public UnitsInBattleCond() {
		this.maxNumberUnits = 0; this.minNumberUnits = 0; this.maxStackSize = 0; this.minStackSize = 0;
		this.op = ConditionOptionsOperator.AllOptions;
		this.stackSide = CardPlaySide.SideSelf;
		this.unitMustCommand = false; this.unitSelection = null;
		this.withStackSizeCondition = false;
	}

	public override bool fromDictionary(Dictionary<string, object> parser) {
		if (parser == null) {return false;}
		base.fromDictionary(parser);

		//Which stack to check units for
		this.stackSide = EnumTypes.str2EnumType<CardPlaySide>(ParserUtil.GetString(parser, "stackSide"), CardPlaySide.SideSelf);

		// Units
		if (parser.ContainsKey("unitSelection")) {
			this.unitSelection = new UnitSelection();
			this.unitSelection.fromDictionary(ParserUtil.GetGeneric<Dictionary<string, object>>(parser, "unitSelection"));
		}
		
		this.op = EnumTypes.str2EnumType<ConditionOptionsOperator>(ParserUtil.GetString(parser, "operator"), ConditionOptionsOperator.AllOptions);
		if (this.op == ConditionOptionsOperator.InRange) {
			this.minNumberUnits = ParserUtil.GetInt32(parser, "minNumUnits");
			this.maxNumberUnits = ParserUtil.GetInt32(parser, "maxNumUnits");
		}
			
		//MaxMin Number of involved units
		this.withStackSizeCondition = ParserUtil.GetBoolean(parser, "stackSizeCond");
		if (this.withStackSizeCondition) {
			this.minStackSize = ParserUtil.GetInt32(parser, "minStackSize");
			this.maxStackSize = ParserUtil.GetInt32(parser, "maxStackSize");
		}

		// With NoneOption no selected unit is in the stack, so a leader requirement could never
		// pass. unitMustCommand is left at its default there.
		if (this.op != ConditionOptionsOperator.NoneOption) {
			this.unitMustCommand = ParserUtil.GetBoolean(parser, "unitMustCommand");
		}
		return true;
	}

	public override void updateIdModels(ScenarioController sc) {
		if (this.unitSelection != null) {this.unitSelection.updateIdModels(sc);}
	}

    public override bool evaluate(NationSide cardSide, ScenarioController sc, BattleController bc) {
		// Not in battle, so unit in battle conditions fail
		if (bc == null || this.unitSelection == null) { return false; }

		int numUnitsPassingTest = 0;
		// A card side that matches neither combatant ends evaluation as false below.
		NationSide bAttackerNS = bc.Attacker?.nationSide;
		NationSide bDefenderNS = bc.Defender?.nationSide;
		
		// First determine if the card triggers this effect. By default it checks units in its own side.
		UnitStack stackToCheck;
		// SideSelf checks the card's own stack. Any other value checks the opposing stack.
		if (this.stackSide == CardPlaySide.SideSelf) {
			if (cardSide == bAttackerNS) { stackToCheck = bc.AttackerActualUnits; }
			else if (cardSide == bDefenderNS) { stackToCheck = bc.DefenderActualUnits; }
			else { return false; }
		}
		else {
			if (cardSide == bAttackerNS) { stackToCheck = bc.DefenderActualUnits; }
			else if (cardSide == bDefenderNS) { stackToCheck = bc.AttackerActualUnits; }
			else { return false; }
		}
		if (this.withStackSizeCondition) {
			// Both bounds are inclusive. With min 2 and max 4, stacks of 2 to 4 units pass.
			if (stackToCheck.count < this.minStackSize || stackToCheck.count > this.maxStackSize) { return false; }
		}

		// Check present units, as well as if any of them is leader (if required by this condition)
		UnitStack units = unitSelection.units();
		bool unitIsLeader = false;
		for (int i = 0; i < units.count; i++) {
			if (stackToCheck.contains(units[i])) { 
				numUnitsPassingTest++;
				// The leader is only checked among selected units actually present in the stack.
				if (unitIsLeader == false && stackToCheck.leader() == units[i]) { unitIsLeader = true; }
			}
		}
		if (this.unitMustCommand && unitIsLeader == false) { return false; }

		// Evaluate the number of units passing the test
		switch (this.op) {
			case ConditionOptionsOperator.AllOptions: return numUnitsPassingTest == units.count;
			case ConditionOptionsOperator.AnyOption: return numUnitsPassingTest > 0;
			case ConditionOptionsOperator.InRange: return numUnitsPassingTest >= this.minNumberUnits && numUnitsPassingTest <= maxNumberUnits;
			case ConditionOptionsOperator.NoneOption: return numUnitsPassingTest == 0;
		}
		return false;
    }
}

public class VictoryCond : GameEventCondition {

	public NationSide side {get; protected set;}
	public BattleOutcome battleOutcome {get; protected set;}

	public VictoryCond() {
		side = null;
		battleOutcome = BattleOutcome.Victory;
	}

    public override bool evaluate(NationSide cardSide, ScenarioController sc, BattleController bc) {
		return true;
	}

	public override bool fromDictionary(Dictionary<string, object> parser) {
		if (parser == null) {return false;}
		base.fromDictionary(parser);

		Guid realId = ParserUtil.GetGuid(parser, "sideId");
		// An empty id leaves side null, meaning no side.
		if (realId != Guid.Empty) {this.side = new NationSide(realId);}
		this.battleOutcome = EnumTypes.str2EnumType<BattleOutcome>(ParserUtil.GetString(parser, "outcome"), BattleOutcome.Victory);
		return true;
	}

	public override void updateIdModels(ScenarioController sc) {
		// Replaces the placeholder built from the id with the scenario's instance.
		if (this.side != null) {this.side = sc.NationSides[this.side.id];}
	}
}

/// <summary>
/// Checks one side's victory points against an optional inclusive range, then against every other
/// listed side using the chosen comparison.
/// </summary>
public class VPLevelCond : GameEventCondition {

	public NationSide side {get; protected set;}
	public bool inRange {get; protected set;}
	public int minVP {get; protected set;}
	public int maxVP {get; protected set;}
	public SideValueComparison comparison {get; protected set;}
	public List<NationSide> comparedSides {get; protected set;}

	public VPLevelCond() {
		this.side = null;
		this.inRange = true;
		this.minVP = 0; this.maxVP = 0;
		this.comparison = SideValueComparison.NoComparison; this.comparedSides = null;
	}

	public override bool fromDictionary(Dictionary<string, object> parser) {
		if (parser == null) {return false;}
		base.fromDictionary(parser);

		Guid realSideId = ParserUtil.GetGuid(parser, "sideId");
		// An empty id leaves side null, which evaluate treats as Int32.MinValue points.
		if (realSideId != Guid.Empty) {this.side = new NationSide(realSideId);}

		this.inRange = ParserUtil.GetBoolean(parser, "inRange");
		if (this.inRange) {
			this.minVP = ParserUtil.GetInt32(parser, "minVP");
			this.maxVP = ParserUtil.GetInt32(parser, "maxVP");
		}

		this.comparison = EnumTypes.str2EnumType<SideValueComparison>(ParserUtil.GetString(parser, "compOp"), SideValueComparison.NoComparison);
		if (this.comparison != SideValueComparison.NoComparison) {
			this.comparedSides = new List<NationSide>();
			List<Guid> realSideIds = ParserUtil.GetGuidList(parser, "compSideIds");
			if (realSideIds != null) {
				for (int i = 0; i < realSideIds.Count; i++) {
					comparedSides.Add(new NationSide(realSideIds[i]));
				}
			}
		}

		return true;
	}

	public override void updateIdModels(ScenarioController sc) {
		// Placeholders built from ids are swapped for scenario instances. The compared list then
		// drops entries the lookup left null.
		if (this.side != null) {this.side = sc.NationSides[this.side.id];}
		if (this.comparedSides != null) {
			for (int i = 0; i < this.comparedSides.Count; i++) {
				this.comparedSides[i] = sc.NationSides[this.comparedSides[i].id];
			}
			this.comparedSides.RemoveAll(e => e == null);
		}
	}

    public override bool evaluate(NationSide cardSide, ScenarioController sc, BattleController bc) {
		int srcSideVP;
		// A missing side or missing resources yields Int32.MinValue, so the range test fails
		// unless minVP is Int32.MinValue. In comparisons such a side is below every other side.
		srcSideVP = this.side?.resources?.victoryPoints ?? Int32.MinValue;

		// Simple inRange test
		if (this.inRange) {
			if (srcSideVP < this.minVP || srcSideVP > this.maxVP) { return false; }
		}

		// Comparison to other sides
		if (this.comparison == SideValueComparison.NoComparison || this.comparedSides.Count == 0) { return true; }
		for (int i = 0; i < this.comparedSides.Count; i++) {
			// The source side is skipped so that listing it among comparedSides cannot fail the
			// strict tests against itself, since x < x is false.
			if (comparedSides[i] == this.side) {continue;}
			int otherSideVP = comparedSides[i].resources.victoryPoints;
			switch (this.comparison) {
				case SideValueComparison.EqualOtherSide: if (srcSideVP != otherSideVP) {return false;} break;
				case SideValueComparison.LessEqualOtherSide: if (srcSideVP > otherSideVP) {return false;} break;
				case SideValueComparison.LessThanOtherSide: if (srcSideVP >= otherSideVP) {return false;} break;
				case SideValueComparison.MoreEqualOtherSide: if (srcSideVP < otherSideVP) {return false;} break;
				case SideValueComparison.MoreThanOtherSide: if (srcSideVP <= otherSideVP) {return false;} break;
			}
		}
		return true;
    }
}
