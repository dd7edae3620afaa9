using System.Collections.Generic;
using System.Xml.Serialization;
using Castle.Utilities;
using CyleTia.Configuration;

namespace CyleTia
{
	/// <summary>
	/// The project's background music, kept as a stack in the project configs: the top entry is
	/// the one that plays.
	/// </summary>
	[XmlType("CyleTia.BackgroundMusicStack")]
	public class BackgroundMusicStack : ProjectConfiguration
	{
		public BackgroundMusicStack() : base("BackgroundMusicStack")
		{
		}

		[XmlArray("Music")]
		[XmlArrayItem("BackgroundMusic", typeof(BackgroundMusicModel))]
		public List<BackgroundMusicModel> Music = new List<BackgroundMusicModel>();

		/// <summary>
		/// The top entry, or null when the stack is empty.
		/// </summary>
		public BackgroundMusicModel peek()
		{
			return Music.Count > 0 ? Music[Music.Count - 1] : null;
		}

		public void push(BackgroundMusicModel music)
		{
			Music.Add(music);
		}

		/// <summary>
		/// Removes and returns the top entry, or null when the stack is empty.
		/// </summary>
		public BackgroundMusicModel pop()
		{
			BackgroundMusicModel top = peek();
			if (top != null)
			{
				Music.RemoveAt(Music.Count - 1);
			}
			return top;
		}
	}

	/// <summary>
	/// One piece of background music: its Resources path and, once played, its sound.
	/// </summary>
	[XmlType("CyleTia.BackgroundMusicModel")]
	public class BackgroundMusicModel
	{
		public BackgroundMusicModel()
		{
		}

		[XmlAttribute]
		public string UID = System.Guid.NewGuid().ToString();

		public string ResourcePath = string.Empty;

		[XmlIgnore]
		public casSound Sound;
	}
}
