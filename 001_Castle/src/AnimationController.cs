/*
 * Contract for objects that play animations: callers drive them through play, pause, stop and
 * reset, read Progress and State, and subscribe to loop, state-change and stop events.
 */
using Castle.Generics;

namespace Castle
{
	/// <summary>
	/// Something that plays named animations: windows, scenes, input replays, window animators.
	/// </summary>
	public interface AnimationController
	{
		bool AutoPlay
		{
			get;
			set;
		}

		bool PlayAll
		{
			get;
			set;
		}

		bool Loop
		{
			get;
			set;
		}

		float Progress
		{
			get;
		}

		cuiAnimatedTexturedWindow.AnimationState State
		{
			get;
		}

		ObservableEvent onAnimationLoopDelegate
		{
			get;
			set;
		}

		/// <summary>
		/// Handlers receive the controller, a string and a
		/// cuiAnimatedTexturedWindow.AnimationState.
		/// </summary>
		ObservableEvent<AnimationController, string, cuiAnimatedTexturedWindow.AnimationState> OnAnimationStateChange
		{
			get;
			set;
		}

		ObservableEvent<AnimationController, string> OnStop
		{
			get;
			set;
		}

		void play(string animation = "");

		void pause(string animation = "");

		void stop(string animation = "");

		void reset();
	}
}
