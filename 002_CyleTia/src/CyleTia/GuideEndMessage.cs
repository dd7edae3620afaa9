/*
 * Data-only block condition message naming case pages to complete and unlock, plus a popup alert
 * that is on by default. Marking a page complete is off by default.
 */
using Castle;
using System.Xml.Serialization;

namespace CyleTia
{
	[XmlType("CyleTia.GuideEndMessage")]
	public class GuideEndMessage : BlockConditionMessage
	{
		public bool SetCasePageComplete = false;
		public string CompleteCasePageUID = string.Empty;
		public string UnlockCasePageUID = string.Empty;
		public string PopupAlertMessage = "Click to continue.";
		public bool ShowPopupAlert = true;

		public GuideEndMessage()
		{
			Name = "Guide End Message";
		}
	}
}
