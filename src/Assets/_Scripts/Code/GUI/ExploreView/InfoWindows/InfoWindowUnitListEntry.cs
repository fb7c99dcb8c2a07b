/*
 * Fills a list entry for one unit. It tints the background with the nation's colour, shows the
 * unit picture, and shows the victory-point icon only for units that have a VP value. The picture
 * is reloaded whenever the profile's NATO option changes, through an event subscribed in Awake and
 * released in OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;

public class InfoWindowUnitListEntry : InfoWindowListEntry
{
    public Unit unit { get; private set; }

    [SerializeField]
    private RawImage unitIcon;

    protected override void Awake()
    {
        base.Awake();
        
        MonoSingleton<GlobalManager>.Instance.UserProfileManager.OnNatoOptionChanged += OnNatoOptionChanged;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        if (MonoSingleton<GlobalManager>.Instance != null)
        {
            MonoSingleton<GlobalManager>.Instance.UserProfileManager.OnNatoOptionChanged -= OnNatoOptionChanged;
        }
    }

    private void OnNatoOptionChanged()
    {
        UpdateUnitIcon();
    }

    public override void Init(CoreModel m, InfoWindowList list)
    {
        base.Init(m, list);

        unit = m as Unit;

        if (unit != null)
        {
            // Nation colour at 0.25 alpha, or black at 0.25 alpha when the unit has no nation.
            background.color = Colors.toAlphaColor(unit.Nation?.nationColor ?? Color.black, 0.25f);
            UpdateUnitIcon();
            vpIcon.gameObject.SetActive(unit.HasVpValue);
        }
    }

    private void UpdateUnitIcon()
    {
        if (unitIcon != null)
        {
            unitIcon.texture = AM.LoadTexture(GM.currentScenario.pathToUnitsGraphx(unit?.MainPicture), false, true);
        }
    }
}
