/*
 * Shows the current game phase's localized name in a label, either typed out by the TypeWriter or
 * set at once. It also fills a hover tooltip with the current and next phase names. It flips two
 * arrow images when the phase list window opens or closes. Start subscribes to the list handler's
 * display and hide events, and OnDestroy removes the same two handlers.
 */
using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// Phase label.
/// </summary>
public class HUDPhaseLabel : MonoBehaviour
{
    [SerializeField]
    private Image upArrow;

    [SerializeField]
    private Image downArrow;

    [SerializeField]
    private ContextInfoWindowHandler phaseListHandler;
    
    public TypeWriter typeWriter;
    protected TooltipComponent tooltip;
    
    void Start() {
        tooltip = GetComponent<TooltipComponent>();
        if(tooltip != null) {
            tooltip.onTooltip = onTooltip;
        }

        phaseListHandler.OnDisplay += OnListDisplayed;
        phaseListHandler.OnHide += OnListHidden;
    }

    private void OnDestroy()
    {
        phaseListHandler.OnDisplay -= OnListDisplayed;
        phaseListHandler.OnHide -= OnListHidden;
    }

    public void onTooltip() {
        Phase next = GM.phases.getNextPhase(GM.sc);
        // With no next phase the tooltip text is not set, so it keeps whatever text it had before.
        if (next == null) {
            return;
        }
        tooltip.SetText(
            "Current : "+TextUtil.toColor(L.str(GM.currentPhase.name), TextUtil.TextColorType.black) +
            "\n" +
            "Next : "+TextUtil.toColor(L.str(next.name), TextUtil.TextColorType.green)
        );
    }

    private void OnListDisplayed()
    {
        upArrow?.gameObject.SetActive(true);
        downArrow?.gameObject.SetActive(false);
    }

    private void OnListHidden()
    {
        upArrow?.gameObject.SetActive(false);
        downArrow?.gameObject.SetActive(true);
    }

    public void update() {
        update(null, true);
    }

    //Update with the correct label for the current game phase.
    private void update(string extraInfo, bool type = true) {
        //Find the Current game phase logic.
        Phase phase = GM.sc.Phases.current;

        if (phase == null) {
            return;
        }

        // The extra info is appended after a space. For example, if L.str gives "Move" and
        // extraInfo is "3", the label reads "Move 3".
        string phaseString = (extraInfo == null) ? L.str(phase.name) : L.str(phase.name) + " " + extraInfo;
        if (!string.IsNullOrEmpty(phaseString)) {
            // The public update() passes true, so the text is animated; debugUpdate passes false,
            // so it is set instantly.
            if (type) {
                typeWriter.type(phaseString);
            } else {
                typeWriter.setText(phaseString);
            }
        }
    }

    public void debugUpdate(string extraInfo) {
        // Outside debug mode the label is left untouched.
        if (SharedData.debugMode) {
            update(extraInfo, false);
        }
    }
}
