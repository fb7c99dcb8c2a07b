/*
 * Describes a kind of connection between regions: attack and defense modifiers, crossing and air
 * movement costs, and whether fog of war lets vision pass. Values are loaded from a dictionary on
 * top of the defaults set in the constructor.
 */
using System;
using System.Text;
using System.Collections.Generic;

public class ConnectionType : CoreModel
{
    public NaturalType naturalType;
    public int attackCFModifier;
    public int defenseCFModifier;
    public bool cfModifiedOnlyUntilMainRound;

    public string iconPath;
    public int baseCrossCost;     // décalage si le joueur veut passer d'une région à l'autre
    public int airMoveCost;     // le surcoup de mouvement pour les unité suivant le domaine du mouvement
    public bool fowLetViewPass;

    public ConnectionType(Guid id)
        : base(id)
    {
        naturalType = NaturalType.None;
        attackCFModifier = 0;
        defenseCFModifier = 0;
        cfModifiedOnlyUntilMainRound = false;
        fowLetViewPass = true;
        iconPath = string.Empty;
        baseCrossCost = 0;
        airMoveCost = 0;
    }

    /// <summary>
    /// Returns false for a null or empty dictionary. A missing key keeps the current value, so a
    /// partial entry leaves the constructor defaults in place. baseCrossCost is read from the
    /// "moveModifier" key.
    /// </summary>
    public override bool fromDictionary(Dictionary<string, object> parser, bool fromSave)
    {
        if (parser.isNullOrEmpty())
            return false;

        name = ParserUtil.GetString(parser, "name", name);
        naturalType = ParserUtil.GetEnum<NaturalType>(parser, "naturalType", naturalType);
        attackCFModifier = ParserUtil.GetInt32(parser, "atkCFModifier", attackCFModifier);
        defenseCFModifier = ParserUtil.GetInt32(parser, "defCFModifier", defenseCFModifier);
        cfModifiedOnlyUntilMainRound = ParserUtil.GetBoolean(parser, "cfOnlyUntilMainRound", cfModifiedOnlyUntilMainRound);
        fowLetViewPass = ParserUtil.GetBoolean(parser, "fowLetViewPass", fowLetViewPass);

        iconPath = ParserUtil.GetString(parser, "iconPath", iconPath);

        baseCrossCost = ParserUtil.GetInt32(parser, "moveModifier", baseCrossCost);
        airMoveCost = ParserUtil.GetInt32(parser, "airMoveCost", airMoveCost);
        return true;
    }

    public override string ToString()
    {
        return "[ConnectionType " + name + "]";
    }
}
