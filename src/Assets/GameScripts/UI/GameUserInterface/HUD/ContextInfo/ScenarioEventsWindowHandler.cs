/*
 * Shows a badge with the number of missed scenario events, counted once in Start and hidden when
 * the count is zero. Opening the window hides the badge, and nothing here shows it again.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScenarioEventsWindowHandler : ContextInfoWindowHandler
{
    [SerializeField] protected GameObject missedEventsGO;
    [SerializeField] protected Text missedEventsNumber;

    void Start()
    {
        int missedEvents = GM.events.CountMissedEvents();

        if (missedEvents > 0)
        {
            missedEventsGO.SetActive(true);
            missedEventsNumber.text = missedEvents.ToString();
        }
        else
        {
            missedEventsGO.SetActive(false);
        }
    }

    public override void DisplayWindow()
    {
        base.DisplayWindow();
        // Hides the badge even when the base call ends up showing no window.
        missedEventsGO.SetActive(false);
    }
}
