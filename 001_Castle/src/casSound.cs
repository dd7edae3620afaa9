/*
 * Defines the base sound type and the Unity sound manager that holds every sound. casSound only
 * tracks state, file path, loop, volume and mute, and the Unity subclass overrides its playback
 * methods. casSoundManager_Unity keeps sounds by UID and stores a volume and mute setting per
 * sound type. It pushes those settings to matching sounds and to any sound added later. It also
 * keeps a pool of AudioSource components that allocateSource lends to sounds when they need one.
 * Each sound registers itself with the manager in its constructor.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Castle.Utilities;

namespace Castle
{
    namespace Utilities
    {
		/// <summary>
		/// Names used as sound type keys for the manager's per-type volume and mute.
		/// </summary>
		public class SoundTypes
		{
			public const string SFX = "SFX";
			public const string MUSIC = "MUSIC";
		}

		public class casSound : IDisposable, casSoundInterface
		{
			#region Members
			protected string filePath;
			protected bool loop;
			protected bool mute;
			protected casSoundManager mgr;
			protected SoundState state = SoundState.STOPPED;
			protected float volume = 1f;
			protected string uid = string.Empty;
			protected string soundType = string.Empty;
			#endregion

			#region Constructors
			protected casSound(casSoundManager mgr, string uid, string filePath, string soundType)
			{
				Debug.Log("casSound: filePath= " + filePath);
				this.filePath = filePath;
				this.mgr = mgr;
				this.uid = uid;
				this.soundType = soundType;
				// Registering here lets the manager apply any stored volume and mute for this type
				// right away.
				if(mgr != null) mgr.addSound(uid, this);
			}

			protected casSound(casSoundManager mgr, string uid, string soundType)
			{
				this.mgr = mgr;
				this.uid = uid;
				this.soundType = soundType;
				if(mgr != null) mgr.addSound(uid, this);
			}

			/// <summary>
			/// Sounds made through this factory get the type "default" unless a type is given.
			/// </summary>
			public static casSound makeSound(casSoundManager mgr, string uid, string filePath, string soundType = "default")
			{
				return casSound_Unity.makeSound_Unity(mgr, uid, filePath, soundType);
			}
			#endregion

			#region Methods
			public virtual void Dispose()
			{
			}

			/// <summary>
			/// The base playback methods only update state. The subclass calls them first and then
			/// drives its AudioSource.
			/// </summary>
			public virtual void play()
			{
				state = SoundState.PLAYING;
			}

			public virtual void playFrom(float timeSeconds)
			{
				state = SoundState.PLAYING;
			}

			public virtual void pause()
			{
				state = SoundState.PAUSED;
			}

			public virtual void stop()
			{
				state = SoundState.STOPPED;
			}

			public virtual bool isPlaying()
			{
				return false;
			}

			public virtual float time()
			{
				return 0f;
			}

			public virtual float length
			{
				get{ return 0f; }
			}

			public virtual void setSource(object source)
			{
			}

			/// <summary>
			/// The Volume and Mute setters route through these virtual methods, so the subclass can
			/// forward the value to its source.
			/// </summary>
			protected virtual void setVolume(float volume)
			{
				this.volume = volume;
			}

			protected virtual void setMute(bool mute)
			{
				this.mute = mute;
			}
			#endregion

			#region Accessors / Mutators
			public string FilePath
			{
				get{ return filePath; }
			}

			public SoundState State
			{
				get{ return state; }
			}

			public bool Loop
			{
				get{ return loop; }
				set{ loop = value; }
			}

			public float Volume
			{
				get{ return volume; }
				set{ setVolume(value); }
			}

			public bool Mute
			{
				get{ return mute; }
				set{ setMute(value); }
			}

			public string UID
			{
				get{ return uid; }
			}

			public string SoundType
			{
				get{ return soundType; }
			}
			#endregion

			public enum SoundState
			{
				PLAYING,
				PAUSED,
				STOPPED,
				ERROR
			}
		}

    }// Utilities

    namespace Utilities
    {
		public class SoundManagerEventArgs : EventArgs
		{
		}
    }
}

public class casSoundManager_Unity : MonoBehaviour, casSoundManager
{
    #region Members
    protected static casSoundManager_Unity sMgr = null;
    private SoundManagerDelegate onTypeVolumeChange;
    private SoundManagerDelegate onTypeMuteChange;
    protected Dictionary<string, bool> typeMute = new Dictionary<string, bool>();
    protected Dictionary<string, float> typeVolume = new Dictionary<string, float>();
    protected Dictionary<string, casSound> soundDict = new Dictionary<string, casSound>();
    protected LinkedList<AudioSource> sourceStack = new LinkedList<AudioSource>();
    private Dictionary<AudioSource, casSound> sourceOwner = new Dictionary<AudioSource, casSound>();
    #endregion

    #region Methods

    /// <summary>
    /// Finds the object named Castle.SoundManagerObject, or withdraws one from the pool, and adds
    /// the manager component to it. sMgr is set here, so later calls return the same component even
    /// before its Start has run.
    /// </summary>
    public static casSoundManager getSoundManager()
    {
        if (sMgr == null)
        {
			GameObject mObj = null;
			mObj = GameObject.Find("Castle.SoundManagerObject");
			if(mObj == null) mObj = cauGameObjectPool.Withdraw("Castle.SoundManagerObject");

            sMgr = mObj.AddComponent< casSoundManager_Unity >();
        }
        
        return sMgr;
    }

    void Start()
    {
        // Collects any AudioSource components already on the object as the starting pool.
        sMgr = this;

        List<AudioSource> asList = new List<AudioSource>();
        this.gameObject.GetComponents< AudioSource >(asList);
        for(int i = 0; i < asList.Count; i++)
        {
            this.sourceStack.AddLast(asList[i]);
        }
    }

    public virtual void destroy()
    {
        cauGameObjectPool.DestroyThis(this.gameObject);
    }

    void OnDestroy()
    {
        // AllSounds is a copy, so sounds that remove themselves from soundDict while being
        // disposed do not disturb this loop.
        IList<casSound> asList = this.AllSounds;
        for(int i = 0; i < asList.Count; i++)
        {
            asList[i].Dispose();
        }

        while(sourceStack.Count > 0)
        {
            LinkedListNode<AudioSource> asn = sourceStack.First;
            GameObject.Destroy(asn.Value);
            sourceStack.RemoveFirst();
        }
    }

    #endregion
    #region Accessors / Mutators

    public IList<casSound> AllSounds
    {
        get{
            // Returns a copy wrapped as read-only, so callers can neither change the registry nor
            // see later changes to it.
            List<casSound> sList = new List<casSound>(this.soundDict.Values);
            return sList.AsReadOnly();
        }
    }

    public void addSound(string uid, casSound sound)
    {
        // A different sound already stored under this UID is disposed before it is replaced.
        // Re-adding the same instance disposes nothing; this happens when a constructor registers
        // a sound and its factory adds it again.
        if(this.soundDict.ContainsKey(uid) && this.soundDict[uid] != sound && this.soundDict[uid] != null)
        {
            casSound disp = this.soundDict[uid];
            disp.Dispose();
        }
        this.soundDict[uid] = sound;

        bool mute;
        // Type settings apply only when one has been stored; otherwise the sound keeps its own
        // mute and volume.
        if(this.typeMute.TryGetValue(sound.SoundType, out mute))
        {
            sound.Mute = mute;
        }

        {
            float vol;
            if(this.typeVolume.TryGetValue(sound.SoundType, out vol))
            {
                sound.Volume = vol;
            }
        }
    }

    public bool removeSound(string uid)
    {
        return this.soundDict.Remove(uid);
    }

    public casSound getSound(string uid)
    {
        casSound sound = null;
        soundDict.TryGetValue(uid, out sound);
        return sound;
    }

    /// <summary>
    /// Reuses the first pooled source not playing and not held by a paused sound; otherwise a new
    /// source is added to the pool.
    /// </summary>
    public void allocateSource(casSound sound)
    {
        AudioSource source = null;
        foreach(AudioSource s in sourceStack)
        {
            casSound owner;
            // A source that is not playing is still skipped if a different registered sound that
            // is paused owns it, so that sound can resume on it. A source last owned by a stopped
            // or removed sound is reused, but one owned by a paused sound is left alone.
            if(!s.isPlaying && !(sourceOwner.TryGetValue(s, out owner) && owner != sound && owner.State == casSound.SoundState.PAUSED && soundDict.ContainsValue(owner)))
            {
                source = s;
                break;
            }
        }

        if(source == null)
        {
            // When no source is free, a new one is added to this object and appended to the pool.
            source = this.gameObject.AddComponent<AudioSource>();
            sourceStack.AddLast(source);
        }

        // Ownership is recorded for the check above, and setSource hands the source to the sound.
        sourceOwner[source] = sound;
        sound.setSource(source);
    }

    /// <summary>
    /// Returns a new list, and type names are compared exactly.
    /// </summary>
    public List<casSound> getSoundsByType(string soundType)
    {
        List<casSound> ret = new List<casSound>();

        foreach(casSound sound in this.soundDict.Values)
        {
            if(sound.SoundType == soundType)
            {
                ret.Add(sound);
            }
        }

        return ret;
    }
	public void setTypeVolume(string soundType, float volume)
	{
		// Stored so that sounds added later also get this volume through addSound.
		typeVolume[soundType] = volume;

		casSound sound = null;
		// Loops over a copy of the values, so the live dictionary is not being enumerated while
		// the setters run.
		casSound[] values = new casSound[this.soundDict.Values.Count];
		this.soundDict.Values.CopyTo(values, 0);
		foreach(casSound val in values)
		{
			sound = val;
			if(sound.SoundType == soundType)
			{
				sound.Volume = volume;
			}
		}

		// Listeners are notified only after every matching sound has been updated.
		if(this.onTypeVolumeChange != null) this.onTypeVolumeChange(this, new SoundManagerEventArgs_VolumeChange(soundType, volume));
	}

	public float getTypeVolume(string soundType)
	{
		if(typeVolume.ContainsKey(soundType))
		{
			return typeVolume[soundType];
		}
		// Unknown types report 0, even though their sounds keep their own volume, which is 1
		// unless changed.
		return 0f;
	}
    public void muteType(string soundType, bool muteOn)
	{
		typeMute[soundType] = muteOn;

		casSound sound = null;
		casSound[] values = new casSound[this.soundDict.Values.Count];
		this.soundDict.Values.CopyTo(values, 0);
		foreach(casSound val in values)
		{
			sound = val;
			if(sound.SoundType == soundType)
			{
				sound.Mute = muteOn;
			}
		}

		if(this.onTypeMuteChange != null) this.onTypeMuteChange(this, new SoundManagerEventArgs_MuteChange(soundType, muteOn));
	}

	public bool getTypeMute(string soundType)
	{
		return typeMute.ContainsKey(soundType) && typeMute[soundType];
	}

	public event SoundManagerDelegate OnTypeVolumeChange
	{
		// Adds the handler without a lock. CompareExchange installs the combined delegate only if
		// the field still holds the value that was read; otherwise the loop retries with the newer
		// value. The remove accessor and the mute event work the same way.
		add{
			SoundManagerDelegate handler = onTypeVolumeChange;
			SoundManagerDelegate assumedValue;
			do {
				assumedValue = handler;
				handler = System.Threading.Interlocked.CompareExchange<SoundManagerDelegate>(ref onTypeVolumeChange, (SoundManagerDelegate)Delegate.Combine(assumedValue, value), handler);
			}

			while (assumedValue != handler);
		}
		remove{
			SoundManagerDelegate handler = onTypeVolumeChange;
			SoundManagerDelegate assumedValue;
			do {
				assumedValue = handler;
				handler = System.Threading.Interlocked.CompareExchange<SoundManagerDelegate>(ref onTypeVolumeChange, (SoundManagerDelegate)Delegate.Remove(assumedValue, value), handler);
			}

			while (assumedValue != handler);
		}
	}
	public event SoundManagerDelegate OnTypeMuteChange
	{
		add{
			SoundManagerDelegate handler = onTypeMuteChange;
			SoundManagerDelegate assumedValue;
			do {
				assumedValue = handler;
				handler = System.Threading.Interlocked.CompareExchange<SoundManagerDelegate>(ref onTypeMuteChange, (SoundManagerDelegate)Delegate.Combine(assumedValue, value), handler);
			}

			while (assumedValue != handler);
		}
		remove{
			SoundManagerDelegate handler = onTypeMuteChange;
			SoundManagerDelegate assumedValue;
			do {
				assumedValue = handler;
				handler = System.Threading.Interlocked.CompareExchange<SoundManagerDelegate>(ref onTypeMuteChange, (SoundManagerDelegate)Delegate.Remove(assumedValue, value), handler);
			}

			while (assumedValue != handler);
		}
	}
	#endregion
}
