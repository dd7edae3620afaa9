/*
 * A named, uniquely identified keyframe that, once started, runs a main-thread timer for
 * Duration_Sec and then raises its end event. start replaces any running timer, marks the frame as
 * fired and raises OnStart. When the timer fires it calls end, which removes the handler, stops
 * and drops the timer, and raises OnEnd. reset cancels the timer without raising OnEnd and is the
 * only place Fired goes back to false.
 */
using UnityEngine;
using System.Xml;
using System.Xml.Serialization;
using Castle;
using Castle.Generics;

namespace CyleTia.Widgets
{
	[XmlType("CyleTia.Widgets.PlayerKeyFrame")]
	public class PlayerKeyFrame : iGloballyUniqueID, iNamed, MemberItem_PathUtilityFindable
	{
		public enum PlayerKeyFrameAction { None = 0,Freeze }

		private ObservableEvent<PlayerKeyFrame> _OnStart = new ObservableEvent<PlayerKeyFrame>();
		private ObservableEvent<PlayerKeyFrame> _OnEnd = new ObservableEvent<PlayerKeyFrame>();



		//***************************
		public PlayerKeyFrameAction Action = PlayerKeyFrameAction.None;

		private Castle.Utilities.SimpleMainThreadTimer durationTimer;
		
		private float _ProgressValue;
		private float _Duration;
		/// <summary>
		/// Set by start and cleared only by reset. end leaves it true, so a frame that has played
		/// through still reports Fired.
		/// </summary>
		private bool _fired=false;

		//***************************
		
		public PlayerKeyFrame()
		{
			generateGUID();
			// Name defaults to the fresh UID. During deserialization, the UID and Name attributes
			// overwrite these defaults after the constructor runs.
			Name = UID;
		}
		
		//***************************
		public float ProgressValue
		{
			get{return _ProgressValue;}
			set{_ProgressValue=value;}
		}
		//***************************
		public float Duration_Sec
		{
			get{return _Duration;}
			set{_Duration=value;}
		}
		//***************************
		[XmlIgnore]public ObservableEvent<PlayerKeyFrame> OnStart{get{return _OnStart;}set{_OnStart=value;}}
		[XmlIgnore]public ObservableEvent<PlayerKeyFrame> OnEnd{get{return _OnEnd;}set{_OnEnd=value;}}
		[XmlIgnore]public bool Fired{get{return _fired;}}
		//***************************
		public void start()
		{
			if(durationTimer!=null)
			{
				// Removing with a new delegate works because delegates to the same method on the
				// same instance compare equal. Unhooking first keeps the old timer from calling
				// end after the restart.
				durationTimer.onFire-=new  Delegate(durationFired);	
				durationTimer.stop();		
				durationTimer=null;
			}
			durationTimer = new Castle.Utilities.SimpleMainThreadTimer(Duration_Sec, null);
			durationTimer.onFire+=new Delegate(durationFired);
			durationTimer.start();
			_fired=true;


			OnStart.fire(this);
		}
		
		//***************************
		//***************************
		private void durationFired()
		{
			end();
		}
		//***************************
		public void end()
		{
			if(durationTimer!=null)
			{
				durationTimer.onFire-=new  Delegate(durationFired);	
				durationTimer.stop();		
				durationTimer=null;
			}
			OnEnd.fire(this);
		}
		//***************************
		public void reset()
		{
			if(durationTimer!=null)
			{
				durationTimer.onFire-=new  Delegate(durationFired);	
				durationTimer.stop();		
				durationTimer=null;
			}
			_fired=false;	
		}
		//***************************
		#region iGloballyUniqueID implementation
		private string _UID=string.Empty;
		[XmlAttribute("UID")]
		public string UID{get{return _UID;}set{_UID=value;}}
		
		//***********************************
		public void generateGUID()
		{
			_UID= System.Guid.NewGuid().ToString();
		}
		#endregion
		//***********************************
		private string _Name=string.Empty;
		[XmlAttribute("Name")]
		public string Name{get{return _Name;}set{_Name=value;}}
	}
}
