/// <summary>
/// Settable bundle for a dice window holding the event, rolled value, title, message, and callbacks
/// for result display and window close.
/// </summary>
public struct DiceWindowData
{
	public AbstractGameEvent	evt { get; set; }
	public int		diceValue { get; set; }
	public string	title { get; set; }
	public string	message { get; set; }
	public CommonDelegates.VoidDelegate onResultDisplayed { get; set; }
	public CommonDelegates.VoidDelegate onWindowClosed { get; set; }

}
