/*
 * A lighter unit view that shows a face image and a colored short name for a UnitStack, without
 * counters or pointer handling. It subscribes to the profile manager's NATO-option event in Awake
 * and unsubscribes in OnDestroy. When that option changes, only the face texture is reloaded,
 * while setStack and addUnit refresh both the face and the name. The name color comes from the
 * stack's loss, survival and enemy-kill flags.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(TooltipComponent))]
[RequireComponent(typeof(CanvasGroup))]
public class GUIUnitSimple : MonoBehaviour
{
    public RawImage unitFace;
    public Text unitName;

    protected UnitStack stack;

    private void Awake()
    {
        MonoSingleton<GlobalManager>.Instance.UserProfileManager.OnNatoOptionChanged += OnNatoOptionChanged;
    }

    private void OnDestroy()
    {
        // The GlobalManager instance is checked for null before unsubscribing.
        if (MonoSingleton<GlobalManager>.Instance != null)
            MonoSingleton<GlobalManager>.Instance.UserProfileManager.OnNatoOptionChanged -= OnNatoOptionChanged;
    }

    private void OnNatoOptionChanged() { UpdateUnitFace(); }

    public void setStack(UnitStack stack)
    {
        this.stack = stack;
        name = stack.name;
        UpdateView();
    }

    /// <summary>
    /// Reuses any existing stack after clearing it, so only this unit is shown.
    /// </summary>
    public void setStack(Unit unit)
    {
        if (stack == null)
            stack = new UnitStack();
        if (stack.count != 0)
            stack.clear();
        stack.addUnit(unit);
        UpdateView();
    }

    public bool visible
    {
        get => gameObject.activeSelf;
        set => gameObject.SetActive(value);
    }

    public void setSize(Vector2 size)
    {
        var component = GetComponent<RectTransform>();
        if (component == null)
            return;
        // Clamped to a square using the smaller side, so (80, 60) becomes (60, 60).
        if (size.x != size.y)
        {
            if (size.x > size.y)
                size.x = size.y;
            if (size.y > size.x)
                size.y = size.x;
        }

        component.sizeDelta = size;
    }

    public Vector2 size()
    {
        var component = GetComponent<RectTransform>();
        return component == null ? Vector2.zero : component.sizeDelta;
    }


    public void setScale(Vector3 scale) { transform.localScale = scale; }

    public void setPosition(Vector3 pos) { transform.localPosition = pos; }


    public void setParent(Transform parent, bool worldPositionStay = false) { transform.SetParent(parent, worldPositionStay); }

    private void UpdateView()
    {
        UpdateUnitFace();
        if (unitName != null)
            unitName.text = localizedColoredUnitName;
    }

    private void UpdateUnitFace()
    {
        // The stack must already be set when unitFace is assigned, because its icon path is read
        // here.
        if (unitFace != null)
        {
            var path = GM.currentScenario.pathToUnitsGraphx(stack.iconMain());
            unitFace.texture = MonoSingleton<AssetManager>.Instance.loadTexture(path, false, true);
            // A missing texture hides the face. A texture narrower than
            // SharedData.unitPicturePixelSize is scaled down in proportion, so half that width
            // gives a scale of 0.5; otherwise the scale is 1.
            if (unitFace.texture == null)
                unitFace.enabled = false;
            else if (unitFace.texture.width < SharedData.unitPicturePixelSize)
                unitFace.transform.localScale = Vector3.one * (unitFace.texture.width / (float)SharedData.unitPicturePixelSize);
            else
                unitFace.transform.localScale = Vector3.one;
        }
    }

    public void addUnit(Unit unit)
    {
        // Appends to the stack instead of clearing it, as setStack does.
        if (stack == null)
            stack = new UnitStack();
        stack.addUnit(unit);
        UpdateView();
    }

    public void addUnit(UnitStack stack)
    {
        if (this.stack == null)
            this.stack = new UnitStack();
        this.stack.AddStack(stack);
        UpdateView();
    }

    protected string localizedColoredUnitName
    {
        get
        {
            // Empty when there is no stack or no front unit.
            if (stack == null || stack.unitInFront == null)
                return string.Empty;
            var hasSurvivalValue = stack.hasSurvivalValue;
            var hasLossValue = stack.hasLossValue;
            var hasEnemyKillValue = stack.hasEnemyKillValue;
            TextUtil.TextColorType colorType;
            // Priority order: loss and survival together give orange, then loss alone gives red,
            // survival alone gives lime, enemy kill gives maroon, and anything else gives white.
            if (hasLossValue && hasSurvivalValue)
                colorType = TextUtil.TextColorType.orange;
            else if (hasLossValue)
                colorType = TextUtil.TextColorType.red;
            else if (hasSurvivalValue)
                colorType = TextUtil.TextColorType.lime;
            else if (hasEnemyKillValue)
                colorType = TextUtil.TextColorType.maroon;
            else
                colorType = TextUtil.TextColorType.white;

            return TextUtil.toColor(L.str(stack.unitInFront.ShortName), colorType);
        }
    }
}
