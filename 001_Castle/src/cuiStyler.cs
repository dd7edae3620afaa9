/*
 * A styler is attached to a target window, applies itself, can compute window data relative to an
 * ancestor, copies itself, and reacts to window-manager changes.
 */
namespace Castle
{
	public interface cuiStyler : cuiStylerSerializable
	{
		void                            destroy();
		cuiWindow                       Target            { get; set; }
		cuiWindow                       StylerLatch       { get; }
		void                            apply();
		cuiWindowDataType               calcAppliedWindowData( cuiWindow ancestorOfTarget );
		cuiStyler                       copy();
		string                          Name              { get; set; }
		void                            WindowManagerChange( cuiManagedObject sender );
	} //end cuiStyler
}
