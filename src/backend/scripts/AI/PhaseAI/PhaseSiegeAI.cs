/// <summary>
/// Siege phase AI; its body is only an empty constructor.
/// </summary>
public class PhaseSiegeAI : PhaseAI {
	
	public PhaseSiegeAI () {
	}
}
