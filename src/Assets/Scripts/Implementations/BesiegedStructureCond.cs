/*
 * Counts listed structures that are besieged by one of the given sides, or that are free of siege,
 * and tests that count with an all, any, range or none operator. fromDictionary builds the
 * structures and sides from ids alone. updateIdModels replaces them with the scenario's objects
 * and drops unknown ids, so it has to run before evaluate.
 */
using System;
using System.Collections.Generic;

public class BesiegedStructureCond : GameEventCondition
{
	public SiegeStatus structureStatus { get; protected set; } = SiegeStatus.MustBeBesieged;

	public List<Structure> structures { get; protected set; } = new List<Structure>();

	public ConditionOptionsOperator op { get; protected set; } = ConditionOptionsOperator.AllOptions;

	public int minNumber { get; protected set; } = 0;

	public int maxNumber { get; protected set; } = 0;

	public List<NationSide> besiegers { get; protected set; } = null;

	public override bool fromDictionary(Dictionary<string, object> parser)
	{
		if (parser == null)
		{
			return false;
		}
		base.fromDictionary(parser);
		this.structureStatus = EnumTypes.str2EnumType<SiegeStatus>(ParserUtil.GetString(parser, "structStatus", ""), SiegeStatus.MustBeBesieged);
		this.op = EnumTypes.str2EnumType<ConditionOptionsOperator>(ParserUtil.GetString(parser, "operator", ""), ConditionOptionsOperator.AllOptions);
		List<Guid> guidList = ParserUtil.GetGuidList(parser, "structIds", new List<Guid>());
		this.structures = new List<Structure>();
		if (guidList != null)
		{
			for (int i = 0; i < guidList.Count; i++)
			{
				this.structures.Add(new Structure(guidList[i]));
			}
		}
		// The bounds are read only for InRange. With any other operator both stay 0.
		if (this.op == ConditionOptionsOperator.InRange)
		{
			this.minNumber = ParserUtil.GetInt32(parser, "minNumber", 0);
			this.maxNumber = ParserUtil.GetInt32(parser, "maxNumber", 0);
		}
		// The besieger list is built only in MustBeBesieged mode, and evaluate returns false in
		// that mode if the list is missing.
		if (this.structureStatus == SiegeStatus.MustBeBesieged)
		{
			List<Guid> besiegerIds = ParserUtil.GetGuidList(parser, "besiegerIds", new List<Guid>());
			this.besiegers = new List<NationSide>();
			if (besiegerIds != null)
			{
				for (int j = 0; j < besiegerIds.Count; j++)
				{
					this.besiegers.Add(new NationSide(besiegerIds[j]));
				}
			}
		}
		return true;
	}

	public override void updateIdModels(ScenarioController sc)
	{
		for (int i = 0; i < this.structures.Count; i++)
		{
			this.structures[i] = sc.Structures[this.structures[i].id];
		}
		this.structures.RemoveAll((Structure e) => e == null);
		if (this.besiegers != null)
		{
			for (int j = 0; j < this.besiegers.Count; j++)
			{
				this.besiegers[j] = sc.NationSides[this.besiegers[j].id];
			}
			this.besiegers.RemoveAll((NationSide e) => e == null);
		}
	}

	public override bool evaluate(NationSide cardSide, ScenarioController sc, BattleController bc)
	{
		if (this.structureStatus == SiegeStatus.MustBeBesieged && this.besiegers == null)
		{
			return false;
		}
		int besiegedCount = 0;
		int freeCount = 0;
		for (int i = 0; i < this.structures.Count; i++)
		{
			// A besieged structure is counted only in MustBeBesieged mode, and only when the
			// region holding it belongs to a listed besieger side. A structure found in no region
			// is not counted. In the other mode only structures without a siege are counted.
			if (this.structures[i].HasSiege(false))
			{
				if (this.structureStatus == SiegeStatus.MustBeBesieged)
				{
					Region region = sc.Regions.withStructure(this.structures[i]);
					if (!(region == null))
					{
						NationSide nationSide = region.nationSide;
						if (this.besiegers.Contains(nationSide))
						{
							besiegedCount++;
						}
					}
				}
			}
			else
			{
				freeCount++;
			}
		}
		// With 3 structures and 2 counted, AllOptions gives false, AnyOption true, InRange 1..2
		// true and NoneOption false. An empty structure list passes AllOptions because 0 equals 0.
		if (this.structureStatus == SiegeStatus.MustBeBesieged)
		{
			switch (this.op)
			{
			case ConditionOptionsOperator.AllOptions:
				return besiegedCount == this.structures.Count;
			case ConditionOptionsOperator.AnyOption:
				return besiegedCount > 0;
			case ConditionOptionsOperator.InRange:
				return besiegedCount >= this.minNumber && besiegedCount <= this.maxNumber;
			case ConditionOptionsOperator.NoneOption:
				return besiegedCount == 0;
			}
		}
		else
		{
			switch (this.op)
			{
			case ConditionOptionsOperator.AllOptions:
				return freeCount == this.structures.Count;
			case ConditionOptionsOperator.AnyOption:
				return freeCount > 0;
			case ConditionOptionsOperator.InRange:
				return freeCount >= this.minNumber && freeCount <= this.maxNumber;
			case ConditionOptionsOperator.NoneOption:
				return freeCount == 0;
			}
		}
		// Reached for any operator value the switches above do not handle.
		return false;
	}
}
