namespace Castle
{
    using UnityEngine;

    /// <summary>
    /// Constructors are protected, so callers obtain fields through the makeTextField factories,
    /// which return a platform-specific subclass.
    /// </summary>
    public class cuiTextField : cuiTextControlDynamic
    {
        protected cuiTextField(cuiWindow parent, string name) : base(parent, name)
        {
        }

        protected cuiTextField(cuiWindow parent, string val, string name) : base(parent, val, name)
        {
        }

        protected cuiTextField(cuiWindow parent, dtTextInterface text, string name) : base(parent, text, name)
        {
        }

        public static cuiTextField makeTextField(cuiWindow parent)
        {
            // Forwards to the string overload with an empty value and an empty name.
            return makeTextField(parent, string.Empty, string.Empty);
        }

        public static cuiTextField makeTextField(cuiWindow parent, string val, string name = "")
        {
            cuiTextField field = null;
            // The subclass is chosen by Defines.UseCastleImpl; only UNITY3D and UNITY3DMOBILE are
            // handled, and any other setting leaves field null.
            switch (Defines.UseCastleImpl)
            {
                case Defines.CastleImplementation.UNITY3D:
                    field = cuiTextField_Unity.makeTextField_Unity(parent, val, name);
                    break;

                case Defines.CastleImplementation.UNITY3DMOBILE:
                    field = cuiTextField_MobileUnity3D.makeTextField_MobileUnity3D(parent, val, name);
                    break;
            }
            // Callers can receive null here when the implementation setting matches neither case.
            return field;
        }

        public static cuiTextField makeTextField(cuiWindow parent, dtTextInterface text, string name = "")
        {
            cuiTextField field = null;
            // Uses the same platform dispatch as the string overload, but the new field is built
            // from a dtTextInterface instead of a plain string value.
            switch (Defines.UseCastleImpl)
            {
                case Defines.CastleImplementation.UNITY3D:
                    field = cuiTextField_Unity.makeTextField_Unity(parent, text, name);
                    break;

                case Defines.CastleImplementation.UNITY3DMOBILE:
                    field = cuiTextField_MobileUnity3D.makeTextField_MobileUnity3D(parent, text, name);
                    break;
            }
            return field;
        }
    }
}
