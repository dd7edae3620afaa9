/*
 * A text-data reader loads XML from a resource, a file path or a string, can refresh and read, and
 * returns its fonts, font aliases and texts as lists.
 */
using System.Collections.Generic;

namespace Castle
{
	public interface dtReaderInterface
	{
		bool                            loadFromResource( string filename );
		bool                            loadFromPath( string path );
		bool                            loadValue( string xmlString );
		bool                            refresh();
		bool                            read();
		string                          Path { get; }
		List<dtFontData>                getFonts();
		List<dtFontAliasData>           getFontAliases();
		List<dtTextData>                getTexts();
	} //end dtReaderInterface
}
