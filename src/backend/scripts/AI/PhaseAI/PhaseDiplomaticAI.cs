/// <summary>
/// Adds nothing to PhaseAI except an empty public constructor.
/// </summary>
public class PhaseDiplomaticAI : PhaseAI {
	public PhaseDiplomaticAI () {
	}
}
