namespace Castle
{
	/// <summary>
	/// The default window show animator: shows and hides the target at once.
	/// </summary>
	public class InstantOpenWindowAnimator : WindowShowAnimationController, System.IDisposable
	{
		private cuiWindow target;

		public InstantOpenWindowAnimator()
		{
		}

		public cuiWindow Target
		{
			get { return target; }
			set { target = value; }
		}

		public void AnimateShow()
		{
			if (target != null) target.Show = true;
		}

		public void AnimateHide()
		{
			if (target != null) target.Show = false;
		}

		public void end()
		{
		}

		/// <summary>
		/// Lets go of the target (the pop-up disposes its animator when it restarts).
		/// </summary>
		public void Dispose()
		{
			target = null;
		}
	}
}
