/// <summary>
/// Three values: AND is 0 and the default, OR is 1 and XOR is 2.
/// </summary>
public enum BinaryOperator
{
	AND,
	OR,
	XOR
}
