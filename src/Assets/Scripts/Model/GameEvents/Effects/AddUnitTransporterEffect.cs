/*
 * Defines a game-event effect that loads cargo units aboard transporter units for the event's
 * side. Setup comes from a scenario dictionary, and updateIdModelsImpl then swaps the id-only
 * side, transporters, escort and destination for the scenario's live models. canBeAppliedImpl
 * checks that setup and leaves the final decision to a Reinforcement built from this effect.
 * applyImpl attaches each listed cargo unit that is not already on the map to its transporter. The
 * effect targets units and stays active until the Reinforcements phase.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class AddUnitTransporterEffect : GameEventEffect
{
    public NationSide side { get; protected set; }

    public List<UnitTransporterLoaded> transporters { get; protected set; }

    public List<Unit> escort { get; protected set; }

    public LocationSelection destination { get; protected set; }

    public List<Unit> Transporters
    {
        get
        {
            // Builds a new list of the carrying units in the order of the transporters list, so
            // changing the returned list leaves transporters untouched.
            return this.transporters.Select<UnitTransporterLoaded, Unit>((Func<UnitTransporterLoaded, Unit>) (t => t.transporter)).ToList<Unit>();
        }
    }

    public AddUnitTransporterEffect()
    {
        this.side = (NationSide) null;
        this.transporters = new List<UnitTransporterLoaded>();
        this.escort = new List<Unit>();
        this.destination = (LocationSelection) null;
        this.possibleTargetTypes = new List<GameEventEffectTargetType>()
    {
      GameEventEffectTargetType.Units
    };
        this.activeUntilPhase = GamePhaseType.Reinforcements;
    }

    protected override bool canBeAppliedImpl(
      ScenarioController sc,
      BattleController bc,
      GameEventEffectTargetType prevTargetType)
    {
        // Refuses the effect when there is no scenario or no side, when the side differs from the
        // owning event's side, or when no transporters are set. It also refuses when the
        // destination is missing, is of the Stacks type, or counts fewer than one location for
        // this side in the current regions.
        if (sc == null || this.side == (NationSide)null || this.side != this.evt.Side || (ListUtil.isNullOrEmpty((IList)this.transporters) || this.destination == null) || this.destination.type == LocationType.Stacks || this.destination.count(sc.Regions, this.side) < 1)
            return false;
        // The last check is delegated to a Reinforcement for the current turn that is built from
        // this effect and the event, called with false and 0.
        return new Reinforcement(this, sc.CurrentTurn, sc.Regions, this.evt).CanBeApplied(sc, false, 0);
    }

    protected override List<GEEFeedback> applyImpl(
      ScenarioController sc,
      BattleController bc)
    {
        if (sc == null)
            return (List<GEEFeedback>)null;
        if (this.transporters != null)
        {
            for (int index = 0; index < this.transporters.Count; ++index)
            {
                UnitTransporterLoaded transporter = this.transporters[index];
                for (int i = 0; i < transporter.loaded.Count; ++i)
                {
                    Unit unit = transporter.loaded[i];
                    // Skips null entries and units whose pool status is already On_Map, so a unit
                    // already placed is not loaded a second time.
                    if (unit != (Unit)null && unit.PoolStatus != UnitStatusType.On_Map)
                        transporter.transporter.AddTransportedUnit(sc.Units, unit);
                }
            }
        }
        // A non-null empty list means the effect applied with nothing to report; null is returned
        // only when there is no scenario.
        return new List<GEEFeedback>();
    }

    protected override bool fromDictionaryImpl(
      Dictionary<string, object> paramsDict,
      bool fromSave)
    {
        // A save load reads nothing here.
        if (fromSave)
            return true;
        this.side = new NationSide(ParserUtil.GetGuid(paramsDict, "sideId", new Guid()));
        if (paramsDict.ContainsKey("transporters"))
        {
            // If the key is present the list is replaced even when its value is empty or not a
            // list, which leaves no transporters and makes canBeAppliedImpl refuse.
            this.transporters = new List<UnitTransporterLoaded>();
            if (paramsDict["transporters"] is List<object> objList && ListUtil.isNotEmpty<object>(objList))
            {
                foreach (object obj in objList)
                {
                    if (obj != null)
                    {
                        UnitTransporterLoaded utl = new UnitTransporterLoaded();
                        utl.fromDictionary(obj as Dictionary<string, object>, false);
                        this.transporters.Add(utl);
                    }
                }
            }
        }
        if (paramsDict.ContainsKey("escort"))
            this.escort = Util.createModelListFromDict<Unit>(paramsDict, "escort", this.escort);
        if (paramsDict.ContainsKey("destination"))
        {
            this.destination = new LocationSelection();
            this.destination.fromDictionary(ParserUtil.GetGeneric<Dictionary<string, object>>(paramsDict, "destination"));
        }
        return true;
    }

    protected override void updateIdModelsImpl(ScenarioController sc)
    {
        if (this.side != (NationSide)null)
            this.side = sc.NationSides[this.side.id];
        if (ListUtil.isNotEmpty<UnitTransporterLoaded>(this.transporters))
        {
            foreach (UnitTransporterLoaded transporter in this.transporters)
                transporter.updateIdModels(sc);
        }
        if (ListUtil.isNotEmpty<Unit>(this.escort))
        {
            for (int index = 0; index < this.escort.Count; ++index)
                this.escort[index] = sc.Units[this.escort[index].id];
            // Each escort unit is first resolved by id, and any entry that comes back null is then
            // dropped, so only live units remain.
            this.escort.RemoveAll((Predicate<Unit>)(u => u == (Unit)null));
        }
        if (this.destination == null)
            return;
        this.destination.updateIdModels(sc);
    }
}
