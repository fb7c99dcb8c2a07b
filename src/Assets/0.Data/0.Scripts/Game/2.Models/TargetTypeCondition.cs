using System.Collections.Generic;
using System.Collections;

/// <summary>
/// Base for conditions that, besides being evaluated, list candidate targets of one kind through
/// getTargets.
/// </summary>
public abstract class TargetTypeCondition : GameEventCondition
{
	/// <summary>
	/// Get all the possible targets for this condition's target type (Nation, Structure, Region, Stack...)
	/// </summary>
	/// <param name="side">Side that owns the Event this Condition is related to</param>
	/// <param name="sc">ScenarioController</param>
	/// <returns>List of targets or null if none available</returns>
	public abstract IList getTargets(NationSide side, ScenarioController sc);		
}
