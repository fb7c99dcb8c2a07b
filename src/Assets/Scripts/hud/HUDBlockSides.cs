/*
 * Fills the current-side panel and one or two enemy panels. The second enemy panel is shown only
 * with more than two players, and that enemy is the player found after the first one.
 */
using UnityEngine;

public class HUDBlockSides : MonoBehaviour
{
    public HUDEnemySide enemySideA;
    public HUDEnemySide enemySideB;
    public HUDCurrentSide currentSide;

    public void Awake()
    {
        if(enemySideB != null)
            enemySideB.show(GM.players.count > 2);
    }

    public void update()
    {
        if (currentSide != null)
            currentSide.init(GM.currentPlayer);

        Player enemyA = GM.sc.nextPlayer(false);

        if(enemyA != null && enemySideA != null)
            enemySideA.init(enemyA);

        if ( GM.players.count > 2)
        {
            Player enemyB = GM.sc.nextPlayer(enemyA, false);

            if (enemyB != null && enemySideB != null)
                enemySideB.init(enemyB);
        }
    }
}
