/*
 * A list row for a possible siege. setRegionInSiege checks that the region has a structure that
 * allows sieges and an enemy stack opposing the structure's nation, then writes the description
 * and stores the region. A click reports that region. launchSiege records it as the last siege and
 * as the next focus, runs onChooseSiege and plays the clip.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class SiegeListEntry : MonoBehaviour, IPointerClickHandler
{
    public RawImage siegeIcon;
	public Text description;
	public AudioClip onLaunchClip;
	
	public CommonDelegates.VoidDelegate onChooseSiege {
		get;
		set;
	}

    public CommonDelegates.RegionDelegate onClickOnSiege
    {
        get;
        set;
    }

    protected Region regionInSiege = null;

	void Start()
	{
		if (siegeIcon != null)
		{
			string icoSiegePath = GM.currentScenario.pathToScenarioGraphx(GM.sc.Current.iconSiege);
			siegeIcon.texture = AssetManager.Instance.loadTexture(icoSiegePath, false, true, false, true);
		}
	}

	public void setRegionInSiege(Region region)
	{
        // Every early return leaves regionInSiege as it was, so the row keeps reporting the
        // previously stored region or null.
        if (region == null)
            return;

		NationSide attackerSide = null, defenderSide = null;

		Structure str = region.structure;
		if (str == null || str.GetModifiers().hasEffect(ModificatorEffectType.StructureNoSiege))
			return;

		defenderSide = GM.nationSides[str.Nation];
		
		UnitStack attacker  = region.unitsEnemy(defenderSide, false);
		if (attacker == null)
			return;

		attackerSide = GM.nationSides[attacker];
		
		if (attackerSide == null)
			return;

		if (description != null)
			description.text = string.Format(L.str("SiegeListEntry_Description"), L.str(attackerSide.DisplayName), L.str(defenderSide.DisplayName), L.str(str.name), L.str(region.name));

		regionInSiege = region;
	}

	public void OnPointerClick(PointerEventData eventData)
	{
		if (onClickOnSiege != null)
			onClickOnSiege(regionInSiege);
	}

	public void launchSiege()
	{
		// The region is stored before onChooseSiege runs, so the callback already sees it.
		GM.regions.lastSiegeRegion = regionInSiege;

		GSM.map.nextPhaseFocusRegion = regionInSiege;
		if (onChooseSiege != null)
			onChooseSiege();

		if (onLaunchClip != null)
			MonoSingleton<SoundManager>.Instance.play(onLaunchClip, AudioType.SOUND_FX);
	}
}
