/// <summary>
/// Short access to the UI theme: UIM.theme.
/// </summary>
public static class UIM
{
	public static Theme theme
	{
		get { return MonoSingleton<UIManager>.Instance.Theme; }
	}
}
