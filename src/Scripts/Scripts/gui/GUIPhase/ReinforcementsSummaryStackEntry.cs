using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One line of the reinforcements summary: the units that arrived, where, from which event, and a button to see the details.
/// </summary>
public class ReinforcementsSummaryStackEntry : MonoBehaviour
{
	public UnitStackContainerView container;
	public Text destinationText;
	public Text eventText;
	public Text unitCountText;
	public Button detailsButton;

	protected int pIndex = -1;
	protected UnitStack pUnits;
	protected Action<int> pOnDetails;

	public UnitStack units { get { return pUnits; } }

	/// <param name="index">index of the result in the phase's results (-1: none)</param>
	/// <param name="showUnitInfo">show the units themselves (else only their number)</param>
	/// <param name="onDetails">called with the index when the details button is clicked</param>
	public void init(int index, UnitStack units, string destination, AbstractGameEvent evt, bool showUnitInfo, Action<int> onDetails)
	{
		pIndex = index;
		pUnits = units;
		pOnDetails = onDetails;

		if (container != null)
		{
			container.gameObject.SetActive(showUnitInfo);
			if (showUnitInfo && !Util.isNullOrEmpty(units))
			{
				container.AddStack(units, false, null, null);
			}
		}
		if (unitCountText != null)
		{
			unitCountText.text = units == null ? "0" : units.count.ToString();
		}
		if (destinationText != null)
		{
			destinationText.text = destination ?? string.Empty;
		}
		if (eventText != null)
		{
			eventText.text = evt != null ? L.str(evt.name) : string.Empty;
		}
		if (detailsButton != null)
		{
			bool hasDetails = pIndex >= 0 && pOnDetails != null;
			detailsButton.gameObject.SetActive(hasDetails);
			if (hasDetails)
			{
				detailsButton.onClick.AddListener(onDetailsClicked);
			}
		}
	}

	public void onDetailsClicked()
	{
		if (pIndex >= 0 && pOnDetails != null)
		{
			pOnDetails(pIndex);
		}
	}
}
