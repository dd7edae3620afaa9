/*
 * A player widget that also binds a play button and a replay button, located by window paths, and
 * then builds a PlayReplayController for itself. Paths are stored relative to the parent of
 * TopWindow. start resolves the paths into button fields, and the button setters turn a chosen
 * button back into a path, so both directions use the same root.
 */
using Castle.Generics;

using System;
using System.Xml.Serialization;
using UnityEngine;
using Castle;
using Castle.Layouts;
using Castle.Units;

namespace CyleTia.Widgets
{
	[XmlType("CyleTia.Widgets.PlayReplayWidget")]
	public class PlayReplayWidget : PlayerWidget, iPlayReplayWidget_v1
	{
		private cuiButton playButton;
		public WindowPath PlayButtonPath = (WindowPath)String.Empty;


		private cuiButton replayButton;
		public WindowPath ReplayButtonPath = (WindowPath)String.Empty;

		public PlayReplayWidget()
		{

			this.PlayCondition = null;
			this.PauseCondition = null;
			this.StopCondition = null;

		}

		public override void start()
		{
			base.start();

			// base.start runs first so that TopWindow exists when the paths are resolved. The
			// buttons are looked up before the controller is rebuilt, and any earlier controller
			// is disposed so that repeated starts keep only one.
			findPlayButton();
			findReplayButton();

			if (this.controller != null)
			{
				this.controller.Dispose();
				this.controller = null;
			}
			this.controller = new PlayReplayController(this);

		}

		void findPlayButton()
		{
			// An empty path means no button is assigned. A path that resolves to nothing, or to a
			// window that is not a button, leaves the field at its previous value.
			if (PlayButtonPath != String.Empty)
			{
				cuiWindow temp = this.TopWindow.Parent.getWindowByPath(PlayButtonPath);
				if (temp != null && temp is cuiButton)
				{
					this.playButton = (cuiButton)temp;

				}
				else
				{
					Debug.Log("Cannot find PLAYBUTTON at path: " + PlayButtonPath);
				}
			}
			else
			{
				Debug.Log("PLAYBUTTON path is null");
			}
		}
		void findReplayButton()
		{
			if (ReplayButtonPath != String.Empty)
			{
				cuiWindow temp = this.TopWindow.Parent.getWindowByPath(ReplayButtonPath);
				if (temp != null && temp is cuiButton)
				{
					this.replayButton = (cuiButton)temp;
				}
				else
				{
					Debug.LogError("Cannot find REPLAYBUTTON at path: " + ReplayButtonPath);
				}
			}
			else
			{
				Debug.Log("REPLAYBUTTON path is null");
			}
		}
		[XmlIgnore]
		public cuiButton PlayButton
		{
			get
			{
				return this.playButton;
			}
			set
			{
				this.playButton = value;

				if (this.playButton != null)
				{
					// The path is stored relative to TopWindow.Parent, the same root
					// findPlayButton searches from. Assigning null resets the path to empty.
					this.PlayButtonPath = this.TopWindow.Parent.getPathToAnyRelative(
						this.playButton);
				}
				else
				{
					this.PlayButtonPath = (WindowPath)string.Empty;
				}

			}
		}
		[XmlIgnore]
		public cuiButton ReplayButton
		{
			get { return this.replayButton; }
			set
			{
				this.replayButton = value;

				if (this.replayButton != null)
				{
					// Same rule as PlayButton: relative to TopWindow.Parent, or empty when null.
					this.ReplayButtonPath = this.TopWindow.Parent.getPathToAnyRelative(
						this.replayButton);
				}
				else
				{
					this.ReplayButtonPath = (WindowPath)string.Empty;
				}
			}
		}


	}
}
