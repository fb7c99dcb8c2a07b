/*
 * One list row for a pending fortress assault: it shows the battle icon and a description of the
 * fight. It forwards clicks, launch and discard requests to the owner through delegate properties.
 * Init must be called with a region holding a fortification before launch or discard, or those
 * callbacks receive null.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Serialization;

public class FortressAssaultListEntry : MonoBehaviour, IPointerClickHandler
{
	public UnityEngine.UI.RawImage battleIcon;
    public Text description;
    public AudioClip onLaunchClip;
    public Button selectButton;
    public Button discardButton;

    public CommonDelegates.VoidDelegate onSelectAssault { get; set; }

    public CommonDelegates.RegionDelegate onDiscardAssault { get; set; }


    public CommonDelegates.RegionDelegate onClickOnEntry { get; set; }

    protected Region regionInBattle;

    protected Structure assaultedFortress;

   


    private void Start()
    {
        // The icon is hidden when the asset loader reports an error for the scenario's battle
        // image.
        if ((battleIcon != null))
        {
            string graphxPath = GM.currentScenario.pathToScenarioGraphx(GM.currentScenario.imageBattle);
            battleIcon.texture = AM.LoadTexture(graphxPath);
            battleIcon.gameObject.SetActive(!AM.hadError);
        }
    }

    public void Init(Region region)
    {
        // A region without a fortification is ignored, so the entry keeps whatever region and
        // fortress it held before.
        if ((region == null) || (region.structure == null) || !region.structure.IsFortification)
        {
            return;
        }
        regionInBattle = region;
        assaultedFortress = region.structure;
        NationSide attackingSide = GM.currentPlayer.nationSide;
        NationSide fortressSide = GM.nationSides.sideFor(assaultedFortress.Nation);
        if (description != null)
        {
            // The placeholders take, in order, the current player's side, the fortress owner's
            // side and the fortress name, all localized.
            description.text = string.Format(L.str("FortressAssaultListEntry_Description"), L.str(attackingSide.DisplayName), L.str(fortressSide.DisplayName), L.str(assaultedFortress.name));
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (this.onClickOnEntry != null)
        {
            this.onClickOnEntry(regionInBattle);
        }
    }
    public void LaunchBattle()
    {
        // When confirmation is on, the alert decides: confirm calls LaunchBattleConfirmed, cancel
        // does nothing, and its toggle updates the profile setting.
        if( GM.userProfile.showAssaultConfirmation)
        { 
            MonoSingleton<AlertManager>.Instance.showAlert(L.str("Alert_ConfirmAssault_Title"), L.str("Alert_ConfirmAssault_Msg"), MsBoxType.QUESTION, new SimpleMsBoxEvent(LaunchBattleConfirmed), new SimpleMsBoxEvent(LaunchBattleCancelled), new BooleanMsBoxEvent(OnShowConfirmationToggleChanged));
            return;
        }
        LaunchBattleConfirmed();
    }

    public void OnShowConfirmationToggleChanged(bool dontShow)
    {
        // The toggle reports "don't show", so the stored flag is its inverse, and it is saved at
        // once.
        GM.userProfile.showAssaultConfirmation = !dontShow;
        GM.saveUserProfile();
    }

    public void LaunchBattleConfirmed()
    {
        // The battle region and fortress are recorded before onSelectAssault runs, so that
        // listeners can read them.
        GM.regions.lastBattleRegion = regionInBattle;
        GM.regions.lastAssaultedFortress = assaultedFortress;
        GSM.map.nextPhaseFocusRegion = regionInBattle;
        if (onSelectAssault != null)
        {
            onSelectAssault();
        }

        if (onLaunchClip != null)
        {
            MonoSingleton<SoundManager>.Instance.play(onLaunchClip, AudioType.SOUND_FX);
        }
    }

    public void LaunchBattleCancelled()
    {

    }

    public void DiscardAssault()
    {
        // Both buttons are disabled first so the same assault cannot be selected or discarded
        // again.
        selectButton.interactable = false;
        discardButton.interactable = false;
        if (onDiscardAssault != null)
        {
            onDiscardAssault(regionInBattle);
        }
    }
}
