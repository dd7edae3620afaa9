/*
 * Provides the base named configuration, with a list of target platforms that is empty by default.
 */
using System.Xml.Serialization;
using UnityEngine;
using Castle;

namespace CyleTia.Configuration
{
	[XmlType("CyleTia.Configuration.ProjectConfiguration")]
	public class ProjectConfiguration : Castle.Serialization.iSerializable
	{
		/// <summary>
		/// The name is readonly, so only a constructor sets it; each subclass passes its own name
		/// to the base constructor.
		/// </summary>
		[XmlAttribute("Name")]
		public readonly string Name;

		[XmlArray("Platforms")]
		[XmlArrayItem("Platform")]
		public RuntimePlatform[] Platforms = new RuntimePlatform[0];

		public ProjectConfiguration()
		{
			Name = "ProjectConfiguration";
		}

		public ProjectConfiguration(string name)
		{
			Name = name;
		}
	}
}
