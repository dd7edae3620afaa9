/*
 * Turns a string of simple tag markup into a tree of TextNode objects carrying bold, italic,
 * underline, script, color, size, font and link settings. The constructor parses the string as XML
 * wrapped in a root element. parseTextNode copies each parent's settings into its children before
 * applying the element's own tag. createOrderedList then collects the leaf nodes in document
 * order, so getNodeAtIndex can map a character index in the concatenated text to the node holding
 * it. Fonts are resolved lazily per node through the owning TextDOM's manager.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;
using System.Security;

using System.Text;

namespace Castle
{
    public class TextDOM
    {
        protected dtManager manager;
        protected TextNode topNode;
        public bool richText = true;
        /// <summary>
        /// Keeps the input exactly as passed, before any escaping, with null stored as an empty
        /// string.
        /// </summary>
        protected string domValue = string.Empty;

        /// <summary>
        /// Leaf nodes only, in document order. Their text lengths define the index ranges used by
        /// getNodeAtIndex.
        /// </summary>
        protected LinkedList<TextNode> orderedList = new LinkedList<TextNode>();


        public TextDOM()
        {
            // This constructor leaves manager null.
            topNode = new TextNode(this);
        }

        public TextDOM(string val, dtFontInterface font = null, dtManager manager = null, bool richText = true)
        {
            topNode = new TextNode(this);
            this.richText = richText;
            this.manager = manager;
            if (this.manager == null)
            {
                // Falls back to the shared manager, which node font lookups use later.
                this.manager = dtManager.getDTManager();
            }
            if (val == null)
            {
                val = string.Empty;
            }
            domValue = val;

            // Input without '<', or with rich text off, becomes one node whose text has only the
            // five entities unescaped. No tags are interpreted.
            if (!val.Contains("<")|| !richText)
            {
                topNode = new TextNode(this, font);
                topNode.text = Unescape(val);
            }
            else
            {
                XmlDocument doc = new XmlDocument();
                // With no resolver the XML parser does not fetch external resources such as DTDs.
                doc.XmlResolver = null;
                try
                {
                    // Wrapping in a root element lets input with several top-level tags or bare
                    // text parse as one document.
                    doc.LoadXml(string.Format("<root>{0}</root>", val));
                    topNode = parseTextNode(doc.DocumentElement, font);
                }
                catch (System.Exception)//if it doesn't parse check to see if escaping the text allows it to be processed
                {
                    try
                    {
                        // Escaping turns every tag into literal text, so the retry yields a tree
                        // whose text shows the markup as written. For example, a size tag whose
                        // value float.Parse rejects lands here, and the whole string is then
                        // displayed raw.
                        val = SecurityElement.Escape(val);
                        doc.LoadXml("<root>" + val + "</root>");
                        topNode = parseTextNode(doc.DocumentElement, font);
                    }
                    catch (System.Exception excep)
                    {
                        Debug.LogError(excep.Message);
                        // This last fallback node gets no default font color or alignment, unlike
                        // the plain-text branch.
                        topNode = new TextNode(this);
                        topNode.text = Unescape(val);
                    }
                    
                }

                doc = null;
            }
            // Runs for every parse outcome, so OrderedList and getNodeAtIndex always reflect
            // topNode.
            createOrderedList(topNode, ref orderedList);
        }

        public static string Unescape(string val)
        {
            // "&amp;" is replaced last so a sequence such as "&amp;lt;" becomes "&lt;" and not
            // "<".
            if (val.Contains("&"))
            {
                StringBuilder varBuilder = new StringBuilder(val, val.Length * 2);
                // Only these five named entities are decoded, and numeric references such as &#60;
                // are left as written.
                varBuilder = varBuilder.Replace("&lt;", "<");
                varBuilder = varBuilder.Replace("&gt;", ">");
                varBuilder = varBuilder.Replace("&quot;", "\"");
                varBuilder = varBuilder.Replace("&apos;", "'");
                varBuilder = varBuilder.Replace("&amp;", "&");
                return varBuilder.ToString();
            }
            else
            {
                return val;
            }
        }


        protected TextNode parseTextNode(XmlNode node, dtFontInterface defaultFont, TextNode parent = null)
        {
            // The default font supplies color and alignment, and a parent's non-empty color then
            // overrides them.
            TextNode returnNode = new TextNode(this, defaultFont);

            if (parent != null)
            {
                returnNode.parent = parent;
                // Settings flow down only. Each flag set on the parent is set on the child and
                // none is ever cleared, so nested tags add up.
                if (parent.bold)
                {
                    returnNode.bold = true;
                }
                if (parent.italic)
                {
                    returnNode.italic = true;
                }
                if (parent.underline)
                {
                    returnNode.underline = true;
                }
                if (parent.subscript)
                {
                    returnNode.subscript = true;
                }
                if (parent.superscript)
                {
                    returnNode.superscript = true;
                }
                if (parent.color != string.Empty)
                {
                    returnNode.color = parent.color;
                }
                if (parent.fontID != string.Empty)
                {
                    returnNode.fontID = parent.fontID;
                }
                if (parent.font != null)
                {
                    returnNode.font = parent.font;
                }
                // -1 is the unset size, so only explicit sizes are inherited.
                if (parent.size != -1)
                {
                    returnNode.size = parent.size;
                }
                if (parent.anchor != string.Empty)
                {
                    returnNode.anchor = parent.anchor;
                }


            }


            // Tag names match exactly for b, i, u, sup, sub and text, and by prefix for font,
            // size, color and a. Any element name starting with "a" is therefore treated as a
            // link.
            if (node.Name == "b")
            {
                returnNode.bold = true;
            }
            else if (node.Name == "i")
            {
                returnNode.italic = true;
            }
            else if (node.Name == "u")
            {
                returnNode.underline = true;
            }
            else if (node.Name == "sup")
            {
                returnNode.superscript = true;
            }
            else if (node.Name == "sub")
            {
                returnNode.subscript = true;
            }
            else if (node.Name == "text")
            {
                returnNode.text = Unescape(node.InnerText);

            }//handles color tag & font tags
            else if (node.Name.StartsWith("font"))
            {
                if (node.Attributes.Count > 0)
                {
                    // Only the first attribute's value is used, whatever its name.
                    returnNode.fontID = node.Attributes.Item(0).Value;
                }
            }
            else if (node.Name.StartsWith("size"))
            {
                if (node.Attributes.Count > 0)
                {
                    // Parsed with the current culture. An exception here propagates to the
                    // constructor's fallback.
                    returnNode.size = float.Parse(node.Attributes.Item(0).Value);
                }
            }
            else if (node.Name.StartsWith("color"))
            {
                if (node.Attributes.Count > 0)
                {
                    returnNode.color = node.Attributes.Item(0).Value;
                }
            }
            else if (node.Name.StartsWith("a"))
            {
                if (node.Attributes.Count > 0)
                {
                    returnNode.anchor = node.Attributes.Item(0).Value;
                }
            }
            else if (node.ChildNodes.Count == 0)
            {
                // Elements not matched above, and XML text nodes named "#text", carry text only
                // when they have no children.
                returnNode.text = Unescape(node.InnerText);
            }



            for (int i = 0; i < node.ChildNodes.Count; i++)
            {
                // Children are parsed after the node's own settings are complete, so they inherit
                // them.
                returnNode.children.Add(parseTextNode(node.ChildNodes[i], defaultFont, returnNode));
            }

            return returnNode;
        }

        protected void createOrderedList(TextNode node, ref LinkedList<TextNode> list)
        {
            if (node.children.Count == 0)
            {
                // Only leaves are added, depth-first, so a node with children contributes only
                // through its descendants.
                list.AddLast(node);
            }
            else
            {
                for (int i = 0; i < node.children.Count; i++)
                {
                    createOrderedList(node.children[i], ref list);
                }
            }
        }

        public TextNode getNodeAtIndex(int index)
        {
            
            int lengthSum = 0;
           
            for (LinkedListNode<TextNode> node = orderedList.First; node!=null; node = node.Next)
            {
                // For example, leaves "Hi" and "there" give ranges 0-1 and 2-6, so index 3 returns
                // the second leaf and index 7 returns null. Empty leaves never match.
                if(lengthSum<=index && index< lengthSum + node.Value.text.Length)
                {
                    return node.Value;
                }
                lengthSum+=node.Value.text.Length;
            }
            return null;
        }


        public dtManager Manager
        {
            get
            {
                return manager;
            }
        }

        public string DomValue
        {
            get
            {
                return domValue;
            }
        }

        public TextNode TopNode
        {
            get
            {
                return topNode;
            }
        }

        public List<TextNode> OrderedList
        {
            get
            {

                // Returns a new list on each call, but the nodes themselves are shared.
                return new List<TextNode>(orderedList);
            }
        }

        public class TextNode
        {
            /// <summary>
            /// Backing field that the font property fills lazily.
            /// </summary>
            public dtFontInterface _font;
            public bool underline;
            public bool bold;
            public bool italic;
            public string horz = string.Empty;
            public string vert = string.Empty;
            public string anchor = string.Empty;
            public string color = string.Empty;
            /// <summary>
            /// -1 marks no explicit size.
            /// </summary>
            public float size = -1;
            protected string _fontID = string.Empty;
            public bool subscript;
            public bool superscript;
            public TextDOM owner;
            
            public List<TextNode> children = new List<TextNode>();
            public string text = string.Empty;
            public TextNode parent;

            /// <summary>
            /// Holds the result of ToString.
            /// </summary>
            private string cached = string.Empty;


            public TextNode(TextDOM owner)
            {
                this.owner = owner;
            }

            public TextNode(TextDOM owner, dtFontInterface defaultFont)
            {
                this.owner = owner;
                if (defaultFont != null)
                {
                    color = defaultFont.getFontColor();
                    horz = defaultFont.getHorAlign();
                    vert = defaultFont.getVertAlign();
                }
                
            }

            /// <summary>
            /// Creates a deepcopy of the copy, including the children
            /// </summary>
            /// <param name="copy"></param>
            public TextNode(TextNode copy)
            {
                owner = copy.owner;
                horz = copy.horz;
                vert = copy.vert;
                bold = copy.bold;
                italic = copy.italic;
                anchor = copy.anchor;
                color = copy.color;
                underline = copy.underline;
                text = copy.text;
                subscript = copy.subscript;
                superscript = copy.superscript;
                size = copy.size;
                // fontID is assigned before font because changing fontID clears _font. The reverse
                // order would drop the copied font.
                fontID = copy.fontID;
                font = copy.font;

                for (int i = 0; i < copy.children.Count; i++)
                {
                    TextNode nextNode = new TextNode(copy.children[i]);
                    // Parent links point into the copy, while the copy's own parent is left unset.
                    nextNode.parent = this;
                    this.children.Add(nextNode);
                }
            }

            public string fontID
            {
                get
                {
                    return _fontID;
                }
                set
                {
                    // Changing the id drops the resolved font so the next read of font looks it up
                    // again. Setting the same id keeps it.
                    if (_fontID != value)
                    {
                        _fontID = value;
                        _font = null;
                    }
                }
            }

            public dtFontInterface font
            {
                get
                {
                    // Resolved on first read through owner.Manager.getFont, then reused until
                    // fontID changes or font is assigned.
                    if (_font == null && owner != null)
                    {
                        _font = owner.Manager.getFont(fontID);
                    }
                    return _font;
                }
                set
                {
                    _font = value;
                }
            }

            public string ToString()
            {
                // The concatenation of this node's text and all descendants is built once, so
                // later edits to text or children are not reflected. An empty result is rebuilt on
                // every call.
                if (cached == string.Empty)
                {
                    cached = text;

                    for (int i = 0; i < children.Count; i++)
                    {
                        cached = cached + children[i].ToString();
                    }
                }
                return cached;
            }


            public string DebugString()
            {
                return DebugString(0);
            }

            private string DebugString(int depth)
            {
                string returnString = string.Empty;

                // Indents one space per tree level.
                string tabs = new string(' ', depth);

                returnString = tabs + text + "\t\t";

                if (underline)
                {
                    returnString += " underline";
                }

                if (bold)
                {
                    returnString += " bold";
                }

                if (italic)
                {
                    returnString += " italic";
                }

                if (subscript)
                {
                    returnString += " subscript";
                }

                if (superscript)
                {
                    returnString += " superscript";
                }

                if (anchor != null)
                {
                    returnString += " " + anchor;
                }

                if (color != null)
                {
                    returnString += " " + color;
                }

                if (fontID != string.Empty)
                {
                    returnString += " " + fontID;
                }

                if (size != -1)
                {
                    returnString += " " + size.ToString();
                }

                foreach (TextNode child in children)
                {
                    returnString += "\n" + child.DebugString(depth + 1);
                }

                return returnString;
            }
        }
    }
}
