using Castle.Units;

namespace Castle
{
	/// <summary>
	/// The IMGUI (UNITY_GUI) back end of cuiLabel: draws its text with GUI.Label in OnGUI.
	/// </summary>
	public class cuiLabel_Unity : cuiLabel
	{
		protected cuiLabel_Unity(cuiWindow parent, string name) : base(parent, name)
		{
		}

		protected cuiLabel_Unity(cuiWindow parent, string val, string name) : base(parent, val, name)
		{
		}

		protected cuiLabel_Unity(cuiWindow parent, dtTextInterface text, string name) : base(parent, text, name)
		{
		}

		public static cuiLabel_Unity makeLabel_Unity(cuiWindow parent, string name = "")
		{
			return new cuiLabel_Unity(parent, name);
		}

		public static cuiLabel_Unity makeLabel_Unity(cuiWindow parent, string val, string name)
		{
			return new cuiLabel_Unity(parent, val, name);
		}

		public static cuiLabel_Unity makeLabel_Unity(cuiWindow parent, dtTextInterface text, string name)
		{
			return new cuiLabel_Unity(parent, text, name);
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
			return typeof(cuiLabel);
		}
	}
}
