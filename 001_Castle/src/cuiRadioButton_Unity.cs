using UnityEngine;
using Castle.Units;

namespace Castle
{
	/// <summary>
	/// The IMGUI (UNITY_GUI) back end of cuiRadioButton: draws its text with GUI.Label in OnGUI.
	/// </summary>
	public class cuiRadioButton_Unity : cuiRadioButton
	{
		protected cuiRadioButton_Unity(cuiWindow parent, string name) : base(parent, name)
		{
		}

		protected cuiRadioButton_Unity(cuiWindow parent, string val, string name) : base(parent, val, name)
		{
		}

		protected cuiRadioButton_Unity(cuiWindow parent, dtTextInterface text, string name) : base(parent, text, name)
		{
		}

		public static cuiRadioButton_Unity makeRadioButton_Unity(cuiWindow parent, string name = "")
		{
			return new cuiRadioButton_Unity(parent, name);
		}

		public static cuiRadioButton_Unity makeRadioButton_Unity(cuiWindow parent, string val, string name)
		{
			return new cuiRadioButton_Unity(parent, val, name);
		}

		public static cuiRadioButton_Unity makeRadioButton_Unity(cuiWindow parent, dtTextInterface text, string name)
		{
			return new cuiRadioButton_Unity(parent, text, name);
		}

		protected GUIStyle getStyle()
		{
			GUIStyle style = Font != null ? dtFactory.makeGUIStyle(Font) : new GUIStyle(GUIStyle.none);
			style.wordWrap = TextWrappingMode == TextWrappingOptions.WRAPPING;
			return style;
		}

		protected override void drawThis()
		{
			Vector2i pt = getScreenPos();
			GUI.Label(new Rect(pt.x, pt.y, Size.x, Size.y), DrawValue, getStyle());
		}

		public override int getRequiredHeight()
		{
			return (int)getStyle().CalcHeight(new GUIContent(DrawValue), Size.x);
		}

		protected override int returnStringIndex(Vector2i pt)
		{
			Vector2i pos = getScreenPos();
			return getStyle().GetCursorStringIndex(new Rect(pos.x, pos.y, Size.x, Size.y), new GUIContent(DrawValue), new Vector2(pt.x, pt.y));
		}

		/// <summary>
		/// Layout data names the platform-free type, which the factory makes.
		/// </summary>
		public override System.Type getUnityType()
		{
			return typeof(cuiRadioButton);
		}
	}
}
