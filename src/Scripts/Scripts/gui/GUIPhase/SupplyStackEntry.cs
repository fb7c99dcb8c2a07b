/*
 * One row of the supply summary, showing the region's unsupplied stack, a count of units still
 * alive and unsupplied, a count of dead units, and a button that reports the region back to its
 * owner.
 */
using UnityEngine;
using UnityEngine.UI;

public class SupplyStackEntry : MonoBehaviour {
	[SerializeField] protected RegionView pRegion { get; set; }

	public UnitStackContainerView container;
	public RawImage supplyIcon;
	public RawImage deadIcon;
	public Text unsupplyDoneCount;
	public Text deadDoneCount;
	public Button regionButton;

	public CommonDelegates.RegionViewDelegate onClickRegion;

    protected void Start() {
        if( this.supplyIcon != null ) {
            string iconPath = GM.currentScenario.pathToScenarioGraphx( GM.currentScenario.iconSupplySourceBlocked );

            this.supplyIcon.texture = AM.LoadTexture( iconPath );
            this.supplyIcon.gameObject.SetActive( !AM.hadError );
        }

        if( this.deadIcon != null ) {
            string iconPath = GM.currentScenario.pathToScenarioGraphx( GM.currentScenario.iconDeadUnit );

            this.deadIcon.texture = AM.LoadTexture( iconPath );
            // If the scenario's dead-unit icon fails to load, the default game icon is loaded
            // instead; the icon is hidden only when that load also fails.
            if( AM.hadError ) {
                iconPath = PathGameData.FullnameToGameGraphics( PathGameData.IconDeathCombatUnitDefault );
            }

            this.deadIcon.texture = AM.LoadTexture( iconPath );
            this.deadIcon.gameObject.SetActive( !AM.hadError );
        }
    }

	public void set( RegionView region, UnitStack stack, CountDictionary< Unit > hits ) {
		// A null region or an empty stack leaves the row unset, so pRegion stays null for
		// onRegionClicked.
		if( region == null || Util.isNullOrEmpty( stack ) ) return;

		pRegion = region;

		if( this.container != null ) {
			this.container.AddStack( stack, false, null, hits );
		} // if

		if( regionButton != null ) {
			regionButton.targetGraphic.GetComponent< Text >().text = L.str( region.region.name );
		} // if

		int unsuppliedCount = stack.withSupplyStatus( false ).count;
		int deadCount = stack.deadCount( false );

		if( this.unsupplyDoneCount != null ) {
			// Dead units are taken out of the unsupplied count, clamped at zero; for example, 5
			// unsupplied and 2 dead shows 3 and 2.
			this.unsupplyDoneCount.text = Mathf.Max( 0, unsuppliedCount - deadCount ).ToString();
		} // if

		if( this.deadDoneCount != null ) {
			this.deadDoneCount.text = deadCount.ToString();
		} // if
	}

    public void onRegionClicked() {
        if( onClickRegion != null )
            this.onClickRegion( pRegion );

        // The tooltip is hidden even when no callback is set.
        MonoSingleton<TooltipManager>.Instance.hide();
    }
}
