using Castle.Generics;

namespace Castle
{
	/// <summary>
	/// An anchored textured window that plays: the movie anchors follow its state and loop flag.
	/// </summary>
	public interface cuiAnchoredAnimatedTexturedWindow : cuiAnchoredTexturedWindow
	{
		cuiAnimatedTexturedWindow.AnimationState State
		{
			get;
		}

		bool Loop
		{
			get;
			set;
		}

		ObservableEvent<AnimationController, string, cuiAnimatedTexturedWindow.AnimationState> OnAnimationStateChange
		{
			get;
			set;
		}

		event Defines.OnLoopStateChangeDelegate OnLoopStateChange;
	}
}
