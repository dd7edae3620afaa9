/*
 * Keeps a background-music model on a shared music stack and sets it playing, paused or stopped
 * according to ApplyState, and undo removes it again. Both apply paths push only when the top
 * entry's UID differs from this model's, so applying the same action twice does not stack the same
 * music twice.
 */
using UnityEngine;
using System.Xml.Serialization;
using Castle.Generics;
using static Castle.Utilities.casSound;
using CyleTia.Actions;

namespace CyleTia.Actions
{
	[XmlTypeAttribute("CyleTia.Actions.BackgroundMusicAction")]
	public class BackgroundMusicAction : Action_Base
	{

		/// <summary>
		/// Chooses the controller call made after the push. A value other than PLAYING, PAUSED or
		/// STOPPED leaves the music as push left it, which means the previous top entry is paused
		/// and the new one is not started.
		/// </summary>
		public SoundState ApplyState;

		public BackgroundMusicModel Music = new BackgroundMusicModel();

		#region iTargetable
		[XmlIgnore]
		public override ObjectPath TargetPath {
            get {
				return base.TargetPath;
            }
            set {
				base.TargetPath = value;
            }
        }
		#endregion

		public override void undo ()
		{
			// Pops only while this action's music is still on top, so undo never removes music
			// pushed later by another action. Popping stops this music and plays the entry
			// underneath.
			if((BackgroundMusicController.peek() != null) && (BackgroundMusicController.peek().UID == Music.UID))
				BackgroundMusicController.pop();
		}

		public override void apply ()
		{
			Debug.Log ("<color=brown>" + "BackgroundMusicAction: " + Name + " apply() </color>");
			if((BackgroundMusicController.peek() == null) || (BackgroundMusicController.peek().UID != Music.UID))
				BackgroundMusicController.push(Music);
			if(ApplyState == SoundState.PLAYING)
				BackgroundMusicController.play();
			else if(ApplyState == SoundState.PAUSED)
				BackgroundMusicController.pause();
			else if(ApplyState == SoundState.STOPPED)
				BackgroundMusicController.stop();
		}

		/// <summary>
		/// Same steps as apply, without the log line.
		/// </summary>
		public override void applyImmediate ()
		{
			if((BackgroundMusicController.peek() == null) || (BackgroundMusicController.peek().UID != Music.UID))
				BackgroundMusicController.push(Music);
			if(ApplyState == SoundState.PLAYING)
				BackgroundMusicController.play();
			else if(ApplyState == SoundState.PAUSED)
				BackgroundMusicController.pause();
			else if(ApplyState == SoundState.STOPPED)
				BackgroundMusicController.stop();
		}
	}
}
