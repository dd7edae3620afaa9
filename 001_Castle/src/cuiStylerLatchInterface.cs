/*
 * Holds stylers and looks them up by instance, name or type; the generic forms return either one
 * match or a list of all matches.
 */
namespace Castle
{
	public interface cuiStylerLatchInterface
	{
		void                            addStyler( cuiStyler styler );
		void                            removeStyler( cuiStyler styler );
		bool                            hasStyler( cuiStyler styler );
		cuiStyler                       getStylerByName( string name );
		cuiStyler                       getStylerByType( System.Type type );
		T                               getStylerByType<T>      ();
		System.Collections.Generic.List<T>        getStylersByType<T> ();
	} //end cuiStylerLatchInterface
}
