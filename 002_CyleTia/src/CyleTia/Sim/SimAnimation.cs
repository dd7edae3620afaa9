/*
 * Pairs an animation name with a frame count; XmlSerializer writes Name as an attribute and Frames
 * as an element.
 */
using System.Xml.Serialization;

namespace CyleTia.Sim
{
	public class SimAnimation
	{
		[XmlAttributeAttribute("Name")]
		public string Name = string.Empty;
		
		public int Frames;
		
		/// <summary>
		/// XmlSerializer needs a public parameterless constructor to create instances when reading.
		/// </summary>
		public SimAnimation()
		{
		}

		public SimAnimation(string _name, int _frames)
		{
			Name = _name;
			Frames = _frames;
		}
	}
}
