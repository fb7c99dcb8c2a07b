/*
 * Marks the chosen units as supplied with a permanent, non-removable SuppliedByCard bonus. When
 * preventSiege and a location are set, it also gives each structure in the location's regions a
 * StructureNoSiege bonus. supplyTargets picks the units: the unit selection, narrowed to the
 * location only when restrictLocation is on and a location exists. Units are kept in
 * modifiedModels and the protected structures in pProtectedStructures; cancelImpl itself only
 * clears the structures. After a load, updateIdModelsImpl rebinds the location and units and, for
 * an active effect, rebuilds the structure list so cancel can still reach them.
 */
using System.Collections.Generic;

/// <summary>
/// Game event effect that keeps the selected units supplied (SuppliedByCard), optionally only those in a location,
/// and optionally prevents the sieges of the structures in that location.
/// </summary>
public class SupplyStackEffect : GameEventEffect
{
    public bool preventSiege { get; protected set; }
    public bool restrictLocation { get; protected set; }
    public MapZone location { get; protected set; }

    /// <summary>
    /// Structures that received the StructureNoSiege modifier. The list is null when none were
    /// protected or after cancel.
    /// </summary>
    protected List<Structure> pProtectedStructures;

    public SupplyStackEffect()
    {
        preventSiege = false;
        restrictLocation = false;
        location = null;
        possibleTargetTypes = new List<GameEventEffectTargetType>() { GameEventEffectTargetType.Units, GameEventEffectTargetType.Stacks };
    }

    protected override bool canBeAppliedImpl(ScenarioController sc, BattleController bc, GameEventEffectTargetType prevTargetType)
    {
        // An empty selection, or a location filter that keeps no unit, makes the effect
        // inapplicable.
        return unitSelection != null && supplyTargets().Count > 0;
    }

    protected List<Unit> supplyTargets()
    {
        UnitStack units = unitSelection.units();
        if (Util.isNullOrEmpty(units))
            return new List<Unit>();
        // restrictLocation without a location is ignored, and every selected unit is supplied.
        if (restrictLocation && location != null)
            return location.filterUnits(units, true);
        return units.ToList();
    }

    protected override List<GEEFeedback> applyImpl(ScenarioController sc, BattleController bc)
    {
        // The value is 0: being supplied is carried by the modifier's type, not by an amount.
        Modificator mod = new Modificator(ModificatorEffectType.SuppliedByCard, ModificatorType.Bonus, ModificatorDurationType.Permanent,
            getModificatorDesc("CardModificator_SupplyStack"), 0, GamePhaseType.None, this, false);
        mod.removable = false;

        List<Unit> units = supplyTargets();
        for (int i = 0; i < units.Count; i++)
            units[i].AddModifier(mod);
        modifiedModels = units;

        // preventSiege does not depend on restrictLocation, so the location's structures are
        // protected even when units outside the location were supplied.
        if (preventSiege && location != null)
        {
            Modificator noSiege = new Modificator(ModificatorEffectType.StructureNoSiege, ModificatorType.Bonus, ModificatorDurationType.Permanent,
                getModificatorDesc("CardModificator_SupplyStack"), 0, GamePhaseType.None, this, false);
            noSiege.removable = false;
            pProtectedStructures = new List<Structure>();
            foreach (Region region in location.regions(DomainType.All))
            {
                // Regions without a structure are skipped.
                Structure structure = region?.structure;
                if (structure == null)
                    continue;
                structure.AddModifier(noSiege);
                pProtectedStructures.Add(structure);
            }
        }

        // The feedback gets its own copy of the unit list, separate from the list held in
        // modifiedModels.
        return new List<GEEFeedback>() { new GEEFeedback(GEEFeedbackType.UnitsSupplied, new List<Unit>(units), this) };
    }

    protected override List<GEEFeedback> cancelImpl(ScenarioController sc, BattleController bc)
    {
        if (pProtectedStructures != null)
        {
            for (int i = 0; i < pProtectedStructures.Count; i++)
                pProtectedStructures[i].RemoveModifiers(this);
            // Clearing the list makes a second cancel do nothing.
            pProtectedStructures = null;
        }
        return null;
    }

    protected override bool fromDictionaryImpl(Dictionary<string, object> paramsDict, bool fromSave)
    {
        if (fromSave)
        {
            if (paramsDict.ContainsKey("modifiedModels"))
                modifiedModels = Util.createModelListFromDict<Unit>(paramsDict, "modifiedModels", null);
            return true;
        }
        preventSiege = ParserUtil.GetBoolean(paramsDict, "preventSiege", false);
        restrictLocation = ParserUtil.GetBoolean(paramsDict, "restrictLocation", false);
        // Without a location entry, location stays null, and both restrictLocation and
        // preventSiege then have no effect.
        if (paramsDict.ContainsKey("location"))
        {
            location = new MapZone();
            location.fromDictionary(ParserUtil.GetGeneric<Dictionary<string, object>>(paramsDict, "location"));
        }
        return true;
    }

    protected override void updateIdModelsImpl(ScenarioController sc)
    {
        if (location != null)
            location.updateIdModels(sc);
        if (modifiedModels != null)
        {
            List<Unit> units = new List<Unit>();
            for (int i = 0; i < modifiedModels.Count; i++)
            {
                Unit unit = sc.Units[((Unit)modifiedModels[i]).id];
                if (unit != null)
                    units.Add(unit);
            }
            modifiedModels = units;
        }
        // Only the list is rebuilt here, from the location rather than from save data; no modifier
        // is added again.
        if (active && preventSiege && location != null)
        {
            pProtectedStructures = new List<Structure>();
            foreach (Region region in location.regions(DomainType.All))
                if (region?.structure != null)
                    pProtectedStructures.Add(region.structure);
        }
    }
}
