/*
 * Provides a case page that sets its background colour string to white in both constructors and
 * reports Section as its container type. It exposes an OnComplete event, which is raised through
 * the protected Completed method. start and end only pass through to the base.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;
using Castle;

using CyleTia;

namespace CyleTia.Case
{
	[XmlType("CyleTia.Case.Page")]
		public class Page : CyleTia.Page
	{
		public Page() 
		{
			this.BackgroundColor = "0xFFFFFF"; // Default White
		}

		public Page(string name, string _defaultLayout, string _defaultMainText, string _defaultEtcText) : base(name, _defaultLayout, _defaultMainText, _defaultEtcText)
		{
			this.BackgroundColor = "0xFFFFFF"; // Default White
		}
		
		public override void start()
		{
			base.start();
		}

		public override void end()
		{
			base.end();
		}

		[XmlIgnore]
		public override Type ContainerType {
            get
            {
                return typeof(Section);
            }
        }
        
		public delegate void Finished(Page sender, string goToPageUID);
		public event Finished OnComplete;
		
		/// <summary>
		/// The null check makes completion a no-op when nothing is subscribed; the UID argument is
		/// handed on unchanged.
		/// </summary>
		virtual protected void Completed(Page sender, string UID)
		{
			if(OnComplete != null)
				OnComplete(sender, UID);
		}

	}
}
