/*
 * Rewrites the region connections of named map areas by attaching permanent, non-removable
 * modifiers that set a new connection type and, for each nation side, a new locomotion type,
 * following from-to rules. The area names and both rule lists come from the event dictionary,
 * where ConnectionTransformation parses each connection rule and LocomotionTransformation each
 * locomotion rule; rules that fail to parse are dropped. applyImpl walks areas, then their
 * regions, then each region's connections, and records every connection it touched in
 * modifiedModels, which saves restore and updateIdModelsImpl re-resolves by id.
 */
using System.Collections.Generic;
using System;


/// <summary>
/// One connection-type rule: a connection whose type id equals fromType is given the connection
/// type with id toType.
/// </summary>
public class ConnectionTransformation
{
	public Guid fromType
	{
		get; private set;
	}

	public Guid toType
	{
		get; private set;
	}

	public ConnectionTransformation()
	{
		this.fromType = Guid.Empty;
		this.toType = Guid.Empty;
	}

	/// <summary>
	/// Returns false unless both "from" and "to" yield a non-empty Guid, and the caller then drops
	/// the rule; a dictionary with a valid "from" but no "to" still fails.
	/// </summary>
	public bool fromDictionary(Dictionary<String, object> dict)
	{
		if (dict == null)
		{
			return false;
		}
		this.fromType = ParserUtil.GetGuid(dict, "from", this.fromType);
		if (this.fromType == Guid.Empty)
		{
			return false;
		}
		this.toType = ParserUtil.GetGuid(dict, "to", this.toType);
		if (this.toType == Guid.Empty)
		{
			return false;
		}
		return true;
	}
}


/// <summary>
/// Changes a connection, replacing it, or changing its locomotion in the given areas
/// </summary>
public class ConnectionTransformationEffect : GameEventEffect
{
	private List<ConnectionTransformation> connTransfs;
	private List<LocomotionTransformation> locoTransfs;
	private List<String> areas;

	public ConnectionTransformationEffect() : base()
	{
		this.areas = null;
		this.connTransfs = null;
		this.locoTransfs = null;
	}

	protected override bool canBeAppliedImpl(ScenarioController sc, BattleController bc, GameEventEffectTargetType prevTargetType)
	{
		// Needs at least one area and at least one non-empty rule list.
		return ListUtil.isNotEmpty(this.areas) &&
			(ListUtil.isNotEmpty(this.connTransfs) || ListUtil.isNotEmpty(this.locoTransfs));
	}

	protected override List<GEEFeedback> applyImpl(ScenarioController sc, BattleController bc)
	{
		// Tracks regions already handled, so a region listed under two areas is processed once.
		HashSet<Region> regionsAffected = new HashSet<Region>();
		this.modifiedModels = new List<RegionConnection>();
		for (int i = 0; i < this.areas.Count; i++)
		{
			RegionList rs = sc.Regions.regionsForArea(this.areas[i]);
			if (!Util.isNullOrEmpty(rs))
			{
				for (int j = 0; j < rs.Count; j++)
				{
					Region r = rs[j];
					if (!regionsAffected.Contains(r))
					{
						regionsAffected.Add(r);
						RegionConnection[] rconns = r.connections;
						if (!ListUtil.isNullOrEmpty(rconns))
						{
							for (int k = 0; k < rconns.Length; k++)
							{
								RegionConnection rc = rconns[k];
								// A connection reached through more than one region is transformed
								// only once per application, so it does not get duplicate
								// modifiers here.
								if (!this.modifiedModels.Contains(rc))
								{
									this.modifiedModels.Add(rc);
									this.TransformConnectionType(sc, rc);
									this.TransformLocomotionType(sc, rc);
								}
							}
						}
					}
				}
			}
		}
		// No feedback is produced; the changes exist only as the added modifiers.
		return new List<GEEFeedback>();
	}

	private void TransformConnectionType(ScenarioController sc, RegionConnection c)
	{
		if (ListUtil.isNullOrEmpty(this.connTransfs))
		{
			return;
		}
		// Connections with no current type are left alone.
		Guid type = c.Type != null ? c.Type.id : Guid.Empty;
		if (type == Guid.Empty)
		{
			return;
		}
		foreach (ConnectionTransformation ct in this.connTransfs)
		{
			// The first rule whose fromType matches and whose toType names an existing connection
			// type wins; a match whose target type is not found falls through to later rules.
			if (ct.fromType == type)
			{
				ConnectionType newType = sc.ConnectionTypes[ct.toType];
				if (newType != null)
				{
					Modificator newTypeMod = new Modificator(ModificatorEffectType.SetConnectionType,
						ModificatorType.Alteration, ModificatorDurationType.Permanent, String.Empty,
						new List<Guid>() { newType.id }, GamePhaseType.None, this, false);
					newTypeMod.removable = false;
					c.AddModifier(newTypeMod);
					return;
				}
			}
		}
	}

	private void TransformLocomotionType(ScenarioController sc, RegionConnection c)
	{
		if (ListUtil.isNullOrEmpty(this.locoTransfs))
		{
			return;
		}
		// Each side is checked separately because locomotion type is read per side; the modifier
		// carries the side id and the new type's name as a string.
		int sideCount = sc.NationSides.count;
		for (int i = 0; i < sideCount; i++)
		{
			NationSide side = sc.NationSides[i];
			LocomotionType lt = c.LocoType(side);
			foreach (LocomotionTransformation lct in this.locoTransfs)
			{
				if (lct.fromType == lt)
				{
					Modificator newLocoMod = new Modificator(ModificatorEffectType.SetLocomotionType,
						ModificatorType.Alteration, ModificatorDurationType.Permanent, String.Empty,
						new List<Guid>() { side.id }, new List<string>() { lct.toType.ToString() }, GamePhaseType.None, this, false);
					newLocoMod.removable = false;
					c.AddModifier(newLocoMod);
					// Only the first matching locomotion rule applies to a given side.
					break;
				}
			}
		}
	}

	protected override bool fromDictionaryImpl(Dictionary<String, object> paramsDict, bool fromSave)
	{
		this.areas = ParserUtil.GetStringList(paramsDict, "areas", this.areas);
		if (paramsDict.ContainsKey("connections"))
		{
			List<object> cts = paramsDict["connections"] as List<object>;
			if (ListUtil.isNotEmpty(cts))
			{
				// The list is created even if every entry fails to parse; canBeAppliedImpl then
				// treats the empty list as having no rules.
				this.connTransfs = new List<ConnectionTransformation>();
				for (int i = 0; i < cts.Count; i++)
				{
					ConnectionTransformation ct = new ConnectionTransformation();
					if (ct.fromDictionary(cts[i] as Dictionary<String, object>))
					{
						this.connTransfs.Add(ct);
					}
				}
			}
		}
		if (paramsDict.ContainsKey("locomotions"))
		{
			List<object> lts = paramsDict["locomotions"] as List<object>;
			if (ListUtil.isNotEmpty(lts))
			{
				this.locoTransfs = new List<LocomotionTransformation>();
				for (int i = 0; i < lts.Count; i++)
				{
					LocomotionTransformation lt = new LocomotionTransformation();
					if (lt.fromDictionary(lts[i] as Dictionary<String, object>))
					{
						this.locoTransfs.Add(lt);
					}
				}
			}
		}
		// Only saves carry modifiedModels; area and rule data are read on both paths.
		if (fromSave && paramsDict.ContainsKey("modifiedModels"))
		{
			this.modifiedModels = Util.createModelListFromDict<RegionConnection>(paramsDict, "modifiedModels");
		}
		return true;
	}

	protected override void updateIdModelsImpl(ScenarioController sc)
	{
		if (this.modifiedModels != null)
		{
			List<RegionConnection> checkedMods = new List<RegionConnection>();
			for (int i = 0; i < this.modifiedModels.Count; i++)
			{
				// Connections whose id no longer resolves are dropped.
				RegionConnection cmdl = sc.RegionsConnections[(this.modifiedModels[i] as RegionConnection).id];
				if (cmdl != null)
				{
					checkedMods.Add(cmdl);
				}
			}
			this.modifiedModels = checkedMods;
		}
	}
}
