using Castle.Serialization;
using UnityEngine;
using System.Xml;
using System.IO;
using Castle.Utilities;
using System.Collections.Generic;

namespace Castle {
	public class cuiLayoutReader_XML : cuiLayoutReader {
		protected bool isResourcePath = false;
		protected string sourcePath = "";
		protected List<cuiWindowDataType> windowDataType = new List<cuiWindowDataType> ();

		public cuiLayoutReader_XML() {
		}

		/// <summary>
		/// Creates the cuiWindow object representing the root/top of this layout. Call this AFTER loading a file!	 
		/// </summary>
		public cuiWindow getTopWindow() {
			
			// Builds only the first root entry. Later roots are left out; use getWindows for
			// those.
			cuiWindow topWindow = null;
			if (windowDataType != null && windowDataType.Count > 0)
				topWindow = cuiFactory.make(windowDataType[0], null);
			return topWindow;
		}

		/// <summary>
		/// Creates the cuiWindowDataType representing the root/top of this layout. Call this AFTER loading a file.
		/// </summary>
		public cuiWindowDataType getTopWindowDataType() {
			
			if (windowDataType != null && windowDataType.Count > 0)
				return windowDataType[0];
			return null;
		}

		/// <summary>
		/// Returns all root/top windows in this XML.
		/// 
		/// In cases where this layout uses wdt-ref, this method does not return any descendant windows.
		/// 
		/// Note that this does NOT include the children -- in other words,
		/// the 'top window' equivalent in XML must be a wdt. Children of that window are accessible 
		/// through normal methods.
		/// 
		/// </summary>
		/// <returns>
		/// The windows.
		/// </returns>
		public List<cuiWindow> getWindows() {
			List<cuiWindow> output = new List<cuiWindow>();
			cuiWindow temp = null;
			cuiWindowDataType wdt = null;
			for (int i = 0; i < windowDataType.Count; i++)
			{
				wdt = windowDataType[i];
				temp = cuiFactory.make(wdt, null);
				output.Add(temp);
			}
			return output;
		}

		/// <summary>
		/// Returns all root/top windowData in this XML.
		/// 
		/// This will include nested windows which are defined in a child wdt declaration. 
		/// Note that this does NOT include the children -- in other words,
		/// the 'top window' equivalent in XML must be a wdt. Children of that window are accessible 
		/// through normal methods.
		/// 
		/// In cases where this layout uses wdt-ref, the returned WindowDataTypes are instances of
		/// cuiWindowReferenceType.
		/// </summary>
		/// <returns>
		/// The windows.
		/// </returns>
		public List<cuiWindowDataType> getWindowsDataType() {
			
			return windowDataType;
		}

		#region File IO
		/// <summary>
		/// Uses the static Resources.Load(filename) to get the text file. filename must not be a path with directory info.
		/// 
		/// Filename must have the path and extension, but with no name.<!--
		/// Please see Resources.Load():          http://unity3d.com/support/documentation/ScriptReference/Resources.Load.html. -->
		/// </summary>
		/// <param name="path">
		/// Path.
		/// </param>
		public void loadFromResource(string filename, cuiWindowDataType parent = null) {
			// Each load replaces any earlier result from this reader.
			windowDataType.Clear ();
			XmlDocument xmlDoc = new XmlDocument();
			// With no resolver, the document does not fetch external entities or DTDs.
			xmlDoc.XmlResolver = null;
			TextAsset item = null;
			try 
			{ 
				isResourcePath = true;
				sourcePath = filename;

				item = caResourcePool.withdraw<TextAsset>(filename,true,true);
				xmlDoc.LoadXml(item.text);
			}
			catch (System.Exception e) {
				// On a failed read the windowDataType list stays empty, so getTopWindow returns
				// null.
				Debug.LogError("cuiLayoutReader_XML cannot read resource file: [" + filename + "] or [" + sourcePath + "] \nError: " + e.Message);
				caResourcePool.deposit<TextAsset>(ref item);
				return;
			}
			parseXML(xmlDoc, parent);

			caResourcePool.deposit<TextAsset>(ref item);
		}

		/// <summary>
		/// Uses the system.io.file.readAllLines(path) to get the xml text declarations.
		/// Path must be a path with directory info and extension but no filename.<!--
		/// Please see Resources.Load():          http://unity3d.com/support/documentation/ScriptReference/Resources.Load.html. -->
		/// </summary>
		/// <param name="path">
		/// Path.
		/// </param>
		public void loadFromPath(string path, cuiWindowDataType parent = null) {

			// A relative path that is not found is tried again under Application.dataPath.
			if (!File.Exists(path) && File.Exists(Path.Combine(Application.dataPath, path))) {
				path = Path.Combine(Application.dataPath, path);
			}
			
			sourcePath = path;
			
			XmlDocument xmlDoc = new XmlDocument();
			xmlDoc.XmlResolver = null;
			// Unlike loadFromResource, this neither clears earlier results nor catches load
			// errors; exceptions go to the caller.
			xmlDoc.Load(path);
			
			parseXML(xmlDoc, parent);
		}

		public void loadValue(string xmlString, cuiWindowDataType parent = null) {
			XmlDocument doc = new XmlDocument();
			doc.XmlResolver = null;
			doc.LoadXml(xmlString);
			parseXML(doc, parent);
		}
		#endregion
		
		#region Parsing Logic
		/// <summary>
		/// Constructs an in-memory tree of windowDataTypes/Styler/Engine from an XML file, using the XmlDocument.
		/// 
		/// This method must be the only caller of .read().
		/// 
		/// </summary>
		/// <returns>
		/// The x.
		/// </returns>
		/// <param name='xmlDoc'>
		/// XML document.
		/// </param>
		protected cuiWindowDataType parseXML(XmlDocument xmlDoc, cuiWindowDataType parent = null) {
			
			XmlNodeList WDTList = xmlDoc.GetElementsByTagName("castleUiLayout");
			// The document needs exactly one castleUiLayout element. Nothing is parsed if it has
			// none or more than one.
			if (WDTList.Count != 1)
			{
				Debug.LogWarning("XML file is formatted incorrectly. Expected TopNode '<castleUiLayout>' ");
				return null;
			}
			XmlNode node = null;
			for (int i = 0; i < WDTList.Item(0).ChildNodes.Count; i++)
			{
				node = WDTList.Item(0).ChildNodes[i];
				read(node, parent);
			}
			// Always returns null; results are kept in windowDataType or in the parent's children.
			return null;
		}

		/// <summary>
		/// Calls appropriate readXX methods on node.
		/// ...yes, a method like this would go against my own principles, except that the
		/// method is only 10 lines long.
		/// </summary>
		/// <param name="node">
		/// Node.
		/// </param>
		protected void read(XmlNode node, cuiWindowDataType parent) {			
			//if the xml node is an cuiWindowDataType.
			if (node.Name == "wdt")
			{
				// Node names that are not recognised, such as comments and text, are skipped
				// without notice.
				readWDT(node, parent);
			}
			else if (node.Name == "wdtref" || node.Name == "wdt-ref")
			{
				readWDTRef(node, parent);
			}
			else if (node.Name == "wdt-styler")
			{
				readWDTStyler(node, parent);
			}
		}

		/// <summary>
		/// Reads the wdt node and all of its descendants, adding these entities (for wdt and all subsequent references)
		/// to the parsed 'windowData' list (which is stored as a member variable).
		/// </summary>
		/// <param name="node">A dot net XML node. Please refer to MS code documentation.</param>
		protected void readWDT(XmlNode node, cuiWindowDataType parent) {
			if (node.Name == "wdt")
			{
				cuiWindowDataType output = new cuiWindowDataType();
				if (parent == null)
				{
					// Nodes with no parent become roots of this reader; the rest attach to the
					// enclosing wdt.
					windowDataType.Add(output);
				}
				else
				{
					parent.children.Add(output);
				}
				
				//Check for name and type Attributes
				XmlAttribute attrib = null;
				for (int i = 0; i < node.Attributes.Count; i++)
				{
					attrib = node.Attributes[i];
					switch (attrib.Name)
					{
					case "name":
						output.Name = attrib.Value;
						break;
					case "type":
						output.Type = attrib.Value;
						break;
					}
				}
				
				//for each child node, either add attribute (for wdt-attr node) or recurse (for any other xml node).
				XmlNode childNode = null;
				for (int i = 0; i < node.ChildNodes.Count; i++)
				{
					childNode = node.ChildNodes[i];
					if (childNode.Name == "wdt-attr")
					{
                        // Throws a null reference if a wdt-attr has no key attribute.
                        output.attributes.Add(cuiFactory.makeAttr(childNode.Attributes["key"].Value, childNode.InnerText));
					}
					else
					{
						read(childNode, output);
					}
				}
			}
		}

		/// <summary>
		/// Reads the wdt reference and all of its descendants, adding these entities (for wdt and all subsequent references)
		/// to the parsed 'windowData' list (which is stored as a member variable).
		/// 
		/// </summary>
		/// <param name="node">A dot net XML node. Please refer to MS code documentation.</param>
		protected void readWDTRef(XmlNode node, cuiWindowDataType parent) {
			if (node.Name == "wdtref" || node.Name == "wdt-ref")
			{

				dtText path = dtText.makeText(string.Empty, string.Empty, false);
				string prefix = string.Empty;
				string name = string.Empty;
				
				XmlAttribute attrib = null;
				for (int i = 0; i < node.Attributes.Count; i++)
				{
					attrib = node.Attributes[i];
					switch (attrib.Name)
					{
					case "path":
						path.RawValue = attrib.Value;
						break;
					case "prefix":
						prefix = attrib.Value;
						break;
					case "name":
						name = attrib.Value;
						break;
					}
				}


				
				//Loads the XML file, if specified, into a new Reader object.
				cuiWindowReferenceType refNode = new cuiWindowReferenceType(parent, path.Value, name, prefix);
				TextAsset item;
				cuiLayoutReader_XML reader;
				if (path.Value != string.Empty)
				{
					
					item = null;
					reader = null;

					reader = new cuiLayoutReader_XML();
					item = caResourcePool.withdraw<TextAsset>(path.Value,true,true);
					if (item != null)
					{
						reader.loadValue(item.text);
					}
					else
					{
						
						Debug.Log(string.Format("LayoutReader: could not find [{0}] path in Resources. Trying Filesystem.", UnityPaths.getResourcePathFrom(path.Value)));
						
						if (!File.Exists(path.Value))
						{
							Debug.Log(string.Format("LayoutReader: could not find [{0}] in Filesystem.", path.Value));
							Debug.Log(System.IO.Directory.GetCurrentDirectory().ToString());
						}
						reader.loadFromPath(path.Value);
					}
				
					if (reader.getTopWindowDataType() == null)
					{
						
						Debug.Log(path.RawValue + " layout did not result in windowdata \n" + UnityPaths.getResourcePathFrom(path.Value));
					}
					
					// A reference that did not resolve is still attached, with a null dereferenced
					// target.
					refNode.setDerefWindowDataType(reader.getTopWindowDataType());
					if (parent != null)
					{
						parent.children.Add(refNode);
					}
					else
					{
						windowDataType.Add(refNode);
					}
					caResourcePool.deposit<TextAsset>(ref item);
				}
				//parenting control:
				cuiWindowDataType scope = refNode;
				// refNode is never null here, so nested nodes always go under the reference node,
				// even when it was not added to the tree.
				if (scope == null)
					scope = parent;
				
				//for each child node, either add attribute (for wdt-attr node) or recurse (for any other xml node).
				XmlNode childNode = null;
				for (int j = 0; j < node.ChildNodes.Count; j++)
				{
					childNode = node.ChildNodes[j];
					if (childNode.Name == "wdt-attr")
					{
						// Attributes of a wdt-ref override values on refNode, not the referenced
						// file's nodes.
						refNode.attributes.Add(cuiFactory.makeAttr(childNode.Attributes["key"].Value, childNode.InnerText));
					}
					else if (childNode.Name == "wdt-replace")
					{
						
						string windowName = childNode.Attributes["window"].Value;
						string attribName = childNode.Attributes["attr"].Value;
						
						refNode.addReplaceAttribute(new cuiAttribute_Replacement(windowName, attribName, childNode.InnerText));
					}
					else if (childNode.Name == "wdt-add")
					{
						string windowName;
						string refPath;

						dtText refPathModifier = dtText.makeText(string.Empty, string.Empty, false);

						windowName = childNode.Attributes["window"].Value;
						// Example: "panel:list" finds the nearest "panel" below refNode, then the
						// nearest "list" below that.
						string[] nameNodes = windowName.Split(':');
						refPath = childNode.Attributes["child"].Value;
						refPathModifier.RawValue = childNode.InnerText;
						
						cuiWindowDataType refParent = cuiWindowDataType.getNearestWDT(nameNodes[0], refNode);
						for (int nameIndex = 1; nameIndex < nameNodes.Length; nameIndex++) {
							refParent = cuiWindowDataType.getNearestWDT(nameNodes[nameIndex], refParent);
						}
						cuiWindowReferenceType newRefNode = new cuiWindowReferenceType(refParent, refPathModifier.Value, refPath, prefix);
						// A wdt-add with no path of its own adds nothing.
						if (refPathModifier.Value != string.Empty)
						{
							cuiLayoutReader_XML newReader = new cuiLayoutReader_XML();
							TextAsset newReaderItem = caResourcePool.withdraw<TextAsset>(refPathModifier.Value,true,true);
							if (newReaderItem != null)
							{
								newReader.loadValue(newReaderItem.text);
							}
							else
							{

								Debug.Log(string.Format("LayoutReader: could not find [{0}] path in Resources. Trying Filesystem.", refPathModifier.Value));
								newReader.loadFromPath(refPathModifier.Value);
							}
							newRefNode.setDerefWindowDataType(newReader.getTopWindowDataType());
							refParent.children.Add(newRefNode);			
							caResourcePool.deposit<TextAsset>(ref newReaderItem);
						}			
					}
					else
					{
						read(childNode, scope);
					}
				}
			}
		}
		
		/// <summary>
		/// Breadth-first search. A direct child wins, otherwise the shallowest match among
		/// descendants, with ties going to the earlier child. depth returns -1 when nothing
		/// matches.
		/// </summary>
		protected cuiWindowDataType findClosestChild(string name, cuiWindowDataType parent, ref int depth) {
			
			cuiWindowDataType foundWDT = null;
			int foundDepth = -1;
			
			cuiWindowDataType child = null;
			for (int i = 0; i < parent.children.Count; i++)
			{
				child = parent.children[i];
				if (child.Name == name)
				{
					foundWDT = child;
					foundDepth = depth;
					break;
				}
			}
			
			
			if (foundWDT == null)
			{
				child = null;
				for (int i = 0; i < parent.children.Count; i++)
				{
					child = parent.children[i];
					int childDepth = depth + 1;
					cuiWindowDataType grandChild = findClosestChild(name, child, ref childDepth);
					if (grandChild != null)
					{
						if (foundDepth == -1)
						{
							foundWDT = grandChild;
							foundDepth = childDepth;
						}
						else
						{
							if (childDepth < foundDepth)
							{
								foundWDT = grandChild;
								foundDepth = childDepth;
							}
						}
					}
				}
				
			}
			depth = foundDepth;
			return foundWDT;
		}

		/// <summary>
		/// Reads the wdt reference and all of its descendants, adding these entities (for wdt and all subsequent references)
		/// to the parsed 'windowData' list (which is stored as a member variable).
		/// 
		/// </summary>
		/// <param name="node">A dot net XML node. Please refer to MS code documentation.</param>
		/// <returns>The cast windowDataType.</returns>
		public static cuiStylerDataType readWDTStyler(XmlNode node, cuiWindowDataType parent) {
			if (node.Name == "wdt-styler") {
				cuiStylerDataType output = new cuiStylerDataType();
				// A styler with no parent is built and returned but not stored anywhere.
				if (parent == null)
				{
				}
				else
				{
					parent.stylers.Add(output);
				}
				
				//Check for name and type Attributes
				XmlAttribute attrib = null;
				for (int i = 0; i < node.Attributes.Count; i++)
				{
					attrib = node.Attributes[i];
					switch (attrib.Name)
					{
						case "type":
							output.type = attrib.Value;
							break;
						case "name":
							output.name = attrib.Value;
							break;
					}
				}
				
				//for each child node, either add attribute (for wdt-attr node) or recurse (for any other xml node).
				XmlNode childNode = null;
				for (int i = 0; i < node.ChildNodes.Count; i++)
				{
					childNode = node.ChildNodes[i];
					if (childNode.Name == "wdt-attr")
					{
						// This takes the first attribute by position, not the key attribute, so
						// attribute order in the XML matters here.
						output.attributes.Add(cuiFactory.makeAttr(childNode.Attributes[0].Value, childNode.InnerText));
					}
				}
				return output;
			}
			return null;
		}
		
		/// <summary>
		/// Works recursively and puts the prefix on the whole subtree in place, so calling it twice
		/// adds the prefix twice.
		/// </summary>
		private void applyNamePrefix(cuiWindowDataType wdt, string prefix) {
			
			wdt.Name = prefix + wdt.Name;
			
			cuiWindowDataType child = null;
			for (int i = 0; i < wdt.children.Count; i++)
			{
				child = wdt.children[i];
				applyNamePrefix(child, prefix);
			}
		}

		#endregion
	}

}
