/*
 * A popup player widget that keeps six conditions, a list of animation clip names and a path to an
 * AnimationController_v2. start locates the animation controller, then resolves every condition
 * through the widget's path resolver. It also hooks the play condition to OnPlay, which plays on
 * that controller; end unhooks it. CurrentAnimation passes an index to the controller and keeps
 * CurrentAnimationName matched to the clip list. The protected controller field is never assigned
 * in this class and is left to subclasses.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml.Serialization;
using Castle;
using Castle.Generics;

namespace CyleTia.Widgets
{	
	[XmlType("CyleTia.Widgets.PlayerWidget_v2")]
	public class PlayerWidget_v2 : PopUpWidget_v2
	{	
		//*****************************
		public ConditionalEvent PlayCondition = new ConditionalEvent(false);
		public ConditionalEvent PauseCondition = new ConditionalEvent(false);
		public ConditionalEvent StopCondition = new ConditionalEvent(false);
		public ConditionalEvent NextCondition = new ConditionalEvent(false);
		public ConditionalEvent PrevCondition = new ConditionalEvent(false);
		public ConditionalEvent ResetCondition = new ConditionalEvent(false);
		//*****************************
		[XmlArray("AnimationClips")][XmlArrayItem("AnimationClip")]
		public List<string> AnimationNames = new List<string>();
		
		//******************************************
		public ObjectPath AnimationControllerPath = string.Empty;

		//******************************************
		private AnimationController_v2 animationController = null;
		protected PlayerController_v2 controller=null;
		//******************************************

		//**************************
		public PlayerWidget_v2() : base()
		{
			DefaultLayout = "BookEditor/Resources/Layouts/Widgets/PlayerWidget/PlayerWidget.xml";
		}		
		#region Form API
		//*************************
		public int CurrentAnimation
		{
			// With no controller, the index reads as 0 and setting it has no effect.
			get{return AnimatedController==null ? 0 : AnimatedController.CurrentAnimation; }
			set{
				if(AnimatedController!=null)
				{
					AnimatedController.CurrentAnimation = value;
					// Reads the index back from the controller and updates the name only when that
					// index falls inside the list. For example, with three clips, setting 1 picks
					// AnimationNames[1]. Setting 5 leaves CurrentAnimationName unchanged.
					if(AnimatedController.CurrentAnimation>=0 
					   && AnimatedController.CurrentAnimation<AnimationNames.Count)
					{
						CurrentAnimationName = AnimationNames[AnimatedController.CurrentAnimation];
					}

				}
			}
		}
		//*************************
		public string CurrentAnimationName{get;set;}
		//*****************************
		[XmlIgnore]
		public AnimationController_v2 AnimatedController
		{
			get{return animationController;}			
			set{
				Debug.Log ("Trying to set AnimatedController");
				animationController=value;
				if(animationController!=null)
				{
					// An object that is neither a cuiWindow nor a Widget keeps the previous path.
					if(animationController is cuiWindow)
					{
						AnimationControllerPath = PathUtility.getPath(TopWindow, (cuiWindow)animationController);
					}
					else if (animationController is Widget)
					{
						AnimationControllerPath = PathUtility.getPath((Widget)animationController);
					}					
					Debug.Log("animControllerPath: "+AnimationControllerPath.str);
				}
				else
				{
					Debug.Log("animController is NULL");
					AnimationControllerPath = string.Empty;
				}
				
			}
		}
		#endregion
		
		//**************************
		public override void start ()
		{
			base.start ();
			// The controller is looked up before any condition is resolved or hooked, so OnPlay
			// reads the field as set by this start.
			findAnimatedWindow();
			//------------------------------------
			if(PlayCondition!=null)
			{
				PlayCondition.resolve(new ObservableEventPathResolverDel(ObservableEventPathResolverDel));
			}
			// Play is the only condition bound to a handler here; the others are only resolved.
			// This handler is added on every start and removed in end, and it runs outside the
			// null check above.
			PlayCondition.Event.onFire+=new SenderDelegate<ObservableEventBase>(OnPlay);			
			//=========
			if(PauseCondition!=null)
			{
				PauseCondition.resolve(new ObservableEventPathResolverDel(ObservableEventPathResolverDel));				
			}
			//=========
			if(StopCondition!=null)
			{
				StopCondition.resolve(new ObservableEventPathResolverDel(ObservableEventPathResolverDel));				
			}
			//=========
			if(NextCondition!=null)
			{
				NextCondition.resolve(new ObservableEventPathResolverDel(ObservableEventPathResolverDel));				
			}
			//=========
			if(PrevCondition!=null)
			{
				PrevCondition.resolve(new ObservableEventPathResolverDel(ObservableEventPathResolverDel));				
			}
			//=========
			if(ResetCondition!=null)
			{
				ResetCondition.resolve(new ObservableEventPathResolverDel(ObservableEventPathResolverDel));				
			}
		}
		public override void end()
		{
			base.end();
			// A new delegate to the same method on this instance compares equal to the one added
			// in start, so this removes that handler.
			PlayCondition.Event.onFire-=new SenderDelegate<ObservableEventBase>(OnPlay);
		}
		//********************************
		private void OnPlay(ObservableEventBase sender)
		{
			// Plays with an empty clip name when a controller was found; a failed lookup leaves
			// it null.
			if(animationController!=null)
			{
				animationController.play(string.Empty);
			}
		}
		
		//***********************************
		public void findAnimatedWindow()
		{
			if(AnimationControllerPath != string.Empty)
			{
				// Searched within Unit. Only an AnimationController_v2 is accepted, and on a miss
				// the previous controller is kept.
				object obj = PathUtility.getObject(AnimationControllerPath,Unit);
				if(obj!=null && obj is AnimationController_v2)
				{
					animationController = (AnimationController_v2)obj;
				}
				else 
				{
					Debug.LogError("Cannot find animatedWindow at path: "+AnimationControllerPath);
				}
			}
			else
			{
				Debug.Log("AnimationControllerPath is empty");
			}			
		}

	}
}
