/*
 * Models a book as an ordered list of chapters, each holding pages, on top of the base module,
 * container and unit model. Assigning Chapters re-registers every chapter through the base clear
 * and add calls. Page lookups work by chapter and page index, by flat page number across the book,
 * or by UID. Each lookup returns false with a null page instead of throwing when nothing matches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
namespace CyleTia.Book
{
	public class Book : ModuleModel
	{
		private List<Chapter> chapters = new List<Chapter>();
		
		public List<string> Authors;
		public string Publisher = string.Empty;
		public string DefaultPageColor = "0xfff9eb";
		public string DefaultPageNumberColor = "0x000000";
			

		public Book()
		{}
		
		public List<Chapter> Chapters
		{
			get{return chapters;}
			// Replacing the list clears the base registration and then adds each new chapter in
			// list order.
			set
			{
				chapters = value;
				clear();
				foreach(Chapter chapter in chapters)
				{
					add(chapter);
				}
			}
		}
		
		[XmlIgnore()]
		public override IList<ContainerModel> Containers
		{
			get{return chapters.Cast<ContainerModel>().ToList().AsReadOnly();}
		}
		
		[XmlIgnore()]
		public List<Page> Pages
		{
			// Builds a new list from the base Units on every read, cast to Page, so each lookup
			// below rebuilds it.
			get{return Units.Cast<Page>().ToList();}
		}
		
		/// <summary>
		/// An out-of-range chapterIndex throws in the indexer and lands in the catch, giving false.
		/// </summary>
		public bool tryGetPage(int chapterIndex, int pageIndex, out Page page)
		{
			try
			{
				return Chapters[chapterIndex].tryGetPage(pageIndex, out page);
			}
			catch(Exception e)
			{
				page = null;
				return false;
			}
		}
		
		public bool tryGetPage(string uid, out Page page)
		{
			page = null;
			foreach(Page p in Pages)
			{
				if(p.UID == uid)
				{
					page = p;
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// pageNumber is a zero-based index into the flattened Pages list. For example, 0 gives the
		/// book's first page.
		/// </summary>
		public bool tryGetPage(int pageNumber, out Page page)
		{
			try
			{
				page = Pages[pageNumber];
				return true;
			}
			catch(Exception e)
			{
				page = null;
				return false;
			}
		}
		
		public bool tryGetPageByUID(string uid, out Page page)
		{
			page = null;
			try
			{
				foreach(Page p in Pages)
				{
					if(p.UID == uid)
					{
						page = p;
						return true;
					}
				}
			}
			catch(Exception e)
			{}
			
			return false;
		}
	}
}
