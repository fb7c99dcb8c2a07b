/// <summary>
/// Naval movement phase AI, adding only an empty constructor to PhaseAI.
/// </summary>
public class PhaseNavalMovementAI : PhaseAI {
	
	public PhaseNavalMovementAI () {
	}
}
