/*
 * Shows an enemy player on a side panel with the nation side's battle defender flag; a null player
 * is ignored.
 */
using UnityEngine;


using Sirenix.OdinInspector;

public class HUDEnemySide : HUDSide
{
    public override void init(Player p)
    {
        if (p == null)
            return;

        base.init(p);

        string path = GM.currentScenario.pathToScenarioGraphx(player.nationSide.battleDefenderFlag);
        flagIcon.texture = AM.loadTexture(path, false,true,false,true, true);
    }
}
