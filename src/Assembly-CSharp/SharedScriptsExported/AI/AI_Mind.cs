/*
 * Holds one side's AI: the behaviour, strategy, operation and tactic layers, each built with a
 * back reference to this mind, plus an optional CardsAI. load binds the side and loads the profile
 * and strategy layers. update runs the full turn pass, and the two aerial methods run smaller
 * passes.
 */
using System;
using System.Collections.Generic;

public class AI_Mind
{
    public AI_Behaviour behaviour { get; protected set; }
    public AI_Strategy strategy { get; protected set; }
    public AI_Operation operation { get; protected set; }
    public AI_Tactic tactic { get; protected set; }
    public NationSide nationSide { get; protected set; }
    public CardsAI cardsAI { get; protected set; }

    protected bool isMindLoaded;

    public AI_Mind()
    {
        behaviour = new AI_Behaviour(this);
        strategy = new AI_Strategy(this);
        operation = new AI_Operation(this);
        tactic = new AI_Tactic(this);

        isMindLoaded = false;
    }

    public void registerCardsAI(CardsAI cAI)
    {
        cardsAI = cAI;
    }

    /// <summary>
    /// nationSide is set before behaviour.load, because reading the scenario file keeps only
    /// entries whose side equals it.
    /// </summary>
    public void load(NationSide nationSide)
    {
        this.nationSide = nationSide;

        behaviour.load();
        strategy.load();

        isMindLoaded = true;
    }

    /// <summary>
    /// A full pass: movement boosts for all three domains, then a profile reread, region scores and
    /// unit updates, then tactics, which report progress on a 0 to 1 scale.
    /// </summary>
    public void update(Action<float, string> progressCallback)
    {
        var progressMonitor = new AIProgressMonitor()
        {
            Callback = progressCallback,
            MaxProgress = 1f,
            MinProgress = 0f,
        };

        GM.units.UpdateMpBoosts(nationSide, DomainType.Land);
        GM.units.UpdateMpBoosts(nationSide, DomainType.Sea);
        GM.units.UpdateMpBoosts(nationSide, DomainType.Air);

        behaviour.updateAIProfilesFromDictionary();
        strategy.updateRegionsScores();
        operation.updateUnits();
        tactic.update(progressMonitor);
    }

    /// <summary>
    /// Refreshes units and then plans air destinations, without recomputing boosts or region
    /// scores.
    /// </summary>
    public void updateAerialPhase(Action<float, string> progressCallback)
    {
        var progressMonitor = new AIProgressMonitor()
        {
            Callback = progressCallback,
            MinProgress = 0,
            MaxProgress = 1,
        };

        operation.updateUnits();
        tactic.updateAerialDestinations(progressMonitor);
    }

    public void updateAerialDefensePhase(Action<float, string> progressCallback)
    {
        GM.units.UpdateMpBoosts(nationSide, DomainType.Air);
        strategy.updateRegionsScores();

        var progressMonitor = new AIProgressMonitor()
        {
            Callback = progressCallback,
            MinProgress = 0,
            MaxProgress = 1,
        };

        tactic.updateAerialDefenseDestinations(progressMonitor);
    }

    public List<Region> getHighestScoredRegion(UnitStack stack, List<Region> regions)
    {
        return operation.getHighestScoredRegions(stack, regions);
    }

    /// <summary>
    /// Only strategy and operation are reset, so behaviour profiles and tactic state remain until
    /// the next load.
    /// </summary>
    public void reset()
    {
        strategy.reset();
        operation.reset();
        isMindLoaded = false;
    }
}
