/*
 * Holds one attribute as a name and a string value; Key and Value are read-only views of the two
 * public fields.
 */
namespace Castle
{
    public class cuiAttributePair
    {
        public string attr;
        public string value;

        public cuiAttributePair(string _attributeName, string _value)
        {
            attr = _attributeName;
            value = _value;
        }

        public string Key { get { return attr; } }
        public string Value { get { return value; } }
    }
}
