using System.Collections.Generic;
using System.IO;

namespace CyleTia.Configuration
{
	/// <summary>
	/// File look-ups in the project folders.
	/// </summary>
	public static class Resources
	{
		/// <summary>
		/// Every file named fileName in directory and its sub-folders, in path order; empty when
		/// the directory does not exist.
		/// </summary>
		public static List<string> search(string directory, string fileName)
		{
			List<string> found = new List<string>();
			if (Directory.Exists(directory))
			{
				found.AddRange(Directory.GetFiles(directory, fileName, SearchOption.AllDirectories));
				found.Sort(System.StringComparer.Ordinal);
			}
			return found;
		}
	}
}
