using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// One stack that can receive replacements, in the replacement phase's list: its units, its region and the steps being replaced.
/// </summary>
public class ReplacementStackEntry : MonoBehaviour
{
	[SerializeField] protected RegionView pRegion;
	protected UnitStack pStack;

	public UnitStackContainerView container;
	public Button regionButton;
	public Text replaceCount;

	public CommonDelegates.UnitGUIStackDelegate onLeftClickUnit;
	public CommonDelegates.UnitGUIStackDelegate onRightClickUnit;
	public CommonDelegates.RegionViewDelegate onClickRegion;

	public void set(RegionView region, UnitStack stack)
	{
		if (region == null || Util.isNullOrEmpty(stack))
		{
			return;
		}
		pRegion = region;
		pStack = stack;

		if (container != null)
		{
			container.AddStack(stack, false, null, null);
			container.onUnitClicked = onUnitClicked;
			container.onUnitClickedAlt = onUnitClickedAlt;
		}

		if (regionButton != null && regionButton.targetGraphic != null)
		{
			Text label = regionButton.targetGraphic.GetComponent<Text>();
			if (label != null)
			{
				label.text = L.str(region.region.name);
			}
		}
		updateReplaceCount();
	}

	/// <summary>Shows the steps the stack's units get back from the replacements scheduled so far.</summary>
	public void updateReplaceCount()
	{
		if (replaceCount == null || pStack == null)
		{
			return;
		}
		int steps = 0;
		foreach (Unit u in pStack)
		{
			steps += u.GetStepsFromReplacements();
		}
		replaceCount.text = steps.ToString();
	}

	public void onRegionClicked()
	{
		if (onClickRegion != null)
		{
			onClickRegion(pRegion);
		}
	}

	protected void onUnitClicked(GUIUnitStack unit, PointerEventData eventData)
	{
		if (onLeftClickUnit != null)
		{
			onLeftClickUnit(unit);
		}
	}

	protected void onUnitClickedAlt(GUIUnitStack unit, PointerEventData eventData)
	{
		if (onRightClickUnit != null)
		{
			onRightClickUnit(unit);
		}
	}
}
