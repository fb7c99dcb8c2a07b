/*
 * Passes when the battle's region lies inside a configured map zone, or outside it when
 * notInSpecifiedLocations is set, and, if requested, sits on one of a list of terrains.
 * fromDictionary builds the terrains from ids alone. updateIdModels must then swap them for the
 * scenario's terrain objects before evaluate compares them with the region's terrain.
 */
using System;
using System.Collections.Generic;

public class BattleInZoneCond : GameEventCondition
{
	public bool anywhere { get; protected set; } = false;

	public bool notInSpecifiedLocations { get; protected set; } = false;

	public MapZone zone { get; protected set; } = null;

	public bool onlyOnSpecifiedTerrains { get; protected set; } = false;

	public List<Terrain> terrainTypes { get; protected set; } = null;

	public override bool fromDictionary(Dictionary<string, object> parser)
	{
		if (parser == null)
		{
			return false;
		}
		base.fromDictionary(parser);
		this.anywhere = ParserUtil.GetBoolean(parser, "anywhere", false);
		this.onlyOnSpecifiedTerrains = ParserUtil.GetBoolean(parser, "onSpecTerrains", false);
		// The zone is read only when anywhere is false. With anywhere set, zone stays null and
		// evaluate skips the zone test.
		if (!this.anywhere)
		{
			this.notInSpecifiedLocations = ParserUtil.GetBoolean(parser, "notInSpecifiedZone", false);
			this.zone = new MapZone();
			this.zone.fromDictionary(ParserUtil.GetGeneric<Dictionary<string, object>>(parser, "zone", null));
		}
		if (this.onlyOnSpecifiedTerrains)
		{
			List<Guid> guidList = ParserUtil.GetGuidList(parser, "terrainTypes", new List<Guid>());
			this.terrainTypes = new List<Terrain>();
			if (guidList != null)
			{
				for (int i = 0; i < guidList.Count; i++)
				{
					this.terrainTypes.Add(new Terrain(guidList[i]));
				}
			}
		}
		return true;
	}

	public override void updateIdModels(ScenarioController sc)
	{
		if (this.zone != null)
		{
			this.zone.updateIdModels(sc);
		}
		if (this.terrainTypes != null)
		{
			for (int i = 0; i < this.terrainTypes.Count; i++)
			{
				this.terrainTypes[i] = sc.Terrains.terrainFor(this.terrainTypes[i].id);
			}
			// Ids the scenario cannot resolve are dropped. If every id drops, the terrain test
			// fails for every battle.
			this.terrainTypes.RemoveAll((Terrain el) => el == null);
		}
	}

	/// <summary>
	/// Returns false when no battle controller is given.
	/// </summary>
	public override bool evaluate(NationSide cardSide, ScenarioController sc, BattleController bc)
	{
		if (bc == null)
		{
			return false;
		}
		if (!this.anywhere && this.zone != null)
		{
			bool inZone = this.zone.contains(bc.Region);
			if (this.notInSpecifiedLocations)
			{
				if (inZone)
				{
					return false;
				}
			}
			else if (!inZone)
			{
				return false;
			}
		}
		return !this.onlyOnSpecifiedTerrains || this.terrainTypes.Contains(bc.Region.currentTerrain);
	}
}
