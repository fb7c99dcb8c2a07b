/// <summary>
/// None (0, the default), LockMovement (1) and UnlockMovement (2).
/// </summary>
public enum UnitMovementStatus
{
	None,
	LockMovement,
	UnlockMovement
}
