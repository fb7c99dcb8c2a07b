/*
 * Declares an interface that supplies tooltip text for a hovered object. It also defines the
 * inspector tab, which fills its sub-panels from a selected structure or region. Each setInfos
 * overload records the selection, so at most one of currentStructure and currentRegion is set. It
 * then plays the title animation and hides the welcome message. Hiding the tab clears both. The
 * tooltip methods read this selection to name the side shown on the flag.
 */
using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// An interface to receive global tooltip events from the UI.
/// </summary>
public interface ITooltipContentProvider
{
    string GetTooltipText(GameObject target);

    /// <returns>returns null if not implemented</returns>
    string GetAdvancedTooltipText(GameObject target);
}

/// <summary>
/// Aggregation class to represent the <see cref="currentStructure">value</see> in the central information window.
/// </summary>
public class InfoWindowEntity : InfoWindowTab, ITooltipContentProvider
{
    public InfoWindowIcons icons;
    public InfoWindowMiniature miniature;
    public InfoWindowProperties properties;
    public InfoWindowResources resources;
    public InfoWindowTitle title;

    public Text welcomeMessage;
    public GameObject sideFlagGO;
    
    /// <summary>
    /// Set by either setInfos overload. If a selection arrives before Start runs, Start keeps the
    /// welcome message hidden instead of showing it.
    /// </summary>
    protected bool isInfoSet;
    //We use this field to represent the structure currently hosted in the miniature.
    public bool visible{ get { return this.gameObject.activeSelf;} }
    public Structure currentStructure{ get; protected set;}
    public Region currentRegion{ get; protected set;}
    /// <summary>
    /// Only an inspector that has never received a selection shows the welcome text, chosen by
    /// whether the game runs on a mobile device.
    /// </summary>
    void Start()
    {
        if (welcomeMessage != null)
        {
            if (!isInfoSet)
            {
                welcomeMessage.gameObject.SetActive(true);
                if (SystemUtil.isOnMobileDevice)
                {
                    welcomeMessage.text = L.str("InfoWindow_WelcomeMsg_Mobile");
                }
                else
                {
                    welcomeMessage.text = L.str("InfoWindow_WelcomeMsg_Desktop");
                }
            }
            else
            {
                welcomeMessage.gameObject.SetActive(false);
            }
        }
    }

    public override void show(bool show)
    {
        base.show(show);
        // Clearing both selections on hide makes the flag tooltip return null until something new
        // is selected.
        if (!show)
        {
            currentStructure = null;
            currentRegion = null;
        }
    }

    public bool isActive { get { return gameObject.activeSelf; } }

    public void setInfos(Structure structure )
    {
        if (structure == null) return;

        isInfoSet = true;

        //Catch all scripts and effect implemented into any specific part like icons, miniature...
        if (miniature != null)
            miniature.set(structure);

        if (properties != null)
            properties.set(structure);

        if (title != null)
            title.set(structure);

        if (resources != null)
        {
            // The resources panel is shown and filled only for strategic structures; otherwise it
            // is deactivated.
            if (structure.IsStrategic)
            {
                resources.gameObject.SetActive(true);
                resources.set(structure);
            }
            else
            {
                resources.gameObject.SetActive(false);
            }
        }

        if (icons != null)
            icons.set(structure);

        // Switching to a structure clears any previous region, so the tooltip never reads a stale
        // region.
        currentStructure = structure;
        currentRegion = null;

        animate();
        hideWelcomeMessage();
    }

    public void setInfos(Region region)
    {
        if (region == null) return;

        isInfoSet = true;

        //Catch all scripts and effect implemented into any specific part like icons, miniature...
        if (miniature != null)
            miniature.set(region);

        if (properties != null)
            properties.set(region);

        if (title != null)
            title.set(region);

        if (resources != null)
        {
            // The same strategic-only rule applies to regions.
            if (region.isStrategic)
            {
                resources.gameObject.SetActive(true);
                resources.set(region);
            }
            else
            {
                resources.gameObject.SetActive(false);
            }
        }

        if (icons != null)
            icons.set(region);

        // The reverse of the structure case: a stale structure is cleared.
        currentStructure = null;
        currentRegion = region;

        animate();
        hideWelcomeMessage();
    }

    //Animate the information window.
    protected void animate()
    {
        title.animate();
    }

    /// <summary>
    /// HideS the welcome message.
    /// </summary>
    protected void hideWelcomeMessage()
    {
        if (welcomeMessage != null)
            welcomeMessage.gameObject.SetActive(false);
    }

    #region TOOLTIP

    public string GetTooltipText(GameObject o)
    {
        if (o == sideFlagGO)
        {
            // The region is checked first. For a structure, the side is looked up from its Nation,
            // and a side that is not found yields an empty name.
            if (currentRegion != null) return L.str(currentRegion.nationSide.DisplayName);
            else if (currentStructure != null) return L.str(GM.nationSides.sideFor(currentStructure.Nation)?.DisplayName ?? string.Empty);
        }

        // Any other target, or the flag with nothing selected, gives null.
        return null;
    }

    public string GetAdvancedTooltipText(GameObject o)
    {
        // This tab offers no advanced tooltip for any target.
        return null;
    }

	#endregion
}
