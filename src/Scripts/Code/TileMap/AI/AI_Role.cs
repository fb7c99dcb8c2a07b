/*
 * Holds one AI personality as a set of preference weights between 0 and 1, plus a minimum power
 * ratio for engaging battle. Weights come from the constructors' defaults, from named
 * "percentageLike…" parameters through loadParameter, or from a dictionary through fromDictionary.
 * Six of the public weight getters add difficulty-scaled random noise to their stored value on
 * every read, so two reads of the same weight can differ. compute turns the foolishness weight
 * into engageBattleMinPowerRatio and must be called again after that weight changes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AI_Role : CoreModel {
    #region AI representation properties
    /// <summary>
    /// Base values for the six noisy weights; fromDictionary writes these directly, and the
    /// matching public getters layer noise on top of them.
    /// </summary>
    protected float _weightLikeAttack;
    protected float _weightLikeTension;
    protected float _weightLikeConquest;
    protected float _weightLikeFoolishness;
    protected float _weightLikeSpread;
    protected float _weightLikeMoving;

    /// <summary>
    /// Each read calls getDifficultyRandomness again and clamps the sum to 0..1. Most getters pass
    /// bounds -.5 and 0, while foolishness and moving pass -.5 and .5.
    /// </summary>
    public float weightLikeAttack { get { return Mathf.Clamp01(_weightLikeAttack + getDifficultyRandomness(-.5f, 0)); } protected set { _weightLikeAttack = value; } }
    public float weightLikeTension { get { return Mathf.Clamp01(_weightLikeTension + getDifficultyRandomness(-.5f, 0)); } protected set { _weightLikeTension = value; } }
    public float weightLikeConquest { get { return Mathf.Clamp01(_weightLikeConquest + getDifficultyRandomness(-.5f, 0)); } protected set { _weightLikeConquest = value; } }
    public float weightLikeFoolishness { get { return Mathf.Clamp01(_weightLikeFoolishness + getDifficultyRandomness(-.5f, .5f)); } protected set { _weightLikeFoolishness = value; } }
    public float weightLikeSpread { get { return Mathf.Clamp01(_weightLikeSpread + getDifficultyRandomness(-.5f, 0)); } protected set { _weightLikeSpread = value; } }
    public float weightLikeMoving { get { return Mathf.Clamp01(_weightLikeMoving + getDifficultyRandomness(-.5f, .5f)); } protected set { _weightLikeMoving = value; } }
    /// <summary>
    /// These three weights and the ratio below are plain stored values with no noise.
    /// </summary>
    public float weightLikeTransport { get; protected set; }
    public float weightLikeCombatSupport { get; protected set; }
    public float weightLikeEnemyIncome { get; protected set; }
    /// <summary>
    /// Recomputed from weightLikeFoolishness by compute; no parameter or dictionary key sets it
    /// directly.
    /// </summary>
    public float engageBattleMinPowerRatio { get; protected set; }
    #endregion
    #region Constructors

    public AI_Role() {
        // Default values
        weightLikeAttack = .5f;
        weightLikeTension = .5f;
        weightLikeConquest = .5f;
        weightLikeFoolishness = .5f;
        weightLikeSpread = .5f;
        weightLikeMoving = .5f;
        weightLikeTransport = 0;
        weightLikeCombatSupport = 0;
        weightLikeEnemyIncome = .2f;
        engageBattleMinPowerRatio = 1;
    }

    /// <summary>
    /// Does not chain to the parameterless constructor, so every weight starts at zero until
    /// fromDictionary or loadParameter fills it.
    /// </summary>
    public AI_Role(Guid id) : base(id) { }

    public AI_Role(string name) : this() {
        this.name = name;
        // The "NotSupplied" role overrides the defaults: no interest in conquest or enemy income,
        // and maximum foolishness and spread.
        if (name == "NotSupplied") {
            weightLikeAttack = .5f;
            weightLikeTension = .5f;
            weightLikeConquest = 0f;
            weightLikeFoolishness = 1f;
            weightLikeSpread = 1f;
            weightLikeMoving = .5f;
            weightLikeTransport = 0;
            weightLikeEnemyIncome = 0f;
            weightLikeCombatSupport = 0;
        }
    }

    #endregion
    #region Public methods
    /// <summary>
    /// Maps a "percentageLike…" name to one weight, converting its value from a percentage. Unknown
    /// names only log a warning and change nothing.
    /// </summary>
    public void loadParameter(string parameterName, string parameterValue) {
        switch (parameterName) {
            case "percentageLikeAttack": {
                    weightLikeAttack = getParameterWeight(parameterValue);
                    break;
                }
            case "percentageLikeTension": {
                    weightLikeTension = getParameterWeight(parameterValue);
                    break;
                }
            case "percentageLikeConquest": {
                    weightLikeConquest = getParameterWeight(parameterValue);
                    break;
                }
            case "percentageLikeFoolishness": {
                    weightLikeFoolishness = getParameterWeight(parameterValue);
                    break;
                }
            case "percentageLikeSpread": {
                    weightLikeSpread = getParameterWeight(parameterValue);
                    break;
                }
            case "percentageLikeMoving": {
                    weightLikeMoving = getParameterWeight(parameterValue);
                    break;
                }
            case "percentageLikeTransport": {
                    weightLikeTransport = getParameterWeight(parameterValue);
                    break;
                }
            case "percentageLikeCombatSupport": {
                    weightLikeCombatSupport = getParameterWeight(parameterValue);
                    break;
                }
            case "percentageLikeEnemyIncome": {
                    weightLikeEnemyIncome = getParameterWeight(parameterValue);
                    break;
                }
            default: { Debug.LogWarning("[AI Profile] '" + parameterName + "' not parsed"); break; }
        }
    }

    /// <summary>
    /// Scales a unit's move range by the moving weight, from 0 up to double. With moveRange 4, a
    /// weight of .25 gives ceil(lerp(0,4,.5)) = 2, .5 gives 4, and .75 gives 4 + 2 = 6.
    /// </summary>
    public float getMaxMoveRangeAllowed(float moveRange) {
        float maxMR = moveRange;
        // weightLikeMoving is read separately here and in the chosen branch, and each read draws
        // new noise.
        if (weightLikeMoving < 0.5f)
            maxMR = Mathf.Ceil(Mathf.Lerp(0, moveRange, weightLikeMoving * 2));
        else
            maxMR = moveRange + Mathf.Ceil(Mathf.Lerp(0, moveRange, (weightLikeMoving - .5f) * 2));

        return maxMR;
    }

    /// <summary>
    /// Maps foolishness 0..1 onto a ratio from 3 down to 0, with .5 giving 1. For example,
    /// foolishness .25 gives lerp(3,1,.5) = 2, and .75 gives .5.
    /// </summary>
    public void compute() {
        engageBattleMinPowerRatio = 1;
        if (weightLikeFoolishness < .5f) {
            engageBattleMinPowerRatio = Mathf.Lerp(3, 1, weightLikeFoolishness * 2);
        } else {
            engageBattleMinPowerRatio = Mathf.Lerp(1, 0, (weightLikeFoolishness - .5f) * 2);
        }
    }
    #endregion

    #region Private methods

    /// <summary>
    /// Parses a percentage and scales it to a weight: "50" becomes .5, and "150" is clamped to 1.
    /// ToFloat is given 0 as its second argument.
    /// </summary>
    protected float getParameterWeight(string parameter) {
        return Mathf.Clamp01(ParserUtil.ToFloat(parameter, 0) * .01f);
    }

    protected float getDifficultyRandomness(float minValue, float maxValue) {
        // The number of DifficultyLevelType members minus one, kept at least 1 so it can be used
        // as a divisor.
        float diffInv = Mathf.Max(Enum.GetValues(typeof(DifficultyLevelType)).Length - 1, 1);
        // Scale factor: 1 when aiLevel's integer value is 0, and 0 when it equals the member count
        // minus one. With three members, values 0, 1 and 2 give 1, .5 and 0.
        diffInv = (diffInv - (int)GM.userProfile.aiLevel) / diffInv;
        return SystemUtil.randomRange(minValue, maxValue) * diffInv;
    }

    public override string ToString() {
        return name;
    }
    #endregion
    /// <summary>
    /// Each key is read as a percentage, with the current value passed as the third argument. The
    /// noisy weights are written to their backing fields.
    /// </summary>
    public override bool fromDictionary(Dictionary<string, object> dict, bool fromSave) {
        if (!base.fromDictionary(dict, fromSave))
            return false;

        _weightLikeAttack = ParserUtil.GetPercentage(dict, "attack", _weightLikeAttack);
        weightLikeCombatSupport = ParserUtil.GetPercentage(dict, "combatSupport", weightLikeCombatSupport);
        _weightLikeConquest = ParserUtil.GetPercentage(dict, "conquest", _weightLikeConquest);
        weightLikeEnemyIncome = ParserUtil.GetPercentage(dict, "enemyIncome", weightLikeEnemyIncome);
        _weightLikeFoolishness = ParserUtil.GetPercentage(dict, "foolishness", _weightLikeFoolishness);
        _weightLikeMoving = ParserUtil.GetPercentage(dict, "moving", _weightLikeMoving);
        _weightLikeSpread = ParserUtil.GetPercentage(dict, "spread", _weightLikeSpread);
        _weightLikeTension = ParserUtil.GetPercentage(dict, "tension", _weightLikeTension);
        weightLikeTransport = ParserUtil.GetPercentage(dict, "transport", weightLikeTransport);

        return true;
    }
}
