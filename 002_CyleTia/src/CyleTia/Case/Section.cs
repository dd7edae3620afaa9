/*
 * Provides a container of case pages; assigning Pages replaces the list and re-registers each page
 * through clear and add. iPages and Units build a new read-only copy on every read. Subsection and
 * locked always read false; assigning true only logs a message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

using CyleTia;
using UnityEngine;

namespace CyleTia.Case
{
	[XmlType("CyleTia.Case.Section")]
	public class Section : ContainerModel, iSection
	{
		private List<Page> pages = new List<Page>();

		public Section()
		{
		}
		
		[XmlArray("Pages")]
		[XmlArrayItem("Page", Type = typeof(Page))]
		public List<Page> Pages
		{
			get { return pages;	}
			// The assigned list becomes the live backing list, and clear followed by add keeps the
			// container's units in step with it.
			set
			{
				pages = value;
				clear();
				foreach(Page p in pages)
				{
					add(p);
				}
			}
		}
		
		[XmlIgnore]
		public IList<iPage> iPages
		{
			// Each read copies the list, so a returned view does not show pages added later.
			get { return Pages.Cast<iPage>().ToList().AsReadOnly(); }
		}

		// Region: Directory
		private bool _Subsection = false;
		public bool Subsection
		{
			get { return _Subsection; }
			// The value is never stored, so the property keeps returning the false that its
			// backing field starts with.
			set
			{
				if(value) Debug.Log("Case.Section does not support Subsection==true");
			}
		}

		private bool _locked = false;
		public bool locked
		{
			get { return _locked; }
			set
			{
				if(value) Debug.Log("Case.Section does not support locked==true");
			}
		}
		
		[XmlIgnore]
		public override IList<iUnitModel> Units
		{
			get { return pages.Cast<iUnitModel>().ToList().AsReadOnly(); }
		}

		public string Title
		{
			get { return Name; }
			set { Name = value; }
		}
		
	}
}
