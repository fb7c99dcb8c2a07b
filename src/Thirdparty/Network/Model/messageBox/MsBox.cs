/// <summary>
/// Parameterless, void callback type for message box events.
/// </summary>
public delegate void SimpleMsBoxEvent();
