/*
 * Fills a context window for a unit stack: Init spawns one GUIUnit entry under listRoot for each
 * unit, in GUI order, and highlights the leader. It also tints the background from the stack's
 * side. Clicks on any entry are forwarded to the window's own click handling.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class StackContextInfo : ContextInfoWindow
{
	[SerializeField] protected MeshGradient backgroundGradient;
	[SerializeField] protected RectTransform listRoot;
	[SerializeField] protected GUIUnit guiUnitPrefab;

	protected Color defaultBackgroundColor = Color.gray;

	public override void Init(object o)
	{
		// Any argument that is not a UnitStack, including null, destroys the window instead of
		// showing it empty.
		UnitStack stack = o as UnitStack;
		if (stack == null)
		{
			Destroy();
			return;
		}

		stack = stack.orderForGUI();

		Unit leader = stack.leader(false, false, true);
		for (int i = 0; i < stack.count; i++)
		{
			GUIUnit spawnedUnit = Instantiate(guiUnitPrefab);
			
			spawnedUnit.addUnit(stack[i]);
			if (stack[i] == leader)
			{
				spawnedUnit.highlighted = true;
			}
			
			spawnedUnit.transform.SetParent(listRoot, false);

			spawnedUnit.onClickUnit = onUnitClicked;
			
			// Disable guiUnit Examination
			GUIUnitContextInfoHandler spawnedHandler = spawnedUnit.GetComponent<GUIUnitContextInfoHandler>();
			if (spawnedHandler != null)
			{
				spawnedHandler.enabled = false;
			}
		}

		// Apply color
		Color mainColor = GM.nationSides.sideFor(stack)?.sideColor ?? defaultBackgroundColor;

		if (backgroundGradient != null)
		{
			// Darkens the side colour by lowering its HSV value by 0.6, then applies the shared
			// gradient alpha. Without a side, the gray default is used.
			backgroundGradient.startColor = Colors.toAlphaColor(Colors.changeHSVValue(mainColor, -0.6f), bgndGradientAlpha);
		}
	}

	protected void onUnitClicked(GUIUnit guiUnit, PointerEventData eventData)
	{
		// Trigger the Pointer click event of the Stack context info window (not of the attached GUIUnit)
		OnPointerClick(eventData);
	}
}
