/// <summary>Un passo di un percorso: la regione attraversata e lo stato di movimento calcolato per lo stack in quella regione</summary>
public struct PathStep
{
	/// <summary>la regione del passo</summary>
	public Region region;

	/// <summary>lo stato di movimento dello stack nella regione (RegionState.None finché il percorso non è valutato)</summary>
	public RegionState state;

	public PathStep(Region region, RegionState state)
	{
		this.region = region;
		this.state = state;
	}

	/// <summary>Passo non ancora valutato</summary>
	public PathStep(Region region) : this(region, RegionState.None) {}

	public override string ToString()
	{
		return string.Format("{0} ({1})", (region != null) ? region.name : "null", state);
	}
}
