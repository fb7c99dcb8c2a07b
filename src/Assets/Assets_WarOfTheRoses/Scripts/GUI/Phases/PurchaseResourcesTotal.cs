/*
 * Shows the cost of the current purchases and the treasury left after them, with localized
 * captions and the nation's treasury icon on both figures.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class PurchaseResourcesTotal: MonoBehaviour {
	
	public Text 	totalText;
	public Text		treasuryText;
	public Text		expensesText;
	public Text		treasuryValue;
	public Text		expensesValue;
	public RawImage moneyCostIcon;
	public RawImage moneyTreasuryIcon;

	//---------------------------------------------------------------------------------------
	void Awake() {
		if (totalText != null) {
			totalText.text = L.str("General_Total_Cap");
		}
		if (treasuryText != null) {
			treasuryText.text = L.str("General_Treasury_Cap");
		}
		if (expensesText != null) {
			expensesText.text = L.str("General_Cost_Cap");
		}
		// Writes 0 as the expense text first, so updateTreasury has a number to parse.
		setExpenses(0);		
		// load treasury icon
		var ns = GM.currentPlayer.nationSide;
		Texture2D tex = null;
		if (ns != null) {
			var path = GM.currentScenario.pathToNationsGraphx(ns.mainNation.treasuryIcon);
			tex = AssetManager.Instance.loadTexture(path);
		}
		if (tex != null) {
			if (moneyCostIcon != null) {
				moneyCostIcon.texture = tex;
			}
			if (moneyTreasuryIcon != null) {
				moneyTreasuryIcon.texture = tex;
			}
		}
	}

	//---------------------------------------------------------------------------------------
	public void updateTreasury() {
		// The treasury is derived from the displayed expense text, not from a stored number: a
		// treasury of 40 and expense text "15" shows 25. With no current player it shows 0.
		var treasury = 0;
		if (GM.currentPlayer != null) {
			treasury = GM.currentPlayer.treasury - Convert.ToInt32(expensesValue.text);
		}
		if (treasuryValue != null) {
			treasuryValue.text = treasury.ToString();
		}
	}

	//---------------------------------------------------------------------------------------
	public void setExpenses( int value ) {
		if (expensesValue != null) {
			expensesValue.text = value.ToString();
		}
		// Recomputes the treasury so both figures always change together.
		updateTreasury();
	}

}
