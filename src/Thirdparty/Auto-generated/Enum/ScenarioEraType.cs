/// <summary>
/// Scenario eras; None (0) is the default, Imperialism is 3.
/// </summary>
public enum ScenarioEraType
{
	None,
	Colonialism,
	EmpireExtension,
	Imperialism
}
