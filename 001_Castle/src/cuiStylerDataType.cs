/*
 * Describes one styler in serialized window data: its type, its name and its attribute pairs, with
 * ToString rendering them as indented text.
 */
using System;
using System.Collections.Generic;

namespace Castle
{
    public class cuiStylerDataType
    {
        public String type;
        public String name;
        public List<cuiAttributePair> attributes;

        public cuiStylerDataType()
        {
            attributes = new List<cuiAttributePair>();
        }

        /// <summary>
        /// Each line starts with indent spaces, and the name and attribute lines add one tab; for
        /// example, indent 2 gives "  \tName: x".
        /// </summary>
        public string ToString(int indent = 0)
        {
            string spaces = new string(' ', indent);
            string retval = string.Empty;
            retval += spaces + type + "\n";
            retval += spaces + "\tName: " + name + "\n";
            foreach (cuiAttributePair attr in attributes)
            {
                retval += spaces + "\t" + attr.Key + ": " + attr.Value + "\n";
            }
            return retval;
        }
    }
}
