using System.Collections.Generic;
using Castle.Generics;

namespace Castle
{
	/// <summary>
	/// An animation controller with a list of animations and per-animation play, pause and stop
	/// events.
	/// </summary>
	public interface AnimationController_v2
	{
		ObservedList<string> Animations
		{
			get;
			set;
		}

		int CurrentAnimation
		{
			get;
			set;
		}

		List<ObservableEvent<AnimationController_v2>> OnStop_v2
		{
			get;
			set;
		}

		List<ObservableEvent<AnimationController_v2>> OnPlay
		{
			get;
			set;
		}

		List<ObservableEvent<AnimationController_v2>> OnPause
		{
			get;
			set;
		}

		ObservableEvent<AnimationController_v2, string, cuiAnimatedTexturedWindow.AnimationState> OnAnimationStateChange_v2
		{
			get;
			set;
		}

		void play(string animation = "");

		void pause(string animation = "");

		void stop(string animation = "");
	}
}
