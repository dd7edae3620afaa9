/*
 * A popup version of the player widget that drives an animation controller from play, pause and
 * stop conditions and also carries a serialized list of keyframes. The setup mirrors the layout
 * variant: the controller is saved as a path and found again at start, and the conditions are
 * resolved with the widget's resolver. start then replaces two helpers in turn, a PlayerController
 * and then a PlayerFramesController. Any helper left from an earlier start is disposed first, and
 * both are constructed with this widget.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml.Serialization;
using Castle;
using Castle.Generics;
using Castle.Layouts;




namespace CyleTia.Widgets
{
	[XmlType("CyleTia.Widgets.PlayerWidget_v1_Popup")]
	public class PlayerWidget_v1_Popup : PopUpWidget_v2 , iPlayerWidget_v1, iPlayerWidgetWithKeyframes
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
		/// <summary>
		/// Keyframe helper, created after the main controller at each start and disposed before it
		/// is recreated.
		/// </summary>
		private PlayerFramesController subController_Keys=null;
		protected PlayerController controller=null;
		//******************************************

		//**************************
		public PlayerWidget_v1_Popup() :base()
		{
			DefaultLayout="BookEditor/Resources/Layouts/Widgets/PlayerWidget/PlayerWidget.xml";
			PlayCondition =new ConditionalEvent(false);
			PauseCondition =new ConditionalEvent(false);
			StopCondition =new ConditionalEvent(false);
			// ShowConditions and ShowOnce come from the popup base. This widget builds the show
			// condition with true, unlike the play conditions, and allows the popup to show more
			// than once.
			ShowConditions = new ConditionalEvent(true);

			ShowOnce =false;
		}
		#region Form API
		public ConditionalEvent PlayCondition{get{return _PlayCondition;}set{_PlayCondition=value;}}
		//**************************************************
		public ConditionalEvent PauseCondition{get{return _PauseCondition;}set{_PauseCondition=value;}}
		//**************************************************
		public ConditionalEvent StopCondition{get{return _StopCondition;}set{_StopCondition=value;}}
		//***********************************************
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
					// A cuiWindow controller gets a path relative to TopWindow, and a Widget gets
					// its own path. Anything else leaves the previous AnimationControllerPath in
					// place.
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
					// Clearing the path makes the next start log an empty path instead of
					// resolving a stale one.
					AnimationControllerPath = string.Empty;
				}
				
			}
		}
		#endregion
		#region iPlayerWidgetWithKeyframes implementation
		//********************************************
		private List<PlayerKeyFrame> _KeyFrames = new List<PlayerKeyFrame>();
		/// <summary>
		/// Serialized as a KeyFrames element whose items are named after the keyframe's XmlType.
		/// Each PlayerKeyFrame carries its own UID and Name attributes.
		/// </summary>
		[XmlArray("KeyFrames")][XmlArrayItem("CyleTia.Widgets.PlayerKeyFrame")]
		public List<PlayerKeyFrame> KeyFrames{get{return _KeyFrames;}set{_KeyFrames=value;}}		
		#endregion
		//**************************
		public override void start ()
		{
			base.start ();
			findAnimatedWindow();
			
			// The null checks guard against the public setters having been given null. A null
			// condition is left unresolved.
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
				controller.Dispose();
				controller=null;
			}
			controller = new PlayerController(this);


			// Rebuilt after the main controller on every start. Disposing the old one first keeps
			// a single keyframe helper per widget.
			if(subController_Keys!=null)
			{
				subController_Keys.Dispose();
				subController_Keys=null;
			}
			subController_Keys = new PlayerFramesController(this);
		}
		//***********************************
		public void findAnimatedWindow()
		{
			if(AnimationControllerPath != string.Empty)
			{
				// Searches for the path within Unit. A miss or a result that is not an
				// AnimationController is logged, and animationController keeps its previous value.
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
