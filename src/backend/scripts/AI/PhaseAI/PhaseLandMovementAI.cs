/// <summary>
/// Land movement phase AI whose only member is an empty constructor.
/// </summary>
public class PhaseLandMovementAI : PhaseAI {
	
	public PhaseLandMovementAI () {
	}
}
