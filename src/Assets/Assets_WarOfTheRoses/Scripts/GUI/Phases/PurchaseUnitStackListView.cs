/*
 * A toolbar list of purchasable unit stacks, built on UnitStackViewer, that also holds the card
 * button, the replacement button and the resource totals, and relays setup and counter calls to
 * them. It answers the scene's highlight and cancel-highlight events by adding or removing a
 * highlight prefab on a button, or by designating a unit in the list. It starts hidden in Awake,
 * then shows itself and subscribes in Start, and unsubscribes in OnDestroy.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class PurchaseUnitStackListView :  UnitStackViewer {

	public PurchaseBuyCard buyCard;
	public PurchaseRepairUnit repairUnit;
	public PurchaseResourcesTotal resourcesTotal;
    public Transform cardButtonRoot;
    public Transform replacementButtonRoot;

    //---------------------------------------------------------------------------------------
    protected override void Awake() {
        base.Awake();
        if (unitStackCtnrSelectedView != null) {
            unitStackCtnrSelectedView.onUnitClicked = onUnitClickedLocal;
            unitStackCtnrSelectedView.onUnitClickedAlt = onUnitClickedAltLocal;
        }
        // Drags are accepted from all domains, and the loaded-units panel stays hidden.
        setDragDomainSelectedStackViewer(DomainType.All);
        loadedUnitsGUIVisible = false;
        updateLoadedGUI();
        show(false, false);
    }

    //---------------------------------------------------------------------------------------
    protected override void Start() {
		base.Start();
        show(true, true);
        GM.gameScene.highlightRequestEvent += handleHighlightRequest;
        GM.gameScene.cancelHighlightEvent += cancelHighlightEvent;
	}

    //---------------------------------------------------------------------------------------
    private void OnDestroy() {
        if (GM.gameScene != null) {
            GM.gameScene.highlightRequestEvent -= handleHighlightRequest;
            GM.gameScene.cancelHighlightEvent -= cancelHighlightEvent;
        }
    }
    //---------------------------------------------------------------------------------------
    private void handleHighlightRequest(UIHighlightableElement type, params object[] args) {
        switch (type) {
            case UIHighlightableElement.CardBuyButton:
                highlightCardButton(true);
                break;
            case UIHighlightableElement.ReplacementBuyButton:
                highlightReplacementButton(true);
                break;
            case UIHighlightableElement.PurchasableUnit:
                if (args.Length > 0) {
                    designateUnit(args[0] as Unit, true);
                }
                break;
            default:
                break;
        }
    }

    //---------------------------------------------------------------------------------------
    private void cancelHighlightEvent(UIHighlightableElement type, params object[] args) {
        switch (type) {
            case UIHighlightableElement.CardBuyButton:
                highlightCardButton(false);
                break;
            case UIHighlightableElement.ReplacementBuyButton:
                highlightReplacementButton(false);
                break;
            case UIHighlightableElement.PurchasableUnit:
                if (args.Length > 0) {
                    // Passes the unit without the true flag that the request handler uses.
                    designateUnit(args[0] as Unit);
                } else {
                    designateUnit(null);
                }
                break;
            case UIHighlightableElement.None:
                designateUnit(null);
                highlightReplacementButton(false);
                highlightCardButton(false);
                break;
            default:
                break;
        }
    }

    //---------------------------------------------------------------------------------------
    public void enableBuyCard( bool state ) {
		if (buyCard != null) {
			buyCard.enable(state);
		}
	}

	//---------------------------------------------------------------------------------------
	public void initCard( int value, System.Action<PointerEventData> clickCallback
	) {
		if (buyCard != null) {
			buyCard.setCost(value);
			buyCard.onClickCallback = clickCallback;
		}
	}

	//---------------------------------------------------------------------------------------
	public void enableRepair( bool state ) {
		if (repairUnit != null) {
			repairUnit.enable(state);
		}
	}

	//---------------------------------------------------------------------------------------
	public void initRepair( int value, System.Action<PointerEventData> clickCallback
	) {
		if (repairUnit != null) {
			repairUnit.setCost(value);
			repairUnit.onClickCallback = clickCallback;
		}
	}

	//---------------------------------------------------------------------------------------
	public void updateExpenses( int value ) {
		// The totals recompute the displayed treasury from this expense value.
		if (resourcesTotal != null) {
			resourcesTotal.setExpenses(value);
		}
	}

	//---------------------------------------------------------------------------------------
	public void updateTreasury() {
		if (resourcesTotal != null) {
			resourcesTotal.updateTreasury();
		}
	}

    //---------------------------------------------------------------------------------------
    public void setNeededRepairs(int max) {
        if (repairUnit != null) {
            repairUnit.setNeededRepairs(max);
        }
    }

    //---------------------------------------------------------------------------------------
    public void setRepairCount( int count ) {
		if (repairUnit != null) {
			repairUnit.setCount(count);
		}
	}

	//---------------------------------------------------------------------------------------
	public void setCardCount( int count ) {
		if (buyCard != null) {
			buyCard.setCount(count);
		}
	}

    //---------------------------------------------------------------------------------------
    public void setMaxCards(int count) {
        // The card button stores a negative count as 0.
        if (buyCard != null) {
            buyCard.setMaxBuyable(count);
        }
    }

    //---------------------------------------------------------------------------------------
    public void highlightCardButton(bool state) {
        if (cardButtonRoot == null) {
            return;
        }
        if (state) {
            var highlight = AM.loadPrefab<PurchaseUIHighlightView>(PathGameData.PrefabsPurchaseHighlight);
            if (highlight != null) {
                highlight.transform.SetParent(cardButtonRoot, false);
            }
        } else {
            var highlight = cardButtonRoot.GetComponentInChildren<PurchaseUIHighlightView>();
            if (highlight != null) {
                Destroy(highlight.gameObject);
            }
        }
    }
    //---------------------------------------------------------------------------------------
    public void highlightReplacementButton(bool state) {
        // Follows the same scheme as highlightCardButton, but under the replacement button root.
        if (replacementButtonRoot == null) {
            return;
        }
        if (state) {
            var highlight = AM.loadPrefab<PurchaseUIHighlightView>(PathGameData.PrefabsPurchaseHighlight);
            if (highlight != null) {
                highlight.transform.SetParent(replacementButtonRoot, false);
            }
        } else {
            var highlight = replacementButtonRoot.GetComponentInChildren<PurchaseUIHighlightView>();
            if (highlight != null) {
                Destroy(highlight.gameObject);
            }
        }
    }

}
