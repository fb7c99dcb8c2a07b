using System;
using System.Collections.Generic;
using System.Collections;
using System.Runtime.CompilerServices;
using System.Text;
using PELSARAEngine;

/// <summary>
/// Yields scenario structures filtered by membership in the list, placement in a region and,
/// optionally, siege state.
/// </summary>
public class TargetStructureIdentityCond : TargetTypeCondition
{

	public SetMembership membership { get; protected set; }       //!< Determines it's "InSet" or "NotInSet"
	public List<Structure> structures { get; protected set; }            //!< Structure(s) the membership is being checked for

	public bool withSiegeCondition { get; protected set; }				//!< Determines if the target must be besieged or not (for accepted)
	public SiegeStatus siegeStatus { get; protected set; }				//!< Besiege status the target must have (for @c withSiegeCondition true) (Prohibited not yet supported)
	public NationSide besieger { get; protected set; }					//!< NationSide that must besieging the structure as condition (for @c withSiegeCondition true)

	public TargetStructureIdentityCond()
    {
		membership = SetMembership.IsElementOf;
		structures = new List<Structure>();
		withSiegeCondition = false;
		siegeStatus = SiegeStatus.MustBeFree;
		besieger = null;
	}

	public override bool fromDictionary(Dictionary<string, object> parser)
	{
		if(parser == null)
		{
			return false;
		}

		base.fromDictionary(parser);

		// Membership
		membership = EnumTypes.str2EnumType<SetMembership>(ParserUtil.GetString(parser, "setElementOption"), SetMembership.IsElementOf);
		
		// Structures
		List<Guid> structIds = ParserUtil.GetGuidList(parser, "structIds");		// No default, this should have structures
		if(structIds != null)
		{
			for(int i = 0; i < structIds.Count; ++i)
			{
				this.structures.Add(new Structure(structIds[i]));
			}
		}

		// Siege
		withSiegeCondition = ParserUtil.GetBoolean(parser, "withSiegeCond", false);
		if(withSiegeCondition)
		{
			siegeStatus = EnumTypes.str2EnumType(ParserUtil.GetString(parser, "status"), SiegeStatus.MustBeFree);

			// besieger is read only for MustBeBesieged.
			if(siegeStatus == SiegeStatus.MustBeBesieged)
			{
				Guid besiegerId = ParserUtil.GetGuid(parser, "besiegerId");		// No default

				// An empty id leaves besieger null, so MustBeBesieged then yields no targets.
				if (besiegerId != Guid.Empty)
				{ 
					besieger = new NationSide(besiegerId);
				}
			}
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

		// Besieger
		if(besieger != null)
		{
			besieger = sc.NationSides[besieger.id];
		}
	}		

	public override bool evaluate(NationSide cardSide, ScenarioController sc, BattleController bc) 
	{
		Debugger.LogWarning("evaluate not implemented");
		return true;
	}
		
	
	public override IList getTargets(NationSide side, ScenarioController sc)
	{
		// We need to go thru all the Structures in the Scenario and evaluate the conditions, since they are not actually unique, they may be of the same archetype and identified per region
		List<Structure> targets = new List<Structure>();
		for(int i = 0; i < sc.Structures.count; ++i)
		{
			Structure st = sc.Structures[i];

			// Check condition
			if(membership == SetMembership.IsElementOf)
			{
				// Is the Structure in list?
				if(!structures.Contains( st ))
				{
					continue;
				}
			}
			else
			{
				// Is the Structure in list?
				if(structures.Contains( st ))
				{
					continue;
				}
			}

			// Is the Structure anywhere?
			Region r = sc.Regions.withStructure(st);
			// Structures placed in no region are never targets.
			if(r == null)
			{
				continue;	// It's not
			}

			// Any siege involvement?
			if(withSiegeCondition)
			{
				// Is the structure free?				
				if(siegeStatus == SiegeStatus.MustBeFree && !st.HasSiege(false) )
				{
					targets.Add(st);
				}
				else if(siegeStatus == SiegeStatus.MustBeBesieged && st.HasSiege(false) && besieger != null)
				{
                    // Nation of the Structure's region is the one besieged
                    NationSide rns = r.nationSide;

					// The besieger must be the side that owns the structure's region.
					if(besieger == rns)
					{
						// Check the structure's region's ownership is besieged by this Nation
						targets.Add(st);
					}
				}
			}
			else
			{
				// Card has no condition regarding current siege of structure
				targets.Add(st);
			}
		}

		// Returns an empty list, not null, when nothing matches.
		return targets;
	}		
}
