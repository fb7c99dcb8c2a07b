/*
 * Lists activated scenario events under listRoot, one entry each, in descending
 * LastActivationOrder, then tints the background gradient with the current side colour. Events
 * marked notListed are removed first; if none remain, a single empty placeholder event is listed
 * instead.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class EventsContextInfo : ContextInfoWindow
{
	#region inspector properties fields
	[SerializeField] protected RectTransform listRoot;
	[SerializeField] protected EventContextInfoEntry evtPrefab;
	[SerializeField] protected MeshGradient backgroundGradient;
	#endregion

	#region public methods
	public override void Init(object o)
	{

		List<ScenarioEvent> activatedEvents = GM.events.GetActivatedEvents();

		activatedEvents.RemoveAll(e => e.notListed);
		
		// reverse order
		activatedEvents = activatedEvents.OrderBy(e => e.LastActivationOrder)
			.ToList();
		
		// we always add an empty in case there isn't any activated event yet
		if (activatedEvents.Count == 0)
		{
			activatedEvents.Add(ScenarioEvent.EmptyEvent);
		}

		// The list is sorted ascending, so walking it backwards adds the highest order first, and
		// each new entry goes after the previous one. Example: orders 1, 3, 2 sort to 1, 2, 3 and
		// appear as 3, 2, 1.
		for (int i = activatedEvents.Count - 1; i >= 0; i--)
		{
			var evt = activatedEvents[i];

			if (evt.notListed)
			{
				
				continue;
			}
			
			var entry = Instantiate(evtPrefab);
	        entry.Init(evt);

	        entry.transform.SetParent(listRoot, false);
		}

		if (backgroundGradient != null)
		{
			var sideColor = GM.currentSide.sideColor;
	        // The gradient's start colour becomes the side colour at alpha bgndGradientAlpha.
	        backgroundGradient.startColor = Colors.toAlphaColor(sideColor, bgndGradientAlpha);
		}
		
	}
	#endregion
}
