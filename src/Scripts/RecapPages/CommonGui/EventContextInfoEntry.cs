using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class EventContextInfoEntry : MonoBehaviour
{
	#region inspector properties fields
	[SerializeField] protected RawImage sideFlag;
	[SerializeField] protected Text turnNumber;
	[SerializeField] protected Text text;
	[SerializeField] protected TooltipComponent tooltip;
	[SerializeField] protected GameObject activeIndicator;
	[SerializeField] protected Color activeEventColor;
	#endregion

	#region public methods
	public void Init(ScenarioEvent evt)
	{
		// we'll make it inactive if it's null because
		// GM.events.GetActivatedEvents() assures us an empty, but not null, event
		// in case there isn't any activated event yet,
		// so this implementation ensures we'll have this if list it's empty
		// and that there'll be no invisible items
		if (evt == null)
		{
			gameObject.SetActive(false);
		}
		else
		{
			gameObject.SetActive(true);
			            
            // A Guid.Empty id marks the placeholder event, which shows only the no-event text.
            if (evt.id == Guid.Empty)
            {
	            sideFlag.gameObject.SetActive(false);
	            turnNumber.gameObject.SetActive(false);
                text.text = L.str("Events_NoEventYet");
                tooltip.SetText(string.Empty);
            }
            else
            {
                var texture = AM.LoadTexture(GM.currentScenario.pathToScenarioGraphx(evt.Side.flag), false, true);

                // Without a flag texture the flag is hidden and the turn and text are still shown.
                if (texture != null)
                {
                    sideFlag.texture = texture;
                }
                else
                {
	                sideFlag.gameObject.SetActive(false);
                }

                turnNumber.text = evt.LastPlayTurn.ToString();
                // A missing translation gives empty text instead of null.
                text.text = L.str(evt.name) ?? "";
                tooltip.SetText(evt.Description);
            }
		}

		// A null event counts as inactive.
		SetAsActive(evt != null && evt.IsActive);
	}

	public void SetAsActive(bool active)
	{
		if (active)
		{
			text.color = activeEventColor;
			// activeIndicator is optional in the inspector.
			activeIndicator?.SetActive(true);
		}
		else
		{
			activeIndicator?.SetActive(false);
		}
	}
	#endregion
}
