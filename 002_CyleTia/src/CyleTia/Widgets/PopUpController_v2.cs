using Castle.Generics;

namespace CyleTia.Widgets
{
	/// <summary>
	/// Shows a PopUpWidget_v2's window as its saved isShowing says and binds its ShowConditions and
	/// HideConditions to Show and Hide. Hiding a showing pop-up marks it shown (so a ShowOnce
	/// pop-up stays hidden); with HidePreventsShow a hide marks it shown even before it showed;
	/// with DismissOnlyIfVisible the hide conditions act only while it shows. start may run again:
	/// it rebinds to the widget given.
	/// </summary>
	public class PopUpController_v2
	{
		private PopUpWidget_v2 widget;

		public PopUpController_v2()
		{
		}

		public void start(PopUpWidget_v2 widget)
		{
			unbind();
			this.widget = widget;
			// The window starts as the saved state left it.
			widget.TopWindow.Show = widget.isShowing;
			if (widget.ShowConditions != null)
			{
				widget.ShowConditions.resolve(widget.ObservableEventPathResolverDel);
				widget.ShowConditions.Event += onShowConditions;
			}
			if (widget.HideConditions != null)
			{
				widget.HideConditions.resolve(widget.ObservableEventPathResolverDel);
				widget.HideConditions.Event += onHideConditions;
			}
		}

		private void unbind()
		{
			if (widget == null)
			{
				return;
			}
			if (widget.ShowConditions != null)
			{
				widget.ShowConditions.Event -= onShowConditions;
			}
			if (widget.HideConditions != null)
			{
				widget.HideConditions.Event -= onHideConditions;
			}
			widget = null;
		}

		private void onShowConditions(ConditionalEvent sender)
		{
			widget.Show();
		}

		private void onHideConditions(ConditionalEvent sender)
		{
			if (widget.DismissOnlyIfVisible && !widget.isShowing)
			{
				return;
			}
			if (widget.isShowing || widget.HidePreventsShow)
			{
				widget.shown = true;
			}
			widget.Hide();
		}
	}
}
