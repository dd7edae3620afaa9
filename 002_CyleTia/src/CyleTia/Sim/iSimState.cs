namespace CyleTia.Sim
{
	/// <summary>
	/// A component of a sim scene that takes part in its states: outside play mode SimScene calls
	/// Awake and then Start on each one by hand (parents before children).
	/// </summary>
	public interface iSimState
	{
		void Awake();
		void Start();
	}
}
