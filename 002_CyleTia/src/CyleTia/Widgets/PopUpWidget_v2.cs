/*
 * Runs a popup whose show/hide animator class is chosen by name at start, and which fires events
 * when it is shown or hidden. start swaps in a fresh animator aimed at the top window, then starts
 * the PopUpController_v2. Show and Hide fall back to setting TopWindow.Show directly when no
 * animator exists.
 */
using UnityEngine;
using Castle;
using Castle.Generics;
using System.Xml.Serialization;

namespace CyleTia.Widgets
{
	[XmlType("CyleTia.Widgets.PopUpWidget_v2")]
	public class PopUpWidget_v2 : LayoutWidget, iPopupWidget
	{
		public bool DismissOnlyIfVisible;
		public bool HidePreventsShow;
		
		[Castle.Serialization.Attribute("EditorHide","",null)]
		public bool shown;
		
		[Castle.Serialization.Attribute("EditorHide","",null)]
		public bool isShowing;
		
		protected PopUpController_v2 gt = new PopUpController_v2();
		private WindowShowAnimationController animator;


		public bool  ShowOnce		= true;

		[Castle.Serialization.Attribute("EditorHide","",null)]
		[XmlIgnore]
		public ObservableEvent OnPopupShow = new ObservableEvent(); 

		[Castle.Serialization.Attribute("EditorHide","",null)]
		[XmlIgnore]
		public ObservableEvent OnPopupHide = new ObservableEvent(); 

		public string WindowShowAnimationControllerType = "Castle.InstantOpenWindowAnimator";

		
		public ConditionalEvent ShowConditions = new ConditionalEvent(false);
		public ConditionalEvent HideConditions = new ConditionalEvent(false);

		public PopUpWidget_v2()
		{
			DefaultLayout = "BookEditor/Resources/Layouts/Widgets/PopupWidget/PopupWidget.xml";
			DefaultMainText = "$Project_DefaultPageMainText";
			DefaultEtcText = "$Project_DefaultPageEtcText";
		}
	
		
		[XmlIgnore]
		public virtual bool isDone
		{ get { return !isShowing && ShowOnce && shown; } }

		protected override void loadUI()
		{}



		public override void start()
		{
			base.start();


			try
			{
				// A configuration naming ExpandDownWindowAnimator is rewritten to
				// ExpandTopLeft_BottomRightWindowAnimator, and the field keeps the new name.
				if(WindowShowAnimationControllerType == "Castle.ExpandDownWindowAnimator")
				{ WindowShowAnimationControllerType = "Castle.ExpandTopLeft_BottomRightWindowAnimator"; }

				// An animator from an earlier start is ended and disposed before the new one
				// replaces it.
				if(animator != null)
				{
					animator.end();
					((System.IDisposable)animator).Dispose();
					animator = null;
				}
				// If resolving or creating the type throws, the exception is logged, animator
				// stays null, and gt still starts.
				System.Type type = Castle.Serialization.SerializationInfo.GetType(WindowShowAnimationControllerType);
				animator = (WindowShowAnimationController)System.Activator.CreateInstance(type);
				animator.Target = TopWindow;
			}
			catch(System.Exception exc) {Debug.LogException(exc);}

			gt.start(this);
		}
		
		public override void end()
		{
			base.end();
			if(animator!=null)
			{animator.end();}
		}
		
		public void Show()
		{
			if(ShowOnce && shown)
			{return;}
			
			
			// OnPopupShow fires whenever ShowOnce does not block, even if the window is already
			// visible.
			OnPopupShow.fire();
			
			isShowing = true;
			if(!TopWindow.Show)
			{
				if(animator!=null)
				{animator.AnimateShow();}
				else {TopWindow.Show = true;}
			}
		}
		
		public void Hide()
		{
			// When the popup is neither flagged as showing nor visible, nothing happens and
			// OnPopupHide does not fire.
			if(!isShowing && !TopWindow.Show)
			{ return; }

			isShowing = false;
			
			if(animator!=null)
			{	animator.AnimateHide();	}
			else 
			{	TopWindow.Show = false;	}

			
			OnPopupHide.fire();
		}
		
	}
}
