/// <summary>
/// Nation relations; Undefined (0) is the default, Self is 4.
/// </summary>
public enum NationRelationType
{
	Undefined,
	Neutral,
	Allied,
	Enemy,
	Self
}
