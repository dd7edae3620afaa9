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

		protected override void drawThis()
		{
			drawGUIText();
		}

		public override int getRequiredHeight()
		{
			return getGUIRequiredHeight();
		}

		protected override int returnStringIndex(Vector2i pt)
		{
			return getGUIStringIndex(pt);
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
