// Stands in for the Unity engine: immediate-mode GUI without drawing. OnGUI runs once a frame with that
// frame's mouse press or release; a button is pressed by a click inside it, and the controls drawn are
// kept (EngineHost.GUIControls) in place of a look at the screen.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class GUIContent
	{
		public string text;
		public Texture image;
		public string tooltip;

		public static readonly GUIContent none = new GUIContent("");

		public GUIContent() : this("")
		{
		}

		public GUIContent(string text)
		{
			this.text = text;
			tooltip = "";
		}

		public GUIContent(string text, string tooltip) : this(text)
		{
			this.tooltip = tooltip;
		}

		public GUIContent(Texture image) : this("")
		{
			this.image = image;
		}

		public GUIContent(string text, Texture image) : this(text)
		{
			this.image = image;
		}

		public GUIContent(GUIContent src) : this(src.text)
		{
			image = src.image;
			tooltip = src.tooltip;
		}
	}

	[Serializable]
	public class RectOffset
	{
		public int left;
		public int right;
		public int top;
		public int bottom;

		public RectOffset()
		{
		}

		public RectOffset(int left, int right, int top, int bottom)
		{
			this.left = left;
			this.right = right;
			this.top = top;
			this.bottom = bottom;
		}

		public int horizontal { get { return left + right; } }
		public int vertical { get { return top + bottom; } }

		public Rect Add(Rect rect)
		{
			return new Rect(rect.x - left, rect.y - top, rect.width + horizontal, rect.height + vertical);
		}

		public Rect Remove(Rect rect)
		{
			return new Rect(rect.x + left, rect.y + top, rect.width - horizontal, rect.height - vertical);
		}
	}

	[Serializable]
	public class GUIStyleState
	{
		public Texture2D background;
		public Color textColor = Color.black;

		internal GUIStyleState Copy()
		{
			return (GUIStyleState)MemberwiseClone();
		}
	}

	[Serializable]
	public sealed class GUIStyle
	{
		public string name = "";
		public Font font;
		public int fontSize;
		public FontStyle fontStyle;
		public TextAnchor alignment;
		public bool wordWrap;
		public bool richText = true;
		public TextClipping clipping;
		public Vector2 contentOffset;
		public float fixedWidth;
		public float fixedHeight;
		public bool stretchWidth = true;
		public GUIStyleState normal = new GUIStyleState();
		public GUIStyleState hover = new GUIStyleState();
		public GUIStyleState active = new GUIStyleState();
		public GUIStyleState focused = new GUIStyleState();
		public GUIStyleState onNormal = new GUIStyleState();
		public GUIStyleState onHover = new GUIStyleState();
		public GUIStyleState onActive = new GUIStyleState();
		public GUIStyleState onFocused = new GUIStyleState();
		public RectOffset border = new RectOffset();
		public RectOffset margin = new RectOffset();
		public RectOffset padding = new RectOffset();
		public RectOffset overflow = new RectOffset();

		public static GUIStyle none { get { return new GUIStyle(); } }

		public GUIStyle()
		{
		}

		public GUIStyle(GUIStyle other)
		{
			if (other == null)
			{
				return;
			}
			name = other.name;
			font = other.font;
			fontSize = other.fontSize;
			fontStyle = other.fontStyle;
			alignment = other.alignment;
			wordWrap = other.wordWrap;
			richText = other.richText;
			clipping = other.clipping;
			contentOffset = other.contentOffset;
			fixedWidth = other.fixedWidth;
			fixedHeight = other.fixedHeight;
			stretchWidth = other.stretchWidth;
			normal = other.normal.Copy();
			hover = other.hover.Copy();
			active = other.active.Copy();
			focused = other.focused.Copy();
			onNormal = other.onNormal.Copy();
			onHover = other.onHover.Copy();
			onActive = other.onActive.Copy();
			onFocused = other.onFocused.Copy();
			border = new RectOffset(other.border.left, other.border.right, other.border.top, other.border.bottom);
			margin = new RectOffset(other.margin.left, other.margin.right, other.margin.top, other.margin.bottom);
			padding = new RectOffset(other.padding.left, other.padding.right, other.padding.top, other.padding.bottom);
			overflow = new RectOffset(other.overflow.left, other.overflow.right, other.overflow.top, other.overflow.bottom);
		}

		int EffectiveSize
		{
			get
			{
				if (fontSize > 0)
				{
					return fontSize;
				}
				return font != null && font.fontSize > 0 ? font.fontSize : 16;
			}
		}

		public float lineHeight { get { return Font.LineHeightFor(EffectiveSize); } }

		public Vector2 CalcSize(GUIContent content)
		{
			string text = content != null ? content.text ?? "" : "";
			int lines = 1;
			foreach (char c in text)
			{
				if (c == '\n')
				{
					lines++;
				}
			}
			float w = Font.TextWidth(text, EffectiveSize, fontStyle) + padding.horizontal;
			float h = lineHeight * lines + padding.vertical;
			if (fixedWidth > 0f)
			{
				w = fixedWidth;
			}
			if (fixedHeight > 0f)
			{
				h = fixedHeight;
			}
			return new Vector2(w, h);
		}

		public void CalcMinMaxWidth(GUIContent content, out float minWidth, out float maxWidth)
		{
			maxWidth = CalcSize(content).x;
			minWidth = maxWidth;
		}

		public float CalcHeight(GUIContent content, float width)
		{
			Vector2 size = CalcSize(content);
			if (!wordWrap || width <= 0f || size.x <= width)
			{
				return size.y;
			}
			float lines = (float)Math.Ceiling((size.x - padding.horizontal) / Math.Max(1f, width - padding.horizontal));
			return lineHeight * lines + padding.vertical;
		}

		// Single-line text laid out from the left of the padded area, glyph advances from the font metrics.
		public Vector2 GetCursorPixelPosition(Rect position, GUIContent content, int cursorStringIndex)
		{
			string text = content != null ? content.text ?? "" : "";
			int index = Mathf.Clamp(cursorStringIndex, 0, text.Length);
			int lineStart = text.LastIndexOf('\n', Math.Max(0, index - 1));
			lineStart = index > 0 && lineStart >= 0 ? lineStart + 1 : 0;
			int line = 0;
			for (int i = 0; i < lineStart; i++)
			{
				if (text[i] == '\n')
				{
					line++;
				}
			}
			float x = position.x + padding.left + contentOffset.x + Font.TextWidth(text.Substring(lineStart, index - lineStart), EffectiveSize, fontStyle);
			float y = position.y + padding.top + contentOffset.y + line * lineHeight;
			return new Vector2(x, y);
		}

		public int GetCursorStringIndex(Rect position, GUIContent content, Vector2 cursorPixelPosition)
		{
			string text = content != null ? content.text ?? "" : "";
			int line = Math.Max(0, (int)Math.Floor((cursorPixelPosition.y - position.y - padding.top - contentOffset.y) / lineHeight));
			int start = 0;
			for (int l = 0; l < line; l++)
			{
				int next = text.IndexOf('\n', start);
				if (next < 0)
				{
					break;
				}
				start = next + 1;
			}
			float x = position.x + padding.left + contentOffset.x;
			int i = start;
			while (i < text.Length && text[i] != '\n')
			{
				float advance = Font.Metrics(text[i], EffectiveSize, fontStyle).advance;
				if (cursorPixelPosition.x < x + advance * 0.5f)
				{
					break;
				}
				x += advance;
				i++;
			}
			return i;
		}

		public override string ToString()
		{
			return "GUIStyle '" + name + "'";
		}
	}

	public enum TextClipping
	{
		Overflow = 0,
		Clip = 1
	}

	public sealed class GUISettings
	{
		public Color cursorColor = Color.white;
	}

	public sealed class GUISkin : ScriptableObject
	{
		public Font font;
		public GUIStyle box = new GUIStyle { name = "box" };
		public GUIStyle label = new GUIStyle { name = "label" };
		public GUIStyle textField = new GUIStyle { name = "textfield" };
		public GUIStyle textArea = new GUIStyle { name = "textarea" };
		public GUIStyle button = new GUIStyle { name = "button" };
		public GUIStyle toggle = new GUIStyle { name = "toggle" };
		public GUIStyle window = new GUIStyle { name = "window" };
		public GUIStyle horizontalScrollbar = new GUIStyle { name = "horizontalscrollbar" };
		public GUIStyle verticalScrollbar = new GUIStyle { name = "verticalscrollbar" };
		public GUIStyle[] customStyles = new GUIStyle[0];
		public GUISettings settings = new GUISettings();

		IEnumerable<GUIStyle> AllStyles()
		{
			yield return box;
			yield return label;
			yield return textField;
			yield return textArea;
			yield return button;
			yield return toggle;
			yield return window;
			yield return horizontalScrollbar;
			yield return verticalScrollbar;
			foreach (GUIStyle s in customStyles)
			{
				yield return s;
			}
		}

		public GUIStyle FindStyle(string styleName)
		{
			foreach (GUIStyle s in AllStyles())
			{
				if (s != null && string.Equals(s.name, styleName, StringComparison.OrdinalIgnoreCase))
				{
					return s;
				}
			}
			return null;
		}

		public GUIStyle GetStyle(string styleName)
		{
			GUIStyle s = FindStyle(styleName);
			if (s == null)
			{
				Debug.LogWarning("Unable to find style '" + styleName + "' in skin '" + name + "'");
				return GUIStyle.none;
			}
			return s;
		}
	}

	public sealed class GUILayoutOption
	{
		internal GUILayoutOption()
		{
		}
	}

	public static class GUI
	{
		static GUISkin s_Skin;

		public static GUISkin skin
		{
			get
			{
				if (s_Skin == null)
				{
					s_Skin = ScriptableObject.CreateInstance<GUISkin>();
					s_Skin.name = "GameSkin";
				}
				return s_Skin;
			}
			set { s_Skin = value; }
		}

		public static Color color { get; set; } = Color.white;
		public static Color backgroundColor { get; set; } = Color.white;
		/// <summary>
		/// Never read in this stub, so buttons still report clicks while it is false; Unity's
		/// disabled controls ignore input.
		/// </summary>
		public static bool enabled { get; set; } = true;
		public static bool changed { get; set; }
		public static int depth { get; set; }
		/// <summary>
		/// Only stored in this stub: control places and clicks ignore it, whereas Unity maps GUI
		/// coordinates through this matrix.
		/// </summary>
		public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;

		public static void Label(Rect position, string text) { GUIState.Draw("Label", text, position); }
		public static void Label(Rect position, string text, GUIStyle style) { GUIState.Draw("Label", text, position); }
		public static void Label(Rect position, GUIContent content) { GUIState.Draw("Label", content.text, position); }
		public static void Label(Rect position, GUIContent content, GUIStyle style) { GUIState.Draw("Label", content.text, position); }
		/// <summary>
		/// The Texture overloads of Label and Box record nothing in GUIControls, while Unity draws
		/// the image.
		/// </summary>
		public static void Label(Rect position, Texture image) { }
		public static void Box(Rect position, string text) { GUIState.Draw("Box", text, position); }
		public static void Box(Rect position, string text, GUIStyle style) { GUIState.Draw("Box", text, position); }
		public static void Box(Rect position, GUIContent content) { GUIState.Draw("Box", content.text, position); }
		public static void Box(Rect position, GUIContent content, GUIStyle style) { GUIState.Draw("Box", content.text, position); }
		public static void Box(Rect position, Texture image) { }
		public static bool Button(Rect position, string text) { return GUIState.Button(position, text); }
		public static bool Button(Rect position, string text, GUIStyle style) { return GUIState.Button(position, text); }
		public static bool Button(Rect position, GUIContent content) { return GUIState.Button(position, content.text); }
		public static bool Button(Rect position, GUIContent content, GUIStyle style) { return GUIState.Button(position, content.text); }
		public static bool Button(Rect position, Texture image) { return GUIState.Button(position, ""); }
		public static bool Button(Rect position, Texture image, GUIStyle style) { return GUIState.Button(position, ""); }
		/// <summary>
		/// Returns the text unchanged and ignores maxLength in this stub; Unity returns the text as
		/// edited from the keyboard, cut to maxLength.
		/// </summary>
		public static string TextField(Rect position, string text) { GUIState.Draw("TextField", text, position); return text; }
		public static string TextField(Rect position, string text, int maxLength) { GUIState.Draw("TextField", text, position); return text; }
		public static string TextField(Rect position, string text, GUIStyle style) { GUIState.Draw("TextField", text, position); return text; }
		public static string TextField(Rect position, string text, int maxLength, GUIStyle style) { GUIState.Draw("TextField", text, position); return text; }
		/// <summary>
		/// Returns the text unchanged and, unlike most controls in this stub, records nothing in
		/// GUIControls; Unity draws an editable area.
		/// </summary>
		public static string TextArea(Rect position, string text) { return text; }
		public static string TextArea(Rect position, string text, GUIStyle style) { return text; }
		/// <summary>
		/// Returns the value unchanged and records nothing in this stub; Unity flips the value when
		/// the toggle is clicked.
		/// </summary>
		public static bool Toggle(Rect position, bool value, string text) { return value; }
		public static bool Toggle(Rect position, bool value, string text, GUIStyle style) { return value; }
		public static void DrawTexture(Rect position, Texture image) { }
		public static void BeginGroup(Rect position) { GUIState.Push(position, Vector2.zero); }
		public static void BeginGroup(Rect position, GUIStyle style) { GUIState.Push(position, Vector2.zero); }
		public static void EndGroup() { GUIState.Pop(); }
		/// <summary>
		/// Returns the scroll position unchanged and ignores viewRect, so no scrollbar or wheel
		/// moves it; Unity returns the position after user scrolling.
		/// </summary>
		public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect) { GUIState.Push(position, scrollPosition); return scrollPosition; }
		public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect, bool alwaysShowHorizontal, bool alwaysShowVertical) { GUIState.Push(position, scrollPosition); return scrollPosition; }
		public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect, GUIStyle horizontalScrollbar, GUIStyle verticalScrollbar) { GUIState.Push(position, scrollPosition); return scrollPosition; }
		public static void EndScrollView() { GUIState.Pop(); }
		public static void EndScrollView(bool handleScrollWheel) { GUIState.Pop(); }
		/// <summary>
		/// Ignored in this stub; Unity names the next control so that focus calls can find it by
		/// that name.
		/// </summary>
		public static void SetNextControlName(string name) { }
	}

	public static class GUILayout
	{
		static GUILayoutOption Option() { return new GUILayoutOption(); }

		/// <summary>
		/// Each option returned carries nothing, so widths and heights requested in this stub never
		/// affect layout, unlike Unity's layout options.
		/// </summary>
		public static GUILayoutOption Width(float width) { return Option(); }
		public static GUILayoutOption Height(float height) { return Option(); }
		public static GUILayoutOption MinWidth(float minWidth) { return Option(); }
		public static GUILayoutOption ExpandWidth(bool expand) { return Option(); }
		public static GUILayoutOption ExpandHeight(bool expand) { return Option(); }

		public static void BeginArea(Rect screenRect) { GUIState.BeginArea(screenRect); }
		public static void BeginArea(Rect screenRect, string text) { GUIState.BeginArea(screenRect); }
		public static void BeginArea(Rect screenRect, GUIStyle style) { GUIState.BeginArea(screenRect); }
		public static void BeginArea(Rect screenRect, string text, GUIStyle style) { GUIState.BeginArea(screenRect); }
		public static void EndArea() { GUIState.EndArea(); }
		public static void BeginHorizontal(params GUILayoutOption[] options) { GUIState.BeginLayout(true); }
		public static void BeginHorizontal(GUIStyle style, params GUILayoutOption[] options) { GUIState.BeginLayout(true); }
		public static void EndHorizontal() { GUIState.EndLayout(); }
		/// <summary>
		/// Only starts a vertical layout, with no clip, offset or scrolling, so the position passed
		/// in comes back unchanged; Unity clips the content and returns the scrolled position.
		/// </summary>
		public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) { GUIState.BeginLayout(false); return scrollPosition; }
		public static Vector2 BeginScrollView(Vector2 scrollPosition, GUIStyle style, params GUILayoutOption[] options) { GUIState.BeginLayout(false); return scrollPosition; }
		public static void EndScrollView() { GUIState.EndLayout(); }
		/// <summary>
		/// Widths come from the text length in Next, not from the style, which every GUILayout
		/// overload in this stub ignores; Unity measures content with the style.
		/// </summary>
		public static void Label(string text, params GUILayoutOption[] options) { GUIState.Draw("Label", text, GUIState.Next(text)); }
		public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) { GUIState.Draw("Label", text, GUIState.Next(text)); }
		public static void Label(GUIContent content, params GUILayoutOption[] options) { GUIState.Draw("Label", content.text, GUIState.Next(content.text)); }
		public static void Label(Texture image, params GUILayoutOption[] options) { GUIState.Next(""); }
		public static void Box(string text, params GUILayoutOption[] options) { GUIState.Draw("Box", text, GUIState.Next(text)); }
		public static void Box(string text, GUIStyle style, params GUILayoutOption[] options) { GUIState.Draw("Box", text, GUIState.Next(text)); }
		public static bool Button(string text, params GUILayoutOption[] options) { return GUIState.Button(GUIState.Next(text), text); }
		public static bool Button(string text, GUIStyle style, params GUILayoutOption[] options) { return GUIState.Button(GUIState.Next(text), text); }
		public static bool Button(GUIContent content, params GUILayoutOption[] options) { return GUIState.Button(GUIState.Next(content.text), content.text); }
		public static bool Button(Texture image, params GUILayoutOption[] options) { return GUIState.Button(GUIState.Next(""), ""); }
		public static string TextField(string text, params GUILayoutOption[] options) { GUIState.Draw("TextField", text, GUIState.Next(text)); return text; }
		public static string TextField(string text, int maxLength, params GUILayoutOption[] options) { GUIState.Draw("TextField", text, GUIState.Next(text)); return text; }
		public static string TextField(string text, GUIStyle style, params GUILayoutOption[] options) { GUIState.Draw("TextField", text, GUIState.Next(text)); return text; }
		public static string TextArea(string text, params GUILayoutOption[] options) { GUIState.Draw("TextArea", text, GUIState.Next(text)); return text; }
		/// <summary>
		/// Returns the value unchanged in this stub; Unity flips it when the toggle is clicked.
		/// </summary>
		public static bool Toggle(bool value, string text, params GUILayoutOption[] options) { GUIState.Draw("Toggle", text, GUIState.Next(text)); return value; }
		public static void Space(float pixels) { GUIState.Space(pixels); }
	}

	public static class GUILayoutUtility
	{
		public static Rect GetLastRect()
		{
			return GUIState.lastRect;
		}
	}

	public class TextEditor
	{
		public string text = "";
		public int cursorIndex;
		public int selectIndex;
		public Rect position;
		public GUIStyle style = GUIStyle.none;
		public bool multiline;
		public Vector2 graphicalCursorPos;

		public bool hasSelection { get { return cursorIndex != selectIndex; } }

		public string SelectedText
		{
			get
			{
				int start = Math.Min(cursorIndex, selectIndex);
				int end = Math.Max(cursorIndex, selectIndex);
				return start >= 0 && end <= text.Length ? text.Substring(start, end - start) : "";
			}
		}

		public void MoveTextEnd()
		{
			cursorIndex = text.Length;
			selectIndex = cursorIndex;
		}

		public void MoveTextStart()
		{
			cursorIndex = 0;
			selectIndex = 0;
		}

		public void SelectAll()
		{
			selectIndex = 0;
			cursorIndex = text.Length;
		}

		public void SelectNone()
		{
			selectIndex = cursorIndex;
		}
	}

	public static class GUIUtility
	{
		static readonly Dictionary<int, object> s_StateObjects = new Dictionary<int, object>();

		public static int keyboardControl { get; set; }

		public static object GetStateObject(Type t, int controlID)
		{
			object o;
			if (!s_StateObjects.TryGetValue(controlID, out o) || o == null || o.GetType() != t)
			{
				o = Activator.CreateInstance(t);
				s_StateObjects[controlID] = o;
			}
			return o;
		}
	}

	public enum EventType
	{
		MouseDown = 0,
		MouseUp = 1,
		MouseMove = 2,
		MouseDrag = 3,
		KeyDown = 4,
		KeyUp = 5,
		ScrollWheel = 6,
		Repaint = 7,
		Layout = 8,
		DragUpdated = 9,
		DragPerform = 10,
		DragExited = 15,
		Ignore = 11,
		Used = 12,
		ValidateCommand = 13,
		ExecuteCommand = 14,
		ContextClick = 16,
		MouseEnterWindow = 20,
		MouseLeaveWindow = 21
	}

	[Flags]
	public enum EventModifiers
	{
		None = 0,
		Shift = 1,
		Control = 2,
		Alt = 4,
		Command = 8,
		Numeric = 16,
		CapsLock = 32,
		FunctionKey = 64
	}

	// GUI events exist only inside OnGUI (GUIState.BeginFrame sets the frame's one); elsewhere Event.current is null.
	public sealed class Event
	{
		public EventType type;
		public Vector2 mousePosition;
		public Vector2 delta;
		public int button;
		public EventModifiers modifiers;
		public int clickCount;
		public char character;
		public string commandName = "";
		public KeyCode keyCode;

		public static Event current { get; set; }

		public Event()
		{
		}

		public Event(Event other)
		{
			if (other == null)
			{
				return;
			}
			type = other.type;
			mousePosition = other.mousePosition;
			delta = other.delta;
			button = other.button;
			modifiers = other.modifiers;
			clickCount = other.clickCount;
			character = other.character;
			commandName = other.commandName;
			keyCode = other.keyCode;
		}

		public bool shift { get { return (modifiers & EventModifiers.Shift) != 0; } }
		public bool control { get { return (modifiers & EventModifiers.Control) != 0; } }
		public bool alt { get { return (modifiers & EventModifiers.Alt) != 0; } }
		public bool command { get { return (modifiers & EventModifiers.Command) != 0; } }
		public bool isKey { get { return type == EventType.KeyDown || type == EventType.KeyUp; } }
		public bool isMouse { get { return type == EventType.MouseDown || type == EventType.MouseUp || type == EventType.MouseMove || type == EventType.MouseDrag; } }

		public void Use()
		{
			type = EventType.Used;
		}
	}

	/// <summary>
	/// One control OnGUI drew: its kind (Button, Label, Box, TextField...), text and place in
	/// screen pixels from the top left.
	/// </summary>
	public sealed class GUIControl
	{
		public string Kind;
		public string Text;
		public Rect Rect;
	}

	/// <summary>
	/// The frame's GUI: its one event, the offsets and clips of groups, areas and scroll views, the
	/// layout cursor of GUILayout (a row 21 pixels high; a control as wide as its area, or as its
	/// text outside an area or in a row), and the controls drawn.
	/// </summary>
	internal static class GUIState
	{
		const float RowHeight = 21f;

		sealed class Layout
		{
			public float x, y, width, used, cross;
			public bool horizontal, stretch;
		}

		static readonly List<GUIControl> s_Drawn = new List<GUIControl>();
		static readonly Stack<Rect> s_Clips = new Stack<Rect>();
		static readonly Stack<Vector2> s_Offsets = new Stack<Vector2>();
		static readonly Stack<Layout> s_Layouts = new Stack<Layout>();
		static Vector2 s_Offset;
		static Rect s_Clip;
		static Vector2 s_PressedAt = new Vector2(-1f, -1f);
		internal static Rect lastRect;

		/// <summary>
		/// One event per frame (press, release or repaint), so OnGUI sees no Layout pass, mouse
		/// moves or keys; Unity calls OnGUI once per event, with a Layout event before the others.
		/// </summary>
		internal static void BeginFrame()
		{
			Event e = new Event();
			e.type = Input.GetMouseButtonDown(0) ? EventType.MouseDown : Input.GetMouseButtonUp(0) ? EventType.MouseUp : EventType.Repaint;
			e.mousePosition = new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y);
			if (e.type == EventType.MouseDown)
			{
				s_PressedAt = e.mousePosition;
			}
			Event.current = e;
			s_Drawn.Clear();
		}

		// Each behaviour's OnGUI starts at the screen's corner with the default colour and matrix.
		internal static void BeginCall()
		{
			s_Offsets.Clear();
			s_Clips.Clear();
			s_Layouts.Clear();
			s_Offset = Vector2.zero;
			s_Clip = new Rect(0f, 0f, Screen.width, Screen.height);
			s_Layouts.Push(new Layout { width = Screen.width });
			GUI.matrix = Matrix4x4.identity;
			GUI.color = Color.white;
		}

		internal static void EndFrame()
		{
			if (Event.current != null && Event.current.type == EventType.MouseUp)
			{
				s_PressedAt = new Vector2(-1f, -1f);
			}
			Event.current = null;
			EngineHost.GUIControls.Clear();
			EngineHost.GUIControls.AddRange(s_Drawn);
		}

		internal static Rect Draw(string kind, string text, Rect position)
		{
			Rect r = new Rect(position.x + s_Offset.x, position.y + s_Offset.y, position.width, position.height);
			if (r.Overlaps(s_Clip))
			{
				s_Drawn.Add(new GUIControl { Kind = kind, Text = text, Rect = r });
			}
			return r;
		}

		// Pressed by a release inside it of a press inside it, within the clip; the event is then used.
		internal static bool Button(Rect position, string text)
		{
			Rect r = Draw("Button", text, position);
			Event e = Event.current;
			if (e == null || e.type != EventType.MouseUp || !r.Contains(e.mousePosition) || !r.Contains(s_PressedAt) || !s_Clip.Contains(e.mousePosition))
			{
				return false;
			}
			e.Use();
			return true;
		}

		internal static void Push(Rect position, Vector2 scroll)
		{
			s_Offsets.Push(s_Offset);
			s_Clips.Push(s_Clip);
			Rect r = new Rect(position.x + s_Offset.x, position.y + s_Offset.y, position.width, position.height);
			s_Clip = Rect.MinMaxRect(Mathf.Max(r.xMin, s_Clip.xMin), Mathf.Max(r.yMin, s_Clip.yMin), Mathf.Min(r.xMax, s_Clip.xMax), Mathf.Min(r.yMax, s_Clip.yMax));
			s_Offset = new Vector2(r.x - scroll.x, r.y - scroll.y);
		}

		internal static void Pop()
		{
			if (s_Offsets.Count > 0)
			{
				s_Offset = s_Offsets.Pop();
				s_Clip = s_Clips.Pop();
			}
		}

		internal static void BeginArea(Rect screenRect)
		{
			Push(screenRect, Vector2.zero);
			s_Layouts.Push(new Layout { width = screenRect.width, stretch = true });
		}

		internal static void EndArea()
		{
			if (s_Layouts.Count > 1)
			{
				s_Layouts.Pop();
			}
			Pop();
		}

		internal static void BeginLayout(bool horizontal)
		{
			Layout parent = s_Layouts.Peek();
			s_Layouts.Push(new Layout { x = parent.horizontal ? parent.x + parent.used : parent.x, y = parent.horizontal ? parent.y : parent.y + parent.used, width = parent.width, horizontal = horizontal, stretch = parent.stretch });
		}

		internal static void EndLayout()
		{
			if (s_Layouts.Count < 2)
			{
				return;
			}
			Layout done = s_Layouts.Pop();
			Advance(s_Layouts.Peek(), done.horizontal ? done.used : done.cross, done.horizontal ? done.cross : done.used);
		}

		static void Advance(Layout l, float width, float height)
		{
			l.used += l.horizontal ? width : height;
			l.cross = Mathf.Max(l.cross, l.horizontal ? height : width);
		}

		// The place of the next GUILayout control, in the current area's coordinates.
		internal static Rect Next(string text)
		{
			Layout l = s_Layouts.Peek();
			float width = l.stretch && !l.horizontal ? l.width : Mathf.Min(l.width, 12f + 7f * (text == null ? 0 : text.Length));
			lastRect = l.horizontal ? new Rect(l.x + l.used, l.y, width, RowHeight) : new Rect(l.x, l.y + l.used, width, RowHeight);
			Advance(l, width, RowHeight);
			return lastRect;
		}

		internal static void Space(float pixels)
		{
			s_Layouts.Peek().used += pixels;
		}
	}
}
