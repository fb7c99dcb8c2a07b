/// <summary>
/// NotSet aliases None at 0, so the two compare equal; Both is 3, numerically Attacker | Defender.
/// </summary>
public enum BattleRole
{
	None,
	Attacker,
	Defender,
	Both,
	NotSet = None
}
