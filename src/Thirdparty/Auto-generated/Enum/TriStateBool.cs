/// <summary>
/// True is 0, so default(TriStateBool) is True, not Maybe.
/// </summary>
public enum TriStateBool
{
	True,
	False,
	Maybe
}
