/*
 * Builds the current player's reinforcement queue each time the phase is checked, and holds the
 * reinforcement templates that feed it. canExecute rebuilds nextReinforcements from three sources:
 * unit-transporter card effects, revive effects that already carry a prepared reinforcement, and
 * the stored properties list with any side delay applied. Heal effects and the remaining revive
 * effects go onto separate stacks. execute then credits replacement-only entries to the side's
 * replacement pool. The GUI walks the remaining queue through getNextReinforcement, whose cursor
 * is reset by every canExecute. properties is loaded from both the 'reinforcements' and
 * 'addReinforcements' keys, but only additional entries are saved back, under 'addReinforcements'.
 */
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Models a reinforcement phase of the game.
/// To get showed use the scene 'GUI_Reinforcement'.
/// </summary>
public class PhaseReinforcement : Phase
{
    /// <summary>
    /// Template reinforcements kept across turns. canExecute queues a new Reinforcement built from
    /// each applicable entry, so the entry itself stays here for later turns.
    /// </summary>
    protected List<Reinforcement> properties;
    /// <summary>
    /// Queue handed to the GUI for this phase. It is null until the first entry is added, and
    /// canExecute clears it rather than replacing it, so later code checks for both null and empty.
    /// </summary>
    private List<Reinforcement> nextReinforcements;

    /// <summary>
    /// Both stacks are null after resetImpl and are recreated by every canExecute.
    /// </summary>
    public Stack<HealUnitsEffect> healEffects { get; protected set; }
    public Stack<ReviveUnitsEffect> reviveEffects { get; private set; }

    /// <summary>
    /// Cursor of getNextReinforcement; -1 means no entry has been handed out yet, because the
    /// getter increments before reading.
    /// </summary>
    private int reinfIndex = -1;

    /// <summary>
    /// Creates a new PhaseReinforcement object.
    /// </summary>
    public PhaseReinforcement()
    {
        properties = null;
        nextReinforcements = null;
    }

    /// <summary>
    /// <inheritDoc/>
    /// </summary>
    public override void resetImpl(bool loading = false)
    {
        // The scene name is built from the runtime type name, so a subclass gets a scene of its
        // own.
        initSceneName = SharedData.guiPhaseScenePrefix + GetType().ToString();
        showNextPhaseButton = false;

        type = GamePhaseType.Reinforcements;

        name = SharedData.phaseNames[type];
        healEffects = null;
        reviveEffects = null;

        nextReinforcements = null;
        cancelInitScene = false;

        // properties is dropped only on load, where fromDictionary refills it; ordinary resets
        // keep the templates and additions made with addReinforcement.
        if (loading) properties = null;
    }

    public override bool applyMapModification(Map map)
    {
        if (!base.applyMapModification(map)) return false;

        // Selection is turned off in each of the four domains while this phase runs.
        map.setAllowedSelectionDomain(false, DomainType.Air);
        map.setAllowedSelectionDomain(false, DomainType.Land);
        map.setAllowedSelectionDomain(false, DomainType.Sea);
        map.setAllowedSelectionDomain(false, DomainType.Space);

        return true;
    }

    /// <summary>
    /// <see cref="Phase#canExecute"/>
    /// </summary>
    public override bool canExecute(ScenarioController sController)
    {
        if (!base.canExecute(sController)) return false;

        CardDeck cDeck = null;
        List<AbstractGameEvent> evts = new List<AbstractGameEvent>();
        // Restarts the cursor so the rebuilt queue is walked from its first entry.
        reinfIndex = -1;

        if (nextReinforcements != null)
            nextReinforcements.Clear();

        AbstractGameEvent evt;
        // Reinforcements based on cards.
        cDeck = sController.Cards.toDeck.withEffect(GameEventEffectType.CE_AddUnitTransporter, true);
        evts.AddRange(cDeck.ToGameEvents());
        // Reinforcements based on persistent cards.
        evts.AddRange(sController.Events.EventsWithEffect(GameEventEffectType.CE_AddUnitTransporter, true));

        int evtCount = evts.Count;
        for (int i = 0; i < evtCount; i++)
        {
            evt = evts[i];
            if (evt == null) continue;

            List<GameEventEffect> effects = evt.GetEffectsToApply();
            if (effects == null) continue;

            int count = effects.Count;
            for (int j = 0; j < count; j++)
            {
                AddUnitTransporterEffect effect = effects[j] as AddUnitTransporterEffect;
                if (effect == null || !effect.active) continue;

                // Each active transporter effect becomes one reinforcement, tied to the current
                // turn, the regions and its source event. Only the applicable ones are queued, and
                // their card is marked as recently active.
                Reinforcement newAddedReinforcement = new Reinforcement(effect, 
                                                                        sController.CurrentTurn, 
                                                                        sController.Regions,
                                                                        evt);
                if (newAddedReinforcement.CanBeApplied(sController))
                {
                    if (nextReinforcements == null)
                        nextReinforcements = new List<Reinforcement>();

                    nextReinforcements.Add(newAddedReinforcement);

                    sController.Cards.addToRecentlyActive(evt as Card);
                }
            }
        }

        evts.Clear();

        // Heals based on cards.
        cDeck = sController.Cards.toDeck.withEffect(GameEventEffectType.CE_HealUnits, true);
        evts.AddRange(cDeck.ToGameEvents());
        // Heals based on persistent cards.
        evts.AddRange(sController.Events.EventsWithEffect(GameEventEffectType.CE_HealUnits, true));

        healEffects = new Stack<HealUnitsEffect>();

        evtCount = evts.Count;
        for (int i = 0; i < evtCount; i++)
        {
            evt = evts[i];
            if (evt == null) continue;

            // A heal is skipped when its event was played this turn by the side now playing. The
            // same event played by another side, or in an earlier turn, still counts.
            if (evt.LastPlayTurn == sController.Current.currentTurn &&
                evt.Side == sController.Players.current.nationSide) continue;

            List<GameEventEffect> effects = evt.GetEffectsToApply();
            if (effects == null) continue;

            int count = effects.Count;
            for (int j = 0; j < count; j++)
            {
                HealUnitsEffect effect = effects[j] as HealUnitsEffect;
                if (effect == null || !effect.active) continue;

                if (effect.canBeApplied(sController))
                {
                    healEffects.Push(effect);
                    sController.Cards.addToRecentlyActive(evt as Card);
                }
            }
        }

        evts.Clear();

        // Revives based on cards.
        cDeck = sController.Cards.toDeck.withEffect(GameEventEffectType.CE_ReviveUnits, true);
        evts.AddRange(cDeck.ToGameEvents());
        // Revives based on persistent cards.
        evts.AddRange(sController.Events.EventsWithEffect(GameEventEffectType.CE_ReviveUnits, true));

        reviveEffects = new Stack<ReviveUnitsEffect>();

        evtCount = evts.Count;
        for (int i = 0; i < evtCount; i++)
        {
            evt = evts[i];
            if (evt == null) continue;
            // Revives are taken only from events belonging to the current side.
            if (evt.Side != sController.Players.current.nationSide) continue;

            List<GameEventEffect> effects = evt.GetEffectsToApply();
            if (effects == null) continue;

            int count = effects.Count;
            for (int j = 0; j < count; j++)
            {
                ReviveUnitsEffect effect = effects[j] as ReviveUnitsEffect;
                if (effect == null || !effect.active) continue;

                // A revive that carries an applicable prepared reinforcement is queued as a
                // reinforcement. Otherwise, including when that reinforcement cannot be applied,
                // the effect itself is tested and pushed as a revive.
                if (effect.reinforcement != null &&
                    effect.reinforcement.CanBeApplied(sController))
                {
                    if (nextReinforcements == null)
                        nextReinforcements = new List<Reinforcement>();

                    nextReinforcements.Add(effect.reinforcement);
                    // After queuing it to the next reinforcements, the reinforcement object
                    // is removed from the effect, to prevent duplicated reinforcements.
                    effect.reinforcement = null;
                }
                else if (effect.canBeApplied(sController))
                {
                    reviveEffects.Push(effect);
                    sController.Cards.addToRecentlyActive(evt as Card);
                }
            }
        }

        int reinfDelay;
        if (properties != null)
        {
            // Total delay from the phase's ReinforcementsDelayed modificators for this side, e.g.
            // values 1 and 2 give 3.
            int sideDelay = getReinforcementDelayForSide(sController.Players.current.nationSide);

            int count = properties.Count;
            for (int i = 0; i < count; i++)
            {
                Reinforcement reinf = properties[i];

                // Only reinforcements without a source event receive the side delay; event-based
                // ones are checked and delayed with 0.
                if (reinf.evt == null)
                    reinfDelay = sideDelay;
                else
                    reinfDelay = 0;

                // Applicability is tested with the same delay that is then applied to the queued
                // copy.
                bool canBeApplied = reinf.CanBeApplied(sController, true, reinfDelay);

                if (canBeApplied)
                {
                    // A new Reinforcement is built from the template before delaying, so the delay
                    // is not written into properties.
                    Reinforcement newReinf = new Reinforcement(reinf);
                    newReinf.Delay(reinfDelay);

                    if (nextReinforcements == null)
                        nextReinforcements = new List<Reinforcement>();

                    nextReinforcements.Add(newReinf);
                }
            }
        }

        // With nothing to deliver, heal or revive, the phase reports it cannot run.
        if (ListUtil.isNullOrEmpty(nextReinforcements) &&
            healEffects.Count == 0 &&
            reviveEffects.Count == 0) return false;

        // Show the title, when at least one reinforcement is not coming from the bank.
        showTitle = sController.Players.current.isHuman &&
            ((nextReinforcements != null && !nextReinforcements.All(r => r.isReplacements)) ||
            healEffects.Count > 0 || reviveEffects.Count > 0);
        return true;
    }

    /// <summary>
    /// <see cref="Phase#execute"/>
    /// </summary>
    public override bool execute(ScenarioController sController)
    {
        // Replacement-only reinforcements go into the side's replacement pool instead of being
        // placed. They are collected into a separate list first, so removing them from
        // nextReinforcements does not disturb the loop.
        if (!ListUtil.isNullOrEmpty(nextReinforcements))
        {
            List<Reinforcement> selfPossibleRefs = nextReinforcements.Where(r => r.isReplacements).ToList();

            if (selfPossibleRefs.Count > 0)
            {
                NationSide nationSide = sController.Players.current.nationSide;

                int selfCount = selfPossibleRefs.Count;
                for (int i = 0; i < selfCount; i++)
                {
                    nationSide.addReplacements(selfPossibleRefs[i].replacements);
                    nextReinforcements.Remove(selfPossibleRefs[i]);
                }
            }
        }

        // True while placements, heals or revives remain for the GUI; false when everything was
        // replacements.
        return !ListUtil.isNullOrEmpty(nextReinforcements) ||
                healEffects.Count > 0 ||
                reviveEffects.Count > 0;
    }

    /// <summary>
    /// Replaces every reinforcement that splits into more than one part with those parts, at the
    /// same position. The loop runs backwards, so parts inserted at i lie behind the loop and the
    /// indices still to visit do not move. Example: with four entries, splitting entry 2 into three
    /// parts fills positions 2 to 4, and the loop goes on at 1.
    /// </summary>
    protected void splitReinforcementsByDomain()
    {
        if (ListUtil.isNullOrEmpty(nextReinforcements)) return;

        Reinforcement reinf;
        List<Reinforcement> splittedList;
        for (int i = nextReinforcements.Count - 1; i >= 0; i--)
        {
            reinf = nextReinforcements[i];
            if (reinf == null) continue;

            splittedList = reinf.SplitByDomain();
            if (splittedList.Count > 1)
            {
                nextReinforcements.RemoveAt(i);
                nextReinforcements.InsertRange(i, splittedList);

                // The next point is always included in new list.
                continue;
            }
        }
    }

    /// <summary>
    /// Sums the integer values of ReinforcementsDelayed modificators whose first reference id is
    /// this side's id. It returns 0 for a null side or when the phase has no modificators.
    /// </summary>
    protected int getReinforcementDelayForSide(NationSide side)
    {
        int delay = 0;
        if (side != null && !Util.isNullOrEmpty(modificators))
        {
            ModificatorList delayList = modificators.withEffect(ModificatorEffectType.ReinforcementsDelayed);
            for (int j = 0; j < delayList.count; j++)
            {
                Modificator mod = delayList[j];
                if (!ListUtil.isNullOrEmpty(mod.refIds) && mod.refIds[0] == side.id)
                {
                    delay += mod.valueAsInt();
                }
            }
        }
        
        return delay;
    }

    /// <summary>
    /// Hands out queue entries in order, then null. With three entries, the calls return indices 0,
    /// 1 and 2, then null, because reinfIndex 2 is not below Count - 1 = 2.
    /// </summary>
    public Reinforcement getNextReinforcement()
    {
        if (ListUtil.isNullOrEmpty(nextReinforcements) || reinfIndex >= nextReinforcements.Count - 1) return null;

        reinfIndex++;
        return nextReinforcements[reinfIndex];
    }

    /// <summary>
    /// Adds the specified reinforcement to the next reinforcements.
    /// </summary>
    public void addToNextReinforcements(Reinforcement reinf)
    {
        // Appends directly to the current queue; the next canExecute clears it again.
        if (reinf == null) return;

        if (nextReinforcements == null)
            nextReinforcements = new List<Reinforcement>();
        nextReinforcements.Add(reinf);
    }

    /// <summary>
    /// Adds a template to properties. It is saved by toDictionary only when its additional flag is
    /// set.
    /// </summary>
    public void addReinforcement(Reinforcement reinf)
    {
        if (reinf == null) return;
        if (properties == null)
            properties = new List<Reinforcement>();
        properties.Add(reinf);
    }

    public void removeReinforcements(GameEventEffect effect)
    {
        if (effect == null || ListUtil.isNullOrEmpty(properties)) return;
        // Removes every template created from this exact effect instance.
        properties.RemoveAll(r => r.eventEffect == effect);
    }

    /// <summary>
    /// <see cref="Phase#toDictionary"/>
    /// </summary>
    public override System.Collections.Generic.Dictionary<string, object> toDictionary()
    {
        // The base data may be null or empty, so a new dictionary is made when there is something
        // to write.
        System.Collections.Generic.Dictionary<string, object> parser = base.toDictionary();

        if (!ListUtil.isNullOrEmpty(properties))
        {
            if (DictionaryUtil.isNullOrEmpty(parser))
                parser = new Dictionary<string, object>();

            // Write the reinforcement save data.
            System.Collections.Generic.List<object> objList = new System.Collections.Generic.List<object>();

            Reinforcement r;
            Dictionary<string, object> rObj;
            int count = properties.Count;
            for (int i = 0; i < count; i++)
            {
                r = properties[i];
                // Only additional templates are written; the others come back from the
                // 'reinforcements' data when loading.
                if (r == null || !r.additional) continue;

                rObj = r.ToDictionary();
                if (DictionaryUtil.isNullOrEmpty(rObj)) continue;

                objList.Add(rObj);
            }

            if (!ListUtil.isNullOrEmpty(objList))
                parser.Add("addReinforcements", objList);
        }

        return parser;
    }

    /// <summary>
    /// <see cref="Phase#fromDictionary"/>
    /// </summary>
    public override bool fromDictionary(Dictionary<string, object> parser, bool fromSave)
    {
        if (!base.fromDictionary(parser, fromSave)) return false;

        // 'reinforcements' replaces the current templates, while 'addReinforcements' below is
        // appended without clearing. Entries that are not dictionaries, or that fail to parse, are
        // skipped.
        List<object> reinfList = ParserUtil.GetGeneric<List<object>>(parser,
            "reinforcements", null);
        if (reinfList != null)
        {
            if (properties == null)
                properties = new List<Reinforcement>();
            else
                properties.Clear();

            int count = reinfList.Count;
            for (int i = 0; i < count; i++)
            {
                Dictionary<string, object> curr =
                    reinfList[i] as Dictionary<string, object>;
                if (curr == null) continue;

                Reinforcement reinf = new Reinforcement();
                if (reinf.FromDictionary(curr))
                {
                    properties.Add(reinf);
                }
            }
        }

        reinfList = ParserUtil.GetGeneric<List<object>>(parser, "addReinforcements", null);
        if (reinfList != null)
        {
            if (properties == null)
                properties = new List<Reinforcement>();

            int count = reinfList.Count;
            for (int i = 0; i < count; i++)
            {
                Dictionary<string, object> curr =
                    reinfList[i] as Dictionary<string, object>;
                if (curr == null) continue;

                Reinforcement reinf = new Reinforcement();
                if (reinf.FromDictionary(curr))
                {
                    properties.Add(reinf);
                }
            }
        }

        return true;
    }

    /// <summary>
    /// <inheritDoc/>
    /// </summary>
    public override void updateIdModels(ScenarioController sc)
    {
        // Only the templates in properties are re-linked, not the current queue.
        base.updateIdModels(sc);
        int l = properties == null ? 0 : properties.Count;
        for (int i = 0; i < l; i++)
        {
            properties[i].UpdateIdModels(sc);
        }
    }

    public override bool endExecute(Map map)
    {
        if (!base.endExecute(map)) return false;

        // Drops the map click callbacks so they do not act once the phase has ended.
        map.onRegionClicked = null;
        map.onStructureClicked = null;
        map.onUnitStackClicked = null;

        return true;
    }
}
