/*
 * Shows the scenario's current date and turn count, and tints a background with the current side's
 * colour. It also swaps up and down arrows when the event list window opens or closes. Awake fills
 * the view once before subscribing to the list events, and OnDestroy unsubscribes.
 */
using UnityEngine;
using UnityEngine.UI;


using UnityEngine.EventSystems;

public class HUDTimeInfos : MonoBehaviour
{
    [SerializeField]
    private Image upArrow;

    [SerializeField]
    private Image downArrow;

    [SerializeField]
    private ContextInfoWindowHandler eventListHandler;

    public Text dateText;
    public Text turnText;
    public Image background;

    [SerializeField]
    private float backgroundAlpha = 0.5f;

    protected void Awake()
    {
        UpdateView();

        eventListHandler.OnDisplay += OnListDisplayed;
        eventListHandler.OnHide += OnListHidden;
    }
    
    private void OnDestroy()
    {
        eventListHandler.OnDisplay -= OnListDisplayed;
        eventListHandler.OnHide -= OnListHidden;
    }

    private void OnListDisplayed()
    {
        upArrow.gameObject.SetActive(true);
        downArrow.gameObject.SetActive(false);
    }

    private void OnListHidden()
    {
        upArrow.gameObject.SetActive(false);
        downArrow.gameObject.SetActive(true);
    }

    public void UpdateView()
    {
        var record = GM.sc?.Current;
        // Returns before touching any field when there is no scenario or no current record.
        if (record == null) return;

        if (dateText != null) dateText.text = record.currentDate.toDateString();
        // The object cast gives both branches one type. For example, turn 3 of 10 shows "3/10",
        // and "3/?" when hideLastTurn is set.
        if (turnText != null) turnText.text = $"{record.currentTurn}/{(record.hideLastTurn ? "?" : (object)record.lastTurn)}";
        // Keeps the side's colour but replaces its alpha with backgroundAlpha, 0.5 by default.
        if (GM.currentSide != null) background.color = Colors.toAlphaColor(GM.currentSide.sideColor, backgroundAlpha);
    }
}
