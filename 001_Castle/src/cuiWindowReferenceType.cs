/*
 * A layout data node that stands for a reused layout: it keeps the source path, a replacement
 * name, a prefix and a list of attribute replacements. setDerefWindowDataType fills the node from
 * the resolved source data. getDereferenceDataType returns a plain copy with each replacement
 * written into the matching descendant.
 */
using System;
using System.Collections.Generic;

namespace Castle
{
    public class cuiWindowReferenceType : cuiWindowDataType
    {
        public String replacementName = string.Empty;
        public String prefix = string.Empty;
        public String sourcePath = string.Empty;
        public List<cuiAttribute_Replacement> replaceAttributes = new List<cuiAttribute_Replacement>();
        protected cuiWindowDataType sourceWDT;

        public cuiWindowReferenceType(cuiWindowDataType parent, string sourcePath, string replacementName, string prefix)
            : base(parent, string.Empty, string.Empty)
        {
            this.replacementName = replacementName;
            this.prefix = prefix;
            this.sourcePath = sourcePath;
        }

        public string ReplacementName { get { return replacementName; } }

        /// <summary>
        /// Only the getter is overridden, so setting Name writes the name field, but a non-empty
        /// replacementName still wins when reading, and dereferenced copies take this name.
        /// </summary>
        override public string Name
        {
            get
            {
                if (replacementName != string.Empty)
                {
                    return replacementName;
                }
                return base.Name;
            }
        }

        public string Prefix { get { return prefix; } }
        public string SourcePath { get { return sourcePath; } }

        /// <summary>
        /// Copies the name and type, appends the source's attributes and stylers (the same objects)
        /// and re-parents its children here; when the source is itself a reference, its
        /// replacements are appended too, through the overload the cast selects.
        /// </summary>
        public void setDerefWindowDataType(cuiWindowDataType deref)
        {
            //The children moved here are re-parented, but the source still lists them as its own.
            name = deref.Name;
            type = deref.Type;
            attributes.AddRange(deref.attributes);
            stylers.AddRange(deref.stylers);
            foreach (cuiWindowDataType child in deref.children)
            {
                addChild(child);
            }
            if (deref is cuiWindowReferenceType)
            {
                setDerefWindowDataType((cuiWindowReferenceType)deref);
            }
            sourceWDT = deref;
        }
        protected void setDerefWindowDataType(cuiWindowReferenceType deref)
        {
            replaceAttributes.AddRange(deref.replaceAttributes);
        }

        public void addReplaceAttribute(string _windowName, string _attributeName, string _value)
        {
            addReplaceAttribute(new cuiAttribute_Replacement(_windowName, _attributeName, _value));
        }
        public void addReplaceAttribute(cuiAttribute_Replacement replace)
        {
            replaceAttributes.Add(replace);
        }
        public void removeReplaceAttribute(cuiAttribute_Replacement replace)
        {
            replaceAttributes.Remove(replace);
        }
        /// <summary>
        /// Removes only the first replacement that matches both the window and the attribute.
        /// </summary>
        public void removeReplaceAttribute(string _windowName, string _attributeName)
        {
            cuiAttribute_Replacement temp = null;
            foreach (cuiAttribute_Replacement attr in replaceAttributes)
            {
                if (attr.window == _windowName && attr.attr == _attributeName)
                {
                    temp = attr;
                    break;
                }
            }
            if (temp != null)
            {
                removeReplaceAttribute(temp);
            }
        }

        public override cuiWindowDataType getDereferenceDataType()
        {
            // Retrieve the data from the source
            cuiWindowDataType deref = base.getDereferenceDataType();

            // Replace whatever data as dictated by the reference..
            foreach (cuiAttribute_Replacement change in replaceAttributes)
            {
                // Looks first for the window as a path among the copy's children, then
                // breadth-first by name starting from the copy itself; a window found neither way
                // is skipped.
                cuiWindowDataType wdt = cuiWindowDataType.getWdtByPath(change.window, deref);
                if (wdt == null)
                {
                    wdt = cuiWindowDataType.getNearestWDT(change.window, deref);
                }

                if (wdt != null)
                {
                    // The old attribute is removed and the new one appended, so the replaced key
                    // moves to the end of that node's list, and if the key appears twice only the
                    // first copy is replaced.
                    wdt.removeAttribute(change.attr);
                    wdt.addAttribute(change.attr, change.Value);
                }
            }

            // Return result.
            return deref;
        }
    }
}
