/// <summary>
/// Mouse cursor kinds; the theme maps each kind to its animation frames.
/// </summary>
public enum CursorType
{
	Standard,
	Valid,
	Forbidden,
	Attack,
	Crush,
	Siege,
	Enter,
	Fusion,
	AutoMove,
	AutoMoveEnter,
	AutoMoveFusion,
	Loading
}
