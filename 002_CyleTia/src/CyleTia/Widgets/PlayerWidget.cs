/*
 * A layout widget that drives an animation controller through play, pause and stop conditions. The
 * animation controller is stored as an ObjectPath for serialization and looked up again at start.
 * The three ConditionalEvents are resolved through the widget's path resolver. start then builds a
 * new PlayerController around this widget, disposing any earlier one. The OnPlay, OnPause and
 * OnStop events are exposed for other code to fire or observe; nothing here fires them.
 */
using UnityEngine;
using System.Xml.Serialization;
using Castle;
using Castle.Generics;
using Castle.Layouts;

namespace CyleTia.Widgets
{	
	[XmlType("CyleTia.Widgets.PlayerWidget")]
	public class PlayerWidget : LayoutWidget, iPlayerWidget_v1
	{	
		//******************************************
		public ObjectPath AnimationControllerPath = string.Empty;

		//****************************
		private ConditionalEvent _PlayCondition;
		//****************************
		private ConditionalEvent _PauseCondition;
		//****************************
		private ConditionalEvent _StopCondition;
		//*****************************
		private ObservableEvent<iPlayerWidget_v1> _OnPlay = new ObservableEvent<iPlayerWidget_v1>();
		private ObservableEvent<iPlayerWidget_v1> _OnPause = new ObservableEvent<iPlayerWidget_v1>();
		private ObservableEvent<iPlayerWidget_v1> _OnStop = new ObservableEvent<iPlayerWidget_v1>();
		//******************************************
		private string _AnimationName = string.Empty;
		
		//******************************************
		private AnimationController animationController = null;
		protected PlayerController controller=null;
		//******************************************

		//**************************
		public PlayerWidget() :base()
		{
			DefaultLayout="BookEditor/Resources/Layouts/Widgets/PlayerWidget/PlayerWidget.xml";
			// Each condition starts as a fresh ConditionalEvent built with false. Deserialization
			// can replace these through the public setters.
			PlayCondition =new ConditionalEvent(false);
			PauseCondition =new ConditionalEvent(false);
			StopCondition =new ConditionalEvent(false);
		}
		#region Form API
		public ConditionalEvent PlayCondition{get{return _PlayCondition;}set{_PlayCondition=value;}}
		//**************************************************
		public ConditionalEvent PauseCondition{get{return _PauseCondition;}set{_PauseCondition=value;}}
		//**************************************************
		public ConditionalEvent StopCondition{get{return _StopCondition;}set{_StopCondition=value;}}
		#endregion
		#region iPlayerWidget_v1 implementation
		//************************
		[XmlIgnore]public ObservableEvent<iPlayerWidget_v1> OnPlay{get{return _OnPlay;}set{_OnPlay=value;}}
		[XmlIgnore]public ObservableEvent<iPlayerWidget_v1> OnPause{get{return _OnPause;}set{_OnPause=value;}}
		[XmlIgnore]public ObservableEvent<iPlayerWidget_v1> OnStop{get{return _OnStop;}set{_OnStop=value;}}
		//************************
		public string AnimationName{get{return _AnimationName;}set{_AnimationName=value;}}

		//*****************************
		[XmlIgnore]
		public AnimationController AnimatedController
		{
			get{return animationController;}
			set{
				Debug.Log ("Trying to set AnimatedController");
				animationController=value;
				if(animationController!=null)
				{
					// Windows are located relative to TopWindow, and widgets through their own
					// path. An object that is neither keeps the previous path unchanged.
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
			findAnimatedWindow();

			// Conditions are null-checked because their public setters accept null. A null
			// condition is simply left unresolved.
			if(PlayCondition!=null)
			{
				PlayCondition.resolve(new ObservableEventPathResolverDel(ObservableEventPathResolverDel));
			}
			if(PauseCondition!=null)
			{
				PauseCondition.resolve(new ObservableEventPathResolverDel(ObservableEventPathResolverDel));
			}
			if(StopCondition!=null)
			{
				StopCondition.resolve(new ObservableEventPathResolverDel(ObservableEventPathResolverDel));
			}
			//------------------------------------------------------
			//-----------------------------
			if(controller!=null)
			{
				// Disposing first ensures that a second start does not leave the previous
				// PlayerController alive next to the new one.
				controller.Dispose();
				controller=null;
			}
			controller = new PlayerController(this);

		}
		
		//***********************************
		public void findAnimatedWindow()
		{
			if(AnimationControllerPath != string.Empty)
			{
				// Looked up within Unit. If nothing is found, or the object is not an
				// AnimationController, the field keeps its earlier value rather than being
				// cleared.
				object obj = PathUtility.getObject(AnimationControllerPath,Unit);
				if(obj!=null && obj is AnimationController)
				{
					animationController = (AnimationController)obj;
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
