/*
 * A widget that can be shown and hidden on demand.
 */
using Castle;

namespace CyleTia.Widgets
{
    public interface iPopupWidget : IWidget
    {
		void Show();
		void Hide();
    }
}
