/*
 * Provides a configuration named GuideViewConfiguration that holds four layout name strings, one
 * for each display case. The parameterless constructor leaves all four null.
 */
using System.Xml.Serialization;
using UnityEngine;

namespace CyleTia.Configuration
{
	[XmlType("CyleTia.Configuration.GuideViewConfiguration")]
	public class GuideViewConfiguration : ProjectConfiguration
	{
		public GuideViewConfiguration() : base("GuideViewConfiguration")
		{}

		/// <summary>
		/// The parameters share the fields' names, so this. is needed for the assignments to reach
		/// the fields.
		/// </summary>
		public GuideViewConfiguration(string NativeLayout, string Aspect16x9Layout, string LayoutCreator_11x10Layout, string FullScreenLayout) : base("GuideViewConfiguration")
		{
			this.NativeLayout = NativeLayout;
			this.Aspect16x9Layout = Aspect16x9Layout;
			this.LayoutCreator_11x10Layout = LayoutCreator_11x10Layout;
			this.FullScreenLayout = FullScreenLayout;
		}

		public string NativeLayout;
		public string Aspect16x9Layout;
		public string LayoutCreator_11x10Layout;
		public string FullScreenLayout;
	}
}
