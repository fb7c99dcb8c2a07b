using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

/// <summary>
/// Platform, file system and random number helpers.
/// </summary>
public static class SystemUtil
{
	#region RANDOM

	private static System.Random pRNG = new System.Random();

	/// <summary>Restarts the game's random sequence from seed, so a scenario replays the same rolls.</summary>
	public static void initRNG(int seed)
	{
		pRNG = new System.Random(seed);
	}

	/// <summary>A random integer from min to max, both included.</summary>
	public static int randomRange(int min, int max)
	{
		if (max <= min)
		{
			return min;
		}
		return (int)(min + (long)(pRNG.NextDouble() * ((long)max - min + 1)));
	}

	/// <summary>A random float from min to max.</summary>
	public static float randomRange(float min, float max)
	{
		return min + (float)pRNG.NextDouble() * (max - min);
	}

	/// <summary>True with the given chance in percent.</summary>
	public static bool shouldBeDone(int percentChance)
	{
		return randomRange(1, 100) <= percentChance;
	}

	#endregion

	#region PLATFORM

	public static bool isOnMobileDevice
	{
		get { return Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer; }
	}

	public static bool isOnDesktopDevice
	{
		get
		{
			switch (Application.platform)
			{
				case RuntimePlatform.WindowsPlayer:
				case RuntimePlatform.WindowsEditor:
				case RuntimePlatform.OSXPlayer:
				case RuntimePlatform.OSXEditor:
				case RuntimePlatform.LinuxPlayer:
				case RuntimePlatform.LinuxEditor:
					return true;
				default:
					return false;
			}
		}
	}

	/// <summary>Mobile builds sell through the platform store, desktop builds through Steam.</summary>
	public static bool currentPlatformHasStore
	{
		get { return isOnMobileDevice || SteamWrapper.IsSteamInitialized; }
	}

	public static bool useD3D11
	{
		get { return SystemInfo.graphicsDeviceVersion != null && SystemInfo.graphicsDeviceVersion.StartsWith("Direct3D 11"); }
	}

	/// <summary>Screen diagonal in inches (96 dpi when the screen does not tell).</summary>
	public static float screenDiagonalInchSize
	{
		get
		{
			float dpi = Screen.dpi > 0 ? Screen.dpi : 96f;
			return Mathf.Sqrt(Screen.width * Screen.width + Screen.height * Screen.height) / dpi;
		}
	}

	public static bool isSmallScreen
	{
		get { return screenDiagonalInchSize < 7f; }
	}

	public static bool isLargeScreen
	{
		get { return screenDiagonalInchSize >= 10f; }
	}

	public static string stackTrace(int maxFrames = -1)
	{
		var frames = new StackTrace(1, true).GetFrames();
		if (maxFrames >= 0)
		{
			frames = frames.Take(maxFrames).ToArray();
		}
		var sb = new StringBuilder();
		foreach (StackFrame f in frames)
		{
			var m = f.GetMethod();
			sb.AppendLine(string.Format("{0}.{1} ({2}:{3})", m?.DeclaringType?.Name, m?.Name, Path.GetFileName(f.GetFileName()), f.GetFileLineNumber()));
		}
		return sb.ToString();
	}

	/// <summary>MD5 of the UTF-8 text, as lower-case hex.</summary>
	public static string hash(string text)
	{
		using (MD5 md5 = MD5.Create())
		{
			byte[] bytes = md5.ComputeHash(Encoding.UTF8.GetBytes(text ?? string.Empty));
			return string.Concat(bytes.Select(b => b.ToString("x2")));
		}
	}

	/// <summary>For an InputField's onValidateInput: the char, or '\0' (refused) when a file name cannot hold it.</summary>
	public static char validateCharForFilesystem(char c)
	{
		return Path.GetInvalidFileNameChars().Contains(c) || "<>:\"/\\|?*".IndexOf(c) >= 0 ? '\0' : c;
	}

	#endregion

	#region PATHS AND FILES

	public static string streamingAssetsPath()
	{
		return Application.streamingAssetsPath;
	}

	/// <summary>The game's install directory: the parent of the data directory.</summary>
	public static string currentDirPath()
	{
		string data = Application.dataPath;
		if (string.IsNullOrEmpty(data))
		{
			return Directory.GetCurrentDirectory();
		}
		return Path.GetDirectoryName(data.TrimEnd('/', '\\')) ?? data;
	}

	/// <summary>Joins the non-empty parts with '/'.</summary>
	public static string combinePath(params string[] parts)
	{
		string path = string.Empty;
		foreach (string part in parts)
		{
			if (string.IsNullOrEmpty(part))
			{
				continue;
			}
			path = path.Length == 0 ? part : Path.Combine(path, part);
		}
		return path.Replace('\\', '/');
	}

	/// <summary>The last part of the path (file or directory name).</summary>
	public static string fileName(string path)
	{
		return string.IsNullOrEmpty(path) ? string.Empty : Path.GetFileName(path.TrimEnd('/', '\\'));
	}

	public static bool fileExists(string path)
	{
		return !string.IsNullOrEmpty(path) && File.Exists(path);
	}

	public static bool dirExists(string path)
	{
		return !string.IsNullOrEmpty(path) && Directory.Exists(path);
	}

	public static bool dirIsEmpty(string path)
	{
		return !dirExists(path) || !Directory.EnumerateFileSystemEntries(path).Any();
	}

	public static void createDir(string path)
	{
		if (!string.IsNullOrEmpty(path))
		{
			Directory.CreateDirectory(path);
		}
	}

	public static void deleteDir(string path, bool recursive)
	{
		if (dirExists(path))
		{
			Directory.Delete(path, recursive);
		}
	}

	/// <summary>Copies the files of source into dest (created), with its subdirectories when recursive; moves them when deleteSource.</summary>
	public static void copyDir(string source, string dest, bool recursive, bool deleteSource, bool overwrite)
	{
		var dir = new DirectoryInfo(source);
		if (!dir.Exists)
		{
			throw new DirectoryNotFoundException("Source directory not found: " + source);
		}
		Directory.CreateDirectory(dest);
		foreach (FileInfo file in dir.GetFiles())
		{
			file.CopyTo(Path.Combine(dest, file.Name), overwrite);
		}
		if (recursive)
		{
			foreach (DirectoryInfo sub in dir.GetDirectories())
			{
				copyDir(sub.FullName, Path.Combine(dest, sub.Name), true, false, overwrite);
			}
		}
		if (deleteSource)
		{
			dir.Delete(true);
		}
	}

	public static byte[] readAllBytesFromFile(string path)
	{
		return fileExists(path) ? File.ReadAllBytes(path) : null;
	}

	/// <summary>The subdirectories of path; null if it does not exist.</summary>
	public static DirectoryInfo[] getAllDirNameFromPath(string path)
	{
		return dirExists(path) ? new DirectoryInfo(path).GetDirectories() : null;
	}

	/// <summary>The files in path (and below when recursive); null if it does not exist.</summary>
	public static FileInfo[] getAllFilesNameFromPath(string path, bool recursive)
	{
		return dirExists(path) ? new DirectoryInfo(path).GetFiles("*", recursive ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly) : null;
	}

	#endregion
}
