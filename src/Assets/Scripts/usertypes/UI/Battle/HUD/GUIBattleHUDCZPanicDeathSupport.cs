/*
 * Holds one side's panic, support and death combat-zone widgets.
 */
using UnityEngine;

public class GUIBattleHUDCZPanicDeathSupport : MonoBehaviour
{
    public GUIBattleHUDCZPanic panic = null;
    public GUIBattleHUDCZSupport support = null;
    public GUIBattleHUDCZDeath death = null;
}
