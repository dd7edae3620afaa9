/*
 * Stores a window layout as a tree of nodes, each with a type, a name, attribute pairs, styler
 * data, child nodes and a link to its parent. Nodes are built by hand or copied, and addChild and
 * removeChild keep the parent link in step with the children list. Two static searches find nodes,
 * one by colon-separated path and one breadth-first by name. getDereferenceDataType yields a
 * detached copy that subclasses can rework.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
namespace Castle
{
    public class cuiWindowDataType
    {
        public List<cuiAttributePair> attributes = new List<cuiAttributePair>();
        public List<cuiStylerDataType> stylers = new List<cuiStylerDataType>();
        public List<cuiWindowDataType> children = new List<cuiWindowDataType>();

        protected cuiWindowDataType parent;

        protected string type = string.Empty;
        protected string name = string.Empty;

        public cuiWindowDataType()
        {
            init(null, string.Empty, string.Empty);
        }

        /// <summary>
        /// The attribute and styler lists are new lists holding the same objects; children are
        /// copied recursively, and both the copy and each copied child start with a null parent.
        /// </summary>
        public cuiWindowDataType(cuiWindowDataType copy)
        {
            init(null, copy.type, copy.name);
            attributes = new List<cuiAttributePair>(copy.attributes);
            stylers = new List<cuiStylerDataType>(copy.stylers);
            children = new List<cuiWindowDataType>(copy.children.Count);
            for (int i = 0; i < copy.children.Count; i++)
            {
                children.Add(new cuiWindowDataType(copy.children[i]));
            }
        }

        public cuiWindowDataType(string type, string name)
        {
            init(null, type, name);
        }

        public cuiWindowDataType(cuiWindowDataType parent, string type, string name)
        {
            init(parent, type, name);
        }

        private void init(cuiWindowDataType parent, string type, string name)
        {
            this.parent = parent;
            this.type = type;
            this.name = name;
        }

        public cuiWindowDataType Parent { get { return parent; } }
        protected void setParent(cuiWindowDataType newParent)
        {
            parent = newParent;
        }

        public string Type { get { return type; } set { type = value; } }

        /// <summary>
        /// Virtual so that cuiWindowReferenceType can report a replacement name; getNearestWDT and
        /// ToString read this property.
        /// </summary>
        virtual public string Name { get { return name; } set { name = value; } }

        public void addAttribute(string key, string val)
        {
            attributes.Add(new cuiAttributePair(key, val));
        }
        public void addAttribute(cuiAttributePair attr)
        {
            attributes.Add(attr);
        }
        /// <summary>
        /// Removes only the first pair with a matching key; later duplicates stay, and a key that
        /// is not present changes nothing.
        /// </summary>
        public void removeAttribute(string key)
        {
            cuiAttributePair temp = null;
            foreach (cuiAttributePair attr in attributes)
            {
                if (attr.Key == key)
                {
                    temp = attr;
                    break;
                }
            }
            if (temp != null)
            {
                attributes.Remove(temp);
            }
        }
        public void removeAttribute(cuiAttributePair attr)
        {
            attributes.Remove(attr);
        }

        public void addStylers(cuiStylerDataType val)
        {
            stylers.Add(val);
        }
        public void removeStylers(cuiStylerDataType val)
        {
            stylers.Remove(val);
        }

        /// <summary>
        /// Sets the child's parent and appends it; a child already listed under another node stays
        /// in that node's list as well.
        /// </summary>
        public void addChild(cuiWindowDataType child)
        {
            child.parent = this;
            children.Add(child);
        }
        /// <summary>
        /// The child's parent is cleared only if it points here, but the child is removed from this
        /// list either way.
        /// </summary>
        public void removeChild(cuiWindowDataType child)
        {
            if (child.Parent == this)
                child.parent = null;
            children.Remove(child);
        }

        /// <summary>
        /// Looks only among top's direct children. A child whose name field equals the last path
        /// segment is returned at once; otherwise a child whose Name property equals the first
        /// segment is searched with the path after the first colon. For "a:b:c", a direct child
        /// named c wins, and failing that child a is searched for "b:c". A null top or no match
        /// gives null, and each later matching child's result replaces the earlier one.
        /// </summary>
        public static cuiWindowDataType getWdtByPath(string path, cuiWindowDataType top)
        {
            string[] mylocation = path.Split(new char[] { ':' });
            cuiWindowDataType candidate = null;
            if (top != null)
                foreach (cuiWindowDataType wdt in top.children)
                {
                    if (wdt.name == mylocation[mylocation.Length - 1])
                    {
                        return wdt;
                    }
                    if (wdt.Name == mylocation[0])
                    {
                        candidate = getWdtByPath(path.Substring(path.IndexOf(':') + 1), wdt);
                    }
                }
            return candidate;
        }

        /// <summary>
        /// Breadth-first search by Name, starting with top itself, so the match nearest the top
        /// wins. With top's children A and B and A's child C, a search for C checks top, A, B, then
        /// C. Returns null if nothing matches; top must not be null.
        /// </summary>
        public static cuiWindowDataType getNearestWDT(string name, cuiWindowDataType top)
        {
            List<cuiWindowDataType> nextLevel;
            cuiWindowDataType candidate = getNearestWDT(name, top, out nextLevel);
            while (candidate == null && nextLevel.Count > 0)
            {
                List<cuiWindowDataType> tempNextLevel = null;
                candidate = getNearestWDT(name, nextLevel[0], out tempNextLevel);
                nextLevel.RemoveAt(0);
                if (tempNextLevel.Count > 0)
                    nextLevel.AddRange(tempNextLevel.GetRange(0, tempNextLevel.Count));
            }
            return candidate;
        }
        /// <summary>
        /// Checks one node; on a miss it hands back that node's children as the next level for the
        /// caller's queue, and on a hit the list is empty.
        /// </summary>
        protected static cuiWindowDataType getNearestWDT(string name, cuiWindowDataType top, out List<cuiWindowDataType> nextLevel)
        {
            nextLevel = new List<cuiWindowDataType>();
            if (top.Name == name)
            {
                return top;
            }
            // Push our children into our list of children for next level.
            nextLevel.Capacity = top.children.Count;
            foreach (cuiWindowDataType wdt in top.children)
            {
                nextLevel.Add(wdt);
            }
            return null;
        }

        public void replaceAttribute()
        {
        }

        /// <summary>
        /// Declared with new, so it hides object.ToString: a call through an object-typed
        /// reference, as in string concatenation, gets the default text instead.
        /// </summary>
        new public string ToString()
        {
            return ToString(0);
        }
        /// <summary>
        /// Attribute lines add a tab after the spaces, stylers render at indent + 2, and each child
        /// renders at indent + 1 after a newline.
        /// </summary>
        private string ToString(int indent)
        {
            string spaces = new string(' ', indent);
            string retval = string.Empty;
            retval += spaces + "Name: " + Name + "\n";
            foreach (cuiAttributePair attr in attributes)
            {
                retval += spaces + "\t" + attr.Key + ": " + attr.Value + "\n";
            }
            foreach (cuiStylerDataType styler in stylers)
            {
                retval += styler.ToString(indent + 2);
            }
            foreach (cuiWindowDataType child in children)
            {
                retval += "\n" + child.ToString(indent + 1);
            }
            retval += "\n";
            return retval;
        }
        /// <summary>
        /// Builds a detached copy with a null parent. The attribute and styler lists are new lists
        /// of the same objects, and each child is resolved through its own virtual override, so
        /// reference nodes further down are dereferenced too. A child that throws is logged and
        /// left out.
        /// </summary>
        public virtual cuiWindowDataType getDereferenceDataType()
        {
            cuiWindowDataType newWDT = new cuiWindowDataType((cuiWindowDataType)null,this.Type,this.Name);
            newWDT.attributes = new List<cuiAttributePair>(this.attributes);
            newWDT.stylers = new List<cuiStylerDataType>(this.stylers);
            newWDT.children = new List<cuiWindowDataType>(this.children.Count);
            for (int i = 0; i < this.children.Count; i++)
            {
                try
                {
                    // Added straight to the list rather than through addChild, so each copied
                    // child keeps the null parent it was built with.
                    newWDT.children.Add(this.children[i].getDereferenceDataType());
                }
                catch (System.Exception)
                {
                    UnityEngine.Debug.Log(this.children[i].ToString());

                }
            }
            return newWDT;
        }
    }
}
