/// <summary>
/// Six directions; Undefined is 0, so it is the default value.
/// </summary>
public enum Direction
{
	Undefined,
	Up,
	Down,
	Left,
	Right,
	Stand
}
