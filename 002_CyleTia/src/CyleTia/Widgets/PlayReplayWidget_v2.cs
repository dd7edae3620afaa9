/*
 * Binds play, replay, next, previous and reset buttons to a player widget by storing each button
 * as a path and resolving it at start. The public path fields are what gets serialized. The button
 * properties are XmlIgnore and rewrite the matching path whenever a button is assigned. start runs
 * the base start, resolves all five paths against TopWindow.Parent and resets the current
 * animation index to 0. It then builds a fresh PlayReplayController_v2 around this widget,
 * disposing any controller left from an earlier start.
 */
using UnityEngine;
using System;
using System.Xml.Serialization;
using Castle;
using Castle.Generics;



namespace CyleTia.Widgets
{
	[XmlType("CyleTia.Widgets.PlayReplayWidget_v2")]
	public class PlayReplayWidget_v2 : PlayerWidget_v2
	{
		/// <summary>
		/// These hold the resolved buttons. Each stays null when its path is empty, cannot be
		/// resolved, or points at a window that is not a cuiButton.
		/// </summary>
		private cuiButton playButton = null;
		private cuiButton replayButton = null;
		private cuiButton nextButton = null;
		private cuiButton prevButton = null;
		private cuiButton resetButton = null;
		

		/// <summary>
		/// Serialized button locations, relative to TopWindow.Parent. An empty path means the
		/// button is not configured and its lookup is skipped.
		/// </summary>
		public WindowPath PlayButtonPath = string.Empty;
		public WindowPath ReplayButtonPath = string.Empty;
		public WindowPath NextButtonPath = string.Empty;
		public WindowPath PrevButtonPath = string.Empty;
		public WindowPath ResetButtonPath = string.Empty;


		public PlayReplayWidget_v2() : base()
		{
		}
		
		//**************************
		public override void start()
		{
			base.start ();
			findPlayButton();
			findReplayButton();
			findNextButton();
			findPrevButton();
			findResetButton();

			// Runs after base.start has looked up the animation controller. If no controller was
			// found, the setter does nothing and the getter keeps returning 0.
			CurrentAnimation = 0;

			if(controller!=null)
			{
				// Disposing before replacing means repeated start calls leave one live controller
				// instead of stacking them.
				controller.Dispose();
				controller=null;
			}
			controller = new PlayReplayController_v2 (this);
		}
		//**************************

		//**************************
		private void findPlayButton()
		{
			// The cast compares the path's string form. An empty path skips the lookup and only
			// logs.
			if((string)PlayButtonPath!=string.Empty)
			{
				cuiWindow window = TopWindow.Parent.getWindowByPath(PlayButtonPath);
				// The type test also rejects a window that exists at the path but is not a button,
				// and logs it the same way as a missing one.
				if(window!=null && window is cuiButton)
				{
					playButton = (cuiButton)window;								
				}
				else
				{
					Debug.Log("Cannot find PLAYBUTTON at path: "+PlayButtonPath);
				}
			}
			else
			{
				Debug.Log("PLAYBUTTON path is null");
			}
		}
		//**************************
		private void findReplayButton()
		{
			if((string)ReplayButtonPath!=string.Empty)
			{
				cuiWindow window = TopWindow.Parent.getWindowByPath(ReplayButtonPath);
				if(window!=null && window is cuiButton)
				{
					replayButton = (cuiButton)window;								
				}
				else
				{
					Debug.LogError("Cannot find REPLAYBUTTON at path: "+ReplayButtonPath);
				}
			}
			else
			{
				Debug.Log("REPLAYBUTTON path is null");
			}
		}
		//**************************
		private void findNextButton()
		{
			// Unlike the other lookups, a missing or non-button window is ignored silently here.
			// Any exception thrown during the lookup is logged with its stack trace and not
			// rethrown, so start goes on to the remaining buttons.
			try
			{
				if((string)NextButtonPath!=string.Empty)
				{
					cuiWindow window = TopWindow.Parent.getWindowByPath(NextButtonPath);
					if(window!=null)
					{
						if(window is cuiButton)
						{
							nextButton = (cuiButton)window;								
						}
					}	
				}
			}
			catch(Exception exc)
			{
				Debug.Log(exc.Message+" : "+exc.StackTrace);
			}
		}
		//**************************
		private void findPrevButton()
		{

			if((string)PrevButtonPath!=string.Empty)
			{
				cuiWindow window = TopWindow.Parent.getWindowByPath(PrevButtonPath);
				if(window!=null && window is cuiButton)
				{
					prevButton = (cuiButton)window;								
				}
				else
				{
					Debug.LogError("Cannot find PREVBUTTON at path: "+PrevButtonPath);
				}
			}
			else
			{
				Debug.Log("PREVBUTTON path is null");
			}
		}
		//**************************
		private void findResetButton()
		{
			if((string)ResetButtonPath!=string.Empty)
			{
				cuiWindow window = TopWindow.Parent.getWindowByPath(ResetButtonPath);
				if(window!=null && window is cuiButton)
				{
					resetButton = (cuiButton)window;								
				}
				else
				{
					Debug.LogError("Cannot find RESETBUTTON at path: "+ResetButtonPath);
				}
			}
			else
			{
				Debug.Log("RESETBUTTON path is null");
			}
		}
		
		//***************************
		#region outputs
		[XmlIgnore]
		public cuiButton PlayButton
		{
			get{return playButton;}
			set{playButton=value;
				// Assigning a button keeps the serialized path in sync. Assigning null clears the
				// path, so the next start skips the lookup.
				if(playButton!=null)PlayButtonPath=TopWindow.Parent.getPathToAnyRelative(playButton);
				else PlayButtonPath=string.Empty;}
		}
		[XmlIgnore]
		public cuiButton ReplayButton
		{
			get{return replayButton;}
			set{replayButton=value;
				// Relative to TopWindow.Parent, the same root findReplayButton searches from.
				if(replayButton!=null)ReplayButtonPath=TopWindow.Parent.getPathToAnyRelative(replayButton);
				else ReplayButtonPath=string.Empty;}
		}
		[XmlIgnore]
		public cuiButton NextButton
		{
			get{return nextButton;}
			set{nextButton=value;
				if(nextButton!=null)NextButtonPath=TopWindow.Parent.getPathToAnyRelative(nextButton);
				else NextButtonPath=string.Empty;}
		}
		[XmlIgnore]
		public cuiButton PrevButton
		{
			get{return prevButton;}
			set{prevButton=value;
				if(prevButton!=null)PrevButtonPath=TopWindow.Parent.getPathToAnyRelative(prevButton);
				else PrevButtonPath=string.Empty;}
		}
		[XmlIgnore]
		public cuiButton ResetButton
		{
			get{return resetButton;}
			set{resetButton=value;
				if(resetButton!=null)ResetButtonPath=TopWindow.Parent.getPathToAnyRelative(resetButton);
				else ResetButtonPath=string.Empty;}
		}
		#endregion
	}
}
