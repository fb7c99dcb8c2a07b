namespace Core.Units
{
	/// <summary>
	/// Something that holds units: a unit (transport), a stack, a list of stacks, a structure.
	/// </summary>
	public interface IUnitContainer
	{
		/// <summary>Number of units of the domain held, including the units held by the held units.</summary>
		int CountAllUnits(DomainType domain);
	}
}
