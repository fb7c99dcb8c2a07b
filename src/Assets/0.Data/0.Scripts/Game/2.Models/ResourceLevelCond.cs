using System;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// Tests one side's gold or victory points against an inclusive range, against every compared side,
/// or both.
/// </summary>
public class ResourceLevelCond : GameEventCondition
{

	public NationSide side { get; protected set; }            //!< NationSide ResourceLevelCond checks against
	public ResourceType resourceType { get; protected set; }	//!< Type of resource related to this condition
	public bool inRange { get; protected set; }   //!< Condition type refers to level of resource (true) or to the comparison between current level and level in another NationSide (false)
															//!< The minimum level required by this condition (only if @c inRange true)
	public int minLevel { get; protected set; }
	//!< The maximum level required by this condition (only if @c inRange true)
	public int maxLevel { get; protected set; }
	//!< The comparison type for this condition (only if @c inRange false)
	public SideValueComparison comparison { get; protected set; }
	//!< The NationSide against which @c side being compared (only if @c inRange false)
	public List<NationSide> comparedSides { get; protected set; }

    public ResourceLevelCond()
	{
		side = null;
		resourceType = ResourceType.Gold;
		// fromDictionary overwrites this with false when the inRange key is absent.
		inRange = true;
		minLevel = 0;
		maxLevel = 0;
		comparison = SideValueComparison.NoComparison;
		comparedSides = null;
	}

	public override bool fromDictionary(Dictionary<string, object> parser)
	{
		if(parser == null)
		{
			return false;
		}

		base.fromDictionary(parser);

		Guid sideId = ParserUtil.GetGuid(parser, "sideId");
		if(sideId != Guid.Empty)
		{
			// An empty id leaves side null.
			side = new NationSide(sideId);
		}

		resourceType = EnumTypes.str2EnumType(ParserUtil.GetString(parser, "resourceType", ""), ResourceType.Gold);

		inRange = ParserUtil.GetBoolean(parser, "inRange", false);
		if(inRange)
		{
			minLevel = ParserUtil.GetInt32(parser, "minLevel", 0);
			maxLevel = ParserUtil.GetInt32(parser, "maxLevel", 0);
		}

		// Comparison info
		comparison = EnumTypes.str2EnumType(ParserUtil.GetString(parser, "compOp", ""), SideValueComparison.NoComparison);
		// comparedSides stays null unless a comparison operator is given.
		if(comparison != SideValueComparison.NoComparison)
		{
			comparedSides = new List<NationSide>();

			List<Guid> compIds = ParserUtil.GetGuidList(parser, "compSideIds");		// No default, it must have sides
			if(compIds != null)
			{
				for(int i = 0; i < compIds.Count; ++i)
				{
					this.comparedSides.Add(new NationSide(compIds[i]));
				}
			}
		}

		return true;
	}

	public override void updateIdModels(ScenarioController sc)
	{
        // Update Side
		if(side != null)
		{
			side = sc.NationSides[side.id];
		}

     	// Update Compared Sides
		 if(comparedSides != null)
		{
			 for(int i = 0; i < comparedSides.Count; ++i)
			{
				comparedSides[i] = sc.NationSides[comparedSides[i].id];
			}

			 // Sides not found by id are dropped, which can leave the list empty.
			 comparedSides.RemoveAll(e => e == null);
		}
	}

	public override bool evaluate(NationSide cardSide, ScenarioController sc, BattleController bc)
	{
		// First evaluate self
		int level = -1;
		switch(resourceType)
		{
			case ResourceType.Gold:
				level = side.resources.gold;
				break;

			case ResourceType.VictoryPoints:
				level = side.resources.victoryPoints;
				break;

			default:
				// Only gold and victory points are supported; other types always fail.
				return false;
		}

		// Is it a range check?
		if(inRange)
		{
			if(level < minLevel || level > maxLevel)
			{
				return false;
			}
		}

		// No comparison?
		if(comparison == SideValueComparison.NoComparison || comparedSides.Count == 0)
		{
			return true;
		}

		// Check all compared sides
		for(int i = 0; i < comparedSides.Count; ++i)
		{
			NationSide compSide = comparedSides[i];

			// Skip self in the comparison (otherwise it must apply to all)
			if(compSide == side)
			{
				continue;
			}

			// Get compared level
			int compLevel = 0;
			if(resourceType == ResourceType.Gold)
			{
				compLevel = compSide.resources.gold;
			}
			else
			{
				compLevel = compSide.resources.victoryPoints;
			}

			// Check with it the function specifies
			switch(comparison)
			{
				case SideValueComparison.EqualOtherSide:
					if(level != compLevel)
					{
						return false;
					}
					break;

				case SideValueComparison.LessEqualOtherSide:
					if(level > compLevel)
					{
						return false;
					}
					break;

				case SideValueComparison.LessThanOtherSide:
					if(level >= compLevel)
					{
						return false;
					}
					break;

				case SideValueComparison.MoreEqualOtherSide:
					if(level < compLevel)
					{
						return false;
					}
					break;

				case SideValueComparison.MoreThanOtherSide:
					if(level <= compLevel)
					{
						return false;
					}
					break;
			}
		}

		return true;
	}
}
