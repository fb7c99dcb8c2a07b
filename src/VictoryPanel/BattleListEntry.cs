/*
 * A list row for a pending battle. setRegionInBattle writes a description from the current
 * player's side, the enemy side and the region name, then stores the region. Clicking the row
 * reports that region. launchBattle records it as the last battle region and the next focus
 * region, calls onChooseBattle, then plays the launch sound.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class BattleListEntry : MonoBehaviour, IPointerClickHandler
{
    public RawImage battleIcon;
    public Text description;

    public AudioClip onLaunchClip;

    public CommonDelegates.VoidDelegate onChooseBattle { get; set; }
    public CommonDelegates.RegionDelegate onClickOnBattle { get; set; }

    protected Region regionInBattle;

    private void Start()
    {
        if(battleIcon != null)
        {
            string pathToBattleImage = GM.currentScenario.pathToScenarioGraphx(GM.currentScenario.imageBattle);
            battleIcon.texture = AM.LoadTexture(pathToBattleImage, false, true);
            // The icon is hidden when AM.hadError is set after the load.
            battleIcon.gameObject.SetActive(!AM.hadError);
        }
    }

    public void setRegionInBattle(Region region)
    {
        if(region == null)
        {
            return;
        }
        NationSide defSide = null;
        NationSide attSide = null;
        // The current player's side is the attacker. The defending side is the one owning the
        // region's enemy units.
        UnitStack def = region.unitsEnemy(GM.currentPlayer.nationSide, false);
        attSide = GM.currentPlayer.nationSide;
        defSide = GM.nationSides.sideFor(def);

        if (description != null)
        {
            description.text = string.Format(L.str("BattleListEntry_Description"), 
                L.str(attSide.DisplayName), L.str(defSide.DisplayName), L.str(region.name));
        }
        regionInBattle = region;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if(onClickOnBattle != null)
        {
            onClickOnBattle(regionInBattle);
        }
    }

    public void launchBattle()
    {
        // Keep the battle history consistent with the victory screen
        GM.regions.lastBattleRegion = regionInBattle;

        // Both region fields are set before onChooseBattle runs, so the callback already sees this
        // region.
        GSM.map.nextPhaseFocusRegion = regionInBattle;
        if (onChooseBattle != null)
        {
            onChooseBattle();
        }
        if(onLaunchClip != null)
        {
            MonoSingleton<SoundManager>.Instance.play(onLaunchClip, AudioType.SOUND_FX);
        }
    }
}
