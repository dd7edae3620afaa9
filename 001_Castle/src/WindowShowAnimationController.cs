namespace Castle
{
	/// <summary>
	/// Shows and hides a target window, animated or not.
	/// </summary>
	public interface WindowShowAnimationController
	{
		cuiWindow Target
		{
			get;
			set;
		}

		void AnimateShow();

		void AnimateHide();

		/// <summary>
		/// Ends any running animation at once, leaving the target in its final state.
		/// </summary>
		void end();
	}
}
