/*
 * Property attribute carrying a System.Type and a label, both set once by the constructor and
 * read-only afterwards.
 */
using UnityEngine;

namespace MMT
{
    public class StreamingAssetsLinkAttribute : PropertyAttribute
    {
        public System.Type LinkType { get; private set; }
        public string Label { get; private set; }

        public StreamingAssetsLinkAttribute(System.Type a_type, string a_label)
        {
            LinkType = a_type;
            Label = a_label;
        }
    }
}
