/// <summary>
/// Die kinds whose numeric value equals the die's face count; zero means undefined.
/// </summary>
public enum DiceType
{
	DICE_Undefined = 0,
	DICE_D4 = 4,
	DICE_D6 = 6,
	DICE_D8 = 8,
	DICE_D10 = 10,
	DICE_D12 = 12,
	DICE_D20 = 20,
	DICE_D100 = 100
}
