/*
 * Builds a tree of ComponentDataType nodes from an XML layout whose single castleUiLayout element
 * holds the entries. A layout enters through loadFromResource, loadFromPath or loadValue, each of
 * which hands an XmlDocument to parseXML, which passes each child of the root to read. read sends
 * element nodes to readWDT or readWDTRef, and both recurse back into read for nested elements.
 * Nodes without a parent collect in windowDataType, nested ones in their parent's children.
 * Reference tags load another layout with a fresh reader and attach its first top-level node
 * through a cuiWindowReferenceType.
 */
namespace CyleTia.Sim {
	using System;
	using System.Xml;
	using System.Collections.Generic;
	using UnityEngine;

	public class ComponentReader_XML {
		protected bool isResourcePath = false;
		/// <summary>
		/// Top-level nodes of every layout read by this instance; only loadFromResource clears it,
		/// so the other loaders append to earlier results.
		/// </summary>
		protected List<ComponentDataType> windowDataType = new List<ComponentDataType>();
		protected string sourcePath = string.Empty;

		public ComponentReader_XML() {
			// nothing to do, really
		}
		// Quick Sanity check. 
		// if the filereader has been used then it shouldn't be null
		// if it has been null is either means lw.load has not been used or there was a file read error
		public GameObject getTopWindow() {
			GameObject result = null;
			if( windowDataType != null && windowDataType.Count > 0 ) {
			} // current condition should not return non-null
			return result;
		}
		// Another sanity check
		public ComponentDataType getTopWindowDataType() {
			// The first entry stands for the layout's top node; readWDTRef uses this to pick the
			// one node it attaches from a referenced layout.
			if( windowDataType != null && windowDataType.Count > 0 ) {
				return windowDataType[0];
			}
			return null;
		}
		// This will get every potential window object in the layout
		// Generally, there is only one top level window
		public List<GameObject> getWindows() {
			List<GameObject> results = new List<GameObject>();
			for( int i = 0; i < windowDataType.Count; i++ ) {
				GameObject tempWindow = null;

				results.Add( tempWindow );
			}
			return results;
		}
		public List<ComponentDataType> getWindowsDataType() {
			return windowDataType;
		}

		public void loadFromResource(string filename, ComponentDataType parent = null) {
			// make sure we are reading a clean list
			windowDataType.Clear();

			XmlDocument xmlDoc = new XmlDocument();
			// A null resolver keeps the parser from fetching external DTDs or entities named in
			// the XML.
			xmlDoc.XmlResolver = null;

			TextAsset xmlFile = null;
			try {
				isResourcePath = true;
				sourcePath = filename;
				// The asset is taken from the shared pool and handed back by deposit on every exit
				// path below, including the null and exception paths.
				xmlFile = Castle.caResourcePool.withdraw<TextAsset>( filename );
				if( xmlFile == null ) {
					Castle.caResourcePool.deposit<TextAsset>( ref xmlFile );
					return;
				}
				xmlDoc.LoadXml( xmlFile.text );
			}
			catch( Exception e ) {
				Debug.Log( "ComponentReader_XML cannot read resource file: [" + filename + "] or [" + sourcePath + "] \nError: " + e.Message );
				Castle.caResourcePool.deposit<TextAsset>( ref xmlFile );
				return;
			}
			parseXML( xmlDoc, parent );

			Castle.caResourcePool.deposit<TextAsset>( ref xmlFile );
		}
		public void loadFromPath(string path, ComponentDataType parent = null) {
			// A relative path that is missing from the working directory but present under
			// Application.dataPath is rewritten, so "Layouts/main.xml" becomes
			// dataPath/Layouts/main.xml; otherwise the path is used as given.
			if( !System.IO.File.Exists( path ) && System.IO.File.Exists( System.IO.Path.Combine( Application.dataPath, path ) ) ) {
				path = System.IO.Path.Combine( Application.dataPath, path );
			}
			sourcePath = path;
			XmlDocument xmlDoc = new XmlDocument();
			xmlDoc.XmlResolver = null;
			// XmlDocument.Load throws if the file does not exist; nothing here catches it.
			xmlDoc.Load( path );
			parseXML( xmlDoc, parent );
		}
		public void loadValue(string xmlString, ComponentDataType parent = null) {
			XmlDocument xmlDoc = new XmlDocument();
			xmlDoc.XmlResolver = null;
			xmlDoc.LoadXml( xmlString );
			parseXML( xmlDoc, parent );
		}


		// Base parse of the read XML
		protected ComponentDataType parseXML(XmlDocument xmlDoc, ComponentDataType parent = null) {
			// GetElementsByTagName searches all descendants, so a nested castleUiLayout also
			// counts toward the exactly-one rule.
			XmlNodeList xmlNL = xmlDoc.GetElementsByTagName( "castleUiLayout" );
			if( xmlNL.Count != 1 ) {
				// OH NOs!!! why not 1? (0)
				Debug.Log( "OH NO....\nYour XML file is formatted incorrectly" );
				return null;
			}

			// Only direct children of the root are read; text and comment nodes fall through read
			// because their names match no tag.
			foreach( XmlNode node in xmlNL.Item( 0 ).ChildNodes ) {
				read( node, parent );
			}
			return null;
		}
		protected void read(XmlNode node, ComponentDataType parent) {
			if( node.Name == "GameObject" || node.Name == "Component" || node.Name == "CustomClass" ||
				node.Name == "Transform" || node.Name == "Collection" ) {
				readWDT( node, parent );
			}
			if( node.Name == "wdtref" || node.Name == "wdt-ref" ) {
				readWDTRef( node, parent );
			}
		}

		protected void readWDT(XmlNode node, ComponentDataType parent) {
			if( node.Name == "GameObject" || node.Name == "Component" || node.Name == "CustomClass" ||
				node.Name == "Transform" || node.Name == "Collection" ) {
				ComponentDataType newWDT;
				// Without a type attribute the node defaults to the GameObject type name; the name
				// attribute is required either way, and a missing one throws a
				// NullReferenceException.
				if( node.Attributes[ "type" ] != null ) {
					newWDT = new ComponentDataType( parent, node.Attributes[ "type" ].Value, node.Attributes[ "name" ].Value );
				}
				else {
					newWDT = new ComponentDataType( parent, typeof( GameObject ).ToString(), node.Attributes[ "name" ].Value );
				}

				// Parentless nodes become roots of this reader; nested ones attach under the node
				// that called read.
				if( parent == null ) {
					windowDataType.Add( newWDT );
				}
				else {
					parent.children.Add( newWDT );
				}

				// window-specific attributes
				XmlAttributeCollection attributes = node.Attributes;
				foreach( XmlAttribute attr in attributes ) {
					switch( attr.Name ) {
					case "name":
						newWDT.Name = attr.Value;
						break;

					case "type":
						newWDT.Type = attr.Value;
						break;
					}
				}

				// windows can have properties and values determined by the layout
				XmlNodeList childNodes = node.ChildNodes;
				// Property and Field children become attribute pairs from their name and type
				// attributes with the inner text as value; any other child is parsed as a nested
				// node with this one as parent.
				foreach( XmlNode childNode in childNodes ) {

					if( childNode.Name == "Property" || childNode.Name == "Field" ) {
						newWDT.attributes.Add( new cuiAttributePair( childNode.Attributes[ "name" ].Value, childNode.Attributes[ "type" ].Value, childNode.InnerText ) );
					}
					else {
						read( childNode, newWDT );
					}
				}
			}
		}
		protected void readWDTRef(XmlNode node, ComponentDataType parent) {
			// This Tag is just another WDT, but with a REF
			// I don't think this is allowed to be a parent tag, 
			// only child node
			if( node.Name == "wdtref" || node.Name == "wdt-ref" ) {
				string path = string.Empty;
				string prefix = string.Empty;
				string nameOfWDT = string.Empty;

				// window-specific attributes
				XmlAttributeCollection attributes = node.Attributes;
				foreach( XmlAttribute attr in attributes ) {
					switch( attr.Name ) {
					case "path":
						path = attr.Value;
						break;

					case "prefix":
						prefix = attr.Value;
						break;

					case "name":
						nameOfWDT = attr.Value;
						break;

					}
				}
				// does this one override children??? 
				cuiWindowReferenceType wdtRefNew = new cuiWindowReferenceType( parent, path, nameOfWDT, prefix );
				// Only a non-empty path loads and attaches the reference; otherwise the node is
				// not added anywhere, though its children are still read under it.
				if( path != string.Empty ) {
					TextAsset xmlFile = null;
					ComponentReader_XML reader = null;
					// A fresh reader keeps the referenced layout's roots out of this reader's
					// list, and only its first root is attached.
					reader = new ComponentReader_XML();
					// The resource pool is tried first, then the filesystem through loadFromPath,
					// which can throw if the file is absent.
					xmlFile = Castle.caResourcePool.withdraw<TextAsset>( path );
					if( xmlFile != null ) {
						reader.loadValue( xmlFile.text, null );
					}
					else {
						Debug.Log( string.Format( "LayoutReader: could not find [{0}] path in Resources. Trying Filesystem.", Castle.Utilities.UnityPaths.getResourcePathFrom( path ) ) );
						if( !System.IO.File.Exists( path ) ) {
							Debug.Log( string.Format( "LayoutReader: could not find [{0}] in Filesystem.", path ) );
							Debug.Log( System.IO.Directory.GetCurrentDirectory().ToString() );
						}
						reader.loadFromPath( path, null );
					}
					if( reader.getTopWindowDataType() == null ) {
						Debug.Log( path + " layout did not result in windowdata \n" + Castle.Utilities.UnityPaths.getResourcePathFrom( path ) );
					}
					wdtRefNew.setDerefWindowDataType( reader.getTopWindowDataType() );
					if( parent != null ) {
						parent.children.Add( wdtRefNew );
					}
					else {
						windowDataType.Add( wdtRefNew );
					}
					Castle.caResourcePool.deposit<TextAsset>( ref xmlFile );
				}

				ComponentDataType derefedParent = wdtRefNew;
				if( derefedParent == null ) {
					derefedParent = parent;
				}

				// window-specific attributes
				XmlNodeList childNodes = node.ChildNodes;
				foreach( XmlNode childNode in childNodes ) {
					if( childNode.Name == "wdt-attr" ) {
					}
					else if( childNode.Name == "wdt-add" ) {
						// A window path such as "panel:footer" splits into ["panel", "footer"],
						// and each token is looked up from the node found for the one before,
						// starting at the reference node.
						string walk = childNode.Attributes[ "window" ].Value; // tokenize on Colon
						string newName, newPath = string.Empty;
						string[] tokens = walk.Split( ":"[ 0 ] );
						// The child attribute names the added node and the inner text gives the
						// layout path to load into it.
						newName = childNode.Attributes[ "child" ].Value;
						newPath = childNode.InnerText;
						// walk the wdtRefNew and find new attach point
						ComponentDataType parentWalk = ComponentDataType.getNearestWDT( tokens[ 0 ], wdtRefNew );
						for( int i = 1; i < tokens.Length; i++ ) {
							parentWalk = ComponentDataType.getNearestWDT( tokens[ i ], parentWalk );
						}

						cuiWindowReferenceType wdtAddition = new cuiWindowReferenceType( parentWalk, newPath, newName, path );
						if( path != string.Empty ) {
							ComponentReader_XML reader = new ComponentReader_XML();
							TextAsset xmlFile = Castle.caResourcePool.withdraw<TextAsset>( newPath );
							if( xmlFile != null ) {
								reader.loadValue( xmlFile.text, null );
							}
							else {
								Debug.Log( string.Format( "LayoutReader: could not find [{0}] path in Resources. Trying Filesystem.", newPath ) );
								reader.loadFromPath( newPath, null );
							}
							wdtAddition.setDerefWindowDataType( reader.getTopWindowDataType() );
							parentWalk.children.Add( wdtAddition );
							Castle.caResourcePool.deposit<TextAsset>( ref xmlFile );
						}
					}
					else {
						// Other children are read as ordinary nodes parented to the reference
						// node.
						read( childNode, derefedParent );
					}
				}
			}
		}

		// Search the current node
		// and all the children down the line
		// for a named child node that's the closest
		protected ComponentDataType findClosestChild(string name, ComponentDataType parent, ref int depth)

		{
			// Direct children are checked first; only if none matches does the search descend into
			// each child's subtree.
			ComponentDataType result = null;
			int resultDepth = -1;
			foreach( ComponentDataType child in parent.children )
			{
				if( child.Name == name ) {
					result = child;
					resultDepth = depth;
					break;
				}
			}
			if( result == null ) {
				foreach( ComponentDataType child in parent.children ) {
					// increment depth before the move
					int depthBranch = depth + 1;
					ComponentDataType branchResult = findClosestChild( name, child, ref depthBranch );
					if( branchResult != null ) {
						if( resultDepth == -1 ) // first entry
						{
							result = branchResult;
							resultDepth = depthBranch;
						}
						else if( depthBranch < resultDepth ) // new best
						{
							result = branchResult;
							resultDepth = depthBranch;
						}
						else {// old best
						}
					}
				}
			}
			// On return depth holds the match's depth, or -1 when no node in the subtree has the
			// name.
			depth = resultDepth;
			return result;
		}
		void applyNamePrefix(ComponentDataType wdt, string prefix) {
			// Prepends the prefix to this node and every descendant, so "button" under prefix
			// "hud_" becomes "hud_button".
			wdt.Name = prefix + wdt.Name;
			foreach( ComponentDataType w in wdt.children )
				applyNamePrefix( w, prefix );
		}
	}




}
