/*
 * Plain data for a progress bar: a SectionList holds Sections, and each Section holds its Entries,
 * with both lists starting empty instead of null. Sections and entries each carry a UID, which the
 * controllers use to find buttons, plus Completed, Hidden and Locked flags.
 */
using System.Collections.Generic;
using Castle;
using Castle.Generics;
using Castle.Units;

using UnityEngine;

namespace ProgressBar
{
	public class Section
	{
		public string UID;
		public string Name;
		public string Resource;
		public bool Completed;
		public bool Hidden, Locked;
		public List<Entry> Entries = new List<Entry>();

		public Section()
		{
		}

		public Section(string uid, string resource, string name, bool completed, bool hidden, bool locked)
		{
			this.UID = uid;
			this.Resource = resource;
			this.Name = name;
			this.Completed = completed;
			this.Hidden = hidden;
			this.Locked = locked;
		}
	}

	public class Entry
	{
		public string Name;
		public string UID;
		public string ClassName;
		public bool Completed, Hidden, Locked;
		public string ButtonRef;
		public string PictureRef;

		public Entry()
		{
		}

		/// <summary>
		/// ButtonRef names the layout text for the entry's button; the slide-in controller falls
		/// back to a default grey button when it is empty. pictureRef defaults to empty.
		/// </summary>
		public Entry(string uid, string className, string name, bool completed, bool hidden, bool locked, string buttonRef, string pictureRef = "")
		{
			this.UID = uid;
			this.ClassName = className;
			this.Name = name;
			this.Completed = completed;
			this.Hidden = hidden;
			this.Locked = locked;
			this.ButtonRef = buttonRef;
			this.PictureRef = pictureRef;
		}
	}

	public class SectionList
	{
		public List<Section> Sections = new List<Section>();

		public SectionList()
		{
		}
	}
}
