using UnityEngine;

namespace Castle
{
	/// <summary>
	/// The on-screen keyboard of the mobile text controls: show opens the engine's keyboard on the
	/// control's value, and each frame of the control's update copies the keyboard's text back
	/// until it is done, canceled or closed, or the control takes another text.
	/// </summary>
	public static class cuiVirtualKeyboard
	{
		public delegate void KeyboardCloseDelegate();

		public static event KeyboardCloseDelegate onKeyboardCloseEvent;

		private static TouchScreenKeyboard keyboard;
		private static cuiTextControlDynamic target;
		private static cuiWindow context;
		// The control's text as the keyboard last left it.
		private static string written;

		public static bool Visible
		{
			get { return keyboard != null; }
		}

		public static cuiTextControlDynamic Target
		{
			get { return target; }
		}

		/// <summary>
		/// Opens (show true) or closes the keyboard for the control, starting from value. The
		/// context window, when given, is shown while the keyboard is open.
		/// </summary>
		public static void show(bool show, cuiTextControlDynamic ctrl, TouchScreenKeyboardType type, string value, cuiWindow contextWindow, bool multiline, bool showInput, bool password)
		{
			close(false);
			if (!show || ctrl == null) return;
			target = ctrl;
			written = target.Value;
			context = contextWindow;
			TouchScreenKeyboard.hideInput = !showInput;
			keyboard = TouchScreenKeyboard.Open(value ?? string.Empty, type, false, multiline, password);
			if (context != null) context.Show = true;
			target.OnUpdateEvent += update;
		}

		private static void update()
		{
			if (keyboard == null || target == null) return;
			if (keyboard.wasCanceled)
			{
				close(true);
				return;
			}
			// The control's text changed from elsewhere (bound to another text): the keyboard's
			// text belongs to the old one, so it closes rather than copy it over.
			if (target.Value != written)
			{
				close(true);
				return;
			}
			if (!target.ReadOnly && target.Value != keyboard.text)
			{
				target.Value = keyboard.text;
				target.CursorPosition = target.Value.Length;
				written = target.Value;
			}
			if (keyboard.done || !keyboard.active)
			{
				close(true);
			}
		}

		private static void close(bool notify)
		{
			if (target != null) target.OnUpdateEvent -= update;
			if (context != null) context.Show = false;
			bool wasOpen = keyboard != null;
			if (keyboard != null) keyboard.active = false;
			keyboard = null;
			target = null;
			context = null;
			if (notify && wasOpen && onKeyboardCloseEvent != null) onKeyboardCloseEvent();
		}
	}
}
