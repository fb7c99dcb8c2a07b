/*
 * Shows no image and an empty tooltip.
 */
using UnityEngine;

/// <summary>
/// Debug
/// </summary>
public class DummyActionButton : UnitActionButton
{
    public override void update(UnitStack stack)
    {
        base.update(stack);

        update(string.Empty);
        updateTooltip("", "");
    }
}
