using System.Collections.Generic;

namespace CyleTia
{
	/// <summary>
	/// A module model by its identity.
	/// </summary>
	public interface iModuleModel
	{
		string UID { get; }
		string Name { get; }
	}

	/// <summary>
	/// A module model whose units are pages.
	/// </summary>
	public interface iModuleModelWithPages
	{
		IList<iPage> iPages { get; }
		IList<iPage> iPagesAll { get; }
	}

	/// <summary>
	/// A module model that shows one of several tracks of pages.
	/// </summary>
	public interface iTrackable
	{
		string CurrentTrackID { get; set; }
		List<Track> Tracks { get; }
	}
}
