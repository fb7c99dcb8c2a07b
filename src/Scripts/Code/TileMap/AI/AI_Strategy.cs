/*
 * Scores every playable region of the map for one AI_Mind so its profiles can rank where to act.
 * load creates one AI_Region per region and runs updateRegionsScores. That method runs three
 * passes in order: raw unit and ownership data, propagation of ally and enemy strength to nearby
 * regions, and normalized influence, tension and conquest scores. computeGlobalScore then mixes
 * those scores with an AI_Profile's role weights and zone multiplier, and
 * getOrderedRegionsForProfile sorts by the result. The attractor methods raise per-region bonuses
 * between updates. The next computeIntermediateScores resets the combat-support and united-front
 * bonuses and sets the transport bonus back to .5 or 0.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class AI_Strategy {
    protected const float SCORE_DISPERSION_COEFF = .5f;

    /// <summary>
    /// Supplies the nation side that decides which units and regions count as allied or enemy.
    /// </summary>
    protected AI_Mind mind;
    /// <summary>
    /// Keyed by the map's Region objects. Only playable, non-null regions have an entry, and
    /// lookups for other regions are skipped.
    /// </summary>
    protected Dictionary<Region, AI_Region> aiRegions;
    /// <summary>
    /// Regions already visited while spreading one source region's scores. It is cleared before
    /// each source and filled during the recursive walk.
    /// </summary>
    protected List<Region> propagationParsedRegions;

    //   "MaxScore" variables
    protected float maxScoreAlly;
    /// <summary>
    /// These maxima are used as divisors in computeGlobalScore and computeIntermediateScores. Each
    /// pass first resets them to a floor of .1, so divisors stay non-zero. computeGlobalScore
    /// therefore needs updateRegionsScores to have run.
    /// </summary>
    protected float maxScoreEnemy;
    protected float maxScoreInfluence;
    protected float maxScoreTension;
    protected float maxScoreEasyConquest;
    protected float maxScoreEnemyIncome;
    protected float maxScoreScenarioImportance;

    #region Constructors

    public AI_Strategy(AI_Mind mind) {
        this.mind = mind;
        aiRegions = new Dictionary<Region, AI_Region>();
        propagationParsedRegions = new List<Region>();
    }

    #endregion
    #region Public methods

    /// <summary>
    /// Rebuilds the region table from the scenario's region list and scores it immediately. A
    /// region listed twice would make Dictionary.Add throw.
    /// </summary>
    public void load() {
        aiRegions.Clear();
        foreach (Region region in GM.sc.Regions.toRegionList.toList) {
            if (region == null || !region.playable)
                continue;
            aiRegions.Add(region, new AI_Region());
        }

        updateRegionsScores();
    }

    public void reset() {
        aiRegions.Clear();
    }

    /// <summary>
    /// Applies one profile's weights to every region.
    /// </summary>
    public void computeGlobalScore(AI_Profile profile) {
        if (profile == null || aiRegions == null)
            return;

        foreach (KeyValuePair<Region, AI_Region> kvp in aiRegions)
            computeGlobalScore(profile, kvp.Key, kvp.Value);
    }

    /// <summary>
    /// Recomputes the global scores, then copies the entries sorted by descending scoreGlobal into
    /// a new dictionary. The AI_Region objects are the same instances held in aiRegions.
    /// </summary>
    public Dictionary<Region, AI_Region> getOrderedRegionsForProfile(AI_Profile aiProfile) {
        computeGlobalScore(aiProfile);
        return aiRegions.OrderByDescending(kvp => kvp.Value.scoreGlobal).ToDictionary(kvp => kvp.Key, kvp => kvp.Value);
    }

    /// <summary>
    /// Returns the enemy power from the last update, or 0 for a region not in the table.
    /// </summary>
    public float getRegionBalanceOfPower(Region region) {
        AI_Region aiRegion;
        if (!aiRegions.TryGetValue(region, out aiRegion))
            return 0;

        return aiRegion.enemyPower;
    }

    /// <summary>
    /// Raises the region's combat-support attractor to at least 1 and leaves higher values alone.
    /// </summary>
    public void addAttractorForCombatSupport(Region region) {
        AI_Region aiRegion;
        if (aiRegions.TryGetValue(region, out aiRegion))
            aiRegion.scoreAttractorCombatSupport = Mathf.Max(aiRegion.scoreAttractorCombatSupport, 1f);
    }

    /// <summary>
    /// Marks the region as part of a united front and extends the front to a few neighbours,
    /// recomputing only those neighbours' global scores.
    /// </summary>
    public void addAttractorForUnitedFront(AI_Profile aiProfile, Region region) {
        List<Region> unitedFrontRegions = new List<Region>();
        Dictionary<Region, float> influenceRegions = new Dictionary<Region, float>();
        // Up to two neighbours can join the front. This drops to one when any neighbour already
        // belongs to a front.
        int limit = 2;

        foreach (Region rLink in region.connectedRegions) {
            AI_Region aiRegion;
            if (aiRegions.TryGetValue(rLink, out aiRegion)) {
                // Neighbours already on a front are kept apart, and all others become candidates
                // with their influence score.
                if (aiRegion.scoreAttractorUnitedFront > 0) {
                    unitedFrontRegions.Add(rLink);
                    limit = 1;
                } else {
                    influenceRegions.Add(rLink, aiRegion.scoreInfluence);
                }
            }
        }

        // With more candidates than the limit, a candidate that touches an existing front region
        // is removed, so the new links go toward other neighbours.
        if (influenceRegions.Count > limit) {
            foreach (Region rLink in region.connectedRegions) {
                foreach (Region frontRegion in unitedFrontRegions) {
                    if (frontRegion.connectedRegions.Contains(rLink) && influenceRegions.ContainsKey(rLink)) {
                        influenceRegions.Remove(rLink);
                        break;
                    }
                }
            }
        }

        int i = 0;
        AI_Region ownAiRegion;
        // The region itself is marked, but its global score is not recomputed here.
        if (aiRegions.TryGetValue(region, out ownAiRegion))
            ownAiRegion.scoreAttractorUnitedFront = 1f;

        // Candidates are taken in the dictionary's enumeration order until the limit is reached.
        foreach (Region rLink in influenceRegions.Keys) {
            if (i >= limit)
                break;

            AI_Region aiRegion;
            if (aiRegions.TryGetValue(rLink, out aiRegion)) {
                aiRegion.scoreAttractorUnitedFront = 1f;
                computeGlobalScore(aiProfile, rLink, aiRegion);
            }

            ++i;
        }
    }

    public void addAttractorForTransport(Region region) {
        AI_Region aiRegion;
        if (aiRegions.TryGetValue(region, out aiRegion))
            aiRegion.scoreAttractorTransport = Mathf.Max(aiRegion.scoreAttractorTransport, 1f);
    }

    #endregion
    #region Private methods

    /// <summary>
    /// Order matters: propagation needs the counts and powers from the first pass, and
    /// normalization needs the maxima from propagation.
    /// </summary>
    public void updateRegionsScores() {
        parseRawRegionsDatas();
        propagateRegionsDatasToNeighbors();
        computeIntermediateScores();
    }

    /// <summary>
    /// Rebuilds counts, power, move range, ownership and income for each region from its current
    /// units. For a region with no owning side, isAllied keeps its previous value unless enemy
    /// units are present, and becomes true whenever the mind's own units are there. Owning the
    /// region adds 1 to the ally or enemy count.
    /// </summary>
    protected void parseRawRegionsDatas() {
        foreach (KeyValuePair<Region, AI_Region> kvp in aiRegions) {
            Region region = kvp.Key;
            AI_Region ar = kvp.Value;

            ar.allies = region.unitsAllied(mind.nationSide, false).withoutCategory(UnitCategoryType.Support).withoutIgnoredForBattle();
            // Support units and units ignored for battle are excluded, so they add nothing to
            // count or power.
            ar.allyCount = region.isAllied(mind.nationSide) ? 1 : 0;
            ar.allyCount += ar.allies.count;
            ar.scoreAlly = 0;

            // Can be 'reaction' (foolish mode)
            ar.allyPower = ar.allies.powerIndex(BattleRole.Attacker, GM.currentPhase.type == GamePhaseType.Battle);
            // Air-domain units are left out of the move range, which sets how far this region's
            // strength spreads.
            ar.allyMoveRange = (int)(ar.allies.withoutMoveDomain(DomainType.Air).moveRange());

            ar.enemies = region.unitsEnemy(mind.nationSide, false).withoutCategory(UnitCategoryType.Support).withoutIgnoredForBattle();
            ar.enemyCount = region.isEnemy(mind.nationSide) ? 1 : 0;
            ar.enemyCount += ar.enemies.count;
            ar.scoreEnemy = 0;

            // Can be 'reaction' (foolish mode)
            ar.enemyPower = ar.enemies.powerIndex(BattleRole.Defender, GM.currentPhase.type == GamePhaseType.Battle);
            ar.enemyMoveRange = (int)(ar.enemies.withoutMoveDomain(DomainType.Air).moveRange());

            // Region may whether be owned by ally / enemy,
            // Or be controlled by ally
            if (region.nationSide != null)
                ar.isAllied = region.isAllied(mind.nationSide);
            else
                ar.isAllied = (ar.isAllied && !region.hasEnemyUnits(mind.nationSide, true)) || region.hasUnits(mind.nationSide);
            ar.isSupplied = region.suppliesCurrentSide();

            // Income counts as enemy income only for regions that are not allied. The scenario
            // importance set here is replaced by the profile's zone score in computeGlobalScore.
            ar.scoreEnemyIncome = (ar.isAllied ? 0 : region.income);
            ar.scoreScenarioImportance = region.strategicImportance + region.income;
        }
    }

    /// <summary>
    /// Each region's own strength score is the clamped count divided by ten, plus power; for
    /// example, count 4 and power 2 give 2.4. That score is then pushed to regions within the
    /// larger of its ally and enemy move ranges, and the map maxima are recorded. A region keeps
    /// the highest value it has received, so results depend on the dictionary's iteration order.
    /// </summary>
    protected void propagateRegionsDatasToNeighbors() {
        maxScoreAlly = .1f;
        maxScoreEnemy = .1f;
        maxScoreEnemyIncome = .1f;
        maxScoreScenarioImportance = .1f;

        foreach (KeyValuePair<Region, AI_Region> kvp in aiRegions) {
            Region region = kvp.Key;
            AI_Region aiRegion = kvp.Value;

            // Parcours des régions adjacentes pour propager l'inforamtion
            // [#SCORE] computes
            aiRegion.scoreAlly = Mathf.Max(Mathf.Clamp01(aiRegion.allyCount / 10f) + aiRegion.allyPower, aiRegion.scoreAlly);
            aiRegion.scoreEnemy = Mathf.Max(Mathf.Clamp01(aiRegion.enemyCount / 10f) + aiRegion.enemyPower, aiRegion.scoreEnemy);

            propagationParsedRegions.Clear();

            // Propagation
            int mr = Mathf.Max(aiRegion.allyMoveRange, aiRegion.enemyMoveRange);
            // With move range 0 nothing is propagated. The extra 1 in the maximum depth keeps the
            // dispersion of the last step above zero.
            parseRegionNeighbors(region, aiRegion, mr, mr + 1);

            // Déterminer le maximums de la carte, pour normaliser les valeurs obtenues
            if (Mathf.Abs(aiRegion.scoreAlly) > maxScoreAlly)
                maxScoreAlly = Mathf.Abs(aiRegion.scoreAlly);

            if (Mathf.Abs(aiRegion.scoreEnemy) > maxScoreEnemy)
                maxScoreEnemy = Mathf.Abs(aiRegion.scoreEnemy);

            if (aiRegion.scoreEnemyIncome > maxScoreEnemyIncome)
                maxScoreEnemyIncome = aiRegion.scoreEnemyIncome;

            if (aiRegion.scoreScenarioImportance > maxScoreScenarioImportance)
                maxScoreScenarioImportance = aiRegion.scoreScenarioImportance;
        }
    }

    /// <summary>
    /// Depth-first walk that carries the source region's ally and enemy scores outward, weakening
    /// them with each step.
    /// </summary>
    protected void parseRegionNeighbors(Region region, AI_Region aiRegion, int parsingDepth, int maximumDepthDispersion) {
        if (parsingDepth <= 0)
            return;

        propagationParsedRegions.Add(region);
        // For move range 2, the maximum depth is 3. Direct neighbours get (2/3)² ≈ .44 of the
        // source score, and regions two steps away get (1/3)² ≈ .11.
        float dispersion = Mathf.Pow((float)parsingDepth / maximumDepthDispersion, 2f);
        foreach (Region rLink in region.connectedRegions) {
            if (!propagationParsedRegions.Contains(rLink)) {
                AI_Region rlaiRegion;
                if (aiRegions.TryGetValue(rLink, out rlaiRegion)) {
                    // Max means a weaker propagated value never lowers a score a region already
                    // has.
                    rlaiRegion.scoreAlly = Mathf.Max(rlaiRegion.scoreAlly, aiRegion.scoreAlly * dispersion);
                    rlaiRegion.scoreEnemy = Mathf.Max(rlaiRegion.scoreEnemy, aiRegion.scoreEnemy * dispersion);
                }
                parseRegionNeighbors(rLink, aiRegion, parsingDepth - 1, maximumDepthDispersion);
            }
        }
    }

    /// <summary>
    /// Turns the propagated strengths into comparable 0-based scores and resets the attractors. Any
    /// attractor added before this call is lost.
    /// </summary>
    protected void computeIntermediateScores() {
        maxScoreInfluence = 0.1f;
        maxScoreTension = 0.1f;
        maxScoreEasyConquest = 0.1f;

        foreach (KeyValuePair<Region, AI_Region> kvp in aiRegions) {
            Region region = kvp.Key;
            AI_Region aiRegion = kvp.Value;

            // 'scoreInfluence' et 'tension' sont les "ressources" à employer pour différencier les priorités des profiles N.A.
            // Influence est la différence entre les puissances ALLY et ENEMY
            // Tension est leur produit
            aiRegion.scoreAllyNormalized = aiRegion.scoreAlly / maxScoreAlly;
            // Influence ranges from -1 (enemy dominates) to 1 (ally dominates).
            aiRegion.scoreEnemyNormalized = aiRegion.scoreEnemy / maxScoreEnemy;
            aiRegion.scoreInfluence = aiRegion.scoreAllyNormalized - aiRegion.scoreEnemyNormalized;

            // Geometric mean of the normalized strengths, so tension is high only where both sides
            // are strong. For example, .64 and .25 give .4.
            aiRegion.scoreTension = Mathf.Sqrt(aiRegion.scoreAllyNormalized * aiRegion.scoreEnemyNormalized);

            // Only regions that are not allied qualify. An enemy strength of .1 gives .4, and .6
            // when the region is a supply source; strengths of .5 or more give 0.
            aiRegion.scoreEasyConquest = (aiRegion.isAllied ? 0 : Mathf.Clamp01(.5f - aiRegion.scoreEnemyNormalized) * (region.isSupplySourceFor() ? 1.5f : 1f));

            // An allied region without supply gets -1, pushing the AI to leave it.
            aiRegion.scoreFlee = (!aiRegion.isSupplied && aiRegion.isAllied ? -1 : 0);

            // Attractors
            aiRegion.scoreAttractorCombatSupport = 0;
            // Regions holding the nation's main airport or port keep a base transport pull of .5.
            aiRegion.scoreAttractorUnitedFront = 0;

            if (region.contains(mind.nationSide.mainNation.mainAirport) || region.contains(mind.nationSide.mainNation.mainPort))
                aiRegion.scoreAttractorTransport = .5f;
            else
                aiRegion.scoreAttractorTransport = 0;

            // Maximums
            if (Mathf.Abs(aiRegion.scoreInfluence) > maxScoreInfluence)
                maxScoreInfluence = Mathf.Abs(aiRegion.scoreInfluence);

            if (aiRegion.scoreTension > maxScoreTension)
                maxScoreTension = aiRegion.scoreTension;

            if (aiRegion.scoreEasyConquest > maxScoreEasyConquest)
                maxScoreEasyConquest = aiRegion.scoreEasyConquest;
        }
    }

    /// <summary>
    /// Sums the intermediate scores, each normalized by its map maximum and weighted by the
    /// profile's role, then scales the result by the zone multiplier. Each role weight read can
    /// carry fresh difficulty noise.
    /// </summary>
    private void computeGlobalScore(AI_Profile aiProfile, Region region, AI_Region aiR) {
        float zoneMultiplier = 1;
        // Overwrites the scenario importance from the raw pass with the profile's zone attraction
        // score, and returns the multiplier applied at the end.
        aiR.scoreScenarioImportance = aiProfile.getZoneAttractionScore(region, out zoneMultiplier);

        aiR.scoreGlobal = 0;
        // Attack weight 0 favours regions where allies dominate (factor 1), and 1 favours
        // enemy-dominated ones (factor -1).
        aiR.scoreGlobal += (aiR.scoreInfluence / maxScoreInfluence) * Mathf.Lerp(1, -1, aiProfile.aiRole.weightLikeAttack);
        aiR.scoreGlobal += (aiR.scoreTension / maxScoreTension) * aiProfile.aiRole.weightLikeTension;
        aiR.scoreGlobal += (aiR.scoreEasyConquest / maxScoreEasyConquest) * aiProfile.aiRole.weightLikeConquest;
        // The flee penalty is fully applied at combat-support weight 0 and ignored at 1.
        aiR.scoreGlobal += (aiR.scoreFlee) * Mathf.Lerp(1, 0, aiProfile.aiRole.weightLikeCombatSupport);

        // Spread weight 0 gives the full front bonus, .5 gives a quarter, and 1 gives none.
        aiR.scoreGlobal += aiR.scoreAttractorUnitedFront * Mathf.Pow(Mathf.Lerp(1, 0, aiProfile.aiRole.weightLikeSpread), 2);
        aiR.scoreGlobal += aiR.scoreAttractorTransport * aiProfile.aiRole.weightLikeTransport;
        aiR.scoreGlobal += aiR.scoreAttractorCombatSupport * aiProfile.aiRole.weightLikeCombatSupport;

        aiR.scoreGlobal += (aiR.scoreEnemyIncome / maxScoreEnemyIncome) * aiProfile.aiRole.weightLikeEnemyIncome;

        // Always take into account scenario importance
        if (aiR.isAllied)
            aiR.scoreGlobal += aiR.scoreScenarioImportance * Mathf.Lerp(1, aiR.scoreTension, aiProfile.aiRole.weightLikeAttack);
        else {
            // For regions not allied, a passive role weighs importance by tension and an attacking
            // role weighs it fully. Combat support then damps the result; allied regions use the
            // reverse blend.
            float s = Mathf.Lerp(aiR.scoreTension, 1, aiProfile.aiRole.weightLikeAttack);
            s *= (1 - aiProfile.aiRole.weightLikeCombatSupport);
            aiR.scoreGlobal += aiR.scoreScenarioImportance * s;
        }

        // The multiplier is also stored on the region so it can be read back through
        // getDebugScore.
        aiR.scoreGlobal *= zoneMultiplier;
        aiR.profileScoreMultiplier = zoneMultiplier;
    }

    /// <summary>
    /// Returns an empty label, score 0 and multiplier 1 for regions not in the table.
    /// </summary>
    public void getDebugScore(Region region, out string label, out float score, out float scoreMultiplier) {
        label = "";
        score = 0;
        scoreMultiplier = 1;
        AI_Region aiRegion;
        if (aiRegions.TryGetValue(region, out aiRegion)) {
            label = string.Format("INFLUENCE={0:0.###} / TENSION={1:0.###}" +
                "\nCONQUEST={2:0.###} / SCENARIO={3:0.###}" +
                "\nHELP={4:0.###} / FRONT={5:0.###}", aiRegion.scoreInfluence, aiRegion.scoreTension,
                aiRegion.scoreEasyConquest, aiRegion.scoreScenarioImportance, aiRegion.scoreAttractorCombatSupport, aiRegion.scoreAttractorUnitedFront);
            score = aiRegion.scoreGlobal;
            scoreMultiplier = aiRegion.profileScoreMultiplier;
        }
    }
    #endregion
    /// <summary>
    /// Per-region working data for one mind. It is filled by the update passes and read by scoring
    /// and debug output.
    /// </summary>
    public class AI_Region {
        public UnitStack allies;
        public UnitStack enemies;

        public int allyCount;
        public int enemyCount;
        public int allyPower;
        public int enemyPower;
        public int allyMoveRange;
        public int enemyMoveRange;

        public bool isAllied;
        public bool isSupplied;

        public float scoreAlly;
        public float scoreEnemy;
        public float scoreAllyNormalized;
        public float scoreEnemyNormalized;
        public float scoreInfluence;

        public float scoreTension;
        public float scoreEasyConquest;
        public float scoreFlee;
        public float scoreAttractorCombatSupport;
        public float scoreAttractorUnitedFront;
        public float scoreAttractorTransport;
        public float scoreEnemyIncome;
        public float scoreScenarioImportance;

        public float scoreGlobal;

        public float profileScoreMultiplier;

        public bool hasBeenAssigned;
        public override string ToString() {
            return scoreGlobal.ToString();
        }
    }
}
