/// <summary>
/// Answers each destination request for a region, stack or structure by calling
/// selectRandomItems(1) on it, and ignores null requests.
/// </summary>
public class PhaseReinforcementAI : PhaseAI {
	public void selectDestinationRegion (RegionSelectionRequest request) {
		if (request == null) {
			return;
		}
		
		request.selectRandomItems (1);
	}
	
	public void selectDestinationStack (StackSelectionRequest request) {
		if (request == null) {
			return;
		}
		request.selectRandomItems (1);
	}
	
	public void selectDestinationStructure (StructureSelectionRequest request) {
		if (request == null) {
			return;
		}
		request.selectRandomItems (1);
	}
}
