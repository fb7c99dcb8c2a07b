public enum MatchType
{
	Local,
	Email,
	Online
}
