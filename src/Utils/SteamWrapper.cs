using Steamworks;

/// <summary>
/// Whether the Steam client answered: initialised once, on first use.
/// </summary>
public static class SteamWrapper
{
	private static bool? pInitialized;

	public static bool IsSteamInitialized
	{
		get
		{
			if (pInitialized == null)
			{
				pInitialized = SteamAPI.IsSteamRunning() && SteamAPI.Init();
			}
			return pInitialized.Value;
		}
	}
}
