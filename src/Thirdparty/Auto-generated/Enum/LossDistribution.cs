/// <summary>
/// Two loss distribution modes; Random is 0, so it is the default.
/// </summary>
public enum LossDistribution
{
	Random,
	LowestMorale
}
