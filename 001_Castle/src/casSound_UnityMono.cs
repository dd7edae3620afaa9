using UnityEngine;

namespace Castle
{
    namespace Utilities
    {
		// This MonoBehaviour exists in order to make access to sound files via Unity Inspector
		public class casSound_UnityMono : MonoBehaviour
		{
			public AudioSource Source;
			/// <summary>
			/// Built only in Start, and only when Source is set.
			/// </summary>
			private casSound_Unity sound; // may be null until start has been run.
			public string initSoundType = SoundTypes.SFX;
			public string initUID = string.Empty;

			public string SoundType
			{
				get{
					if(this.sound != null) return this.sound.SoundType;
					return initSoundType;
				}
			}

			public string UID
			{
				get{
					if(this.sound != null) return this.sound.UID;
					return initUID;
				}
			}

			public casSound_Unity Sound
			{
				get{return this.sound;}
				// Any assignment clears the sound rather than setting it.
				set{this.sound = null;} // Can't allow user to do this, it must stay sync'd with the source object.
			}

			// Use this for initialization
			void Start ()
			{
				if(this.Source != null)
				{
					// Wraps the inspector source, taking its clip and current loop, mute and
					// volume.
					casSound_Unity s = casSound_Unity.makeSound_Unity(casSoundManager_Unity.getSoundManager(), UID, this.Source.clip, this.Source, SoundType);
					s.Loop = this.Source.loop;
					s.Mute = this.Source.mute;
					s.Volume = this.Source.volume;
					this.sound = s;
				}
			}
			
			// Update is called once per frame
			void Update ()
			{
				
			}
		}
    }
}
