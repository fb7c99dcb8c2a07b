/*
 * Lets the current player spend the side's replacement points on damaged units, region by region,
 * before moving on. Start builds one entry per region from the phase's replaceable units and
 * records both the total steps needed and the points available at that moment. Left and right
 * clicks on a unit spend or refund points and refresh every entry. onNextPhase compares the
 * recorded values with the current points to warn about points that would be lost.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(CanvasGroup))]
public class GUIPhaseReplacement : GUIRegionListScene {	
	private PhaseReplacement pPhase { get; set; }

	public Text remainingReplacement;
    public RawImage replacementIcon;
	public RawImage nationFlag;
	public RectTransform entryRoot;

	/// <summary>
	/// These hold the sum of neededReplacements over every listed stack and the side's points when
	/// Start ran; onNextPhase uses both.
	/// </summary>
	int neededReplacements = 0;
	int initialAvailableReplacements;

	public override void AwakeGui() {
		this.isPhaseScene = true;

		base.AwakeGui();

		NationSide side = GM.currentPlayer.nationSide;

		if( nationFlag != null )
		{
			if( side != null )
				nationFlag.texture = MonoSingleton< AssetManager >.Instance.loadTexture( GM.currentScenario.pathToScenarioGraphx( side.flag ), false, true, false, true );
		}

		if( this.nextPhaseButton != null )
			this.nextPhaseButton.glow( true );

        // The land combat unit icon is used instead when the scenario's replacement icon resolves
        // to an empty path.
        string path = GM.currentScenario.pathToScenarioGraphx(GM.currentScenario.iconReplacement); 
        if (TextUtil.isNullOrEmpty(path))
        {
            path = GM.currentScenario.pathToScenarioGraphx(GM.currentScenario.iconLandCombatUnit);
        }
        this.replacementIcon.texture = AM.LoadTexture(path);
	}

	/// <summary>
	/// This runs as Unity's Start message and calls the base start explicitly.
	/// </summary>
	protected void Start() {
		base.start();

		this.pPhase = ( PhaseReplacement ) GM.currentPhase;
		NationSide side = GM.currentSide;

		if( entryRoot != null && pPhase != null )
		{			
			Dictionary< Region, UnitStack > rusMap = this.pPhase.ReplaceableUnits( GM.sc );
			List< Region > regionList = new List< Region >( rusMap.Keys );
			int regionCount = regionList.Count;

			this.neededReplacements = 0;
			this.initialAvailableReplacements = side.replacements;
			for( int i = 0; i < regionCount; ++i )
			{
				addEntry( GM.regions.viewForRegion( regionList[ i ] ), rusMap[ regionList[ i ] ] );
				this.neededReplacements += rusMap[ regionList[ i ] ].neededReplacements();
			}
		}



		if( remainingReplacement != null )
			remainingReplacement.text = side.replacements.ToString();
	}

	public override void onNextPhase() {
		int currentReplacements = GM.currentSide.replacements;
		int usedReplacements = this.initialAvailableReplacements - currentReplacements;

		// Example: 5 points at Start and 2 left means 3 were used; with 4 needed and no
		// accumulation rule, the player is asked to confirm losing the remaining 2.
		if( !GM.currentScenario.sRule_accumulateReplacements &&
			( currentReplacements > 0 && this.neededReplacements > usedReplacements ) ) {
			MonoSingleton< AlertManager >.Instance.alertReplacementRemaining( new SimpleMsBoxEvent( this.okLostReplacement ), new SimpleMsBoxEvent( this.cancelLostReplacement ) );
			return;
		}

		base.onNextPhase();
	}

	/// <summary>
	/// Confirming the alert advances anyway; cancelling does nothing and leaves the player in this
	/// phase.
	/// </summary>
	protected void okLostReplacement() {
		base.onNextPhase();
	}

	protected void cancelLostReplacement() {
	}

	public override void showWindow()
	{
		base.showWindow();
		// Map interaction is switched off while the list is shown and switched back on in
		// hideWindow.
		GSM.map.setUserInteractions( false, true );
	}

	public override void hideWindow()
	{
		base.hideWindow();
		GSM.map.setUserInteractions( true, true );
	}

	protected ReplacementStackEntry addEntry( RegionView region, UnitStack stack ) {
		if( entryRoot == null )
			return null;

		ReplacementStackEntry rse = AM.loadPrefab< ReplacementStackEntry >( PathGameData.PrefabsReplacementStackEntry );
		if( rse == null ) return null;

		rse.set( region, stack );
		rse.onLeftClickUnit = onUnitLeftClicked;
		rse.onRightClickUnit = onUnitRightClicked;
		rse.onClickRegion = onRegionViewEntryClicked;



		rse.transform.SetParent( entryRoot, false );

		return rse;
	}

	protected void onUnitLeftClicked( GUIUnitStack unit ) {
		Unit u = unit.stack[ 0 ];
		NationSide side = GM.currentPlayer.nationSide;

		// A unit that is already full once its pending replacement steps are counted takes
		// nothing.
		if( u.StepsCurrent + u.GetStepsFromReplacements() >= u.StepsMax ) return;

        // Points are spent only in whole blocks of the unit's ReplacementValueForSteps; for
        // example, 3 points and a cost of 2 buy one block and leave 1, and the next click alerts.
        if (side.replacements <= 0)
        {
            MonoSingleton<AlertManager>.Instance.alertNoReplacementRemaining(null);
            return;
        }
        else if (side.replacements >= u.ReplacementValueForSteps)
        {
            u.AddReplacements(u.ReplacementValueForSteps);
            side.addReplacements(-u.ReplacementValueForSteps);
        }
        else
        {
            MonoSingleton<AlertManager>.Instance.alertNoReplacementRemaining(null);
            return;
        }

		unit.update();

		if( remainingReplacement != null )
			remainingReplacement.text = side.replacements.ToString();

        this.updateEntryReplaceCount();
	}

	protected void onUnitRightClicked( GUIUnitStack unit ) {
        Unit u = unit.stack[0];
		NationSide side = GM.currentPlayer.nationSide;

        // The points from the unit's last replacement go back to the side; a -1 result is counted
        // as one point.
        int replacementValueReturned = u.RemoveLastReplacements();
        if (replacementValueReturned == -1)
        {
            replacementValueReturned = 1;
        }

        side.addReplacements(replacementValueReturned);

		unit.update();

		if( remainingReplacement != null )
			remainingReplacement.text = side.replacements.ToString();

        this.updateEntryReplaceCount();
    }

    protected void updateEntryReplaceCount()
    {
        if (entryRoot == null) return;

        int count = entryRoot.childCount;
        for (int i = 0; i < count; i++)
        {
            // Every child of entryRoot is expected to carry a ReplacementStackEntry.
            entryRoot.GetChild(i).GetComponent<ReplacementStackEntry>().updateReplaceCount();
        }
    }
}
