/*
 * Extends the click-through widget with an animated window, found by name under the unit's top
 * window when start runs. When a stage finishes it plays an animation index before the base class
 * advances, and when an AnimationClickMoreStage requests it, it plays that stage's index. start
 * has to run before stages fire, since it both finds the window and subscribes to the stage
 * requests.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;

using Castle;

namespace CyleTia
{
	[XmlType("CyleTia.AnimationClickMoreWidget")]	
	public class AnimationClickMoreWidget : ClickMoreWidget
	{
		private bool repeat = false;

		private cuiWindow topWindow;
		protected cuiAnimatedGameObjectWindow animationWindow;

		private string windowName = String.Empty;
		public AnimationClickMoreWidget() : base()
		{

		}

		public bool Repeat
		{
			get
			{
				return repeat;
			}
			set
			{
				repeat = value;
			}
		}
		
		public string WindowName
		{
			get
			{
				return windowName;
			}
			set
			{
				windowName = value;
			}
		}
		
		override public void start()
		{
			base.start();

			if(Unit != null) 
			{
				topWindow = Unit.TopWindow;
				
				if (topWindow != null)
				{
					cuiWindow animationWindowTest = topWindow.getWindowByName(windowName);
					
					// The as cast gives null if the named window is not an animated one, which
					// leaves animationWindow unset and skips every Play call.
					if (animationWindowTest != null)  
						animationWindow = animationWindowTest as cuiAnimatedGameObjectWindow;
				}
			}

			for(Int32 i =0; i < Stages.Count; i++)
			{
				if(Stages[i] is AnimationClickMoreStage)
				{
					Debug.Log("AnimationClickMoreWidget.start listen for events");
					(Stages[i] as AnimationClickMoreStage).OnRequestPlayStage += stageRequestPlay;
				}
			}
		}
		
		override protected void HandleDoneEvent(ClickMoreStage stage)
		{

			if (animationWindow != null)
			{
				// CurrentStage is read before the base call increments it: finishing stage 2 plays
				// index 3 with AutoPlay on, or replays index 2 with it off.
				if (animationWindow.AutoPlay == true)
					animationWindow.Play(CurrentStage + 1);
				else
					animationWindow.Play(CurrentStage);
			}
			
			base.HandleDoneEvent(stage);
		}

		protected void stageRequestPlay(AnimationClickMoreStage stage)
		{
			Debug.Log("AnimationClickMoreWidget.stageRequestPlay");
			// IndexOf gives -1 for a stage not in Stages, and that value goes to Play unchanged.
			if (animationWindow != null)
				animationWindow.Play(Stages.IndexOf(stage));
		}
	}
}
