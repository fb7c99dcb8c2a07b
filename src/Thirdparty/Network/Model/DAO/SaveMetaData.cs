/// <summary>
/// Groups the phase, turn and player numbers with the scenario and three controllers as one save
/// value.
/// </summary>
public struct SaveMetaData
{
	public int phaseNumber;

	public int turnNumber;

	public int playerNumber;

	public ScenarioModel scenario;

	public PhaseController phaseController;

	public NationSideController nationSideController;

	public PlayerController playerController;
}
