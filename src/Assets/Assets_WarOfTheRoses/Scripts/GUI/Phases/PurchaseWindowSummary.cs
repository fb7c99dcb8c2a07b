/*
 * The purchase summary panel: title, card and replacement counts, the bought units, total expenses
 * with remaining treasury, and cancel buttons shown only when there is something to cancel. Start
 * loads the player's card back, the replacement icon (falling back to the land combat unit icon)
 * and the nation flag. After that, the scene refills the panel from the phase after each change.
 */
using UnityEngine;
using UnityEngine.UI;

public class PurchaseWindowSummary: MonoBehaviour {

	public Text 			title;
	public Text				description;
	public Text				cardCount;
	public Text				repairCount;
	public RawImage			cardStamp;
	public RawImage			unitStamp;
	public RawImage			nationFlag;
    public Button           cancelOneRepair;
    public Button           cancelOneCard;
	/// <summary>
	/// The panel's own totals display, separate from the one on the toolbar.
	/// </summary>
	public PurchaseResourcesTotal resTotal;
	public UnitStackContainerView unitsBought;
	
	//---------------------------------------------------------------------------------------
	void Start() {
		if (GM.currentScenario != null) {
			if (cardStamp != null && GM.currentPlayer != null) {
				var path = GM.currentScenario.pathToNationsGraphx( GM.currentPlayer.nationSide.mainNation.cardBackImage );
				cardStamp.texture = AssetManager.Instance.loadTexture(path);
			}
			if (unitStamp != null) {
				var path = GM.currentScenario.pathToScenarioGraphx(GM.currentScenario.iconReplacement);
				var tex = AssetManager.Instance.loadTexture(path);
				if (tex == null) {
					path = GM.currentScenario.pathToScenarioGraphx(GM.currentScenario.iconLandCombatUnit);
					tex = AssetManager.Instance.loadTexture(path);
				}
				unitStamp.texture = tex;
			}
			if (nationFlag != null && GM.currentPlayer != null) {
				var player = GM.currentPlayer;
				// The flag is loaded only when the player has a nation side with a main nation.
				if (player.nationSide != null && player.nationSide.mainNation != null) {
					nationFlag.texture = AssetManager.Instance.loadTexture(GM.currentScenario.pathToScenarioGraphx(player.nationSide.flag));
				}
			}
		}
	}

	//---------------------------------------------------------------------------------------
	public void show( bool state) {
		gameObject.SetActive(state);
	}
	
	//---------------------------------------------------------------------------------------
	public void setTitle( string title) {
		if (this.title != null) {
			this.title.text = title;
		}
	}
	
	//---------------------------------------------------------------------------------------
	public void setDescription( string desc) {
		if (description != null) {
			description.text = desc;
		}
	}

	//---------------------------------------------------------------------------------------
	public void setExpenses( int exp) {
		if (resTotal != null) {
			resTotal.setExpenses( exp);
			resTotal.updateTreasury();
		}
	}

	//---------------------------------------------------------------------------------------
	public bool isShown {
		get {
			// Reflects only the panel's own active flag, not whether its parents are active.
			return gameObject.activeSelf;
		}
	}

	//---------------------------------------------------------------------------------------
	public void setCardCount(int count) {
		if (cardCount != null) {
			// Always prefixed, so zero reads "x0", unlike the toolbar buttons.
			cardCount.text = string.Format("x{0}",count.ToString());
		}
	}

	//---------------------------------------------------------------------------------------
	public void setRepairCount(int count) {
		if (repairCount != null) {
			repairCount.text = string.Format("x{0}",count.ToString());
		}
	}

	//---------------------------------------------------------------------------------------
	public void setBoughtUnits(UnitStack stack) {
		if (unitsBought == null) {
			return;
		}
		// The container is cleared first, so repeated calls replace the listed units instead of
		// adding to them.
		unitsBought.reset();
        unitsBought.AddStack(stack, false);
	}

    //---------------------------------------------------------------------------------------
    public void updateCancelButtons( PhasePurchase p ) {
        // Each cancel button is shown only while its count is above zero: one bought card shows
        // the card cancel button, and none hides it.
        if (p == null) {
            return;
        }
        if (cancelOneCard != null) {
            cancelOneCard.gameObject.SetActive(p.BoughtCards > 0);
        }
        if (cancelOneRepair != null) {
            cancelOneRepair.gameObject.SetActive(p.BoughtReplacements > 0);
        }
    }
}
