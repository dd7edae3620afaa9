/*
 * Models a tree of component descriptions in which each node holds a type, a name, a list of
 * key/type/value attribute triples, a list of children and a parent link. cuiWindowReferenceType
 * is a node that stands in for another tree. setDerefWindowDataType copies a source node's name,
 * type, attributes and children into it, and also takes over the replacement list when the source
 * is itself a reference. getDereferenceDataType then deep-copies the tree. For each replacement,
 * the reference node finds a target node, first by colon-separated path and then by breadth-first
 * name search, and overwrites one attribute on it.
 */
using System;
using System.Collections.Generic;

namespace CyleTia.Sim
{
	public class ComponentDataType
	{
		public ComponentDataType()
		{
			init(null, String.Empty, String.Empty);
		}

        public ComponentDataType(ComponentDataType copy)
        {
            // Attribute pair objects are shared with the source, and only the lists are new.
            // Children are deep-copied through this same constructor, so each copied child keeps a
            // null parent rather than pointing at the new node.
            init(null, copy.type, copy.name);
            this.attributes = new List<cuiAttributePair>(copy.attributes);
            this.children = new List<ComponentDataType>(copy.children.Count);
            for (int i = 0; i < copy.children.Count; ++i)
            {
                children.Add(new ComponentDataType(copy.children[i]));
            }
        }

		public ComponentDataType(string type, string name)
		{
			init(null, type, name);
		}

		public ComponentDataType(ComponentDataType parent, string type, string name)
		{
			init(parent, type, name);
		}

		private void init(ComponentDataType parent, string type, string name)
		{
			this.parent = parent;
			this.type = type;
			this.name = name;
		}



		public ComponentDataType Parent { get { return parent; } }
		protected ComponentDataType parent;

		/// <summary>
		/// Only the parent link is changed; the node is not added to the new parent's children.
		/// </summary>
		protected void setParent(ComponentDataType newParent)
		{
			parent = newParent;
		}

		public string Type { get { return type; } set { type = value; } }
		protected string type = String.Empty;

		public virtual string Name { get { return name; } set { name = value; } }
		protected string name = String.Empty;

		public List<cuiAttributePair> attributes = new List<cuiAttributePair>();
		public List<ComponentDataType> children = new List<ComponentDataType>();

		public void addAttribute(string key, string type, string val)
		{
			attributes.Add(new cuiAttributePair(key, type, val));
		}

		public void addAttribute(cuiAttributePair attr)
		{
			attributes.Add(attr);
		}

		/// <summary>
		/// Only the first attribute whose key matches is removed; any duplicates with that key
		/// remain.
		/// </summary>
		public void removeAttribute(string key)
		{
			cuiAttributePair toRemove = null;
			foreach (cuiAttributePair attr in attributes)
			{
				if (attr.Key == key)
				{
					toRemove = attr;
					break;
				}
			}

			if (toRemove != null)
			{
				attributes.Remove(toRemove);
			}
		}

		public void removeAttribute(cuiAttributePair attr)
		{
			attributes.Remove(attr);
		}


		/// <summary>
		/// The child is not taken out of a previous parent's children list, so it can end up listed
		/// under two nodes.
		/// </summary>
		public void addChild(ComponentDataType child)
		{
			child.parent = this;
			children.Add(child);
		}

        public void removeChild(ComponentDataType child)
        {
            // The parent link is cleared only if it points here; the list removal drops only the
            // first occurrence.
            if (child.Parent == this)
            {
                child.parent = null;
            }

            children.Remove(child);
        }


        /// <summary>
        /// Only top's direct children are scanned. A child whose raw name field equals the last
        /// segment is returned at once, at any depth. A child whose Name matches the first segment
        /// is searched again with that segment removed. Example: for "A:B:C", a child A leads to a
        /// search of "B:C" under A, where a child C is returned directly even if no B exists. A
        /// later matching child overwrites an earlier recursive result, and a null top gives null.
        /// </summary>
        public static ComponentDataType getWdtByPath(string path, ComponentDataType top)
        {
            string[] paths = path.Split(':');
            ComponentDataType found_wdt = null;

          
            if (top != null)
            {
                foreach (ComponentDataType child in top.children)
                {
                    if (child.name == paths[paths.Length - 1])
                        return child;

                    if (child.Name == paths[0])
                        found_wdt = getWdtByPath(path.Substring(path.IndexOf(':') + 1), child);

                }
            }


            return found_wdt;
        }

        public static ComponentDataType getNearestWDT(string name, ComponentDataType top)
        {
            List<ComponentDataType> nextLevel;
            ComponentDataType result = getNearestWDT(name, top, out nextLevel);

            // Breadth-first search, so the match nearest to top wins; nextLevel acts as a queue,
            // taking from the front and adding each visited node's children to the back. The
            // result is null when no node's Name matches, and a null top throws in the helper.
            while (result == null && nextLevel.Count > 0)
            {
                List<ComponentDataType> temp = null;
                result = getNearestWDT(name, nextLevel[0], out temp);
                nextLevel.RemoveAt(0);

                if (temp.Count > 0)
                    nextLevel.AddRange(temp.GetRange(0, temp.Count));
            }

            return result;
        }
        /// <summary>
        /// Checks only top itself and returns its direct children as the next level to visit; when
        /// top matches, nextLevel is left empty.
        /// </summary>
        protected static ComponentDataType getNearestWDT(string name, ComponentDataType top, out List<ComponentDataType> nextLevel)
        {
            nextLevel = new List<ComponentDataType>();

            if (top.Name == name)
                return top;

            nextLevel.Capacity = top.children.Count;
            foreach (ComponentDataType child in top.children)
            {
                nextLevel.Add(child);
            }

            return null;
        }

        public void replaceAttribute()
        {

        }

      

        /// <summary>
        /// Each depth adds one space of indent, attributes get an extra tab, and each child is
        /// preceded by a blank line.
        /// </summary>
        private string ToString(int indent)
		{
			string spaces = new String(' ', indent);
			string str = String.Empty;

			str += spaces + "Name: " + Name + "\n";

			foreach (cuiAttributePair attr in attributes)
			{
				str += spaces + "\t" + attr.Key + ": " + attr.Type + " : " + attr.Value + "\n";
			}

			foreach (ComponentDataType child in children)
			{
				str += "\n" + child.ToString(indent + 1);
			}

			str += "\n";

			return str;
		}

		public override string ToString()
		{
			return ToString(0);
		}

        public virtual ComponentDataType getDereferenceDataType()
        {
            // The copy starts with no parent, and its attribute pairs are shared with this node.
            // Children are copied through the virtual call, so a nested reference applies its own
            // replacements before its parent applies its replacements.
            ComponentDataType deref = new ComponentDataType(null, this.Type, this.Name);
            deref.attributes = new List<cuiAttributePair>(this.attributes);
            deref.children = new List<ComponentDataType>(this.children.Count);
            for (int i = 0; i < this.children.Count; ++i)
            {
                deref.children.Add(this.children[i].getDereferenceDataType());
            }

            return deref;
        }
	}

	public class cuiAttributePair
	{
		public cuiAttributePair() { }
		public cuiAttributePair(string _attributeName, string _type, string _value)
		{
			attr = _attributeName;
			type = _type;
			value = _value;
		}

		public string Key { get { return attr; } }
		public string Type { get { return type; } }
		public string Value { get { return value; } }

		public string attr;
		public string type;
		public string value;
	}

    public class cuiWindowReferenceType : ComponentDataType
    {
        public cuiWindowReferenceType(ComponentDataType parent, string sourcePath, string replacementName, string prefix)
            : base(parent, String.Empty, String.Empty)
        {
            this.replacementName = replacementName;
            this.prefix = prefix;
            this.sourcePath = sourcePath;
        }

        public string ReplacementName { get { return replacementName; } }
        public string Prefix { get { return prefix; } }
        public string SourcePath { get { return sourcePath; } }

        public override string Name
        {
            get
            {
                // An empty replacementName falls back to the stored name; setting Name still
                // writes the base field, since only the getter is overridden.
                return (replacementName == String.Empty) ? base.Name : replacementName;
            }
        }

        protected ComponentDataType sourceWDT;

        public string replacementName = String.Empty;
        public string prefix = String.Empty;
        public string sourcePath = String.Empty;

        public void setDerefWindowDataType(ComponentDataType deref)
        {
            // Name and type are written to the fields directly, while attributes and children are
            // appended, so calling this twice duplicates them. addChild points each source child's
            // parent here, but the children stay in deref's list as well.
            this.name = deref.Name;
            this.type = deref.Type;
            
            attributes.AddRange(deref.attributes);

            foreach (ComponentDataType derefChild in deref.children)
            {
                this.addChild(derefChild);
            }

            this.sourceWDT = deref;

            // The cast makes overload resolution pick the protected overload below, which takes
            // over the nested reference's replacements instead of recursing.
            if (deref is cuiWindowReferenceType)
                setDerefWindowDataType((cuiWindowReferenceType)deref);
        }

        protected void setDerefWindowDataType(cuiWindowReferenceType deref)
        {
            this.replaceAttributes.AddRange(deref.replaceAttributes);
        }

        

        public List<cuiAttribute_Replacement> replaceAttributes = new List<cuiAttribute_Replacement>();
        public void addReplaceAttribute(string _windowName, string _attributeName, string _type, string _value)
        {
            addReplaceAttribute(new cuiAttribute_Replacement(_windowName, _attributeName, _type, _value));
        }

        public void addReplaceAttribute(cuiAttribute_Replacement replace)
        {
            replaceAttributes.Add(replace);
        }

        public void removeReplaceAttribute(cuiAttribute_Replacement replace)
        {
            replaceAttributes.Remove(replace);
        }

        public void removeReplaceAttribute(string _windowName, string _attributeName)
        {
            cuiAttribute_Replacement toRemove = null;

            // Only the first replacement that matches both the window and the attribute name is
            // removed.
            foreach(cuiAttribute_Replacement att in replaceAttributes)
            {
                if (att.window == _windowName && att.attr == _attributeName)
                {
                    toRemove = att;
                    break;
                }
            }
            if (toRemove != null)
                removeReplaceAttribute(toRemove);
        }



        public override ComponentDataType getDereferenceDataType()
        {
            ComponentDataType deref = base.getDereferenceDataType();

            // Replacements run in list order, and a later one for the same window and attribute
            // wins. Example: a window "Title" that is not a direct child of the copy fails the
            // path lookup, and the breadth-first search then finds the nearest node named "Title".
            // A replacement with no matching node is skipped.
            foreach (cuiAttribute_Replacement att in replaceAttributes)
            {
                ComponentDataType toMod = ComponentDataType.getWdtByPath(att.window, deref);

                if (toMod == null)
                    toMod = ComponentDataType.getNearestWDT(att.window, deref);

                if (toMod != null)
                {
                    //overwrite previous occurence/value
                    toMod.removeAttribute(att.attr);
                    // The new attribute is appended, so the replaced attribute moves to the end of
                    // the list.
                    toMod.addAttribute(att.attr, att.type, att.Value);
                }
            }

            return deref;
        }
    }

    /// <summary>
    /// A replacement pair also records the window, given as a path or a name, that identifies the
    /// node whose attribute it overwrites.
    /// </summary>
    public class cuiAttribute_Replacement : cuiAttributePair
    {
        public cuiAttribute_Replacement(string _windowName, string _attributeName, string _type, string _value)
            : base(_attributeName, _type, _value)
        {
            window = _windowName;
        }

        public string window;
    }
}
