/// <summary>
/// Message box callback that receives a single boolean result.
/// </summary>
public delegate void BooleanMsBoxEvent(bool value);
