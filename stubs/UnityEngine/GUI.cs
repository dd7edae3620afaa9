// Stands in for the Unity engine: immediate-mode GUI without drawing (buttons are never pressed).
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
		public Texture2D[] scaledBackgrounds = new Texture2D[0];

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
		public ImagePosition imagePosition;
		public Vector2 contentOffset;
		public float fixedWidth;
		public float fixedHeight;
		public bool stretchWidth = true;
		public bool stretchHeight;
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
			imagePosition = other.imagePosition;
			contentOffset = other.contentOffset;
			fixedWidth = other.fixedWidth;
			fixedHeight = other.fixedHeight;
			stretchWidth = other.stretchWidth;
			stretchHeight = other.stretchHeight;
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

		/// <summary>
		/// The pixel position of the cursor before the character at index, laid out without
		/// wrapping, one line per '\n'.
		/// </summary>
		public Vector2 GetCursorPixelPosition(Rect position, GUIContent content, int cursorStringIndex)
		{
			string text = content != null ? content.text ?? "" : "";
			int index = Math.Max(0, Math.Min(cursorStringIndex, text.Length));
			int lineStart = text.LastIndexOf('\n', Math.Max(0, index - 1)) + 1;
			if (index == 0) lineStart = 0;
			int line = 0;
			for (int i = 0; i < lineStart; i++)
			{
				if (text[i] == '\n') line++;
			}
			float x = Font.TextWidth(text.Substring(lineStart, index - lineStart), EffectiveSize, fontStyle);
			return new Vector2(position.x + padding.left + x, position.y + padding.top + line * lineHeight);
		}

		/// <summary>
		/// The index of the character nearest to the point, by the same layout as
		/// GetCursorPixelPosition.
		/// </summary>
		public int GetCursorStringIndex(Rect position, GUIContent content, Vector2 cursorPixelPosition)
		{
			string text = content != null ? content.text ?? "" : "";
			int best = 0;
			float bestDistance = float.MaxValue;
			for (int i = 0; i <= text.Length; i++)
			{
				Vector2 p = GetCursorPixelPosition(position, content, i);
				float dy = Math.Abs(cursorPixelPosition.y - (p.y + lineHeight / 2f)) * 1000f;
				float distance = dy + Math.Abs(cursorPixelPosition.x - p.x);
				if (distance < bestDistance)
				{
					bestDistance = distance;
					best = i;
				}
			}
			return best;
		}

		public void CalcMinMaxWidth(GUIContent content, out float minWidth, out float maxWidth)
		{
			maxWidth = CalcSize(content).x;
			minWidth = maxWidth;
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

	public enum ImagePosition
	{
		ImageLeft = 0,
		ImageAbove = 1,
		ImageOnly = 2,
		TextOnly = 3
	}

	public sealed class GUISettings
	{
		public bool doubleClickSelectsWord = true;
		public bool tripleClickSelectsLine = true;
		public Color cursorColor = Color.white;
		public float cursorFlashSpeed = -1f;
		public Color selectionColor = new Color(0.5f, 0.5f, 1f);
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
		public GUIStyle horizontalSlider = new GUIStyle { name = "horizontalslider" };
		public GUIStyle horizontalSliderThumb = new GUIStyle { name = "horizontalsliderthumb" };
		public GUIStyle verticalSlider = new GUIStyle { name = "verticalslider" };
		public GUIStyle verticalSliderThumb = new GUIStyle { name = "verticalsliderthumb" };
		public GUIStyle horizontalScrollbar = new GUIStyle { name = "horizontalscrollbar" };
		public GUIStyle verticalScrollbar = new GUIStyle { name = "verticalscrollbar" };
		public GUIStyle scrollView = new GUIStyle { name = "scrollview" };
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
			yield return horizontalSlider;
			yield return horizontalSliderThumb;
			yield return verticalSlider;
			yield return verticalSliderThumb;
			yield return horizontalScrollbar;
			yield return verticalScrollbar;
			yield return scrollView;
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
		public static Color contentColor { get; set; } = Color.white;
		public static bool enabled { get; set; } = true;
		public static bool changed { get; set; }
		public static int depth { get; set; }
		public static string tooltip { get; set; } = "";
		public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;

		public static void Label(Rect position, string text) { }
		public static void Label(Rect position, string text, GUIStyle style) { }
		public static void Label(Rect position, GUIContent content) { }
		public static void Label(Rect position, GUIContent content, GUIStyle style) { }
		public static void Label(Rect position, Texture image) { }
		public static void Box(Rect position, string text) { }
		public static void Box(Rect position, string text, GUIStyle style) { }
		public static void Box(Rect position, GUIContent content) { }
		public static void Box(Rect position, GUIContent content, GUIStyle style) { }
		public static void Box(Rect position, Texture image) { }
		public static bool Button(Rect position, string text) { return false; }
		public static bool Button(Rect position, string text, GUIStyle style) { return false; }
		public static bool Button(Rect position, GUIContent content) { return false; }
		public static bool Button(Rect position, GUIContent content, GUIStyle style) { return false; }
		public static bool Button(Rect position, Texture image) { return false; }
		public static bool Button(Rect position, Texture image, GUIStyle style) { return false; }
		public static bool RepeatButton(Rect position, string text) { return false; }
		public static string TextField(Rect position, string text) { return text; }
		public static string TextField(Rect position, string text, int maxLength) { return text; }
		public static string TextField(Rect position, string text, GUIStyle style) { return text; }
		public static string TextField(Rect position, string text, int maxLength, GUIStyle style) { return text; }
		public static string PasswordField(Rect position, string password, char maskChar) { return password; }
		public static string TextArea(Rect position, string text) { return text; }
		public static string TextArea(Rect position, string text, GUIStyle style) { return text; }
		public static bool Toggle(Rect position, bool value, string text) { return value; }
		public static bool Toggle(Rect position, bool value, string text, GUIStyle style) { return value; }
		public static int Toolbar(Rect position, int selected, string[] texts) { return selected; }
		public static int SelectionGrid(Rect position, int selected, string[] texts, int xCount) { return selected; }
		public static float HorizontalSlider(Rect position, float value, float leftValue, float rightValue) { return value; }
		public static float VerticalSlider(Rect position, float value, float topValue, float bottomValue) { return value; }
		public static void DrawTexture(Rect position, Texture image) { }
		public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode) { }
		public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode, bool alphaBlend) { }
		public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode, bool alphaBlend, float imageAspect) { }
		public static void DrawTextureWithTexCoords(Rect position, Texture image, Rect texCoords) { }
		public static void BeginGroup(Rect position) { }
		public static void BeginGroup(Rect position, GUIStyle style) { }
		public static void EndGroup() { }
		public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect) { return scrollPosition; }
		public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect, bool alwaysShowHorizontal, bool alwaysShowVertical) { return scrollPosition; }
		public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect, GUIStyle horizontalScrollbar, GUIStyle verticalScrollbar) { return scrollPosition; }
		public static void EndScrollView() { }
		public static void EndScrollView(bool handleScrollWheel) { }
		public static void SetNextControlName(string name) { }
		public static string GetNameOfFocusedControl() { return ""; }
		public static void FocusControl(string name) { }
		public static void DragWindow() { }
		public static void DragWindow(Rect position) { }
		public delegate void WindowFunction(int id);
		public static Rect Window(int id, Rect clientRect, WindowFunction func, string text) { return clientRect; }
		public static Rect Window(int id, Rect clientRect, WindowFunction func, string text, GUIStyle style) { return clientRect; }
	}

	public enum ScaleMode
	{
		StretchToFill = 0,
		ScaleAndCrop = 1,
		ScaleToFit = 2
	}

	public static class GUILayout
	{
		static GUILayoutOption Option() { return new GUILayoutOption(); }

		public static GUILayoutOption Width(float width) { return Option(); }
		public static GUILayoutOption Height(float height) { return Option(); }
		public static GUILayoutOption MinWidth(float minWidth) { return Option(); }
		public static GUILayoutOption MaxWidth(float maxWidth) { return Option(); }
		public static GUILayoutOption MinHeight(float minHeight) { return Option(); }
		public static GUILayoutOption MaxHeight(float maxHeight) { return Option(); }
		public static GUILayoutOption ExpandWidth(bool expand) { return Option(); }
		public static GUILayoutOption ExpandHeight(bool expand) { return Option(); }

		public static void BeginArea(Rect screenRect) { }
		public static void BeginArea(Rect screenRect, string text) { }
		public static void BeginArea(Rect screenRect, GUIStyle style) { }
		public static void BeginArea(Rect screenRect, string text, GUIStyle style) { }
		public static void EndArea() { }
		public static void BeginHorizontal(params GUILayoutOption[] options) { }
		public static void BeginHorizontal(GUIStyle style, params GUILayoutOption[] options) { }
		public static void EndHorizontal() { }
		public static void BeginVertical(params GUILayoutOption[] options) { }
		public static void BeginVertical(GUIStyle style, params GUILayoutOption[] options) { }
		public static void EndVertical() { }
		public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) { return scrollPosition; }
		public static Vector2 BeginScrollView(Vector2 scrollPosition, GUIStyle style, params GUILayoutOption[] options) { return scrollPosition; }
		public static void EndScrollView() { }
		public static void Label(string text, params GUILayoutOption[] options) { }
		public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) { }
		public static void Label(GUIContent content, params GUILayoutOption[] options) { }
		public static void Label(Texture image, params GUILayoutOption[] options) { }
		public static void Box(string text, params GUILayoutOption[] options) { }
		public static void Box(string text, GUIStyle style, params GUILayoutOption[] options) { }
		public static bool Button(string text, params GUILayoutOption[] options) { return false; }
		public static bool Button(string text, GUIStyle style, params GUILayoutOption[] options) { return false; }
		public static bool Button(GUIContent content, params GUILayoutOption[] options) { return false; }
		public static bool Button(Texture image, params GUILayoutOption[] options) { return false; }
		public static string TextField(string text, params GUILayoutOption[] options) { return text; }
		public static string TextField(string text, int maxLength, params GUILayoutOption[] options) { return text; }
		public static string TextField(string text, GUIStyle style, params GUILayoutOption[] options) { return text; }
		public static string TextArea(string text, params GUILayoutOption[] options) { return text; }
		public static bool Toggle(bool value, string text, params GUILayoutOption[] options) { return value; }
		public static float HorizontalSlider(float value, float leftValue, float rightValue, params GUILayoutOption[] options) { return value; }
		public static void Space(float pixels) { }
		public static void FlexibleSpace() { }
	}

	// The state of an IMGUI text control: nothing moves the cursor without a drawing engine.
	public class TextEditor
	{
		public string text = "";
		public int cursorIndex;
		public Vector2 graphicalCursorPos;
	}

	public static class GUIUtility
	{
		static readonly Dictionary<int, object> s_StateObjects = new Dictionary<int, object>();

		public static int keyboardControl { get; set; }
		public static int hotControl { get; set; }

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

		public static int GetControlID(FocusType focus)
		{
			return 0;
		}

		public static Vector2 GUIToScreenPoint(Vector2 guiPoint) { return guiPoint; }
		public static Vector2 ScreenToGUIPoint(Vector2 screenPoint) { return screenPoint; }

		public static void ExitGUI()
		{
		}
	}

	public enum FocusType
	{
		Passive = 2,
		Keyboard = 1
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

	// GUI events exist only inside OnGUI, which this stand-in never calls: Event.current stays null.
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

		public EventType rawType { get { return type; } }
		public bool shift { get { return (modifiers & EventModifiers.Shift) != 0; } }
		public bool control { get { return (modifiers & EventModifiers.Control) != 0; } }
		public bool alt { get { return (modifiers & EventModifiers.Alt) != 0; } }
		public bool command { get { return (modifiers & EventModifiers.Command) != 0; } }
		public bool capsLock { get { return (modifiers & EventModifiers.CapsLock) != 0; } }
		public bool functionKey { get { return (modifiers & EventModifiers.FunctionKey) != 0; } }
		public bool isKey { get { return type == EventType.KeyDown || type == EventType.KeyUp; } }
		public bool isMouse { get { return type == EventType.MouseDown || type == EventType.MouseUp || type == EventType.MouseMove || type == EventType.MouseDrag; } }

		public void Use()
		{
			type = EventType.Used;
		}

		public EventType GetTypeForControl(int controlID)
		{
			return type;
		}
	}
}
