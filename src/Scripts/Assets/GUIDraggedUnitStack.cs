/*
 * The floating image of a unit stack while it is dragged from a container. It shows the unit face,
 * the nation background, shadow counters and a quantity badge, and it turns a "not allowed" mark
 * on or off while the pointer moves over regions. When it is dropped on a region, unit anchor or
 * structure, it moves the stack and sets shouldBeRemoved. alreadyDropped makes only the first drop
 * handler act. destroy clears its references and removes the object.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class GUIDraggedUnitStack : MonoBehaviour
{
    public UnityEngine.UI.RawImage[] shadows;
    public UnityEngine.UI.RawImage unitBack;
    public UnityEngine.UI.RawImage unitFace;
    public UnityEngine.UI.RawImage notAllowed;
    public UnityEngine.UI.RawImage counterBack;
    public UnityEngine.UI.Text counterText;
    public UnitStack stack { get; protected set; }
    public UnitStackContainerView sourceContainer { get; protected set; }
    public RegionView regionFrom { get; protected set; }
    public RegionAnchorUnitView anchorFrom { get; protected set; }
    public bool shouldBeRemoved { get; protected set; }
    public bool alreadyDropped { get; protected set; }
    protected Transform pTransform { get; set; }

    protected float scaleOrigin = 1f;

    protected float scaleDelta = 0.1f;
    
    void Awake() {
        pTransform = transform;
		shouldBeRemoved = false;
		alreadyDropped = false;
    }
    /// <summary>
    /// Returns null when the prefab does not load or lacks this component. The image starts as
    /// allowed and does not block raycasts, so pointer events reach the regions and anchors beneath
    /// it.
    /// </summary>
    public static GUIDraggedUnitStack create(UnitStack stack, UnitStackContainerView sourceContainer, Transform dragParent)
    {
        GameObject prefab = MonoSingleton<AssetManager>.Instance.loadPrefab(PathGameData.PrefabsGUIDraggedUnitStackPath);
        if ((prefab == null))
        {
            return null;
        }
        GUIDraggedUnitStack component = prefab.GetComponent<GUIDraggedUnitStack>();
        if ((component == null))
        {
            Destroy(prefab);
            return null;
        }
        if (stack != null)
        {
            component.setStack(stack);
        }
        if (dragParent != null)
        {
            component.transform.SetParent(dragParent, false);
        }
        component.sourceContainer = sourceContainer;
        component.setAllowed(true);
        component.setBlockRaycast(false);
        return component;
    }

    public Transform parent
    {
        get
        {
            return this.transform.parent;
        }
    }

    /// <summary>
    /// The source region view and anchor are looked up from the region that holds the stack. If no
    /// region is found, both stay null, and anchor and structure drops then do nothing.
    /// </summary>
    protected void setStack(UnitStack stack)
    {
        Region r = GM.regions.withStack(stack, true, false);
        if (r != null)
        {
            regionFrom = GM.regions.viewForRegion(r);
        }
        this.stack = stack;
        if (regionFrom != null)
        {
            anchorFrom = regionFrom.unitViewFor(this.stack);
        }
        update();
    }

    public void show(bool state)
    {
        gameObject.SetActive(state);
    }

    public bool visible()
    {
        return gameObject.activeSelf;
    }

    public void setAllowed(bool state)
    {
        if ((notAllowed != null))
        {
            notAllowed.gameObject.SetActive(!state);
        }
    }

    public void setBlockRaycast(bool state)
    {
        CanvasGroup cGroup = GetComponent<CanvasGroup>();
        if ((cGroup != null))
        {
            cGroup.blocksRaycasts = state;
        }
    }

    public void setSize(Vector2 size)
    {
        RectTransform rectTransform = GetComponent<RectTransform>();
        if ((rectTransform == null))
        {
            return;
        }
        // The size is forced square by shrinking the larger side. For example, (80, 60) becomes
        // (60, 60). The second check cannot fire after the first has equalized them.
        if (size.x != size.y)
        {
            if (size.x > size.y)
            {
                size.x = size.y;
            }
            if (size.y > size.x)
            {
                size.y = size.x;
            }
        }
        rectTransform.sizeDelta = size;
    }
    public Vector2 size()
    {
        RectTransform rectTransform = GetComponent<RectTransform>();
        if ((rectTransform == null))
        {
            return Vector2.zero;
        }
        return rectTransform.sizeDelta;
    }
    public void setScale(Vector3 scale)
    {
        this.transform.localScale = scale;
    }
    public void setPosition(Vector3 pos)
    {
        this.transform.localPosition = pos;
    }
    public void setEnabled(bool state)
    {
        enabled = state;
    }
    public int count
    {
        get
        {
            if (stack != null)
            {
                return stack.count;
            }
            return 0;
        }
    }
    public void update()
    {
        // A null or empty stack hides the image, and no textures are loaded.
        if (Util.isNullOrEmpty(this.stack))
        {
            gameObject.SetActive(false);
            return;
        }
        if (!gameObject.activeSelf && stack.count > 0)
        {
            gameObject.SetActive(true);
        }
        ScenarioModel scenario = GM.currentScenario;
        string graphxPath = scenario.pathToUnitsGraphx(this.stack.iconMain(DomainType.None));
        if ((unitFace != null))
        {
            unitFace.texture = MonoSingleton<AssetManager>.Instance.loadTexture(graphxPath, false, true, false, true, false);
            if ((unitFace.texture == null))
            {
                unitFace.enabled = false;
            }
        }
        graphxPath = scenario.pathToNationsGraphx(this.stack.iconBackground(DomainType.None));
        if ((shadows != null) && (shadows.Length > 0))
        {
            int num2 = this.visibleShadows();
            int length = this.shadows.Length;
            // Every shadow gets the nation background, but only the first visibleShadows() of them
            // are shown, and only when their texture loaded.
            for (int i = 0; i < length; i++)
            {
                this.shadows[i].texture = MonoSingleton<AssetManager>.Instance.loadTexture(graphxPath, false, true, false, true, false);
                this.shadows[i].gameObject.SetActive((i < num2) && (this.shadows[i].texture != null));
            }
        }
        NationSide side = GM.nationSides[this.stack];
        graphxPath = scenario.pathToNationsGraphx(this.stack.iconBackground(DomainType.None));
        if ((unitBack != null))
        {
            unitBack.texture = MonoSingleton<AssetManager>.Instance.loadTexture(graphxPath, false, true, false, true, false);
            if ((unitBack.texture == null))
            {
                unitBack.enabled = false;
            }
        }
        if (counterBack != null)
        {
            graphxPath = scenario.pathToNationsGraphx(this.stack.iconQuantityBackground());
            counterBack.texture = MonoSingleton<AssetManager>.Instance.loadTexture(graphxPath, false, true, false, true, false);
            if (side != null)
            {
                counterBack.color = side.sideColor;
            }
        }
        if ((counterText != null))
        {
            // The quantity badge text is shown only when the stack belongs to the current player's
            // side.
            counterText.gameObject.SetActive(GM.currentPlayer.nationSide == side);
            counterText.text = this.visibleUnitQuantity().ToString();
        }
    }
    protected int visibleUnitQuantity()
    {
        // The visible quantity counts combat units plus decoy units. For example, 3 combat units
        // and 2 decoys show 5.
        int count = stack.decoyUnits().count;
        return (stack.withCategory(UnitCategoryType.Combat).count + count);
    }
    protected int visibleShadows()
    {
        if (stack == null)
        {
            return 0;
        }
        // Stack size maps to shadows as: 1 gives 0, 2 to 4 give 1, 5 to 9 give 2, and 10 or more
        // give 3. For example, a stack of 7 shows 2 shadows.
        if (stack.count < 2)
        {
            return 0;
        }
        if (stack.count < 5)
        {
            return 1;
        }
        if (stack.count < 10)
        {
            return 2;
        }
        return 3;
    }

    public void onBeginDrag(PointerEventData eventData)
    {
        pTransform.position = eventData.position;
    }
    public void onDrag(PointerEventData eventData)
    {
        if ((GSM.map != null) && (GSM.map.regionUnderMouse != null))
        {
            // The mark is cleared when the state of the region under the mouse allows movement,
            // either plainly or with an event.
            this.setAllowed(MovementRules.MovementPossible(GSM.map.regionUnderMouse.region.state) || MovementRules.MovementPossibleWithEvent(GSM.map.regionUnderMouse.region.state));
        }
        pTransform.position = eventData.position;
    }

    public void droppedOn(RegionView region, PointerEventData eventData)
    {
        // Only the first drop acts. This stops several overlapping drop targets from each handling
        // the same drag.
        if (region == null || alreadyDropped)
        {
            return;
        }

		alreadyDropped = true;
		// The region decides whether the drop succeeded, and so whether the dragged image should
		// be removed.
		shouldBeRemoved = region.onDrop(anchorFrom, this, eventData);
    }

    public void droppedOn(RegionAnchorUnitView anchor, PointerEventData eventData)
    {
        // In the purchase phase, a drop on an anchor is treated as a drop on that anchor's region.
        if (GM.phases.current.type == GamePhaseType.Purchase && anchor != null)
        {
            this.droppedOn(anchor.regionView, eventData);
            return;
        }
        if (alreadyDropped)
        {
            return;
        }
        // The drag is marked dropped before the target checks, so a drop on an invalid or refusing
        // target still ends it without a move.
        alreadyDropped = true;
        if ((anchor == null) || (anchorFrom == null))
        {
            return;
        }
        if (anchor.DropStatus(this, true) == AnchorInteractionType.None)
        {
            return;
        }
        regionFrom.setRegionState(RegionState.None, true);
        // The dragged units are split off from the source anchor. Within the same region they move
        // directly to the target anchor. Otherwise they move to the target region with that anchor
        // as the destination, after the target region's state is cleared.
        if (regionFrom.region == anchor.region)
        {
            this.anchorFrom.Split(this.stack, true).Move(anchor, null);
        }
        else
        {
            anchor.regionView.setRegionState(RegionState.None, true);
            anchorFrom.Split(this.stack, true).Move(new List<RegionView> { anchor.regionView }, anchor);
        }
        shouldBeRemoved = true;
    }
    public void droppedOn(RegionAnchorStructureView structure, PointerEventData eventData)
    {
        if (GM.phases.current.type == GamePhaseType.Purchase && structure != null)
        {
            this.droppedOn(structure.regionView, eventData);
            return;
        }
        if (alreadyDropped)
        {
            return;
        }
        alreadyDropped = true;
        if ((structure == null) || (anchorFrom == null))
        {
            return;
        }
        if (!structure.acceptDrop(this, true))
        {
            return;
        }
        regionFrom.setRegionState(RegionState.None, true);
        RegionAnchorUnitView anchor = null;
        if (regionFrom.region == structure.region)
        {
            anchor = anchorFrom.Split(this.stack, true);
            anchor.Move(structure, null);
        }
        else
        {
            structure.regionView.setRegionState(RegionState.None, true);
			anchor = anchorFrom.Split(this.stack, true);
			anchor.Move(new List<RegionView> { structure.regionView }, structure);
        }
        if (anchor != null)
        {
            // The split-off anchor is placed above the structure it was dropped on.
            structure.setAbove(anchor);
        }
        shouldBeRemoved = true;
    }

    public void destroy()
    {
        // The object is detached and its references are cleared before it is destroyed.
        this.transform.SetParent(null);
        this.shadows = null;
        this.unitBack = null;
        this.unitFace = null;
        this.notAllowed = null;
        this.counterBack = null;
        this.counterText = null;
        this.stack = null;
        this.sourceContainer = null;
        this.regionFrom = null;
        this.pTransform = null;
        Destroy(this.gameObject);
    }
}
