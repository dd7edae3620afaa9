using UnityEngine;

using System.IO;
using System.Collections.Generic;
using System.Xml;

using Castle.Utilities;

namespace Castle {
	
	/// <summary>
	/// Gathers texts, fonts and aliases and writes them as one castle_dynamictext document in the
	/// form the reader parses.
	/// </summary>
	public class dtWriter_CSharpXML : dtWriterInterface
	{
		
		List<dtTextData> 			texts = new List<dtTextData>();
		List<dtFontData> 			fonts = new List<dtFontData>();
		List<dtFontAliasData>		fontAlia = new List<dtFontAliasData>();
		/** 
		 * Creates new writer blank
		 */
		public dtWriter_CSharpXML () 
		{
		}
		
		/**
		 *	@brief Convert DynamicText object list to dtTextData list for writing.
		 *	@param add DynamicText object list
		 */
		public void addText(List<dtTextInterface> addText)
		{
			foreach(var text in addText)
			{
				texts.Add(text.getTextData());
			}
		}
		/**
		 *	@brief Convert DynamicFont object list to dtFontData list for writing.
		 *	@param add DynamicFont object list
		 */
		public void addFont(List<dtFont> addFonts)
		{
			foreach(var font in addFonts)
			{
				fonts.Add(font.getFontData());
			}
		}
		/**
		 *	@brief Convert DynamicFontAlias object list to dtFontAliasData list for writing.
		 *	@param add DynamicFontAlias object list
		 */
		public void addFontAlias(List<dtFontAlias> addFontAlia)
		{
			foreach(var font in addFontAlia)
			{
				fontAlia.Add(font.getFontAliasData());
			}
		}
	
		/**
		 *	@brief Convert dtTextData list to internal text list for writing.
		 *	@param add dtTextData object list
		 */
		public void addText(List<dtTextData> addText)
		{
			foreach(var text in addText)
			{
				texts.Add(text);
			}
		}
		
		/**
		 *	@brief Convert dtTextData list to internal font list for writing.
		 *	@param add dtFontData object list
		 */
		public void addFont(List<dtFontData> addFonts)
		{
			foreach(var font in addFonts)
			{
				fonts.Add(font);
			}
		}
		
		/**
		 *	@brief Convert dtTextData list to internal font_alias list for writing.
		 *	@param add dtFontAliasData object list
		 */
		public void addFontAlias(List<dtFontAliasData> addFontAlia)
		{
			foreach(var alias in addFontAlia)
			{
				fontAlia.Add(alias);
			}
		}
		
		/**
		 *	@brief Add single dtText object and convert for writing
		 *	@param add dtText object
		 */
		public void addText(dtTextData addText)
		{
			texts.Add(addText);
		}
		
		/**
		 *	@brief Add single dtFont object and convert for writing
		 *	@param add dtFont object
		 */
		public void addFont(dtFontData addFonts)
		{
			fonts.Add(addFonts);
		}
		
		/**
		 *	@brief Add single dtFontAlias object and convert for writing
		 *	@param add dtFontAlias object
		 */
		public void addFontAlias(dtFontAliasData addFontAlia)
		{
			fontAlia.Add(addFontAlia);
		}
		
		/**
		 *	@brief Write information to path specified.  Directory must exist beforehand.
		 *	@param path path to write to
		 */
		public void saveToPath(string path)
		{
			// A null path is not caught here. It throws outside the try block.
			if(path == string.Empty)
				return;
			
			// Resource paths are turned into full disk paths because Resources cannot be written
			// to at runtime.
			if(UnityPaths.isResourcePath(path)){
				path = UnityPaths.makeFullPathFromResource(path);
			}
			
			try {
				XmlDocument xmlDoc = generateXmlDoc();
				xmlDoc.Save(path);
			} catch(System.Exception e) {
				Debug.LogError("dtWriter - Exception in writing: "+path);
				Debug.LogException(e);
			}
		}
		
		
		private XmlDocument generateXmlDoc()
		{
			XmlDocument xmlDoc = new XmlDocument();
			
			// The declaration comes first and the single root element after it. An XmlDocument
			// allows only one root element.
			XmlNode root = xmlDoc.CreateNode(XmlNodeType.XmlDeclaration, string.Empty, null);
			XmlNode node = xmlDoc.CreateNode(XmlNodeType.Element, "castle_dynamictext", null);
			
			xmlDoc.AppendChild(root);
			xmlDoc.AppendChild(node);
			
			foreach	(var text in texts)
			{
				makeNode(text, node, xmlDoc);
			}
			
			foreach (var font in fonts) 
			{
				makeNode(font, node, xmlDoc);
			}
			
			foreach(var alias in fontAlia) 
			{
				makeNode(alias, node, xmlDoc);
			}
					
			return xmlDoc;
		}
		
		private static XmlNode makeNode(dtTextData data, XmlNode parent, XmlDocument xmlDoc)
		{
			XmlNode text 		= xmlDoc.CreateNode(XmlNodeType.Element, "text", null);
			XmlNode uid 		= xmlDoc.CreateNode(XmlNodeType.Element, "uid", null);
			XmlNode value 		= xmlDoc.CreateNode(XmlNodeType.Element, "value", null);
			
			uid.InnerText 		= data._uid;
			// InnerXml parses the value as markup; text that is not well-formed XML is written
			// as plain text instead.
			try {
				value.InnerXml 		= data._value == null ? string.Empty : data._value;
			} catch(XmlException) {
				value.InnerText 	= data._value;
			}
			
			text.AppendChild(uid);
			text.AppendChild(value);
			
			
			parent.AppendChild(text);
			return text;
		}
		
		private static XmlNode makeNode(dtFontData data, XmlNode parent, XmlDocument xmlDoc)
		{
			XmlNode font 		= xmlDoc.CreateNode(XmlNodeType.Element, "font", null);
			XmlNode uid 		= xmlDoc.CreateNode(XmlNodeType.Element, "uid", null);
			XmlNode file 		= xmlDoc.CreateNode(XmlNodeType.Element, "file", null);
			XmlNode size 		= xmlDoc.CreateNode(XmlNodeType.Element, "size", null);
			XmlNode color 		= xmlDoc.CreateNode(XmlNodeType.Element, "color", null);
			XmlNode style 		= xmlDoc.CreateNode(XmlNodeType.Element, "style", null);
			XmlNode hAlign		= xmlDoc.CreateNode(XmlNodeType.Element, "h-align", null);
			XmlNode vAlign 		= xmlDoc.CreateNode(XmlNodeType.Element, "v-align", null);
			
			uid.InnerText 		= data._uid;
			file.InnerText 		= data._file;
			// The size is written as an integer so that the reader's int.Parse can read it back.
			size.InnerText 		= data._size.ToString();
			color.InnerText		= data._color;
			style.InnerText 	= data._style;
			hAlign.InnerText 	= data._hAlign;
			vAlign.InnerText 	= data._vAlign;
			
			font.AppendChild(uid);
			font.AppendChild(file);
			font.AppendChild(size);
			font.AppendChild(color);
			font.AppendChild(style);
			font.AppendChild(hAlign);
			font.AppendChild(vAlign);
			
			
			parent.AppendChild(font);
			return font;
		}
		
		private static XmlNode makeNode(dtFontAliasData data, XmlNode parent, XmlDocument xmlDoc)
		{
			XmlNode fontAlias 		= xmlDoc.CreateNode(XmlNodeType.Element, "fontalias", null);
			XmlNode uid 			= xmlDoc.CreateNode(XmlNodeType.Element, "uid", null);
			XmlNode alias 			= xmlDoc.CreateNode(XmlNodeType.Element, "alias", null);
			
			uid.InnerText 			= data._uid;
			alias.InnerText 		= data._aliasedFont;
			
			fontAlias.AppendChild(uid);
			fontAlias.AppendChild(alias);
			
			parent.AppendChild(fontAlias);
			return fontAlias;
		}
	}
}
