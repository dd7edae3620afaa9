using UnityEngine;

/// <summary>
/// Plays the simulation's music and sound effects from the scene's audio sources. Without a
/// MusicManager in the scene the static calls do nothing.
/// </summary>
public class MusicManager : MonoBehaviour
{
	public enum HUDFX
	{
		takeMeasurement,
		submitAnswer,
		OrganicMotion3
	}

	public static MusicManager singleton;

	public AudioSource music;
	public AudioSource soundFX;
	/// <summary>Clip of each HUDFX, by the enum's value.</summary>
	public AudioClip[] hudClips;
	public AudioClip clickClip;
	public AudioClip menuClip;

	void Awake()
	{
		singleton = this;
	}

	private static void playOneShot(AudioClip clip)
	{
		if (singleton != null && singleton.soundFX != null && clip != null)
		{
			singleton.soundFX.PlayOneShot(clip);
		}
	}

	public static void playHUDFX(HUDFX fx)
	{
		if (singleton != null && singleton.hudClips != null && (int)fx >= 0 && (int)fx < singleton.hudClips.Length)
		{
			playOneShot(singleton.hudClips[(int)fx]);
		}
	}

	public static void playClick()
	{
		if (singleton != null)
		{
			playOneShot(singleton.clickClip);
		}
	}

	public static void PlayMenuSoundFX()
	{
		if (singleton != null)
		{
			playOneShot(singleton.menuClip);
		}
	}

	/// <summary>Sets the music's pitch (the simulation's time scale; 0 while paused).</summary>
	public static void changePitch(float pitch)
	{
		if (singleton != null && singleton.music != null)
		{
			singleton.music.pitch = pitch;
		}
	}
}
