/// <summary>
/// PanicOrStepLoss is 3, numerically StepLoss (1) | Panic (2), though the enum carries no Flags
/// attribute.
/// </summary>
public enum BattleDamageType
{
	None,
	StepLoss,
	Panic,
	PanicOrStepLoss
}
