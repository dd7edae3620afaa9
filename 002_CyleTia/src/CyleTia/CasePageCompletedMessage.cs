using Castle;
using System.Xml.Serialization;
using Castle.Units;

namespace CyleTia
{
	[XmlType("CyleTia.CasePageCompletedMessage")]
	public class CasePageCompletedMessage : BlockConditionMessage
	{
		protected string nextPageID = "case://next";
		protected bool highlight = true;
		protected bool unlockPage = true;

		public CasePageCompletedMessage()
		{
			Name = "Case Page Completed Message";
		}
		
		public CasePageCompletedMessage(string _NextPageID)
		{
			Name = "Case Page Completed Message";
			NextPageID = _NextPageID;
		}

		public string NextPageID
		{
			get
			{
				return nextPageID;
			}
			set
			{
				nextPageID = value;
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
		
		public bool Unlock
		{
			get{return unlockPage;}
			set
			{
				unlockPage = value;
			}
		}
		
		public bool ShowPopupAlert = false;
		public string PopupAlertMessage = "Click to continue.";
		/// <summary>
		/// Defaults to 0.3 by 0.1; as the name says, this is a size relative to the screen.
		/// </summary>
		public Vector2f PopupAlert_ScreenRelativeSize_Height = new Vector2f(0.3f, 0.1f);
	}
}
