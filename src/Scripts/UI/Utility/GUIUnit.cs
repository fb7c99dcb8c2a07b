/*
 * A clickable, draggable counter view for a UnitStack. create loads the prefab, attaches the view
 * and sizes it. update() then redraws the count badge, shadows, front-unit counter and the disband
 * and bombing markers, or destroys the GameObject when the stack is empty. Pointer enter and exit
 * scale the view with DOTween and forward to the parent GUIUnitStack, while click and drag events
 * go to the delegate fields. A single image and text are shared between price and disband count,
 * and canBeDropped checks whether units could be carried by this view's single unit.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The interactable and transparent properties drive this CanvasGroup, which is fetched in Awake.
/// </summary>
[RequireComponent(typeof(CanvasGroup))]
public class GUIUnit : MonoBehaviour, IPointerEnterHandler, IEventSystemHandler, IPointerExitHandler, IPointerClickHandler, IPointerDownHandler, IBeginDragHandler, IEndDragHandler, IDragHandler
{
    public UnitCounterView unitCounter;
    public RawImage[] shadows;
    public RawImage unitsCountBackground;
    public Text unitsCountText;
    public Text priceValue;
    public Text losses;
    public Image disbandImage;
    public Image disabledImage;
    public Image priceImage;
    public Image selectedImage;
    public Image highlightImage;
    public TooltipComponent priceTooltip;
    public GameObject stratBombing;
    public GameObject unitsCountGO;

    /// <summary>
    /// Each delegate is called with this view and the event data; a null delegate means that event
    /// is ignored.
    /// </summary>
    public CommonDelegates.UnitGUIUnitEventDelegate onBeginDragUnit;
    public CommonDelegates.UnitGUIUnitEventDelegate onEndDragUnit;
    public CommonDelegates.UnitGUIUnitEventDelegate onDragUnit;
    public CommonDelegates.UnitGUIUnitEventDelegate onClickUnit;

    protected int pSiblingIndex;
    protected CanvasGroup pCGroup;

    /// <summary>
    /// Base scale, restored on pointer exit and in update. Hover adds scaleDelta, so a scale of 1
    /// grows to 1.1.
    /// </summary>
    protected float scaleOrigin = 1f;
    protected float scaleDelta = 0.1f;

    protected DomainType domainToShow = DomainType.Land;

    public UnitStack stack { get; protected set; }
    public bool selected
    {
        get
        {
            return this.unitCounter.selected;
        }
    }
    public bool paid { get; protected set; }
    public bool showWhenSelected { get; set; }
    public bool showCounter { get; set; }
    public GUIUnitStack parent { get; set; }

    protected void Awake()
    {
        // The price starts hidden. The counter badge is shown and the highlight is off by default.
        this.setPrice(false, 0);
        this.paid = false;
        this.showWhenSelected = false;
        this.pCGroup = base.GetComponent<CanvasGroup>();
        this.highlighted = false;
        showCounter = true;
    }

    protected void Start()
    {
        Transform transform = base.transform;
        // parent stays null when the transform's parent has no GUIUnitStack, and hover events are
        // then not forwarded.
        if (transform.parent != null)
        {
            this.parent = transform.parent.GetComponent<GUIUnitStack>();
        }
        this.scaleOrigin = transform.localScale.x;
    }

    /// <summary>
    /// Returns null if the prefab does not load. If the loaded object lacks a GUIUnit, it is
    /// destroyed and null is returned. With a parent, the view is attached without keeping its
    /// world position and sized from the parent's sizeDelta, made square by setSize.
    /// </summary>
    public static GUIUnit create(UnitStack stack = null, RectTransform parent = null)
    {
        GameObject x = MonoSingleton<AssetManager>.Instance.loadPrefab(PathGameData.PrefabsGUIUnitPath,
                                                                              false);
        if (x == null)
        {
            return null;
        }
        GUIUnit component = x.GetComponent<GUIUnit>();
        if (component == null)
        {
            UnityEngine.Object.Destroy(x);
            return null;
        }
        if (stack != null)
        {
            component.setStack(stack);
        }
        if (parent != null)
        {
            component.setParent(parent.transform, false);
            component.setSize(parent.sizeDelta);
        }
        return component;
    }

    /// <summary>
    /// Same flow as the stack overload, but fills the view from a single unit.
    /// </summary>
    public static GUIUnit create(Unit unit = null, RectTransform parent = null)
    {
        GameObject x = MonoSingleton<AssetManager>.Instance.loadPrefab(PathGameData.PrefabsGUIUnitPath,
                                                                              false);
        if (x == null)
        {
            return null;
        }
        GUIUnit component = x.GetComponent<GUIUnit>();
        if (component == null)
        {
            UnityEngine.Object.Destroy(x);
            return null;
        }
        if (unit != null)
        {
            component.setStack(unit);
        }
        if (parent != null)
        {
            component.setParent(parent.transform, false);
            component.setSize(parent.sizeDelta);
        }
        return component;
    }

    /// <summary>
    /// The stack must be non-null, because its name is read to name the GameObject.
    /// </summary>
    public void setStack(UnitStack stack)
    {
        this.stack = stack;
        base.name = stack.name;
        this.update();
    }

    /// <summary>
    /// Reuses any existing stack after clearing it, so the view ends up holding only this unit.
    /// </summary>
    public void setStack(Unit unit)
    {
        if (this.stack == null)
        {
            this.stack = new UnitStack();
        }
        if (this.stack.count != 0)
        {
            this.stack.clear();
        }
        this.stack.addUnit(unit);
        this.update();
    }

    public void setCFDomain(DomainType domain)
    {
        this.unitCounter.setCFDomain(domain);
    }

    public void setLosses(int losses)
    {
        // Requires the losses text to be assigned.
        this.losses.enabled = true;
        this.losses.text = losses.ToString();
    }

    public void hideLosses()
    {
        this.losses.enabled = false;
    }

    public void setCFBattleRole(BattleRole battleRole)
    {
        this.unitCounter.setCFBattleRole(battleRole);
    }

    public bool visible
    {
        get
        {
            return base.gameObject.activeSelf;
        }
        set
        {
            base.gameObject.SetActive(value);
        }
    }

    public bool interactable
    {
        get
        {
            return this.pCGroup.interactable;
        }

        set
        {
            this.pCGroup.interactable = value;
        }
    }

    public bool transparent
    {
        get
        {
            // Counts as transparent only at an alpha of exactly 0. Setting false restores full
            // opacity (1).
            return this.pCGroup.alpha == 0;
        }

        set
        {
            this.pCGroup.alpha = (value ? 0 : 1);
        }
    }

    public void setSize(Vector2 size)
    {
        RectTransform component = base.GetComponent<RectTransform>();
        if (component == null)
        {
            return;
        }
        // The larger side is clamped to the smaller, so (80, 60) becomes (60, 60). Once the first
        // branch runs, the second test is false.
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
        component.sizeDelta = size;
    }

    public Vector2 size()
    {
        RectTransform component = base.GetComponent<RectTransform>();
        if (component == null)
        {
            return Vector2.zero;
        }
        return component.sizeDelta;
    }

    public void setSelected(bool state)
    {
        this.unitCounter.setSelected(state);
    }

    public bool highlighted
    {
        get
        {
            return !(this.highlightImage == null) && this.highlightImage.gameObject.activeSelf;
        }
        set
        {
            if (this.highlightImage != null)
            {
                this.highlightImage.gameObject.SetActive(value);
            }
        }
    }

    public void setScale(Vector3 scale)
    {
        base.transform.localScale = scale;
        // scaleOrigin follows the new x scale, so hover and update work from it.
        this.scaleOrigin = base.transform.localScale.x;
    }

    public void setPosition(Vector3 pos)
    {
        base.transform.localPosition = pos;
    }

    public void setParent(Transform parent, bool worldPositionStay = false)
    {
        base.transform.SetParent(parent, worldPositionStay);
    }

    public void setEnabled(bool state)
    {
        base.enabled = state;
        if (this.disabledImage != null)
        {
            // The disabled overlay is shown while the component is disabled.
            this.disabledImage.gameObject.SetActive(!state);
        }
    }

    public int count
    {
        get
        {
            if (this.stack == null)
            {
                return 0;
            }
            return this.stack.count;
        }
    }

    public void update()
    {
        // A null or empty stack destroys this view's GameObject rather than redrawing it.
        if (Util.isNullOrEmpty(this.stack))
        {
            this.destroy();
            return;
        }
        NationSide faction = GM.nationSides[this.stack];
        if (!base.gameObject.activeSelf && this.stack.count > 0)
        {
            base.gameObject.SetActive(true);
        }
        // This one texture path serves both the count background and every shadow image.
        string text = GM.currentScenario.pathToNationsGraphx(this.stack.iconQuantityBackground());
        if (this.unitsCountBackground != null)
        {
            this.unitsCountBackground.texture = MonoSingleton<AssetManager>.Instance.loadTexture(text, false, true);
            if (this.unitsCountBackground.texture == null)
            {
                this.unitsCountBackground.enabled = false;
            }
        }
        // The badge appears only for two or more units with showCounter on; a stack of 3 shows
        // "3".
        if (this.showCounter && (this.stack.count > 1))
            {
                if (this.unitsCountGO != null) this.unitsCountGO.SetActive(true);
                if (this.unitsCountText != null)
                {
                    this.unitsCountText.text = this.stack.count.ToString();
                    this.unitsCountText.gameObject.SetActive(true);
                }
            }
            else
            {
                if (this.unitsCountGO != null) this.unitsCountGO.SetActive(false);
            }

        if (this.shadows != null && this.shadows.Length != 0)
        {
            int num = this.visibleShadows();
            int num2 = this.shadows.Length;
            // The first visibleShadows() entries are shown, but only those whose texture loaded.
            // The faction's side color is applied to the count background only when shadows exist
            // and a faction was found.
            for (int num3 = 0;num3 < num2;num3++)
            {
                this.shadows[num3].texture = MonoSingleton<AssetManager>.Instance.loadTexture(text, false, true);
                this.shadows[num3].gameObject.SetActive(num3 < num && shadows[num3].texture != null);
                if (faction != null && unitsCountBackground != null)
                {
                    unitsCountBackground.color = faction.sideColor;
                }
            }
        }
        this.unitCounter.SetUnit(this.stack.frontUnit(DomainType.None));
        if (this.disbandImage != null)
        {
            // The disband marker shows only for a single unit that has Disbanded-effect modifiers.
            this.disbandImage.gameObject.SetActive(count == 1 && !Util.isNullOrEmpty(this.stack[0].ModificatorsWithEffect(ModificatorEffectType.Disbanded)));
        }
        if (stratBombing != null)
        {
            stratBombing.SetActive(stack.hasBombing);
        }

        // Resets to scaleOrigin, keeping z, which cancels any hover enlargement.
        base.transform.localScale = new Vector3(this.scaleOrigin, this.scaleOrigin, base.transform.localScale.z);
    }

    public void updateCombatFactor()
    {
        this.unitCounter.updateCombatFactor();
    }

    /// <summary>
    /// Thresholds: 0–1 units give 0 shadows, 2–4 give 1, 5–9 give 2, and 10 or more give 3. For
    /// example, 7 units show 2 shadows.
    /// </summary>
    protected int visibleShadows()
    {
        if (this.stack == null)
        {
            return 0;
        }
        if (this.stack.count < 2)
        {
            return 0;
        }
        if (this.stack.count < 5)
        {
            return 1;
        }
        if (this.stack.count < 10)
        {
            return 2;
        }
        return 3;
    }

    /// <summary>
    /// Appends to the existing stack, unlike setStack, which clears it first.
    /// </summary>
    public void addUnit(Unit unit)
    {
        if (this.stack == null)
        {
            this.stack = new UnitStack();
        }
        this.stack.addUnit(unit);
        this.update();
    }

    public void addUnit(UnitStack stack)
    {
        if (this.stack == null)
        {
            this.stack = new UnitStack();
        }
        this.stack.AddStack(stack);
        this.update();
    }

    public void addTransportedUnit(Unit unit)
    {
        // Acts only when the view holds exactly one unit. The transported unit is attached to it,
        // and no redraw follows.
        if (Util.isNullOrEmpty(this.stack) || this.stack.count != 1)
        {
            return;
        }
        this.stack[0].AddTransportedUnit(GM.units, unit);
    }

    public void setPaid(bool state)
    {
        this.paid = state;
        if (this.priceValue != null)
        {
            this.priceValue.color = (this.paid ? SharedData.guiPriceColorPaid : SharedData.guiPriceColorStandard);
        }
    }

    public void setPrice(bool visible, int price)
    {
        this.setPrice(visible, price.ToString());
    }

    public void setPriceTooltip(string tt)
    {
        if (priceTooltip == null)
            return;
        if (TextUtil.isNullOrEmpty(tt))
        {
            priceTooltip.enabled = false;
            return;
        }

        priceTooltip.enabled = true;
        priceTooltip.SetText(tt);
    }

    /// <summary>
    /// Does nothing unless both the price image and the price text are assigned. The text color
    /// reflects the paid state.
    /// </summary>
    public void setPrice(bool visible, string price)
    {
        if (this.priceImage == null || this.priceValue == null)
        {
            return;
        }
        this.priceImage.gameObject.SetActive(visible);
        this.priceValue.gameObject.SetActive(visible);
        this.priceValue.text = price;
        this.priceValue.color = (this.paid ? SharedData.guiPriceColorPaid : SharedData.guiPriceColorStandard);
    }

    public int price()
    {
        // Parses whatever priceValue currently shows, so after setDisbandCount this returns the
        // disband count. Empty or non-numeric text yields 0.
        if (string.IsNullOrEmpty(this.priceValue.text))
        {
            return 0;
        }
        try
        {
            return Convert.ToInt32(this.priceValue.text);
        }
        catch
        {
            return 0;
        }
    }

    public void setDisbandCount(bool visible, int disbandCount)
    {
        if (this.priceImage == null || this.priceValue == null)
        {
            return;
        }
        // Reuses the price image and text, with the disband color instead of the paid or standard
        // color.
        this.priceImage.gameObject.SetActive(visible);
        this.priceValue.gameObject.SetActive(visible);
        this.priceValue.text = disbandCount.ToString();
        this.priceValue.color = SharedData.guiDisbandColorStandard;
    }

    public void showDomain(DomainType domain)
    {
        this.domainToShow = domain;
    }

    public void showOutOfMapAsDead(bool show)
    {
        this.unitCounter.showOutOfMapAsDead = show;
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        // Grows by scaleDelta over 0.1 s, with z forced to 1; exit tweens back to scaleOrigin.
        base.transform.DOScale(new Vector3(this.scaleOrigin + this.scaleDelta, this.scaleOrigin + this.scaleDelta, 1f), 0.1f);
        if (this.parent != null)
        {
            this.parent.onPointerEnter(this, eventData);
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        base.transform.DOScale(new Vector3(this.scaleOrigin, this.scaleOrigin, 1f), 0.1f);
        if (this.parent != null)
        {
            this.parent.onPointerExit(this, eventData);
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // Clicks go only to onClickUnit; the parent stack is not notified.
        if (onClickUnit != null)
        {
            onClickUnit(this, eventData);
        }
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        if (this.onBeginDragUnit != null)
        {
            this.onBeginDragUnit(this, eventData);
        }
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if (this.onEndDragUnit != null)
        {
            this.onEndDragUnit(this, eventData);
        }
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (this.onDragUnit != null)
        {
            this.onDragUnit(this, eventData);
        }
    }

    public void destroy()
    {
        UnityEngine.Object.Destroy(base.gameObject);
    }

    /// <summary>
    /// False for a null or empty stack; otherwise every unit must pass the single-unit check.
    /// </summary>
    public bool canBeDropped(UnitStack stack)
    {
        if (Util.isNullOrEmpty(stack))
        {
            return false;
        }
        int count = stack.count;
        for (int i = 0; i < count; i++)
        {
            if (!this.canBeDropped(stack[i]))
            {
                return false;
            }
        }
        return true;
    }

    public bool canBeDropped(Unit unit)
    {
        // && short-circuits. Because count == 1 means the stack is non-null, stack[0] is reached
        // only when it exists. The candidate must also be On_Map, and this view's one unit must be
        // able to transport it.
        return this.count == 1 && unit.PoolStatus == UnitStatusType.On_Map && (this.stack == null || this.stack.isOnMap) && this.stack[0].CanTransport(unit);
    }

    public bool canBeDropped(GUIUnit unit)
    {
        // Rejects any unit that Util.isNullOrEmpty flags, then checks that unit's whole stack.
        return !Util.isNullOrEmpty(unit) && this.canBeDropped(unit.stack);
    }
}
