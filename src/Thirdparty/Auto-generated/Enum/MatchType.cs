/// <summary>
/// Match kinds; StandAlone, Solo and Hotseat all alias Local, value 0.
/// </summary>
public enum MatchType
{
	Local,
	Email,
	Online,
	StandAlone = Local,
	Solo = Local,
	Hotseat = Local
}
