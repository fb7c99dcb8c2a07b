/// <summary>
/// Hash algorithm selector with one member, Fnv1A, valued 0.
/// </summary>
public enum Hash
{
	Fnv1A
}
