namespace CyleTia
{
	/// <summary>
	/// A fix for saved projects: CyviNia.applyProjectUpdater makes one of every class that
	/// implements this and applies it when validToApply accepts the loaded project. It is an
	/// interface because the loader instantiates every class assignable to it, and the one
	/// updater declares both methods as plain public methods.
	/// </summary>
	public interface ProjectUpdater
	{
		bool validToApply(Project project);
		void applyUpdate(Project project);
	}
}
