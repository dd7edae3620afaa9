/*
 * Plays a sound through Unity. The clip comes from the resource pool by file path or is given
 * directly. An AudioSource is borrowed from the manager's pool the first time the sound plays or
 * pauses. The manager may later give that source to another sound, so hasSource drops the
 * reference once the source's clip no longer matches. Dispose does its work only inside the window
 * manager's update loop and otherwise reschedules itself for the next frame. The event argument
 * classes carry the sound type and the new value for the manager's volume and mute events.
 */
using UnityEngine;
using System;

namespace Castle
{
    namespace Utilities
    {
        public class casSound_Unity : casSound
        {
            #region Members
            AudioClip clip = null;
            AudioSource source = null;
            #endregion

            #region Constructors
			protected casSound_Unity(casSoundManager mgr, string uid, string filePath, string soundType) 
				: base(mgr, uid, filePath, soundType)
            {
                // A null or empty path leaves the clip null.
                if(filePath != null && filePath != string.Empty)
				    this.clip = caResourcePool.withdraw< AudioClip >(filePath, true, true);
            }

			protected casSound_Unity(casSoundManager mgr, string uid, AudioClip clip, AudioSource source, string soundType) : base(mgr, uid, soundType)
			{
				this.clip = clip;
				this.source = source;
			}

			public static casSound_Unity makeSound_Unity(casSoundManager mgr, string uid, string filePath, string soundType = "")
			{
				casSound_Unity ret = new casSound_Unity(mgr, uid, filePath, soundType);
				// The constructor has already registered with mgr. When mgr is this same manager,
				// addSound sees the same instance and disposes nothing.
				casSoundManager_Unity.getSoundManager().addSound(uid, ret);

				return ret;
			}

			public static casSound_Unity makeSound_Unity(casSoundManager mgr, string uid, AudioClip clip, AudioSource source, string soundType = "")
			{
				casSound_Unity ret = new casSound_Unity(mgr, uid, clip, source, soundType);
				casSoundManager_Unity.getSoundManager().addSound(uid, ret);

				return ret;
			}

			/// <summary>
			/// Dispose goes through the update-loop check below, so when InUpdateLoop is false the
			/// work is deferred.
			/// </summary>
			~casSound_Unity()
			{
				this.Dispose();
			}

            #endregion


            #region Methods

			public override void Dispose()
			{
				if(cuiWindowManager_Unity.InUpdateLoop)
				{
					// Explicit disposal suppresses the finalizer, so it does not dispose the sound
					// a second time.
					GC.SuppressFinalize(this);
					try {
					stop();
					mgr.removeSound(this.uid);
					caResourcePool.deposit< AudioClip >( ref clip );
					}
					catch(Exception e)
					{
						Debug.LogException(e);
					}
				}
				else if(cuiWindowManager_Unity.get() != null)
				{
					cuiWindowManager_Unity.get().OnNextFrameUpdate += Dispose;
				}
				else
				{
					Debug.LogError("Outside of main thread and no windowManager. Cannot dispose sound: " + this.uid);
				}
			}

			public override void play()
			{
				base.play();
				// allocateSource calls setSource back on this sound, so source is set before Play
				// runs.
				if(!hasSource()) mgr.allocateSource(this);
				this.source.Play();
			}

			public override void playFrom(float timeSeconds)
			{
				base.playFrom(timeSeconds);
				if(!hasSource()) mgr.allocateSource(this);
				// The start time is set before Play, so playback begins at that point.
				this.source.time = timeSeconds;
				this.source.Play();
			}

			public override void pause()
			{
				base.pause();
				// Pausing a sound that has no source still claims one, and allocateSource keeps
				// that source reserved while the sound stays paused.
				if(!hasSource()) mgr.allocateSource(this);
				this.source.Pause();
			}

			public override void stop()
			{
				base.stop();
				if(hasSource()) this.source.Stop();
			}

			public override bool isPlaying()
			{
				return hasSource() && this.source.isPlaying;
			}

			public override float time()
			{
				if(hasSource()) return this.source.time;
				return 0f;
			}

			public override float length
			{
				get{
					if(hasSource() && this.source.clip != null)
					{
						return this.source.clip.length;
					}
					return 0f;
				}
			}

			public override void setSource(object source)
			{
				// Only an exact AudioSource is accepted, and anything else clears the source. The
				// sound's loop, volume, mute and clip are copied onto it, and it is made fully 2D
				// and centred.
				if(source.GetType() == typeof(AudioSource))
				{
					this.source = (AudioSource)source;
					this.source.loop = loop;
					this.source.spatialBlend = 0f;
					this.source.panStereo = 0f;
					this.source.spread = 0f;
					this.source.volume = volume;
					this.source.mute = mute;
					this.source.clip = clip;
				}
				else this.source = null;
			}
			protected override void setVolume(float volume)
			{
				base.setVolume(volume);
				if(hasSource())
					this.source.volume = volume;
			}

			protected override void setMute(bool mute)
			{
				base.setMute(mute);
				if(hasSource())
					this.source.mute = mute;
			}

			private bool hasSource()
			{
				// setSource gives each source its sound's clip, so a different clip means another
				// sound now holds the source.
				if(this.source != null && this.source.clip != this.clip)
				{
					this.source = null;
				}
				return this.source != null;
			}
            #endregion
            #region Accessors / Mutators

            public AudioSource Source
            {
                get{
                    return this.source;
                }
            }
            #endregion
        } 
    } // namespace utilities

    namespace Utilities
    {
		public class SoundManagerEventArgs_VolumeChange : SoundManagerEventArgs
		{
			public float Volume;
			public string SoundType = string.Empty;
			public SoundManagerEventArgs_VolumeChange(string SoundType, float Volume)
			{
				this.SoundType = SoundType;
				this.Volume = Volume;
			}
		}
		public class SoundManagerEventArgs_MuteChange : SoundManagerEventArgs
		{
			public bool mute;
			public string SoundType = string.Empty;
			public SoundManagerEventArgs_MuteChange(string SoundType, bool mute)
			{
				this.SoundType = SoundType;
				this.mute = mute;
			}
		}
    }
}
