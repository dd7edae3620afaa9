/*
 * Loads an XML document from a Unity resource, a filesystem path or a raw string, then read()
 * walks every castle_dynamictext element and turns its text, font and fontalias children into
 * records kept in three lists. A load method must succeed before read(), which fails while no
 * document exists. refresh() clears the lists and repeats the last resource or path load, after
 * which read() must run again to refill them. read() itself never clears, so calling it twice on
 * one document adds every entry twice.
 */
using UnityEngine;
using System.IO;
using System;
using System.Collections.Generic;
using System.Xml;

using Castle.Utilities;

namespace Castle
{
	public class dtReader_CSharpXML : dtReaderInterface
	{
		/// <summary>
		/// Records which loader built the current document so refresh() can repeat it; VALUE keeps
		/// no source, so it cannot be reloaded.
		/// </summary>
		protected enum LoadType
		{
			RESOURCE,
			PATH,
			VALUE,
		};
		
		/// <summary>
		/// For a resource load while playing this stays the resource name; in the editor it becomes
		/// the full file path; for a path load it is the resolved path.
		/// </summary>
		protected string							filePath = string.Empty;
		protected List<dtFontData>					fontDataList = new List<dtFontData>();
		protected List<dtFontAliasData>				fontAliasDataList = new List<dtFontAliasData>();
		protected List<dtTextData>					textDataList = new List<dtTextData>();
		private XmlDocument 						xmlDoc;
		protected LoadType							loadType;


		public dtReader_CSharpXML()
		{
		}
		
		public string Path {
			get { return filePath; }
		}
		
		public bool load(string filename)
		{
			return loadFromResource(filename);
		}
		
		public bool loadFromResource(string filename)
		{
			// null or empty filename?
			if(string.IsNullOrEmpty(filename)){
				Debug.LogError("dtReader_CSharpXML.LoadFromResource: No filename.");
				return false;
			}
			
			// set LoadType, and file path as filename
			this.loadType = LoadType.RESOURCE;
			this.filePath = filename;
				
			// while playing, filename is a Resource path and is loaded from there. Otherwise
			// the full file path is built and read from the filesystem.
			string xmlFile = string.Empty;	
			TextAsset textAsset = null;
			// Outside play mode the resource name is turned into a full path and read directly
			// from disk instead of through the resource pool.
			if(!Application.isPlaying) {
				this.filePath = UnityPaths.makeFullPathFromResource(this.filePath);
				
				StreamReader streamReader = new StreamReader(this.filePath);
				xmlFile = streamReader.ReadToEnd();
				streamReader.Close();

			} else {

				textAsset = caResourcePool.withdraw<TextAsset>(filename, true, true);
				if(textAsset != null) {
					xmlFile = textAsset.text;
				} else {
					Debug.LogError("dtReader_CSharpXML.LoadFromResource Error in File: "+filename);
					return false;
				}
			}
			// In the editor branch textAsset is still null at this point.
			caResourcePool.deposit<TextAsset>(ref textAsset);
			
			try {
				// On a parse failure xmlDoc stays as this new empty document, so a later read()
				// finds no elements and returns true with empty lists.
				this.xmlDoc = new XmlDocument();
				// A null resolver stops the document from fetching external DTDs or entities.
				this.xmlDoc.XmlResolver = null;
				this.xmlDoc.LoadXml(xmlFile);
			} catch(Exception e){
				Debug.LogError("dtReader_CSharpXML.LoadFromResource Error in File:"+filename+"\n Error:"+e.Message);
				return false;
			}
			
			return true;
		}
		
		public bool loadFromPath(string path)
		{
			try {
				// make sure it's a full path, if it isn't, assume it's loading from
				// the local assets folder. Still, check for the file beforehand.
				if(!File.Exists(path) && File.Exists(System.IO.Path.Combine(Application.dataPath, path))){
					path = System.IO.Path.Combine(Application.dataPath, path);
				} else if(File.Exists(Application.dataPath + path)){
					path = Application.dataPath + path;
				}
				
				// Type and path are stored before loading, so refresh() retries this path even if
				// this load fails.
				this.loadType = LoadType.PATH;
				this.filePath = path;
				
				this.xmlDoc = new XmlDocument();
				this.xmlDoc.XmlResolver = null;
				this.xmlDoc.Load(path);
			} catch(Exception e){
				Debug.Log("Warning: Failed loadFromPath() ["+path+"] - "+e.Message);
				return false;
			}
			return true;
		}
		
		public bool loadValue(string xmlString)
		{
			// Unlike the other loaders, exceptions from LoadXml reach the caller here, and
			// filePath keeps its previous value.
			this.loadType = LoadType.VALUE;
			this.xmlDoc = new XmlDocument();
			this.xmlDoc.XmlResolver = null;
			this.xmlDoc.LoadXml(xmlString);
			return true;
		}
		
		public bool refresh()
		{
			// clear texts, fonts, font aliases
			textDataList.Clear();
			fontDataList.Clear();
			fontAliasDataList.Clear();
			
			// reload
			if(loadType == LoadType.PATH){
				return loadFromPath(this.filePath);
			}
			else if(loadType == LoadType.RESOURCE){
				return loadFromResource(this.filePath);
			}
			
			// A VALUE document returns false here with its lists already emptied.
			return false;
		}
		
		public bool read()
		{
			if(xmlDoc == null){
				Debug.LogError("dtReader_CSharpXML cannot read file. xmlDoc is null.");
				return false;
			}
			
			try {
				// Matches castle_dynamictext elements at any depth, not just the root.
				XmlNodeList castleNodes = this.xmlDoc.GetElementsByTagName("castle_dynamictext");
				XmlNode parentNode = null;
				XmlNode childNode = null;
				
				if(castleNodes == null){
					return false;
				}
				
				// read castle_dynamictext nodes
				for(int x=0; x<castleNodes.Count; x++){
					
					parentNode = castleNodes[x];
					
					// read child nodes
					for(int y=0; y<parentNode.ChildNodes.Count; y++){
						
						childNode = parentNode.ChildNodes[y];
							
						// Names are compared case-sensitively; other child elements are ignored.
						if(childNode.Name == "text"){
							parseText(childNode);
						}
						else if(childNode.Name == "font"){
							parseFont(childNode);
						}
						else if(childNode.Name == "fontalias"){
							parseFontAlias(childNode);
						}
					}// for - childNodes
				} // for - castleNodes
				
				return true;
			} catch(Exception e){
				Debug.LogError("dtReader_CSharpXML cannot read file: "+this.filePath+" - "+e.Message);
			}
			
			return false;
		}
		
		private void parseText(XmlNode node)
		{			
			dtTextData data = new dtTextData();
			XmlNode childNode=null;
			
			// build text data
			for(int i=0; i<node.ChildNodes.Count; i++)
			{
				childNode = node.ChildNodes[i];
				
				switch(childNode.Name){
				case "uid":
					data._uid = childNode.InnerText;
					break;
				case "value":
					// InnerXml keeps markup, so <value>a<b>x</b></value> stores "a<b>x</b>".
					data._value = childNode.InnerXml;
					break;
				}
			}
			
			// Entries with a missing or empty uid are dropped; a repeated uid element overwrites
			// the earlier one.
			if(!string.IsNullOrEmpty(data._uid)){
				textDataList.Add(data);
			}
		}
		
		/// <summary>
		/// Maps font child names to switch cases; built once on first use and shared by every
		/// instance.
		/// </summary>
		private static Dictionary<string, int> dm;
		private void parseFont(XmlNode node)
		{	
			if(dm == null) {
				dm = new Dictionary<string, int>(7);
				dm.Add("uid", 0);
				dm.Add("file", 1);
				dm.Add("size", 2);
				dm.Add("color", 3);
				dm.Add("style", 4);
				dm.Add("h-align", 5);
				dm.Add("v-align", 6);
			}
			
			
			dtFontData data = new dtFontData();
			XmlNode childNode=null;
			
			for(int i=0; i<node.ChildNodes.Count; i++)
			{
				childNode = node.ChildNodes[i];
				
				int val = 0;
				if(dm.TryGetValue(childNode.Name, out val)) {
					switch(val) {
					case 0: data._uid = childNode.InnerText; break;
					case 1: data._file = childNode.InnerText; break;
					case 2: data._size = int.Parse(childNode.InnerText); break;
					// Colour, style and alignment are lowercased, so "Red" becomes "red"; uid and
					// file keep their case.
					case 3: data._color = childNode.InnerText.ToLower(); break;
					case 4: data._style = childNode.InnerText.ToLower(); break;
					case 5: data._hAlign = childNode.InnerText.ToLower(); break;
					case 6: data._vAlign = childNode.InnerText.ToLower(); break;
					}
				}
			}
			
			if(!string.IsNullOrEmpty(data._uid)){
				fontDataList.Add(data);
			}
		}
		
		private void parseFontAlias(XmlNode node)
		{
			dtFontAliasData data = new dtFontAliasData();
			XmlNode childNode=null;
			
			for(int i=0; i<node.ChildNodes.Count; i++)
			{
				childNode = node.ChildNodes[i];
				
				switch(childNode.Name){
				case "uid":
					data._uid = childNode.InnerText;
					break;
				case "alias":
					data._aliasedFont = childNode.InnerText;
					break;
				}
			}
			
			if(!string.IsNullOrEmpty(data._uid)){
				fontAliasDataList.Add(data);
			}
		}
		
		/// <summary>
		/// Each getter returns the live list, not a copy, so refresh() empties lists callers
		/// already hold.
		/// </summary>
		public List<dtFontData> getFonts()
		{
			return this.fontDataList;
		}

		public List<dtFontAliasData> getFontAliases()
		{
			return this.fontAliasDataList;
		}

		public List<dtTextData> getTexts()
		{
			return this.textDataList;
		}
		
	}// class
}// namespace
