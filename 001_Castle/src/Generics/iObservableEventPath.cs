namespace Castle.Generics
{
	/// <summary>
	/// 
	/// All events can be accessed using its path.
	/// ex.) window:myWindow/onMouseDown/ <- this is a path of onMouseDown event in myWindow
	/// this is actually ObservableEvent type so that it can be reused somewhere else.
	/// 
	/// </summary>
	public interface iObservableEventPath
	{
		/// <summary>
		/// Path under which this observed event can be found.
		/// </summary>
		string ObservedEventPath { get; set; }
	}
}
