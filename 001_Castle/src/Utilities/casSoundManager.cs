using System;
using System.Collections.Generic;

namespace Castle.Utilities
{
/**
 * Sound manager interface.
 ***/
	public delegate void SoundManagerDelegate(casSoundManager sender, SoundManagerEventArgs args);
	/// <summary>
	/// Sound registry keyed by uid, with volume and mute settings per sound type.
	/// </summary>
	public interface casSoundManager
	{
		/// <summary>
		/// A list that contains all sounds.
		/// </summary>
		IList<casSound> AllSounds { get; }

		/// <summary>
		/// Add a new sound under uid.
		/// </summary>
		/// <param name="uid"></param>
		/// <param name="sound"></param>
		void addSound( String uid, casSound sound );

		/// <returns>a sound at uid</returns>
		casSound getSound( String uid );

		/// <summary>
		/// removes a sound from uid
		/// </summary>
		/// <returns>if not found on uid, return false</returns>
		bool removeSound( String uid );

		/// <summary>
		/// given a sound that has uninitialized or unrecognized AudioSource, 
		/// this method tries to find a suitable AudioSource for the sound.
		/// </summary>
		/// <param name="sound"></param>
		void allocateSource( casSound sound );

		/// <summary>
		/// returns a list of sound where soundType == casSound.SoundType
		/// </summary>
		/// <param name="soundType"></param>
		/// <returns>sound list. empty list if soundType is not valid.</returns>
		List<casSound> getSoundsByType( String soundType );

		/// <summary>
		/// adjust the volume of a sound that has same soundType to given soundType.
		/// </summary>
		/// <param name="soundType"></param>
		/// <param name="volume"></param>
		void setTypeVolume( String soundType, float volume );

		/// <summary>
		/// Mute and volume are set per sound type; changes are reported through OnTypeMuteChange
		/// and OnTypeVolumeChange.
		/// </summary>
		void muteType( String soundType, bool muteOn );
		float getTypeVolume( String soundType );
		bool  getTypeMute( String soundType );

		event SoundManagerDelegate OnTypeVolumeChange;
		event SoundManagerDelegate OnTypeMuteChange;

	}
}
