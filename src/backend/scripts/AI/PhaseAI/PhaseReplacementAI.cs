/// <summary>
/// Replacement phase AI holding nothing but an empty public constructor.
/// </summary>
public class PhaseReplacementAI : PhaseAI {
	
	public PhaseReplacementAI () {
	}
}
