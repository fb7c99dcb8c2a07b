/// <summary>
/// One die rolled by a unit during a battle round, as shown on its battle view.
/// </summary>
public struct DiceShot
{
	public int value;							//!< the die's value
	public AttackResultType result;				//!< what the roll did
	public ShotType type;						//!< normal shot or retry
	public CommonDelegates.VoidDelegate callback;	//!< called once the die has been shown

	public DiceShot(int value, AttackResultType result, ShotType type, CommonDelegates.VoidDelegate callback = null)
	{
		this.value = value;
		this.result = result;
		this.type = type;
		this.callback = callback;
	}
}
