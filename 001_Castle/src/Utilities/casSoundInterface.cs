using System;

namespace Castle.Utilities
{
/**
 * Sound Interface
 ***/
	public interface casSoundInterface
	{
		/// <summary>
		/// Sound Type 
		/// </summary>
		String SoundType { get; }
		/// <summary>
		/// Unique name of the sound.
		/// </summary>
		String UID { get; }
		/// <summary>
		/// Mutes the sound, or retrieves if this sound is muted.
		/// </summary>
		bool Mute { get; set; }
		/// <summary>
		/// Sets / returns the volume of this sound. Possible range is 0 - 1.
		/// </summary>
		float Volume { get; set; }
		/// <summary>
		/// Sets / returns if the sound should be looped after the playing 
		/// has been finished.
		/// </summary>
		bool Loop { get; set; }
	}

}
