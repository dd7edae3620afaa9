/*
 * Data-only block condition message whose two guide flags, locking the guide open and enabling it,
 * both default to true.
 */
using Castle;
using System.Xml.Serialization;

namespace CyleTia
{
	[XmlType("CyleTia.GuideStartMessage")]
	public class GuideStartMessage : BlockConditionMessage
	{
		public bool LockGuideOpen = true;
		public bool EnableGuideOpen = true;
		public GuideStartMessage()
		{
			Name = "Guide Start Message";
		}
	}
}
