/*
 * An attribute pair plus the window name or colon-separated path that cuiWindowReferenceType uses
 * to find the node to change.
 */
namespace Castle
{
    public class cuiAttribute_Replacement : cuiAttributePair
    {
        public string window;

        public cuiAttribute_Replacement(string _windowName, string _attributeName, string _value)
            : base(_attributeName, _value)
        {
            window = _windowName;
        }
    }
}
