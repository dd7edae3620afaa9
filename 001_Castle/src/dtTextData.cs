/*
 * A text entry made of its UID and its string value.
 */
namespace Castle
{
	public struct dtTextData
	{
		public string   _uid;
		public string   _value;
	} //end dtTextData
}
