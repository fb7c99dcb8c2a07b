/*
 * Runs the bottom strip of the battle HUD. It shows the attacker's and defender's panic/death
 * totals as plain numbers, and at each phase start it feeds the BattleController's per-role power
 * into the power-ratio widget.
 */
using UnityEngine;
using UnityEngine.UI;

public class GUIBattleHUDBottomInfos : MonoBehaviour
{
    public Text atkPanicDeathCount = null;
    public Text defPanicDeathCount = null;

    public GUIBattlePowerRatio powerRatio = null;

    private void Awake()
    {
        // Both counters read 0 until the battle reports other values.
        setPanicDeathCount(BattleRole.Attacker, 0);
        setPanicDeathCount(BattleRole.Defender, 0);
    }
    public void init(BattleController bc)
    {
        powerRatio.init(bc.Attacker.nationSide, bc.Defender.nationSide);
    }
    public void onPhaseStarted(BattleController bc, FileLogger logger)
    {
        float powerAtk = bc.RolePower(BattleRole.Attacker);
        float powerDef = bc.RolePower(BattleRole.Defender);

        powerRatio.updatePowerRatio(powerAtk, powerDef);
        if (logger != null)
        {
            // The attacker percent is truncated toward zero and the defender gets the remainder,
            // so the two always add up to 100. For example, 30 vs 70 power gives 30% and 70%, and
            // 2 vs 1 gives 66% and 34%.
            int ratioAtk = (int)((powerAtk / (powerAtk + powerDef)) * 100.0f);
            int ratioDef = 100 - ratioAtk;
            logger.write(string.Format("Attacker Power = {0} ({1}%)", powerAtk, ratioAtk), true);
            logger.write(string.Format("Defender Power = {0} ({1}%)", powerDef, ratioDef), true);
        }
    }

    public void setPanicDeathCount(BattleRole role, int count)
    {
        if (role == BattleRole.Attacker && atkPanicDeathCount != null)
        {
            atkPanicDeathCount.text = count.ToString();
        }
        else if (role == BattleRole.Defender && defPanicDeathCount != null)
        {
            defPanicDeathCount.text = count.ToString();
        }
    }
}
