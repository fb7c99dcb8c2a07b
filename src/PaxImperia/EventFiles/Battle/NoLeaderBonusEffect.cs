/*
 * Parses which side, the card owner's or the opponent's, this battle-usable effect targets. It
 * reads the "side" entry with SideSelf as fallback, and loading a save leaves it unchanged.
 */
using System.Collections.Generic;
using UnityEngine;

public class NoLeaderBonusEffect : GameEventEffect
{
    public CardPlaySide targetSide { get; protected set; }

    public NoLeaderBonusEffect()
    {
        canBeAppliedInBattle     = true;
        targetSide = CardPlaySide.SideSelf;
    }

    protected override bool fromDictionaryImpl(Dictionary<string, object> paramsDict, bool fromSave)
    {
        if (fromSave)
            return true;

        targetSide = EnumTypes.str2EnumType<CardPlaySide>(ParserUtil.GetString(paramsDict, "side", ""), CardPlaySide.SideSelf);

        return true;
    }
}
