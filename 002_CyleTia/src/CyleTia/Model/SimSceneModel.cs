namespace CyleTia
{
	/// <summary>
	/// Names of a sim's load modes as the start-up code knows them.
	/// </summary>
	public static class SimSceneModel
	{
		/// <summary>
		/// loadOnLaunch is the sim option that opens the sim's scenes at start-up.
		/// </summary>
		public static class LOADMODE
		{
			public const CyleTia.Sim.Sim.LoadModeOptions loadOnLaunch = CyleTia.Sim.Sim.LoadModeOptions.LoadOnAppStart;
		}
	}
}
