/*
 * Provides static play, pause and stop controls over a BackgroundMusicStack, and each one acts
 * only on the entry at the top of the stack. push pauses the current top before pushing. pop stops
 * the top, removes it, then plays whatever is exposed, so the earlier music resumes. Each model's
 * sound is created lazily on first use from its UID and resource path on the "MUSIC" channel.
 * Every call does nothing while Stack is null, and Stack must be assigned from outside.
 */
using UnityEngine;
using CyleTia;
using Castle.Utilities;

namespace CyleTia
{
	public class BackgroundMusicController
	{
		private static BackgroundMusicController controller = null;
		public static BackgroundMusicStack Stack {get; set;}
		
		protected BackgroundMusicController()
		{
		}
		
		/// <summary>
		/// Returns a lazily created single instance. The other members are static and do not use
		/// it.
		/// </summary>
		public static BackgroundMusicController get()
		{
			if(controller == null)
			{
				controller = new BackgroundMusicController();
			}
			return controller;
		}

		public static BackgroundMusicModel peek()
		{
			if(Stack != null)
				return Stack.peek();
			return null;
		}
		
		public static void push(BackgroundMusicModel music)
		{
			// Pausing happens before the push, while the old entry is still on top.
			pause();
			if(Stack != null && music != null) 
				Stack.push(music);
			Debug.Log("push() " + music.ResourcePath);
		}
		
		public static BackgroundMusicModel pop()
		{
			BackgroundMusicModel tmp = null;
			// Stops the top before removing it, then play() acts on the new top, if there is one.
			stop();
			if(Stack != null)
			{
				tmp = Stack.pop();
			}
			play();
			return tmp;
		}
		
		public static void play()
		{
			if((Stack != null) && (Stack.peek() != null))
			{
				BackgroundMusicModel music = Stack.peek();
				if(music.Sound == null)
				{
					music.Sound = casSound.makeSound(casSoundManager_Unity.getSoundManager(), music.UID, music.ResourcePath, "MUSIC");
					// Only play's lazy creation sets looping.
					music.Sound.Loop = true;
				}
				music.Sound.play();
			}
		}
		
		public static void pause()
		{
			if((Stack != null) && (Stack.peek() != null))
			{
				BackgroundMusicModel music = Stack.peek();
				if(music.Sound == null)
				{
					music.Sound = casSound.makeSound(casSoundManager_Unity.getSoundManager(), music.UID, music.ResourcePath, "MUSIC");
				}
				music.Sound.pause();
			}
		}
		
		public static void stop()
		{
			if((Stack != null) && (Stack.peek() != null))
			{
				BackgroundMusicModel music = Stack.peek();
				if(music.Sound == null)
				{
					music.Sound = casSound.makeSound(casSoundManager_Unity.getSoundManager(), music.UID, music.ResourcePath, "MUSIC");
				}
				music.Sound.stop();
			}
		}
	}
}
