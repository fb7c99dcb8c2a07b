using System.Collections.Generic;

/// <summary>
/// Class that represents a value change specification of a game event effect.
/// </summary>
public class GameEventEffectValueChange
{
    /// <summary>
    /// Gets the type.
    /// </summary>
    public GameEventEffectValueChangeType type { get; protected set; }

    /// <summary>
    /// Gets the value. The meaning depends on the change type.
    /// </summary>
    public int value { get; protected set; }

    /// <summary>
    /// Gets the minimum value for random numbers.
    /// </summary>
    public int minimum { get; protected set; }

    /// <summary>
    /// Gets the maximum value for random numbers.
    /// </summary>
    public int maximum { get; protected set; }

    /// <summary>
    /// Initializes a new instance of the <see cref="GameEventEffectValueChange"/> class.
    /// </summary>
    public GameEventEffectValueChange()
    {
        value = 0;
        maximum = 0;
        minimum = 0;
        type = GameEventEffectValueChangeType.None;
    }

    /// <summary>
    /// Returns the resulting value given the original value.
    /// </summary>
    /// <returns>The resulting value.</returns>
    /// <param name="originalValue">Original value.</param>
    public int getResultingValue(int originalValue)
    {
        switch (type)
        {
            case GameEventEffectValueChangeType.Add:
                return originalValue + value;

            case GameEventEffectValueChangeType.AddPercentage:
                // The percentage part is truncated toward zero. Example: 25% of 10 adds (int)2.5 =
                // 2, giving 12; -25% of 10 gives 8.
                return originalValue + (int)(value / 100f * originalValue);

            case GameEventEffectValueChangeType.None:
                return originalValue;

            case GameEventEffectValueChangeType.RandomAdd:
                // Each read of randomValue rolls again, so getResultingValue, getValue and
                // getPercentage on the same instance can disagree.
                return originalValue + randomValue;

            case GameEventEffectValueChangeType.RandomAddPercentage:
                return originalValue + (int)(randomValue / 100f * originalValue);

            case GameEventEffectValueChangeType.RandomSetTo:
                return randomValue;

            case GameEventEffectValueChangeType.SetTo:
                return value;

            default:
                // Unrecognised types yield 0, not the original value.
                return 0;
        }
    }

    /// <summary>
    /// Gets the value property or the computed random value.
    /// </summary>
    /// <returns>The value.</returns>
    public int getValue()
    {
        if (type == GameEventEffectValueChangeType.RandomAdd || type == GameEventEffectValueChangeType.RandomSetTo ||
            type == GameEventEffectValueChangeType.RandomAddPercentage)
            return randomValue;

        return value;
    }

    /// <summary>
    /// Returns the value difference between the resulting value and the original value.
    /// </summary>
    /// <returns>The modificator value.</returns>
    /// <param name="originalValue">Original value.</param>
    public int getModificatorValue(int originalValue = 0)
    {
        // With the default originalValue of 0, percentage types give 0 and SetTo gives value.
        // Example: SetTo 5 applied to 8 gives -3.
        return getResultingValue(originalValue) - originalValue;
    }

    /// <summary>
    /// Gets the percentage value used in the modification if applicable.
    /// </summary>
    /// <returns>The percentage value or 0.</returns>
    public int getPercentage()
    {
        if (type == GameEventEffectValueChangeType.AddPercentage)
            return value;

        if (type == GameEventEffectValueChangeType.RandomAddPercentage)
            return randomValue;

        return 0;
    }

    /// <summary>
    /// Gets a random value between minimum and maximum, 0 if maximum is lower than minimum.
    /// </summary>
    /// <value>The random value or 0.</value>
    private int randomValue
    {
        get
        {
            // Inverted bounds yield 0 instead of a roll.
            if (maximum < minimum)
                return 0;

            return SystemUtil.randomRange(minimum, maximum);
        }
    }

    /// <summary>
    /// Fill this instance from a Dictionary object.
    /// </summary>
    /// <param name="parser">Parser.</param>
    public bool fromDictionary(Dictionary<string, object> parser)
    {
        if (parser == null) return false;

        type = EnumTypes.str2EnumType<GameEventEffectValueChangeType>(ParserUtil.GetString(parser, "type", ""), GameEventEffectValueChangeType.None);

        // Random types read only "minimum" and "maximum"; all others read only "value", and the
        // unread fields stay 0.
        if (type == GameEventEffectValueChangeType.RandomAdd ||
            type == GameEventEffectValueChangeType.RandomAddPercentage ||
            type == GameEventEffectValueChangeType.RandomSetTo)
        {
            minimum = ParserUtil.GetInt32(parser, "minimum", 0);
            maximum = ParserUtil.GetInt32(parser, "maximum", 0);
        }
        else
            value = ParserUtil.GetInt32(parser, "value", 0);

        return true;
    }

    public override string ToString()
    {
        return string.Format("[CardEffectValueChange: type={0}, value={1}, minimum={2}, maximum={3}]",
            type, value, minimum, maximum);
    }
}
