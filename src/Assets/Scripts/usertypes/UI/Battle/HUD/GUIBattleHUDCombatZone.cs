/*
 * Holds the left and right panic/death/support groups of the combat zone; Start does nothing.
 */
using UnityEngine;

public class GUIBattleHUDCombatZone : MonoBehaviour
{
    public GUIBattleHUDCZPanicDeathSupport leftPanicDeathSupport = null;
    public GUIBattleHUDCZPanicDeathSupport rightPanicDeathSupport = null;

    private void Start()
    {

    }
}
