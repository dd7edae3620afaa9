using System;
using System.IO;
using System.IO.Compression;

/// <summary>
/// The cloud save archive (".cecf"): a zip of a user's save folder, files at the archive's root
/// under their paths relative to the folder.
/// </summary>
public static class CompressionHelper
{
	/// <summary>
	/// Writes every file under directoryToCompress into the archive at saveLocation, replacing
	/// an archive already there.
	/// </summary>
	public static void CompressDirectory(string directoryToCompress, string saveLocation)
	{
		if (File.Exists(saveLocation))
		{
			File.Delete(saveLocation);
		}
		string parent = Path.GetDirectoryName(Path.GetFullPath(saveLocation));
		if (!Directory.Exists(parent))
		{
			Directory.CreateDirectory(parent);
		}
		ZipFile.CreateFromDirectory(directoryToCompress, saveLocation, CompressionLevel.Optimal, false);
	}

	/// <summary>
	/// Unpacks the archive into directory (made if missing), overwriting files of the same name.
	/// An entry whose path would leave the directory is refused.
	/// </summary>
	public static void DecompressToDirectory(string fileToDecompress, string directory)
	{
		string root = Path.GetFullPath(directory);
		if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()))
		{
			root += Path.DirectorySeparatorChar;
		}
		Directory.CreateDirectory(root);

		using (ZipArchive archive = ZipFile.OpenRead(fileToDecompress))
		{
			foreach (ZipArchiveEntry entry in archive.Entries)
			{
				string target = Path.GetFullPath(Path.Combine(root, entry.FullName));
				if (!target.StartsWith(root, StringComparison.Ordinal))
				{
					throw new IOException("Archive entry outside the target folder: " + entry.FullName);
				}
				// Entries ending in a separator are folders.
				if (entry.FullName.EndsWith("/") || entry.FullName.EndsWith("\\"))
				{
					Directory.CreateDirectory(target);
					continue;
				}
				Directory.CreateDirectory(Path.GetDirectoryName(target));
				entry.ExtractToFile(target, true);
			}
		}
	}
}
