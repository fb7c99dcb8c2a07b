/*
 * Parses the battle domain for this battle-usable effect from card data. None and the fallback
 * both become All, and loading a save leaves the domain unchanged.
 */
using System.Collections.Generic;
using UnityEngine;

public class NoBattleRollEffect : GameEventEffect
{
    public DomainType battleDomain { get; protected set; }

    public NoBattleRollEffect()
    {
        canBeAppliedInBattle     = true;
        battleDomain = DomainType.All;
    }

    protected override bool fromDictionaryImpl(Dictionary<string, object> paramsDict, bool fromSave)
    {
        if (fromSave)
            return true;

        battleDomain   = EnumTypes.str2EnumType<DomainType>(ParserUtil.GetString(paramsDict, "battleDomain", ""), DomainType.All);
        if (battleDomain == DomainType.None)
            battleDomain = DomainType.All;

        return true;
    }

}
