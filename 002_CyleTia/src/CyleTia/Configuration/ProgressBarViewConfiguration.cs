/*
 * Provides a named configuration of progress-bar placement values. The parameterless constructor
 * keeps the field defaults (.1, .08, .12 and 0), while the four-argument constructor overwrites
 * all four.
 */
using System.Xml.Serialization;
using UnityEngine;

namespace CyleTia.Configuration
{
	[XmlType("CyleTia.Configuration.ProgressBarViewConfiguration")]
	public class ProgressBarViewConfiguration : ProjectConfiguration
	{
		public ProgressBarViewConfiguration() : base("ProgressBarViewConfiguration")
		{}

		/// <summary>
		/// The parameters take width first and then vertical position, which is a different order
		/// from the field declarations.
		/// </summary>
		public ProgressBarViewConfiguration(float _RelativeWidth, float _VerticalRelativePosition, float _SectionButtonHeight, float _DefaultEntryRelativeHeight) : base("ProgressBarViewConfiguration")
		{
			RelativeWidth = _RelativeWidth;
			VerticalRelativePosition = _VerticalRelativePosition;
			SectionButtonHeight = _SectionButtonHeight;
			DefaultEntryRelativeHeight = _DefaultEntryRelativeHeight;
		}

		public float VerticalRelativePosition;
		public float RelativeWidth = .1f;
		public float SectionButtonHeight = .08f;
		public float DefaultEntryRelativeHeight = .12f;
	}
}
