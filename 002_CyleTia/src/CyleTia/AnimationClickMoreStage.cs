/*
 * A click-through stage that, once initialised against a unit, listens to an event found by path
 * and re-fires it as its own OnRequestPlayStage, so a containing widget can play this stage's
 * animation on demand.
 */
using CyleTia;
using System.Xml.Serialization;
using Castle.Generics;

namespace CyleTia
{
	[XmlType("CyleTia.AnimationClickMoreStage")]
	public class AnimationClickMoreStage : ClickMoreStage
	{
		public ObservableEvent<AnimationClickMoreStage> OnRequestPlayStage = new ObservableEvent<AnimationClickMoreStage>();
		
		public ObservableEventPathObject PlayStageAnimation = new ObservableEventPathObject();
		
		public AnimationClickMoreStage() : base()
		{
			
		}
		
		override public void init(UnitModel unit)
        {
			base.init(unit);
			
			// The path is resolved against the unit given to init; if nothing is found the stage
			// works as a plain ClickMoreStage and never requests a play.
			ObservableEventBase playAnimation = PathUtility.getEvent(PlayStageAnimation.ObservedEventPath, unit);
			
			if (playAnimation != null)
			{
				UnityEngine.Debug.Log("found event");
				playAnimation.onFire += requestPlayStage;
			}
		}
		
		private void requestPlayStage(ObservableEventBase sender)
		{
			UnityEngine.Debug.Log("requestPlayStage");
			OnRequestPlayStage.fire(this);
		}
	}
}
