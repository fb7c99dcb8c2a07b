using System;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// Counts listed structures placed in some region, optionally only inside location, and tests that
/// count with op.
/// </summary>
public class StructureExistenceCond : GameEventCondition
{

	public List<Structure> structures { get; protected set; }		//!< List of Structures to be evaluated
	public ConditionOptionsOperator op { get; protected set; }					//!< Operator for evaluation: all Options, any of the Options, or none
																//! The minimum number of Structures that must match the condition (only for @c op = InRange)
	public int minNumberStructures { get; protected set; }
	//! The maximum number of Structures that can match the condition (only for @c op = InRange)
	public int maxNumberStructures { get; protected set; }
	//! Indicates if there must be some location involved in determining set's membership
	public bool withLocation { get; protected set; }
	//! Location where the Structures whose condition is being checked must belong to
	public MapZone location { get; protected set; }

    public StructureExistenceCond()
	{
		structures = new List<Structure>();
		op = ConditionOptionsOperator.AllOptions;
		minNumberStructures = 0;
		maxNumberStructures = 0;
		withLocation = false;
		location = null;
	}

	public override bool fromDictionary(Dictionary<string, object> parser)
	{
		if(parser == null)
		{
			return false;
		}

		base.fromDictionary(parser);

		// A missing list leaves structures empty, so AllOptions and NoneOption both pass.
		List<Guid> structIds = ParserUtil.GetGuidList(parser, "structIds");		// No default, this should have structures
		if(structIds != null)
		{
			for(int i = 0; i < structIds.Count; ++i)
			{
				this.structures.Add(new Structure(structIds[i]));
			}
		}

		op = EnumTypes.str2EnumType(
			ParserUtil.GetString(parser, "operator", ""),
			ConditionOptionsOperator.AllOptions
			);

		if(op == ConditionOptionsOperator.InRange)
		{
			minNumberStructures = ParserUtil.GetInt32(parser, "minStruct", 0);
			maxNumberStructures = ParserUtil.GetInt32(parser, "maxStruct", 0);
		}

		withLocation = ParserUtil.GetBoolean(parser, "withLoc", false);
		// location is built only when withLoc is set; its nested dictionary goes to MapZone
		// unchanged.
		if(withLocation)
		{
			location = new MapZone();
			location.fromDictionary( ParserUtil.GetGeneric<Dictionary<string, object>>(parser, "structLoc") );
		}

		return true;
	}

	public override void updateIdModels(ScenarioController sc)
	{
		for(int i = 0; i < structures.Count; ++i)
		{
			structures[i] = sc.Structures[structures[i].id];
		}

		structures.RemoveAll(e => e == null);

		// Update location
		if(location != null)
		{
			// The location resolves its own ids as well.
			location.updateIdModels(sc);
		}
	}

	public override bool evaluate(NationSide cardSide, ScenarioController sc, BattleController bc)
	{
		int validStructures = 0;

		// Quick check to return false before going thru the list
		if(withLocation && location == null)
		{
			return false;
		}

		// All structures must be in the list
		for(int s = 0; s < structures.Count; ++s)
		{
			// Get the structure
			Structure stru = structures[s];

			// Is the structure anywhere?
			Region r = sc.Regions.withStructure(stru);
			// A structure placed in no region never counts, whatever the operator.
			if(r == null)
			{
				continue;	// It's not
			}

			// Is there a location to check?
			if(withLocation)
			{
				// Is the structure there?
				if(location.contains(r))
				{
					validStructures += 1;
				}
			}
			else
			{
				validStructures += 1;	// It's anywhere
			}
		}

		switch (op)
		{
			case ConditionOptionsOperator.AllOptions:
				return validStructures == structures.Count;

			case ConditionOptionsOperator.AnyOption:
				return validStructures > 0;

			case ConditionOptionsOperator.InRange:
				// Bounds are inclusive; the 0..0 default passes only when no listed structure
				// counts.
				return validStructures >= minNumberStructures && validStructures <= maxNumberStructures;

			case ConditionOptionsOperator.NoneOption:
				return validStructures == 0;

			default:
				return false;
		}
	}

	
}
