// Stand-in for Steamworks.NET (Valve's Steam API): Steam is not running here, so init fails, no user is signed in,
// no stats or achievements are served and no callbacks ever arrive. The game takes its own non-Steam path.
namespace Steamworks
{
	public enum EResult { k_EResultOK = 1, k_EResultFail = 2 }

	public struct AppId_t { public uint m_AppId; public AppId_t(uint v) { m_AppId = v; } }

	public struct CSteamID
	{
		public ulong m_SteamID;
		public override string ToString() { return m_SteamID.ToString(); }
	}

	public struct CGameID
	{
		public ulong m_GameID;
		public CGameID(AppId_t appId) { m_GameID = appId.m_AppId; }
		public static explicit operator ulong(CGameID id) { return id.m_GameID; }
	}

	public struct UserStatsReceived_t { public ulong m_nGameID; public EResult m_eResult; }
	public struct UserStatsStored_t { public EResult m_eResult; }
	public struct UserAchievementStored_t { public string m_rgchAchievementName; public uint m_nCurProgress; public uint m_nMaxProgress; }

	/// <summary>A registered callback; Steam never dispatches one here.</summary>
	public class Callback<T>
	{
		public delegate void DispatchDelegate(T param);
		readonly DispatchDelegate pFunc;
		Callback(DispatchDelegate func) { pFunc = func; }
		public static Callback<T> Create(DispatchDelegate func) { return new Callback<T>(func); }
	}

	public static class SteamAPI
	{
		/// <summary>Fails: the Steam client is not running.</summary>
		public static bool Init() { return false; }
		public static bool IsSteamRunning() { return false; }
	}

	public static class SteamUser
	{
		public static bool BLoggedOn() { return false; }
		public static CSteamID GetSteamID() { return new CSteamID(); }
	}

	public static class SteamFriends
	{
		public static string GetPersonaName() { return ""; }
	}

	public static class SteamApps
	{
		public static bool GetCurrentBetaName(out string pchName, int cchNameBufferSize) { pchName = ""; return false; }
	}

	public static class SteamUtils
	{
		public static AppId_t GetAppID() { return new AppId_t(0); }
	}

	/// <summary>Stats and achievements: without Steam every call fails.</summary>
	public static class SteamUserStats
	{
		public static bool RequestCurrentStats() { return false; }
		public static bool StoreStats() { return false; }
		public static bool SetAchievement(string pchName) { return false; }
		public static bool ClearAchievement(string pchName) { return false; }
		public static bool GetAchievement(string pchName, out bool pbAchieved) { pbAchieved = false; return false; }
		public static string GetAchievementDisplayAttribute(string pchName, string pchKey) { return ""; }
		public static bool GetStat(string pchName, out int pData) { pData = 0; return false; }
		public static bool SetStat(string pchName, int nData) { return false; }
	}
}
