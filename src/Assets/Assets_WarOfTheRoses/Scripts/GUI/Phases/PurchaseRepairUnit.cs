/*
 * A replacement-purchase button built like the card button. It shows a replacement icon, its
 * price, and the bought count next to the number of needed repairs, toggles a disabling overlay,
 * and passes clicks to a callback.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class PurchaseRepairUnit : MonoBehaviour, IPointerClickHandler {

	public Action<PointerEventData> onClickCallback;

	public RawImage unitStamp;
	public Text repairCost;
	public Text countValue;
	public Image disabledImg;

	/// <summary>
	/// Kept at zero or above by setNeededRepairs.
	/// </summary>
	int neededRepairs = 0;
	int count = 0;

	//---------------------------------------------------------------------------------------
	void Start() {
		if (unitStamp != null && GM.currentScenario != null) {
			// Falls back to the scenario's land combat unit icon when the replacement icon fails
			// to load.
			var path = GM.currentScenario.pathToScenarioGraphx(GM.currentScenario.iconReplacement);
			var tex = AssetManager.Instance.loadTexture(path);
			if (tex == null) {
				path = GM.currentScenario.pathToScenarioGraphx(GM.currentScenario.iconLandCombatUnit);
				tex = AssetManager.Instance.loadTexture(path);
			}
			unitStamp.texture = tex;
		}
		setCost(0);
	}

	//---------------------------------------------------------------------------------------
	public void setNeededRepairs( int max ) {
		if (max < 0) {
			neededRepairs = 0;
		} else {
			neededRepairs = max;
		}
		updateCount();
	}

	//---------------------------------------------------------------------------------------
	public void setCost( int value ) {
		if (repairCost != null) {
			repairCost.text = value.ToString();
		}
	}

	//---------------------------------------------------------------------------------------
	public void setCount( int count ) {
		this.count = count;
		updateCount();
	}

	//---------------------------------------------------------------------------------------
	protected void updateCount() {
		if (countValue != null) {
			// Reads "0 (3)" before buying and "x2 (3)" after two replacements with three needed.
			countValue.text = string.Format("{0}{1} ({2})", count == 0 ? string.Empty : "x", count, neededRepairs);
		}
	}

	//---------------------------------------------------------------------------------------
	public void enable( bool state ) {
		// An active overlay means the button is disabled.
		if (disabledImg != null) {
			disabledImg.gameObject.SetActive(!state);
		}
	}

    //---------------------------------------------------------------------------------------
    public void OnPointerClick(PointerEventData eventData) {
		// The callback is set by the toolbar's initRepair; clicks do nothing until then.
		if (onClickCallback != null) {
			onClickCallback(eventData);
		}
    }

}
