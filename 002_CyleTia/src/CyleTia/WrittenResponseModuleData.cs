/*
 * Stores a written response as an observed list of revisions plus a current text. Adding a
 * revision fires the list's Added event, which makes that revision the current text.
 * sendMetricValue joins all revisions into one labelled string.
 */
using Castle.Serialization;
using Castle.Generics;
using System.Xml.Serialization;
using Castle;
using System;

namespace CyleTia
{
	[XmlType("CyleTia.WrittenResponseModuleData")]
	public abstract class WrittenResponseModuleData : ModuleData
	{
		private string currentText;

		private ObservedList<string> revisions = new ObservedList<string>();

		public WrittenResponseModuleData()
		{
			revisions.Added += OnAddItem;
		}
		
		public WrittenResponseModuleData(string name) : base(name)
		{
			revisions.Added += OnAddItem;
		}

		[XmlArray("Revisions")]
		[XmlArrayItem("Revision")]
		[Castle.Serialization.Attribute("EditorHide", "", null)]
		public ObservedList<string> Revisions
		{
			get
			{
				return revisions;
			}
			set
			{
				revisions = value;
			}
		}

		public string CurrentText
		{
			get
			{
				return currentText;
			}
			set
			{
				currentText = value;
			}
		}

		protected virtual void OnAddItem(string item)
		{
			currentText = item;
		}
		
		/// <summary>
		/// Revisions A, B, C give "Initial Hypothesis:\nA\n\nRevision 1:\nB\n\nRevision 2:\nC"; an
		/// empty list gives an empty string.
		/// </summary>
		public virtual string sendMetricValue()
		{
			string result = String.Empty;
			
			if(Revisions.Count > 0)
			{
				result = result + "Initial Hypothesis:\n" + Revisions[0];
				for(int i = 1; i < Revisions.Count; i++)
				{
					result = result + "\n\nRevision " + i + ":\n" + Revisions[i];
				}
			}
			
			return result;
		}
	}
}
