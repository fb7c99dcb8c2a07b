/// <summary>
/// PlayerChoice and Choose both alias UserChoice at 2, so all three names compare equal.
/// </summary>
public enum ChoiceType
{
	NoChoice,
	RandomChoice,
	UserChoice,
	PlayerChoice = UserChoice,
	Choose = UserChoice
}
