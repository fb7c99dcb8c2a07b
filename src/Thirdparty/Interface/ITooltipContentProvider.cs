/*
 * Supplies plain and advanced tooltip text for a given GameObject.
 */
using UnityEngine;

public interface ITooltipContentProvider
{
	string GetTooltipText(GameObject o);

	string GetAdvancedTooltipText(GameObject o);
}
