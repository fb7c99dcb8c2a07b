using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;

/**
 * \brief   base class for unit action buttons
 */
[RequireComponent(typeof(Button))]
[RequireComponent(typeof(TooltipComponent))]
public class UnitActionButton : MonoBehaviour, IPointerClickHandler
{
    //properities an actions
    private Button pButton;				///< button component

    //components and associated properties
    protected RawImage pRawImage;					///< image component
    protected TextMeshProUGUI pText;				///< text component
    private TooltipComponent pTooltip;				///< tooltip

    public CommonDelegates.UnitStackDelegate onClickCallback = null;	///< user callback when pressed

    protected UnitStack pStack { get; set; }			///< unit stack
    private RegionAnchorUnitView pStackView { get; set; }
    public int place { set; get; }              // The place in the activate action list

    //properties
    protected bool pEnabled = true; /// is the button enabled?

    /**
     * Called on awakening
    */
    protected void Awake()
    {
        pButton = GetComponent<Button>();
        pRawImage = GetComponentInChildren<RawImage>();
        pTooltip = GetComponent<TooltipComponent>();
        pText = GetComponentInChildren<TextMeshProUGUI>();

        // The map must exist by Awake, and OnDestroy removes these handlers.
        GM.gameScene.map.onMoveStartedEvent += OnMoveStarted;
        GM.gameScene.map.onMoveEndedEvent += OnMoveEnded;
    }

    private void OnMoveStarted(RegionAnchorView view, PointerEventData eventData)
    {
        enable( false );
    }

    private void OnMoveEnded(RegionAnchorView view, PointerEventData eventData)
    {
        enable( true );
        // This runs after enable(true) so that whatever state the refresh applies is not
        // overwritten by the re-enable.
        update( pStack );
    }

    private void OnDestroy()
    {
        // The scene or map may already be gone during teardown, so both are null-checked before
        // unsubscribing.
        if ( GM.gameScene?.map != null )
        {
            GM.gameScene.map.onMoveStartedEvent -= OnMoveStarted;
            GM.gameScene.map.onMoveEndedEvent -= OnMoveEnded;
        }
    }

    /**
     * \brief method to call to update the button with information - id, name, description, advanced description, icon
     * @param stack (UnitStack) unit stack
    */
    public virtual void update(UnitStack stack)
    {
        //check we have the properties!
        if (pButton == null)
            pButton = GetComponent<Button>();

        //update
        pStack = stack;

        //update the text
        if (pText != null)
            pText.text = string.Empty;
    }

    /**
     * \brief update view to show/hide the button
     * @param   state       show (ture) or hide (false)
    */
    public virtual void show(bool state)
    {

        gameObject.SetActive(state);

    }

	//interface implementation IPointerClickHandler
	//
    /**
     * \brief when pointer is clicked
     * @param   eventData   event data
    */
    public void OnPointerClick(PointerEventData eventData)
    {
        // This runs before the early return, so map interactions are restored on mobile even when
        // the click is ignored.
        if( SystemUtil.isOnMobileDevice )
            GSM.map.setUserInteractions( true, true );

        //check there is a unit stack to work with!
        if (Util.isNullOrEmpty( pStack ) || !pEnabled )
            return;

        //excecute the action
        execute();

        //well we clicked...
        if (onClickCallback != null)
            onClickCallback(pStack);

        // The stack is known to be non-empty here because of the check above, and its view is
        // found through its first unit.
        pStackView = GM.gameScene.map.viewFor( pStack[ 0 ] );
        if( pStackView != null )
            pStackView.UpdateView();
    }

    /**
     * \brief sends command to the underlying unit to perform a particular action
     */
    public virtual void execute()
    {
    }

    /**
     * \brief enable action button for use
     * @param   enabled         enable button
     */
    public void enable(bool enabled)
    {
        // Awake must have run, because pButton and pRawImage are not null-checked here.
        pButton.interactable = enabled;

        if (enabled)
        {
            //re-add image
            pRawImage.color = Color.white;
            pEnabled = true;
        }
        else
        {
            //adjust simple image
            pRawImage.color = new Color(.25f, .25f, .25f);
            pEnabled = false;
        }
    }
    #region Utility functions
    /**
     * \brief update the tooltip
     * @param   tooltip         standard tooltip
     * @param   advTooltip      advanced tooltp
     */
    protected void updateTooltip(string tooltip, string advTooltip = "")
    {
        if (pTooltip == null)
            pTooltip = GetComponent<TooltipComponent>();

        pTooltip.SetText(tooltip, advTooltip);

        if (pTooltip.pointerIsInside)
        {
            // Hiding and showing again redraws a tooltip that is already open, so the new text
            // appears without the pointer leaving.
            pTooltip.hide();
            pTooltip.show();
        }
    }

    /**
     * \brief update the button image
     * @param   image           image resource
    */
    protected void update(string image)
    {
        //check we have the properties!
        if (pRawImage == null)
            pRawImage = GetComponentInChildren<RawImage>();

        //apply image if set and is valid
        Texture2D img = MonoSingleton<AssetManager>.Instance.loadTexture( image, false, true, false, true, false );
        // A texture that fails to load hides the image instead of leaving the previous one
        // showing.
        if (img == null)
            pRawImage.enabled = false;
        else
        {
            pRawImage.enabled = true;
            pRawImage.texture = img;
        }

        //re-enable
        enable(pEnabled);
    }
    #endregion
}
