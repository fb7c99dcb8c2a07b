using UnityEngine;

/// <summary>
/// Line of the reinforcements summary for units that could not arrive: the destination text carries the rejection reason, in the warning colour.
/// </summary>
public class ReinforcementsSummaryRejectedStackEntry : ReinforcementsSummaryStackEntry
{
	[SerializeField] protected Color rejectionColor = Color.red;

	void Start()
	{
		if (destinationText != null)
		{
			destinationText.color = rejectionColor;
		}
	}
}
