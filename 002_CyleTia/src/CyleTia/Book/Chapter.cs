/*
 * Models a chapter as a container of pages whose owning Book is the base Module. Assigning Pages
 * clears the base registration and re-adds each page. Units exposes the same pages as a read-only
 * list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
namespace CyleTia.Book
{
	public class Chapter : ContainerModel
	{
		protected List<Page> pages;

		public Chapter()
		{}
		
		[XmlIgnore()]
		public Book Book
		{
			get{return (Book)Module;}
			set{Module = (Book)value;}
		}
		
		public List<Page> Pages
		{
			get{return pages;}
			set
			{
				pages = value;
				clear();
				foreach(Page page in pages)
				{
					add(page);
				}
			}
		}
		
		[XmlIgnore()]
		public int ChapterIndex
		{
			// Returns -1 when detached, otherwise this chapter's position in the book's list,
			// found by reference.
			get
			{
				if(Book != null)
				{
					return Book.Chapters.IndexOf(this);
				}
				return -1;
			}
		}
		
		[XmlElement()]
		public Page Page{get; set;}
		
		[XmlIgnore()]
		public override IList<iUnitModel> Units
		{
			get{return pages.Cast<iUnitModel>().ToList().AsReadOnly();}
		}

		public bool tryGetPage(int pageNum, out Page page)
		{
			try
			{
				page = Pages[pageNum];
				return true;
			}
			catch(Exception e)
			{
				page = null;
				return false;
			}
		}
	}
}
