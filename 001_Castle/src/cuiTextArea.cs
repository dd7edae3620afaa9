/*
 * A text area control that is built only through static factories, which pick a platform-specific
 * subclass from the configured Castle implementation and return it as the base type; the string
 * and text-interface overloads choose the same way.
 */
namespace Castle
{
  public class cuiTextArea : cuiTextControlDynamic
  {

    //---------------------------------------------------------------------------
    // 생성
    protected cuiTextArea(cuiWindow parent, string name) : base(parent, name)
    {

    }

    /// <summary>
    /// Constructors are protected, so callers obtain instances from the makeTextArea factories
    /// rather than constructing them directly.
    /// </summary>
    protected cuiTextArea(cuiWindow parent, string val, string name) : base(parent, val, name)
    {

    }

    protected cuiTextArea(cuiWindow parent, dtTextInterface text, string name) : base(parent, text, name)
    {

    }

    //---------------------------------------------------------------------------
    // 자료 구조 >> Instance
    public static cuiTextArea makeTextArea(cuiWindow parent)
    {
      // Forwards empty value and name to the string overload.
      return makeTextArea(parent, string.Empty, string.Empty);
    }

    public static cuiTextArea makeTextArea(cuiWindow parent, string val, string name = "")
    {
      cuiTextArea textarea = null;
      // If the configured implementation is neither UNITY_NGUI nor UNITY3D, textarea stays null
      // and the caller receives null.
      if (Defines.UseCastleImpl is Defines.CastleImplementation.UNITY_NGUI)
      {
        textarea = cuiTextArea_Unity.makeTextArea_Unity(parent, val, name);
      }
      else if (Defines.UseCastleImpl is Defines.CastleImplementation.UNITY3D)
      {
        textarea = cuiTextArea_MobileUnity3D.makeTextArea_MoblieUnity3D(parent, val, name);
      }         
      return textarea;
    }

    /// <summary>
    /// Mirrors the string overload's selection but passes the text interface through instead of a
    /// raw value.
    /// </summary>
    public static cuiTextArea makeTextArea(cuiWindow parent, dtTextInterface text, string name = "")
    {
      cuiTextArea textarea = null;
      if (Defines.UseCastleImpl is Defines.CastleImplementation.UNITY_NGUI)
      {
        textarea = cuiTextArea_Unity.makeTextArea_Unity(parent, text, name);
      }
      else if (Defines.UseCastleImpl is Defines.CastleImplementation.UNITY3D)
      {
        textarea = cuiTextArea_MobileUnity3D.makeTextArea_MoblieUnity3D(parent, text, name);
      }          
      return textarea;
    }
  }
}
