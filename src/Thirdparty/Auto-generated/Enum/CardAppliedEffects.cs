/// <summary>
/// Three values: None is 0 and the default, Main is 1 and Alternative is 2.
/// </summary>
public enum CardAppliedEffects
{
	None,
	Main,
	Alternative
}
