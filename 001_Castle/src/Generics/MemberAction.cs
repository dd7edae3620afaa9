/*
 * Changes one public field, property or method of a target object, named by MemberName, with a
 * value kept as text in ApplyValue, and can restore a field or property afterwards. apply finds
 * the member by reflection on Target's runtime type, converts ApplyValue to the member's type, and
 * either writes it or passes it as the only argument. On its first completed pass it records the
 * member's earlier value, and undo writes that record back. Target is read from TargetPath's
 * Object, so that path must already hold the object.
 */
using System.Xml.Serialization;
using System.ComponentModel;
using System.Reflection;
using UnityEngine;

namespace Castle.Generics
{
    /// <summary>
    /// MemberAction. This class allows you to apply a change to any public member variable, method or property, with Undo/Apply semantics.
    /// </summary>
    [XmlType("Castle.Generics.MemberAction")]
    public class MemberAction :  Action_Base
    { 
    	
        /// <summary>
        /// Name of the Variable Name or Call Method
        /// </summary>
        private string memberName = string.Empty;
        /// <summary>
        /// Matched by exact name against public members only, since GetField, GetMethod and
        /// GetProperty with just a name search public members.
        /// </summary>
        public string MemberName { 
	        get {	return this.memberName; }
	        set {	this.memberName = value; }
   	    }

        /// <summary>
        /// Held as text. bool.Parse accepts "true" or "false" in any case, and float.Parse,
        /// double.Parse and int.Parse use the current culture, so "1.5" may not parse where the
        /// comma is the decimal separator.
        /// </summary>
        private string applyValue = string.Empty;
        /// <summary>
        /// Value applied when Apply is called
        /// </summary>
        public string ApplyValue { 
	        get {	return this.applyValue; }
	        set {	this.applyValue = value; }
   	    } 

        /// <summary>
        /// originalValue holds text for the property path; originalFieldValue holds the field's
        /// object itself, so undo on a field needs no conversion. firstApply stays true until an
        /// apply gets to its end.
        /// </summary>
        private string originalValue = string.Empty;
        private object originalFieldValue = null;
        private bool firstApply = true;

        public MemberAction() { }

        /// <summary>
        /// True only for the five types that apply converts with Parse or passes as-is; any other
        /// type goes through a TypeConverter.
        /// </summary>
        public static bool ValidType(System.Type type)
        {
            return type==typeof(bool)||type==typeof(string)||type==typeof(float)||type==typeof(int)||type==typeof(double);
        }
        
        /// <summary>
        /// Sets ApplyValue on GameObject
        /// </summary>
        public override void apply()
        {           
            if (this.Target == null) { Debug.LogError(this.Name + " MemberAction has null Target. path= "+(string)this.TargetPath); return;}
            // A field is checked before a method and a method before a property, so a name is
            // handled by the first of these that exists. GetMethod with only a name throws
            // AmbiguousMatchException if the method is overloaded.
            FieldInfo mi = this.Target.GetType().GetField(this.MemberName);
            MethodInfo ma = this.Target.GetType().GetMethod(this.MemberName);

            //Field
            if (mi != null) //Field
            {
                // The baseline is taken only on the first apply. Example: speed is 2 and
                // ApplyValue is "5"; the first apply stores 2 and sets 5, a second apply keeps 2,
                // and undo sets 2 again.
                if (this.firstApply == true)
                {
                    object objOriginalValue = mi.GetValue(this.Target);
                    this.originalFieldValue = objOriginalValue;
                    if (objOriginalValue != null) this.originalValue = objOriginalValue.ToString();
                    else this.originalValue = string.Empty;
                }

                object obje = null; 
                // A malformed ApplyValue makes Parse throw out of apply before firstApply is
                // cleared, so the next apply captures the original again.
                if (mi.FieldType == typeof(bool))
                {
                    obje = bool.Parse(this.ApplyValue);
                }
                else if (mi.FieldType == typeof(string))
                {
                    obje = this.ApplyValue;
                }
                else if (mi.FieldType == typeof(float))
                {
                    obje = float.Parse(this.ApplyValue);
                }
                else if (mi.FieldType == typeof(double))
                {
                    obje = double.Parse(this.ApplyValue);
                }
                else if (mi.FieldType == typeof(int))
                {
                    obje = int.Parse(this.ApplyValue);
                }
                else
                {
                    try
                    {
                        // Used for every other type, such as enums or Unity structs. On failure
                        // the exception is logged, apply returns, and the member keeps its value.
                        TypeConverter objectConverter = TypeDescriptor.GetConverter(mi.FieldType);
                        obje = objectConverter.ConvertFromString(this.ApplyValue);
                    }
                    catch(System.Exception e)
                    {
                        Debug.LogException(e);
                        Debug.LogError("Unity 5.3.5 and prior cannot use create the converters required to Convert this value to type:" + mi.FieldType);
                        return;
                    }
                }

                // If conversion failed in the catch above, apply returned and the field is left as it was.
                mi.SetValue(this.Target, obje);
            }


            else if (ma != null) // Method
            { 
                // A method without parameters is called and ApplyValue is ignored. Methods with
                // two or more parameters match neither branch and are not called. Method calls
                // keep no original value.
                if (ma.GetParameters().Length == 0)
                {
                    ma.Invoke(this.Target, null);
                }
                else if (ma.GetParameters().Length == 1)
                {
                    // The argument is converted by the same rules as for a field: the five basic
                    // types by Parse, anything else by TypeConverter.
                    object obj = null;

                    if (ma.GetParameters()[0].ParameterType == typeof(bool))
                    {
                        obj = bool.Parse(this.ApplyValue);
                    }
                    else if (ma.GetParameters()[0].ParameterType == typeof(string))
                    {
                        obj = this.ApplyValue;
                    }
                    else if (ma.GetParameters()[0].ParameterType == typeof(float))
                    {
                        obj = float.Parse(this.ApplyValue);
                    }
                    else if (ma.GetParameters()[0].ParameterType == typeof(double))
                    {
                        obj = double.Parse(this.ApplyValue);
                    }
                    else if (ma.GetParameters()[0].ParameterType == typeof(int))
                    {
                        obj = int.Parse(this.ApplyValue);
                    }
                    else
                    {
                        try
                        {
                            TypeConverter objectConverter = TypeDescriptor.GetConverter(ma.GetParameters()[0].ParameterType);
                            obj = objectConverter.ConvertFromString(this.ApplyValue);
                        }
                        catch(System.Exception e)
                        {
                            Debug.LogException(e);
                            Debug.LogError("Unity 5.3.5 and prior cannot use create the converters required to Convert this value to type:" + ma.GetParameters()[0].ParameterType);
                            // Returning here skips the invocation and leaves firstApply unchanged.
                            return;
                        }
                    }

                    ma.Invoke(this.Target, new object[]{obj});
                }
            }
                //Property
            else
            {
                // Reached only when the name is neither a field nor a method. If no property
                // matches either, apply just clears firstApply.
                PropertyInfo pi = this.Target.GetType().GetProperty(this.MemberName);

                if (pi != null)
                {
                    if (this.firstApply == true)
                    {
                        // The property's earlier value is stored only as text, with null stored as
                        // an empty string; undo has to convert that text back to the property's
                        // type.
                        object objOriginalValue = pi.GetValue(this.Target, null);
                        if (objOriginalValue != null) this.originalValue = objOriginalValue.ToString();
                        else this.originalValue = string.Empty;
                    }


                    object obj = null;

                    if (pi.PropertyType == typeof(bool))
                    {
                        obj = bool.Parse(this.ApplyValue);
                    }
                    else if (pi.PropertyType == typeof(string))
                    {
                        obj = this.ApplyValue;
                    }
                    else if (pi.PropertyType == typeof(float))
                    {
                        obj = float.Parse(this.ApplyValue);
                    }
                    else if (pi.PropertyType == typeof(double))
                    {
                        obj = double.Parse(this.ApplyValue);
                    }
                    else if (pi.PropertyType == typeof(int))
                    {
                        obj = int.Parse(this.ApplyValue);
                    }
                    else
                    {
                        try
                        {
                            TypeConverter objectConverter = TypeDescriptor.GetConverter(pi.PropertyType);
                            obj = objectConverter.ConvertFromString(this.ApplyValue);
                        }
                        catch(System.Exception e)
                        {
                            Debug.LogException(e);
                            Debug.LogError("Unity 5.3.5 and prior cannot use create the converters required to Convert this value to type:" + pi.PropertyType);
                            return;
                        }
                    }

                    pi.SetValue(this.Target, obj, null);
                }
            }

            // Set only when the whole pass ran, so a failed conversion leaves the next apply free
            // to capture the original.
            this.firstApply = false;
        }

        /// <summary>
        /// No delayed variant exists, so the immediate form just runs apply.
        /// </summary>
        public override void applyImmediate()
        {
            apply();
        }
            
        /// <summary>
        /// Reverts ApplyValue to original value on GameObject
        /// </summary>
        public override void undo()
        {
            // undo looks for a field and then a property, so actions that called a method have
            // nothing to revert.
            FieldInfo mi = this.Target.GetType().GetField(this.MemberName);
            //Field
            if(mi != null)
            {
                // Restores the value captured on the first apply.
                mi.SetValue(this.Target, this.originalFieldValue);
            }
            else
            {
                PropertyInfo pi = this.Target.GetType().GetProperty(this.MemberName);

                if (pi != null)
                {
                    // The text saved on the first apply goes back through the property type's
                    // converter; for example, "3" becomes the int 3 for an int property.
                    TypeConverter objectConverter = TypeDescriptor.GetConverter(pi.PropertyType);
                    pi.SetValue(this.Target, objectConverter.ConvertFromString(this.originalValue), null);
                }
            }
        }

        public override void finalize()
        {
        }
    }
}
