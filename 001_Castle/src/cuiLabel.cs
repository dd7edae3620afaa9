/*
 * Creates text labels through static factories that check Defines.UseCastleImpl and hand
 * construction to the Unity3D or Unity subclass, so callers get a cuiLabel without naming the
 * platform. The factory overloads differ only in whether the initial text is absent, a string or a
 * dtTextInterface.
 */
namespace Castle
{
    public class cuiLabel : cuiTextControl
    {
        /// <summary>
        /// Protected constructors mean code outside the class hierarchy obtains labels through
        /// makeLabel rather than new.
        /// </summary>
        protected cuiLabel(cuiWindow parent, string name) : base(parent, name)
        {
		}

        protected cuiLabel(cuiWindow parent, string val, string name) : base(parent, val, name)
        {
		}

        protected cuiLabel(cuiWindow parent, dtTextInterface text, string name) : base(parent, text, name)
        {
		}

		//
		// Static Methods
		//
		public  static cuiLabel makeLabel (cuiWindow parent)
		{
			// Stays null, and is returned as null, when UseCastleImpl is neither UNITY3D nor
			// UNITY.
			cuiLabel label = null;
			if (Defines.UseCastleImpl == Defines.CastleImplementation.UNITY3D) {
				// The parameterless overload supplies string.Empty as the initial text and passes
				// no name.
				label = cuiLabel_Unity3D.makeLabel_Unity3D (parent, string.Empty);
			} else if (Defines.UseCastleImpl == Defines.CastleImplementation.UNITY) {
				label = cuiLabel_Unity.makeLabel_Unity (parent, string.Empty);
			}
			return label;
		}

		public  static cuiLabel makeLabel (cuiWindow parent, string val, string name = "")
		{
			cuiLabel label = null;
			if (Defines.UseCastleImpl == Defines.CastleImplementation.UNITY3D) {
				label = cuiLabel_Unity3D.makeLabel_Unity3D (parent, val, name);
			} else if (Defines.UseCastleImpl == Defines.CastleImplementation.UNITY) {
				label = cuiLabel_Unity.makeLabel_Unity (parent, val, name);
			}
			return label;
		}

		public  static cuiLabel makeLabel (cuiWindow parent, dtTextInterface val, string name = "")
		{
			cuiLabel label = null;
			if (Defines.UseCastleImpl == Defines.CastleImplementation.UNITY3D) {
				label = cuiLabel_Unity3D.makeLabel_Unity3D (parent, val, name);
			} else if (Defines.UseCastleImpl == Defines.CastleImplementation.UNITY) {
				label = cuiLabel_Unity.makeLabel_Unity (parent, val, name);
			}
			return label;
		}
	}
}
