/*
 * Shows the hands of a list of nation sides by returning a single SeeOpponentsHand feedback that
 * names them; the game state itself is not changed. Side ids come from "sideIds" in scenario data.
 * updateIdModelsImpl replaces each entry in place with the scenario's side of that id.
 */
using System.Collections.Generic;

public class SeeOpponentsHandEffect : GameEventEffect
{
    public List<NationSide> sides { get; protected set; }

    public SeeOpponentsHandEffect()
    {
        sides = null;
        possibleTargetTypes = new List<GameEventEffectTargetType>() { GameEventEffectTargetType.Sides };
    }

    protected override bool canBeAppliedImpl(ScenarioController sc, BattleController bc, GameEventEffectTargetType prevTargetType)
    {
        // A null or empty side list makes the effect inapplicable.
        if (sides == null || sides.Count == 0)
        {
            return false;
        }
        return true;
    }

    protected override List<GEEFeedback> applyImpl(ScenarioController sc, BattleController bc)
    {
        GEEFeedback fb = new GEEFeedback(GEEFeedbackType.SeeOpponentsHand, sides, this);
        return new List<GEEFeedback>() { fb };
    }

    protected override bool fromDictionaryImpl(Dictionary<string, object> paramsDict, bool fromSave)
    {
        if (fromSave)
        {
            return true;
        }
        sides = Util.createModelListFromDict<NationSide>(paramsDict, "sideIds", sides);
        return true;
    }

    protected override void updateIdModelsImpl(ScenarioController sc)
    {
        if (sides != null)
        {
            for (int i = 0; i < sides.Count; i++)
            {
                sides[i] = sc.NationSides[sides[i].id];
            }
        }
    }
}
