/*
 * Extension methods that look up the NationSide of a unit or stack through GM.nationSides,
 * returning null when the argument or that registry is null.
 */
using UnityEngine.UI;

public static class UnitExtensions
{
    public static NationSide Side(this Unit unit)
    {
        if (unit == null || GM.nationSides == null) return null; 
        return GM.nationSides.sideFor(unit);
    }

    public static NationSide Side(this UnitStack stack)
    {   
        if (stack == null || GM.nationSides == null) return null; 
        return GM.nationSides.sideFor(stack);
    }
}
