using System;
using System.IO;
using System.IO.Compression;
using System.Text.RegularExpressions;
using UnityEngine;

/// <summary>
/// Zips a save directory (play-by-email saves) with System.IO.Compression.
/// </summary>
public static class ZipUtils
{
	private static CompressionLevel pLevel = CompressionLevel.Optimal;

	/// <summary>Chooses the compression: fastest on mobile devices, smallest elsewhere.</summary>
	public static void init()
	{
		pLevel = SystemUtil.isOnMobileDevice ? CompressionLevel.Fastest : CompressionLevel.Optimal;
	}

	/// <summary>Writes the files of dir (recursively) into a new zip at zipPath; fileFilter, a regular expression, keeps only the matching file names.</summary>
	public static bool CompressDirectory(string zipPath, string dir, string fileFilter = null)
	{
		if (string.IsNullOrEmpty(zipPath) || !SystemUtil.dirExists(dir))
		{
			return false;
		}
		try
		{
			if (File.Exists(zipPath))
			{
				File.Delete(zipPath);
			}
			Regex filter = string.IsNullOrEmpty(fileFilter) ? null : new Regex(fileFilter);
			string root = Path.GetFullPath(dir);
			using (ZipArchive zip = ZipFile.Open(zipPath, ZipArchiveMode.Create))
			{
				foreach (string file in Directory.GetFiles(root, "*", SearchOption.AllDirectories))
				{
					if (filter != null && !filter.IsMatch(Path.GetFileName(file)))
					{
						continue;
					}
					string entry = Path.GetRelativePath(root, file).Replace('\\', '/');
					zip.CreateEntryFromFile(file, entry, pLevel);
				}
			}
			return true;
		}
		catch (Exception e)
		{
			Debug.LogWarning(string.Format("ZipUtils: cannot zip {0} into {1}: {2}", dir, zipPath, e.Message));
			return false;
		}
	}
}
