/*
 * Pairs a source and a target locomotion type; fromDictionary returns false on null and passes
 * each field's current value as the default.
 */
using System.Collections.Generic;

public class LocomotionTransformation
{
	public LocomotionType fromType;
	public LocomotionType toType;

	public LocomotionTransformation()
	{
		fromType = LocomotionType.None;
		toType = LocomotionType.None;
	}

	public bool fromDictionary(Dictionary<string, object> dict)
	{
		if (dict == null)
			return false;

		fromType = ParserUtil.GetEnum<LocomotionType>(dict, "fromLocoType", fromType);
		toType = ParserUtil.GetEnum<LocomotionType>(dict, "toLocoType", toType);

		return true;
	}
}
