/*
 * A single page that reaches its chapter through the base Container and its book through that
 * chapter. Its index within the chapter and its number across the book are found by list searches
 * on every read. Both return -1 when the page is detached.
 */
using System;
using System.Xml.Serialization;
using System.ComponentModel;

namespace CyleTia.Book
{
	public class Page : UnitModel
	{
		public string PageColor = string.Empty;
		public string PageNumberColor = string.Empty;
		
		public Page()
		{}
			
		[XmlIgnore()]
		public Chapter Chapter
		{
			get{return (Chapter)Container;}
		}
		[XmlIgnore()]
		public int PageIndex
		{
			get
			{
				if(Chapter != null)
				{
					return Chapter.Pages.IndexOf(this);
				}
				
				return -1;
			}
		}
		[XmlIgnore()]
		public int PageNumber
		{
			// Searches the book's flattened page list, so the number is zero-based: the book's
			// first page is 0.
			get
			{
				if(Chapter != null && Chapter.Book == null)
				{
					UnityEngine.Debug.Log("found book");
				}
				if(Book != null)
				{
					return Book.Pages.IndexOf(this);
				}
				return -1;
			}
		}

		public Book Book{get{
			if(Chapter != null && Chapter.Book == null)
			{
				UnityEngine.Debug.Log("get book");
			}
				return Chapter != null ? Chapter.Book : null;}}

		[XmlIgnore()]
		public override Type ContainerType
		{
			get{return typeof(Chapter);}
		}
		
		[XmlIgnore()]
		public override int  ContainerXMLParent
		{
			get{return 2;}
		}
	}
}
