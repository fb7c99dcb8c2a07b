using System;
using System.Collections.Generic;

/// <summary>
/// Class that represents the target choice of a game event effect.
/// </summary>
public class GameEventEffectTargetChoice
{
    protected ChoiceType pType;

    /// <summary>
    /// Gets the choosing player.
    /// </summary>
    public NationSide choosingSide { get; protected set; }

    /// <summary>
    /// Gets the minumum number to choose.
    /// </summary>
    public int minNumber { get; protected set; }

    /// <summary>
    /// Gets the maximum number to choose.
    /// </summary>
    public int maxNumber { get; protected set; }

    /// <summary>
    /// Gets the type as a value of the ChoiceType enum.
    /// </summary>
    public ChoiceType type { get { return pType; } }

    /// <summary>
    /// Initializes a new instance of the <see cref="GameEventEffectTargetChoice"/> class.
    /// </summary>
    public GameEventEffectTargetChoice()
    {
        pType = ChoiceType.NoChoice;
        choosingSide = null;
        minNumber = 0;
        maxNumber = 0;
    }

    /// <summary>
    /// Determines whether this instance is valid.
    /// </summary>
    /// <value><c>true</c> if this instance is valid; otherwise, <c>false</c>.</value>
    public bool isValid
    {
        get
        {
            if (pType != ChoiceType.NoChoice)
            {
                // Any real choice needs at least one pick and maxNumber >= minNumber.
                if (minNumber < 1)
                    return false;

                if (maxNumber < minNumber)
                    return false;
            }

            return true;
        }
    }

    /// <summary>
    /// Determines whether there is a need to make a target choice given the specifed target count.
    /// False if no choice was specified, if the count is 0 or 1 or if the minimum choices is greater or
    /// equal to the target count.
    /// </summary>
    /// <returns><c>true</c> if there is a need to choose the targets; otherwise, <c>false</c>.</returns>
    /// <param name="count">Count.</param>
    public bool needsChoice(int count)
    {
        if (pType == ChoiceType.NoChoice)
            return false;

        // With zero or one target there is nothing to choose.
        if (count == 0 || count == 1)
            return false;

        // If the minimum already covers every target, all are taken without a choice. Example:
        // minNumber 3 with 3 targets.
        if (minNumber >= count)
            return false;

        return true;
    }

    /// <summary>
    /// Selects a number of random items from the given list based on the
    /// specifications of this object. If no choice is needed returns
    /// the original list.
    /// </summary>
    /// <returns>A new list with the randomly chosen items.</returns>
    /// <param name="items">Source list of items to be chosen from.</param>
    /// <typeparam name="T">The 1st type parameter.</typeparam>
    public List<T> selectRandomItems<T>(List<T> items)
    {
        // An invalid spec yields null. NoChoice returns the caller's list instance itself, not a
        // copy.
        if (items == null || !isValid)
            return null;

        if (pType == ChoiceType.NoChoice)
            return items;

        var res = new List<T>();
        // The pick count is drawn from [minNumber, maxNumber]. The copy keeps the caller's list
        // untouched.
        var n = SystemUtil.randomRange(minNumber, maxNumber);
        var rem = new List<T>(items);

        for (int i = 0; i < n; i++)
        {
            // The loop stops when the items run out. Example: n = 4 over 3 items gives 3.
            if (rem.Count == 0)
                break;

            // Picked items are removed, so no item is chosen twice.
            var j = SystemUtil.randomRange(0, rem.Count - 1);
            res.Add(rem[j]);
            rem.RemoveAt(j);
        }

        return res;
    }

    /// <summary>
    /// Fill this instance from a Dictionary object.
    /// </summary>
    /// <param name="parser">Parser.</param>
    public bool fromDictionary(Dictionary<string, object> parser)
    {
        if (parser == null) return false;

        pType = EnumTypes.str2EnumType<ChoiceType>(ParserUtil.GetString(parser, "choiceType", ""), ChoiceType.NoChoice);

        if (pType != ChoiceType.NoChoice)
        {
            minNumber = ParserUtil.GetInt32(parser, "minimumNumber", 0);
            maxNumber = ParserUtil.GetInt32(parser, "maximumNumber", 0);
            // This side holds only the id; updateIdModels swaps in the scenario instance.
            choosingSide = new NationSide(ParserUtil.GetGuid(parser, "sideId", default(Guid)));
        }

        return true;
    }

    /// <summary>
    /// Updates the identifier models.
    /// </summary>
    /// <param name="sc">ScenarioController.</param>
    public void updateIdModels(ScenarioController sc)
    {
        if (choosingSide != null)
            choosingSide = sc.NationSides[choosingSide.id];
    }

    public override string ToString()
    {
        return string.Format("[CardEffectTargetChoice: type={0}, choosingSide={1}, minNumber={2}, maxNumber={3}]",
            pType, choosingSide, minNumber, maxNumber);
    }
}
