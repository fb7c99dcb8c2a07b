/*
 * Routes battle state to the sub-panels of the battle HUD. Titles, side names and phase status go
 * to the battle info panel, and panic/death totals and the power ratio go to the bottom panel.
 * Per-side panic, step-loss, highlight and morale values go to the left or right player panel.
 * setSides gives the left panel the attacker's flag and the right panel the defender's. init must
 * run with the BattleController before onPhaseStarted, because the bottom panel's power ratio is
 * set up there.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class GUIBattleHUD : MonoBehaviour
{
    public GUIBattleHUDInfosBattle infosBattle = null;
    public GUIBattleHUDBottomInfos bottomInfos = null;
    public GUIBattleHUDPlayer playerLeft = null;
    public GUIBattleHUDPlayer playerRight = null;

    public GameObject fightButton = null;
    public Text fightButtonText = null;

    public GameObject retreatButtonAtk = null;
    public GameObject retreatButtonDef = null;

    #region Private & Protected

    protected float textScale = 1.5f;
    protected float textScaleDuration = 0.1f;

    #endregion

    #region MonoBeheaviour

    protected void Awake()
    {
        // Both retreat buttons start hidden; activateRetreatButton shows the one for the given
        // role.
        retreatButtonAtk.SetActive(false);
        retreatButtonDef.SetActive(false);
    }

    #endregion

    public void init(BattleController bc)
    {
        bottomInfos.init(bc);
    }

    public void activateRetreatButton(BattleRole role, bool active = true)
    {
        // Any role other than Attacker or Defender changes neither button.
        if (role == BattleRole.Attacker)
        {
            retreatButtonAtk.SetActive(active);
        }
        else if (role == BattleRole.Defender)
        {
            retreatButtonDef.SetActive(active);
        }
    }

    public void activateFightButton(bool active = true, string labelLocaKey = null)
    {
        fightButton.SetActive(active);
        // The label is refreshed only when the button is shown. A null or empty key falls back to
        // the Battle_Fight_Button localization key.
        if (active == true)
        {
            if (TextUtil.isNullOrEmpty(labelLocaKey) == false)
            {
                fightButtonText.text = L.str(labelLocaKey);
            }
            else
            {
                fightButtonText.text = L.str("Battle_Fight_Button");
            }
        }
    }
    
    public void setPlayerPanic(int count, Direction side, bool withAnim = true)
    {
        // Left goes to the left panel and Right to the right one; any other direction, or a
        // missing panel, does nothing. The step-loss, highlight and morale setters below use the
        // same dispatch.
        if (playerLeft != null && side == Direction.Left)
        {
            playerLeft.setPanic(count, withAnim);
        }
        else if (playerRight != null && side== Direction.Right)
        {
            playerRight.setPanic(count, withAnim);
        }
    }
    public void setPlayerStepLost(int count, Direction side, bool withAnim = true)
    {
        if (playerLeft != null && side == Direction.Left)
        {
            // Step losses are shown by the panel's death counter.
            playerLeft.setDeath(count, withAnim);
        }
        else if (playerRight != null && side == Direction.Right)
        {
            playerRight.setDeath(count, withAnim);
        }
    }
    public void setPlayerStepLostHighlight(bool state, Direction side)
    {
        if (playerLeft != null && side == Direction.Left)
        {
            playerLeft.highlightDeath(state);
        }
        else if (playerRight != null && side == Direction.Right)
        {
            playerRight.highlightDeath(state);
        }
    }
    public void setPlayerPanicHighlight(bool state, Direction side)
    {
        if (playerLeft != null && side == Direction.Left)
        {
            playerLeft.highlightPanic(state);
        }
        else if (playerRight != null && side == Direction.Right)
        {
            playerRight.highlightPanic(state);
        }
    }

    public void setTitle(string title)
    {
        if (infosBattle != null)
        {
            infosBattle.setTitle(title);
        }
    }
    /// <summary>
    /// Names go to the info panel. Each flag comes from the side's battle-specific flag path: the
    /// attacker flag on the left, the defender flag on the right.
    /// </summary>
    public void setSides(NationSide sideAtk, NationSide sideDef)
    {
        if (infosBattle != null)
        {
            infosBattle.setSides(sideAtk, sideDef);
        }
        if (playerLeft != null)
        {
            playerLeft.setFlag(sideAtk.battleAttackerFlag);
        }

        if (playerRight != null)
        {
            playerRight.setFlag(sideDef.battleDefenderFlag);

        }
    }
        
    public void setStatusTitle(string title)
    {
        if (infosBattle != null)
        {
               infosBattle.setStatusTitle(title);
        }
    }
    public void setStatusDesc(string desc)
    {
        if (infosBattle != null)
        {
            infosBattle.setStatusDesc(desc);
        }
    }
    public void setGeoInfo(RegionConnection connect, Terrain terrain)
    {

    }

    /// <summary>
    /// These totals live in the bottom panel and are keyed by role, not by screen side.
    /// </summary>
    public void setPanicDeathCount(BattleRole role, int count)
    {
        if (bottomInfos != null)
        {
            bottomInfos.setPanicDeathCount(role, count);
        }
    }

    public void setMoralePlayer(int moral, Direction side)
    {
        if (side == Direction.Left && playerLeft != null)
        {
            playerLeft.setMorale(moral);
        }
        else if (side == Direction.Right && playerRight != null)
        {
            playerRight.setMorale(moral);
        }
    }

    /// <summary>
    /// Forwards to the bottom panel, so the power ratio is recomputed at every phase start and
    /// logged when a logger is given.
    /// </summary>
    public void onPhaseStarted(BattleController bc, FileLogger logger)
    {
        bottomInfos.onPhaseStarted(bc, logger);
    }
}
