/*
 * Shows the current player on a side panel with the nation side's battle attacker flag, ignoring a
 * null player.
 */
using UnityEngine;
using UnityEngine.UI;


using Sirenix.OdinInspector;


public class HUDCurrentSide : HUDSide
{
    public override void init(Player p)
    {
        if (p == null)
            return;

        base.init(p);

        string path = GM.currentScenario.pathToScenarioGraphx(player.nationSide.battleAttackerFlag);
        flagIcon.texture = AM.loadTexture(path, false,true,false,true, true);
    }
}
