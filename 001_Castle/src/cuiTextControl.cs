using System.Collections.Generic;
using Castle.Units;

namespace Castle
{
	/// <summary>
	/// A window showing a text value (a dtTextInterface, local or shared through a dtManager) in a
	/// font. Labels, buttons and the editable controls build on it; the _Unity3D back ends hand the
	/// drawing to a text mesh anchor through cuiAnchoredTextWindow.
	/// </summary>
	public class cuiTextControl : cuiWindow
	{
		public enum TextWrappingOptions
		{
			WRAPPING,
			OVERFLOW
		}

		protected dtTextInterface textValue;
		protected dtFontInterface font;
		protected bool multiline = true;
		protected TextWrappingOptions textWrappingMode = TextWrappingOptions.WRAPPING;
		protected Defines.AlignmentHorizontal overrideFontHorizontalAlignment = Defines.AlignmentHorizontal.NONE;
		protected Defines.AlignmentVertical overrideFontVerticalAlignment = Defines.AlignmentVertical.NONE;

		/// <summary>
		/// An &lt;a&gt; anchor was picked in any text control: sender, character index, anchor value.
		/// </summary>
		public static event Defines.TextPickDelegate onAllAnchorPick;

		public event Defines.SetDtTextDelegate onSetText;
		public event Defines.SetDtFontDelegate onSetFont;
		public event Defines.BasicWindowDelegate onCursorPositionChange;
		public event Defines.OnWindowShow onCursorShowChange;
		public event Defines.BasicWindowDelegate onTextWrappingChange;
		public event Defines.AlignmentDelegate onAlignmentChange;
		public event Defines.OnTextEdit onTextEditDelegate;
		public event Defines.BasicWindowDelegate onRequiredHeightUpdate;

		protected cuiTextControl(cuiWindow parent, string name) : this(parent, string.Empty, name)
		{
		}

		protected cuiTextControl(cuiWindow parent, string val, string name) : base(parent, name)
		{
			attachText(dtText.makeText(null, string.Empty, val ?? string.Empty, true));
		}

		protected cuiTextControl(cuiWindow parent, dtTextInterface text, string name) : base(parent, name)
		{
			attachText(text ?? dtText.makeText(null, string.Empty, string.Empty, true));
		}

		#region text
		/// <summary>
		/// The plain text (markup and references resolved); setting it writes the raw value.
		/// </summary>
		public virtual string Value
		{
			get { return textValue != null ? textValue.Value : string.Empty; }
			set
			{
				if (textValue == null) attachText(dtText.makeText(null, string.Empty, string.Empty, true));
				textValue.RawValue = value ?? string.Empty;
			}
		}

		public dtTextInterface Text
		{
			get { return textValue; }
			set { setTextValue(value); }
		}

		/// <summary>
		/// The markup the text mesh lays out.
		/// </summary>
		public virtual string DrawValue
		{
			get { return textValue != null ? textValue.DomValue : string.Empty; }
		}

		protected void setTextValue(dtTextInterface text)
		{
			if (textValue == text) return;
			attachText(text);
			handle_TextValueChange(Value);
		}

		private void attachText(dtTextInterface text)
		{
			if (textValue != null) textValue.OnValueChange -= handle_TextValueChange;
			textValue = text;
			if (textValue != null) textValue.OnValueChange += handle_TextValueChange;
		}

		protected virtual void handle_TextValueChange(string newValue)
		{
			if (onSetText != null) onSetText(textValue);
			if (onTextEditDelegate != null) onTextEditDelegate(this, Value);
			sendNewRequiredHeight();
		}
		#endregion

		#region font and layout
		public dtFontInterface Font
		{
			get { return font; }
			set
			{
				if (font == value) return;
				font = value;
				if (onSetFont != null) onSetFont(font);
				sendNewRequiredHeight();
			}
		}

		public bool Multiline
		{
			get { return multiline; }
			set
			{
				if (multiline == value) return;
				multiline = value;
				if (onTextWrappingChange != null) onTextWrappingChange(this);
			}
		}

		public TextWrappingOptions TextWrappingMode
		{
			get { return textWrappingMode; }
			set
			{
				if (textWrappingMode == value) return;
				textWrappingMode = value;
				if (onTextWrappingChange != null) onTextWrappingChange(this);
			}
		}

		public Defines.AlignmentHorizontal OverrideFontHorizontalAlignment
		{
			get { return overrideFontHorizontalAlignment; }
			set
			{
				overrideFontHorizontalAlignment = value;
				if (onAlignmentChange != null) onAlignmentChange(overrideFontHorizontalAlignment, overrideFontVerticalAlignment);
			}
		}

		public Defines.AlignmentVertical OverrideFontVerticalAlignment
		{
			get { return overrideFontVerticalAlignment; }
			set
			{
				overrideFontVerticalAlignment = value;
				if (onAlignmentChange != null) onAlignmentChange(overrideFontHorizontalAlignment, overrideFontVerticalAlignment);
			}
		}

		/// <summary>
		/// Labels have no cursor: position 0, never shown. The editable controls override these.
		/// </summary>
		public virtual int CursorPosition
		{
			get { return 0; }
			set { }
		}

		public virtual bool ShowCursor
		{
			get { return false; }
			set { }
		}

		protected void sendOnSetText()
		{
			if (onSetText != null) onSetText(textValue);
		}

		protected void sendCursorPositionChange()
		{
			if (onCursorPositionChange != null) onCursorPositionChange(this);
		}

		protected void sendCursorShowChange(bool show)
		{
			if (onCursorShowChange != null) onCursorShowChange(this, show);
		}

		/// <summary>
		/// The height the text needs at the current width; the back ends measure it.
		/// </summary>
		public virtual int getRequiredHeight()
		{
			return Size.y;
		}

		public virtual int getRequiredWidth()
		{
			return Size.x;
		}

		/// <summary>
		/// Tells onRequiredHeightUpdate listeners that the required height may have changed (a
		/// text mesh anchor calls it while it is being made, before the window holds it).
		/// </summary>
		public void sendNewRequiredHeight()
		{
			if (onRequiredHeightUpdate != null) onRequiredHeightUpdate(this);
		}
		#endregion

		#region IMGUI back ends
		/// <summary>
		/// The style the IMGUI (UNITY_GUI) back ends draw and measure with: a copy of the font's
		/// style, wrapping as TextWrappingMode says.
		/// </summary>
		protected UnityEngine.GUIStyle getGUIStyle()
		{
			UnityEngine.GUIStyle style = new UnityEngine.GUIStyle(Font != null ? Font.UnityStyle : UnityEngine.GUIStyle.none);
			style.wordWrap = TextWrappingMode == TextWrappingOptions.WRAPPING;
			return style;
		}

		protected UnityEngine.Rect getGUIRect()
		{
			Vector2i pt = getScreenPos();
			return new UnityEngine.Rect(pt.x, pt.y, Size.x, Size.y);
		}

		protected void drawGUIText()
		{
			UnityEngine.GUI.Label(getGUIRect(), DrawValue, getGUIStyle());
		}

		protected int getGUIRequiredHeight()
		{
			return (int)getGUIStyle().CalcHeight(new UnityEngine.GUIContent(DrawValue), Size.x);
		}

		protected int getGUIStringIndex(Vector2i pt)
		{
			return getGUIStyle().GetCursorStringIndex(getGUIRect(), new UnityEngine.GUIContent(DrawValue), new UnityEngine.Vector2(pt.x, pt.y));
		}
		#endregion

		#region input
		/// <summary>
		/// The character index at a screen point; -1 when the back end cannot tell.
		/// </summary>
		protected virtual int returnStringIndex(Vector2i pt)
		{
			return -1;
		}

		/// <summary>
		/// A release over an &lt;a&gt; anchor fires onAllAnchorPick with the anchor's value.
		/// </summary>
		protected override void receiveMouseInput(cuiMouseEvent mouseEvent)
		{
			base.receiveMouseInput(mouseEvent);
			if (mouseEvent.Used || onAllAnchorPick == null) return;
			if (!mouseEvent.isButton(0, cuiMouseEvent.MouseState.RELEASE) || !containsScreenPos(mouseEvent.Pos)) return;
			int index = returnStringIndex(mouseEvent.Pos);
			if (index < 0) return;
			TextDOM dom = new TextDOM(DrawValue, font);
			TextDOM.TextNode node = dom.getNodeAtIndex(index);
			if (node != null && !string.IsNullOrEmpty(node.anchor))
			{
				mouseEvent.use();
				onAllAnchorPick(this, index, node.anchor);
			}
		}
		#endregion

		#region layout data
		public override List<cuiAttributePair> getWindowDataAttributes()
		{
			List<cuiAttributePair> attributes = base.getWindowDataAttributes();
			if (textValue != null)
			{
				if (textValue.isLocal()) attributes.Add(new cuiAttributePair("Text", textValue.RawValue));
				else attributes.Add(new cuiAttributePair("dtText", textValue.getUID()));
			}
			if (font != null) attributes.Add(new cuiAttributePair("Font", font.getUID()));
			return attributes;
		}

		public override void setWindowDataAttributes(List<cuiAttributePair> attributes)
		{
			base.setWindowDataAttributes(attributes);
			foreach (cuiAttributePair pair in attributes)
			{
				if (pair.Key == "Text")
				{
					Value = pair.Value;
				}
				else if (pair.Key == "dtText" && pair.Value != string.Empty)
				{
					Text = dtManager.getDTManager().getText(pair.Value);
				}
				else if (pair.Key == "Font" && pair.Value != string.Empty)
				{
					dtFontInterface f = dtManager.getDTManager().getFont(pair.Value);
					if (f != null) Font = f;
				}
			}
		}
		#endregion

		protected override void destroyThis()
		{
			if (textValue != null) textValue.OnValueChange -= handle_TextValueChange;
			base.destroyThis();
		}
	}
}
