/*
 * A font record: UID, file and size, plus color, alignment and style stored as strings.
 */
namespace Castle
{
	public struct dtFontData
	{
		public string    _uid;
		public string    _file;
		public float     _size;
		public string    _color;
		public string    _vAlign;
		public string    _hAlign;
		public string    _style;
	} //end dtFontData
}
