/// <summary>
/// Draw card phase AI; it only declares an empty constructor.
/// </summary>
public class PhaseDrawCardAI : PhaseAI {
	
	public PhaseDrawCardAI () {
	}
	
}
