namespace CyleTia.Configuration
{
	/// <summary>
	/// The folder a project (or a module's data) lives in.
	/// </summary>
	public class DirectoryConfiguration
	{
		/// <summary>
		/// For XML loading.
		/// </summary>
		public DirectoryConfiguration()
		{
		}

		public DirectoryConfiguration(string directoryPath)
		{
			DirectoryPath = directoryPath;
		}

		public string DirectoryPath = string.Empty;
	}
}
