using Castle;
using Castle.Generics;
using System.Xml.Serialization;
using System;

namespace CyleTia
{
	[XmlType("CyleTia.ProgressBarMessage")]
	public class ProgressBarMessage : BlockConditionMessage
	{
		public ObjectPath PagePath = new ObjectPath("case://next");
		protected bool highlight = false;
		protected bool showInProgressBar = true;

		public bool ShowPopupAlert = false;
		public string PopupAlertMessage = "Click to continue.";

		public ProgressBarMessage()
		{
			Name = "Progress Message Message";
		}
		
		public bool ShowInProgressBar
		{
			get{return showInProgressBar;}
			set
			{
				showInProgressBar = value;
			}
		}
		
		public bool Highlight
		{
			get{return highlight;}
			set
			{
				highlight = value;
			}
		}
	}
}
