/*
 * Reads a case progression from XML into an ordered list of named sections, each holding its
 * pages, plus a flat list of section button references. The three load methods differ only in
 * where the XML comes from; each hands the document to parseXML, which walks the single
 * Progression element's children through read, readSection and readPage recursively. Results are
 * appended to both lists, which are never cleared, so a second load adds to what the first one
 * produced.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Xml;

using CyleTia;
using CyleTia.Case;
using Page = CyleTia.Case.Page;


public class CaseProgressionReader_XML
{
	/// <summary>
	/// One entry per Section element in document order, nested sections included; names may repeat
	/// because entries sit in a list, not a dictionary.
	/// </summary>
	protected List<KeyValuePair<string, List<Page>>> progressionData
		= new List<KeyValuePair<string, List<Page>>>();

	protected List<string> sectionButtonRefs = new List<string>();
	public List<KeyValuePair<string, List<Page>>> ProgressionData { get{return progressionData;}}
	public List<string> SectionButtonRefs { get{return sectionButtonRefs;}}


	public void loadFromResource(string filename)
	{
		XmlDocument xmlDoc = new XmlDocument();
		// With no resolver the parser does not fetch external DTDs or entities; the same setting
		// is used in all three loaders.
		xmlDoc.XmlResolver = null;
		try
		{
			xmlDoc.LoadXml(((TextAsset)Resources.Load(filename)).text);
		}
		catch (Exception e)
		{
			// After a failed load the empty document still reaches parseXML, which finds no
			// Progression element and returns, so nothing is added.
			Debug.LogError("ByteSectionReader cannot read file: " + filename + " \nError: " + e.Message);
		}
		
		parseXML(xmlDoc);
	}

	public void loadFromPath(string path)
	{
		XmlDocument xmlDoc = new XmlDocument();
		xmlDoc.XmlResolver = null;
		try
		{
			xmlDoc.Load(path);
		}
		catch (Exception e)
		{
			Debug.LogError("ByteSectionReader cannot read file: " + path + " \nError: " + e.Message);
		}

		parseXML(xmlDoc);
	}
	
	public void loadValue(string xmlString)
	{
		XmlDocument xmlDoc = new XmlDocument();
		xmlDoc.XmlResolver = null;
		// Unlike the other two loaders, parse errors here are not caught and reach the caller.
		xmlDoc.LoadXml(xmlString);
		
		parseXML(xmlDoc);
	}

	protected void parseXML(XmlDocument xmlDoc)
	{
		XmlNodeList rootNodes = xmlDoc.GetElementsByTagName("Progression");
		// Zero Progression elements, or more than one anywhere in the document, make the whole
		// read do nothing.
		if(rootNodes.Count != 1)
		{
			return;
		}

		for(int i = 0;i<rootNodes.Item(0).ChildNodes.Count;i++)
		{
			read(rootNodes.Item(0).ChildNodes[i]);
		}



	}


	protected void read(XmlNode node)
	{
		if(node.Name == "Section")
		{
			readSection(node);
		}

		if(node.Name == "Page")
		{
			readPage(node, node.ParentNode);
		}
	}
	protected void readSection(XmlNode node)
	{
		if(node.Name == "Section")
		{
			string name = string.Empty;
			XmlAttributeCollection atts = node.Attributes;
			foreach(XmlAttribute att in atts)
			{
				switch (att.Name)
				{
				case "name":
					name = att.Value;
					break;
				}
			}

			KeyValuePair<string,List<Page>> kvp
				= new KeyValuePair<string, List<Page>>(name, new List<Page>());
			
			progressionData.Add(kvp);

			XmlNodeList children = node.ChildNodes;
			foreach(XmlNode child in children)
			{
				if(child.Name == "section-attr")
				{
					// A section-attr child without a key attribute makes the indexer return null,
					// and reading Value then throws.
					switch (child.Attributes["key"].Value)
					{
					case "buttonRef":
						// Reusing name does not rename the section, because its entry was already
						// added under the name attribute.
						name = child.InnerText;
						sectionButtonRefs.Add(name);
						break;
					}
				}
				// Every child is also dispatched, so nested Section elements become their own
				// entries and Page children are filed under this section.
				read(child);
			}
		}
	}
	protected void readPage(XmlNode node, XmlNode parent)
	{
		if(node.Name == "Page")
		{
			XmlAttribute parentNameAtt = parent.Attributes["name"];
			// A Section without a name attribute maps to the empty string, matching the default
			// readSection used as its key; any other parent without one gives null, which matches
			// no entry, so such pages are dropped.
			string parentName = parentNameAtt != null ? parentNameAtt.Value
				: (parent.Name == "Section" ? string.Empty : null);
			foreach(var kvp in progressionData)
			{
				// Each section with this name gets its own new page built from the same node, and
				// the node's other children are read again for each match.
				if(kvp.Key == parentName)
				{
					Page pageData = null;
					XmlNodeList children = node.ChildNodes;
					foreach(XmlNode child in children)
					{
						if(child.Name == "page-attr")
						{
							switch (child.Attributes["key"].Value)
							{
							case "uid":
								// uid and name are only kept once a class entry has created
								// pageData, so the class page-attr has to come first in the XML.
								if(pageData != null)
								{
									pageData.UID = child.InnerText;
								}
								break;
							case "class":

								// The type is looked up in the executing assembly first; if found,
								// it is created through its parameterless constructor, and a type
								// that is not a Page leaves pageData null. An unknown name falls
								// back to a plain Page that keeps the text as ReferenceID.
								System.Type hardType = System.Reflection.Assembly
									.GetExecutingAssembly().GetType(child.InnerText,false);

								if(hardType != null)
								{
									pageData =
										Activator.CreateInstance( Type.GetType(child.InnerText) ) as Page;
								}
								else
								{
									pageData = new Page();
									pageData.ReferenceID = child.InnerText;
								}
								break;
							case "name":
								if(pageData != null)
								{
									pageData.Name = child.InnerText;
								}
								break;
							}
						}
						else
						{
							read(child);
						}
					}
					// Without a class page-attr, pageData is still null here, and null is what
					// gets added.
					kvp.Value.Add(pageData);
				}
			}
		}
	}

}
