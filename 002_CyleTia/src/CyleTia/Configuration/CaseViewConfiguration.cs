/*
 * Provides a configuration named CaseViewConfiguration that holds the progress bar's layout
 * settings.
 */
using System.Xml.Serialization;
using UnityEngine;

namespace CyleTia.Configuration
{
	[XmlType("CyleTia.Configuration.CaseViewConfiguration")]
	public class CaseViewConfiguration : ProjectConfiguration
	{		
		public CaseViewConfiguration() : base("CaseViewConfiguration")
		{}

		/// <summary>
		/// Sets width .1, vertical position 0, button height .08 and entry height .2 instead of
		/// .12.
		/// </summary>
		public ProgressBarViewConfiguration ProgressBarView = new ProgressBarViewConfiguration(.1f, 0, .08f, .2f);		
	}
}
