using System;
using System.Collections.Generic;
using System.Collections;
using PELSARAEngine;

/// <summary>
/// Yields unit stacks from all sides whose unit count is within an inclusive range and whose
/// region's terrain is not excluded.
/// </summary>
public class TargetStackCond : TargetTypeCondition
{

	public int minNumberUnits { get; protected set; }         //!< Min. number of Units a stack must have to be accepted as target
	public int maxNumberUnits { get; protected set; }         //!< Max. number of Units a stack must have to be accepted as target
	public List<Terrain> excludedTerrains { get; protected set; }       //!< Specific terrains the target must NOT be

    public TargetStackCond()
	{
		// Missing minUnits and maxUnits give 0..0, which accepts only stacks with no units.
		minNumberUnits = 0;
		maxNumberUnits = 0;
		excludedTerrains = null;
	}

	public override bool fromDictionary(Dictionary<string, object> parser)
	{
		if(parser == null)
		{
			return false;
		}

		base.fromDictionary(parser);

		// Number of Units
		minNumberUnits = ParserUtil.GetInt32(parser, "minUnits", 0);
		maxNumberUnits = ParserUtil.GetInt32(parser, "maxUnits", 0);

		List<Guid> excludedTerrainsIds = ParserUtil.GetGuidList(parser, "exclTerrainTypes");		// No default
		// excludedTerrains stays null when the key is absent, which turns off terrain filtering.
		if(excludedTerrainsIds != null)
		{
			excludedTerrains = new List<Terrain>();

			for(int i = 0; i < excludedTerrainsIds.Count; ++i)
			{
				excludedTerrains.Add(new Terrain(excludedTerrainsIds[i]));
			}
		}

		return true;
	}

	public override void updateIdModels(ScenarioController sc)
	{
		// If this is not null, it will have proper references (and not empty ids)
		if (excludedTerrains != null)
		{
			for (int i = 0; i < excludedTerrains.Count; ++i)
			{
				// Terrains not found by id become null and are removed below.
				excludedTerrains[i] = sc.Terrains.terrainFor(excludedTerrains[i].id);
			}

			excludedTerrains.RemoveAll(e => e == null);
		}
	}		
	
	public override bool evaluate(NationSide cardSide, ScenarioController sc, BattleController bc)
	{
		Debugger.LogWarning("evaluate not implemented");
		return true;
	}
		
	public override IList getTargets(NationSide side, ScenarioController sc)
	{
        // We must go thru all regions and find their stacks
        List<UnitStack> stacks = new List<UnitStack>();
		List<UnitStack> theStacks = new List<UnitStack>();

        for (int i = 0; i < sc.NationSides.count; ++i)
        {
            NationSide n = sc.NationSides[i];

			var list = sc.Regions.regionsStacksFor(n, true);

			if (list != null)
			{ 
				for(int l = 0;l<list.stackCount;++l)
				{
					theStacks.Add(list[l]);
				}
			}
        }

        // Check the number of Units on each stack matches the condition
        for (int i = 0; i < theStacks.Count; ++i)
        {
            UnitStack st = theStacks[i];

            // Not a stack for accepted range
			if(st.count < minNumberUnits || st.count > maxNumberUnits)
			{
				continue;
			}

			// Is there any terrain exclusion?
			if (excludedTerrains != null && excludedTerrains.Count > 0)
			{
				// Check the target if in excluded terrain
				Region r = sc.Regions.regionWith(st[0], true, false);

				// Is the target on excluded terrain?
				if (r.currentTerrain != null && excludedTerrains.Contains(r.currentTerrain))
				{
					continue;
				}
			}

			// Add to list of valid targets
			stacks.Add(st);
        }

		// Returns an empty list, not null, when nothing matches.
		return stacks;
	}
}
