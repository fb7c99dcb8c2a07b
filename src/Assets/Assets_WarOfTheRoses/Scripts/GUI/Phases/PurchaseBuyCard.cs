/*
 * A card-purchase button: it shows the player's card back and its price, shows bought cards
 * against the maximum, greys itself out with an overlay image, and forwards clicks to a callback.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class PurchaseBuyCard : MonoBehaviour, IPointerClickHandler {

	/// <summary>
	/// Assigned through the toolbar's initCard; until then clicks are dropped.
	/// </summary>
	public Action<PointerEventData> onClickCallback;

	public RawImage cardStamp;
	public Text cardCost;
	public Text countValue;
	public Image disabledImg;
	public int maxBuyable = 0;

	public int count = 0;

	//---------------------------------------------------------------------------------------
	void Start() {
		if (cardStamp != null && GM.currentPlayer != null) {
			var path = GM.currentScenario.pathToNationsGraphx(GM.currentPlayer.nationSide.mainNation.cardBackImage);
			cardStamp.texture = AssetManager.Instance.loadTexture(path);
		}
		setCost(0);
	}

	//---------------------------------------------------------------------------------------
	public void setCost( int value ) {
		if (cardCost != null) {
			cardCost.text = value.ToString();
		}
	}

	//---------------------------------------------------------------------------------------
	public void setMaxBuyable( int max ) {
		// Negative maximums are stored as 0.
		if (max < 0) {
			maxBuyable = 0;
		} else {
			maxBuyable = max;
		}
		updateCount();
	}

	//---------------------------------------------------------------------------------------
	public void setCount( int count ) {
		this.count = count;
		updateCount();
	}

	//---------------------------------------------------------------------------------------
	protected void updateCount() {
		if (countValue != null) {
			// Reads "0/3" with nothing bought and "x2/3" after two; the "x" prefix appears only
			// for non-zero counts.
			countValue.text = string.Format("{0}{1}/{2}", count == 0 ? string.Empty : "x", count, maxBuyable);
		}
	}

	//---------------------------------------------------------------------------------------
	public void enable( bool state ) {
		// The overlay is active while the button is disabled, so enable(false) shows it.
		if (disabledImg != null) {
			disabledImg.gameObject.SetActive(!state);
		}
	}

    //---------------------------------------------------------------------------------------
    public void OnPointerClick(PointerEventData eventData) {
		if (onClickCallback != null) {
			onClickCallback(eventData);
		}
    }

}
