/*
 * Pairs a font alias UID with the name of the font it aliases.
 */
namespace Castle
{
	public struct dtFontAliasData
	{
		public string    _uid;
		public string    _aliasedFont;
	} //end dtFontAliasData
}
