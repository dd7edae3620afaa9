/*
 * Writes text, font and font-alias entries; each has one overload for live objects and one for
 * plain data structs, and every overload takes a list.
 */
using System.Collections.Generic;

namespace Castle
{
	public interface dtWriterInterface
	{
		void                            addText( List<dtTextInterface> texts );
		void                            addFont( List<dtFont> fonts );
		void                            addFontAlias( List<dtFontAlias> fontAlia );
		void                            addText( List<dtTextData> texts );
		void                            addFont( List<dtFontData> fonts );
		void                            addFontAlias( List<dtFontAliasData> fontAlia );
	} //end dtWriterInterface
}
