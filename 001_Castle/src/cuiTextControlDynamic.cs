using System.Text;
using Castle.Units;
using UnityEngine;

namespace Castle
{
	/// <summary>
	/// Editable text: the focused control takes typed characters at its cursor (Input.inputString,
	/// with '\b' for backspace and '\n' for Enter), Delete and the arrow keys. Read-only controls
	/// refuse typing. Mobile variants hand the editing to cuiVirtualKeyboard.
	/// </summary>
	public class cuiTextControlDynamic : cuiTextControl
	{
		public enum TextFieldMode
		{
			Normal,
			Password,
			Num_Only
		}

		public const char PASSWORD_CHAR = '*';

		protected bool readOnly = false;
		protected int cursorPosition = 0;
		protected TextFieldMode mode = TextFieldMode.Normal;
		protected cuiWindow contextWindow;

		public event Defines.SetStringDelegate onValueChange;

		protected cuiTextControlDynamic(cuiWindow parent, string name) : base(parent, name)
		{
			init();
		}

		protected cuiTextControlDynamic(cuiWindow parent, string val, string name) : base(parent, val, name)
		{
			init();
		}

		protected cuiTextControlDynamic(cuiWindow parent, dtTextInterface text, string name) : base(parent, text, name)
		{
			init();
		}

		private void init()
		{
			cursorPosition = Value.Length;
			onWindowFocus += handle_OnFocus;
		}

		#region state
		public bool ReadOnly
		{
			get { return readOnly; }
			set
			{
				if (readOnly == value) return;
				readOnly = value;
				sendCursorShowChange(ShowCursor);
			}
		}

		public bool Focused
		{
			get { return WindowManager != null && WindowManager.FocusedWindow == this; }
			set
			{
				if (WindowManager == null || value == Focused) return;
				if (value) WindowManager.setWindowFocus(this);
				else WindowManager.FocusedWindow = null;
			}
		}

		public TextFieldMode Mode
		{
			get { return mode; }
			set
			{
				mode = value;
				sendOnSetText();
			}
		}

		public override int CursorPosition
		{
			get { return cursorPosition; }
			set
			{
				int pos = Mathf.Clamp(value, 0, Value.Length);
				if (pos == cursorPosition) return;
				cursorPosition = pos;
				sendCursorPositionChange();
			}
		}

		/// <summary>
		/// The cursor shows while the control has focus and can be edited.
		/// </summary>
		public override bool ShowCursor
		{
			get { return Focused && !readOnly; }
			set { }
		}

		/// <summary>
		/// The text as drawn: plain, masked in password mode.
		/// </summary>
		public override string DrawValue
		{
			get
			{
				string value = Value;
				return mode == TextFieldMode.Password ? new string(PASSWORD_CHAR, value.Length) : value;
			}
		}

		public virtual Vector2i CursorScreenPosition
		{
			get { return getScreenPos(); }
		}

		/// <summary>
		/// The IMGUI style the text is measured and drawn with.
		/// </summary>
		protected virtual GUIStyle getRenderStyle()
		{
			return font != null ? font.UnityStyle : GUIStyle.none;
		}

		private void handle_OnFocus(cuiWindow sender, bool focused)
		{
			sendCursorShowChange(ShowCursor);
		}

		protected override void handle_TextValueChange(string newValue)
		{
			if (cursorPosition > Value.Length) cursorPosition = Value.Length;
			base.handle_TextValueChange(newValue);
			if (onValueChange != null) onValueChange(Value);
		}
		#endregion

		#region mobile keyboard settings
		/// <summary>
		/// The window the on-screen keyboard shows the field in (mobile).
		/// </summary>
		public cuiWindow ContextWindow
		{
			get { return contextWindow; }
			set { contextWindow = value; }
		}

		public TouchScreenKeyboardType VirtualKeyboardType { get; set; } = TouchScreenKeyboardType.Default;

		public bool VirtualKeyboardMultiLine { get; set; } = false;

		public bool ShowInput { get; set; } = true;
		#endregion

		#region typing
		protected override void receiveKeyInput(cuiKeyEvent keyEvent)
		{
			base.receiveKeyInput(keyEvent);
			if (!Focused || readOnly || keyEvent.Used) return;
			string value = Value;
			int cursor = Mathf.Clamp(cursorPosition, 0, value.Length);
			StringBuilder text = new StringBuilder(value);
			bool edited = false;
			string typed = keyEvent.rawValue ?? string.Empty;
			for (int i = 0; i < typed.Length; ++i)
			{
				char c = typed[i];
				if (c == '\b')
				{
					if (cursor > 0)
					{
						text.Remove(cursor - 1, 1);
						--cursor;
						edited = true;
					}
				}
				else if (c == '\n' || c == '\r')
				{
					if (multiline)
					{
						text.Insert(cursor++, '\n');
						edited = true;
					}
				}
				else if (!char.IsControl(c) && (mode != TextFieldMode.Num_Only || char.IsDigit(c) || c == '.' || c == '-'))
				{
					text.Insert(cursor++, c);
					edited = true;
				}
			}
			if (keyEvent.isKey(Defines.Keycode.DELETE, cuiKeyEvent.KeyState.PRESS) && cursor < text.Length)
			{
				text.Remove(cursor, 1);
				edited = true;
			}
			if (edited)
			{
				cursorPosition = cursor;
				Value = text.ToString();
				sendCursorPositionChange();
				keyEvent.use();
				return;
			}
			if (keyEvent.isKey(Defines.Keycode.LEFT, cuiKeyEvent.KeyState.PRESS))
			{
				CursorPosition = cursor - 1;
			}
			else if (keyEvent.isKey(Defines.Keycode.RIGHT, cuiKeyEvent.KeyState.PRESS))
			{
				CursorPosition = cursor + 1;
			}
			else if (multiline && keyEvent.isKey(Defines.Keycode.UP, cuiKeyEvent.KeyState.PRESS))
			{
				lineShiftCursor(-1);
			}
			else if (multiline && keyEvent.isKey(Defines.Keycode.DOWN, cuiKeyEvent.KeyState.PRESS))
			{
				lineShiftCursor(1);
			}
		}

		/// <summary>
		/// Moves the cursor by lines; plain controls know no lines, so only the areas move it.
		/// </summary>
		protected virtual void lineShiftCursor(int direction)
		{
		}

		/// <summary>
		/// A release inside takes the focus and puts the cursor at the character clicked.
		/// </summary>
		protected override void receiveMouseInput(cuiMouseEvent mouseEvent)
		{
			base.receiveMouseInput(mouseEvent);
			if (mouseEvent.Used || readOnly) return;
			if (mouseEvent.isButton(0, cuiMouseEvent.MouseState.RELEASE) && containsScreenPos(mouseEvent.Pos))
			{
				int index = returnStringIndex(mouseEvent.Pos);
				CursorPosition = index >= 0 ? index : Value.Length;
				Focused = true;
				mouseEvent.use();
			}
		}
		#endregion

		protected override void destroyThis()
		{
			onWindowFocus -= handle_OnFocus;
			base.destroyThis();
		}
	}
}
