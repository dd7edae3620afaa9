/*
 * A named, positioned radio-button group with a current selection, a selection list, a read-only
 * flag and an event that carries the group, a button and an int; buttons are fetched by integer.
 */
namespace Castle
{
	public interface cuiRadioButtonGroupInterface : iGloballyUniqueID
	{
		string                                      Name               { get; }
		Castle.Units.Vector2i                       Pos                { get; set; }
		Castle.Units.Vector2i                       Size               { get; set; }
		bool                                        ReadOnly           { get; set; }
		cuiRadioButton                              CurrentSelection   { get; set; }
		/// <summary>
		/// This is separate from CurrentSelection and getter-only, so callers can read it but can't
		/// replace the list.
		/// </summary>
		System.Collections.Generic.List<cuiRadioButton> CurrentSelectionList  { get; }
		Castle.Generics.ObservableEvent<cuiRadioButtonGroupInterface, cuiRadioButton, int> onButtonEvent { get; set; }
		void                                        release();
		cuiRadioButton                              getButton( int button );
	} //end cuiRadioButtonGroupInterface
}
