/*
 * Reflection and XML helpers built around type lookup. SerializableSchemaObject pairs a base and a
 * derived type, given as names, Type objects or XmlSchemaType names, and resolves names through
 * SerializationInfo.GetType, which searches every loaded assembly. Attribute tags members with one
 * of three editor strings. SerializationInfo also finds member types, lists classes assignable to
 * a type, and converts XmlNodes to and from strings. It also walks an object's public properties
 * and fields to gather values of type T, descending into members typed iSerializable or generic
 * lists of it.
 */
using System;
using System.CodeDom;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.Schema;



namespace Castle.Serialization
{
	/// <summary>
	/// Every field is readonly and set once per constructor; the schema fields stay null unless an
	/// XmlSchemaObject constructor is used.
	/// </summary>
	public class SerializableSchemaObject
	{
		public readonly string BaseTypeStr;
		public readonly string DerivedTypeStr;
		public readonly XmlSchemaObject schemaObject;
		public readonly XmlSchemaType baseSchemaType;
		public readonly XmlSchemaType derivedSchemaType;

		public readonly Type BaseType;
		public readonly Type DerivedType;

		public SerializableSchemaObject( string baseTypeStr, string derivedTypeStr )
		{
			BaseTypeStr = baseTypeStr;
			DerivedTypeStr = derivedTypeStr;

			// Either Type may be null, because GetType returns null for an empty, null or
			// unresolved name.
			BaseType = SerializationInfo.GetType( BaseTypeStr );
			DerivedType = SerializationInfo.GetType( DerivedTypeStr );

			schemaObject = null;
			baseSchemaType = null;
			derivedSchemaType = null;
		}

		public SerializableSchemaObject( Type baseType, Type derivedType )
		{
			BaseType = baseType;
			DerivedType = derivedType;

			// A null Type leaves its matching name string null rather than empty.
			if ( BaseType != null ) {
				BaseTypeStr = BaseType.ToString();
			}

			if ( DerivedType != null ) {
				DerivedTypeStr = DerivedType.ToString();
			}

			schemaObject = null;
			baseSchemaType = null;
			derivedSchemaType = null;
		}

		public SerializableSchemaObject( XmlSchemaObject obj, XmlSchemaType baseType, XmlSchemaType derivedType )
		{
			schemaObject = obj;
			baseSchemaType = baseType;
			derivedSchemaType = derivedType;

			// Both schema types must be non-null, since their Name is read directly; those names
			// then drive the Type lookups.
			BaseTypeStr = baseSchemaType.Name;
			DerivedTypeStr = derivedSchemaType.Name;

			BaseType = SerializationInfo.GetType( BaseTypeStr );
			DerivedType = SerializationInfo.GetType( DerivedTypeStr );
		}

		public SerializableSchemaObject( XmlSchemaObject obj, XmlSchemaType baseType, string derivedTypeStr )
		{
			schemaObject = obj;
			baseSchemaType = baseType;
			// Only a name is given for the derived side, so derivedSchemaType repeats the base
			// schema type while DerivedType comes from derivedTypeStr.
			derivedSchemaType = baseType;

			BaseTypeStr = baseSchemaType.Name;
			DerivedTypeStr = derivedTypeStr;

			BaseType = SerializationInfo.GetType( BaseTypeStr );
			DerivedType = SerializationInfo.GetType( DerivedTypeStr );
		}
	}

	public class Attribute : System.Attribute
	{
		public const string EditorReadOnly = "EditorReadOnly";
		public const string EditorHide = "EditorHide";
		public const string EditorHelpText = "EditorHelpText";

		public readonly string XmlElementName;
		public readonly String Description;
		public readonly Type Type;
		/// <summary>
		/// Readable only through the three Is properties, each an exact, case-sensitive match
		/// against one constant; any other value makes all three false.
		/// </summary>
		string Value = string.Empty;

		public Attribute ( string value, string description = "", Type type = null )
		{
			Value = value;
			Description = description;
			Type = type;
		}

		public bool IsEditorHide {
			get { return Value == EditorHide; }
		}

		public bool IsEditorReadOnly {
			get { return Value == EditorReadOnly; }
		}

		public bool IsEditorHelpText {
			get { return Value == EditorHelpText; }
		}
	}

	public class SerializationInfo
	{
		public SerializationInfo()
		{
		}

		/// <summary>
		/// System.Type.GetType only finds an unqualified name in the calling assembly or mscorlib,
		/// so the loop then asks each loaded assembly and returns the first match.
		/// </summary>
		public static System.Type GetType( string typeName )
		{
			if ( typeName == string.Empty || typeName == null ) {
				return null;
			}

			Type type = System.Type.GetType( typeName );

			if ( type != null ) {
				return type;
			}

			foreach ( var a in AppDomain.CurrentDomain.GetAssemblies() ) {
				type = a.GetType( typeName );
				if ( type != null ) {
					return type;
				}
			}
			return null;
		}

		/// <summary>
		/// True when fromType is a class assignable to type, such as type itself or a subclass;
		/// every call rescans all loaded assemblies.
		/// </summary>
		public static bool IsInheritableClassesFrom ( System.Type type, System.Type fromType ) 
		{
			var typesList = InheritableClassesFrom( type );
			return typesList.Contains( fromType );
		}

		public static List<System.Type> InheritableClassesFrom ( string type ) 
		{
			// Resolves only through System.Type.GetType; an unresolved name leaves the type null,
			// the per-assembly catch below swallows the resulting exceptions, and the list comes
			// back empty.
			return InheritableClassesFrom( System.Type.GetType( type ) );
		}

		public static List<System.Type> InheritableClassesFrom ( System.Type type ) 
		{
			List<System.Type> types = new List<System.Type>();
			
			foreach (var domainAssembly in System.AppDomain.CurrentDomain.GetAssemblies()) {
				
				// GetTypes can throw for an assembly whose types fail to load; such an assembly is
				// skipped whole, including types that would have loaded.
				try {
					foreach (var assemblyType in domainAssembly.GetTypes()) {
						
						// IsClass keeps abstract classes but drops interfaces and value types.
						if (type.IsAssignableFrom( assemblyType ) && assemblyType.IsClass) {
							types.Add( assemblyType );
						}
					}
				} catch (Exception) {//invalid assemblies
					
				}
			}
			
			return types;
		}

		/// <summary>
		/// Goes through the assembly-scanning GetType, and yields null when either the type or the
		/// public property is missing.
		/// </summary>
		public static System.Type PropertyType( string typeStr, string propertyName )
		{
			System.Type type = GetType( typeStr );
			
			if ( type != null ) {
				PropertyInfo info = type.GetProperty( propertyName );

				return info != null ? info.PropertyType : null;
			}
			return null;
		}

		public static System.Type FieldType( System.Type type, string fieldName )
		{
			if ( type != null ) {
				FieldInfo info = type.GetField( fieldName );
				if ( info != null ) {

					return info.FieldType;
				}
			}
			return null;
		}
		public static System.Type PropertyType( System.Type type, string propertyName )
		{

			if ( type != null ) {

				PropertyInfo info = type.GetProperty( propertyName );
				if ( info != null ) {
					return info.PropertyType;
				}
			}
			return null;
		}

		/// <summary>
		/// Checks public properties before public fields; null when type is null or neither member
		/// exists.
		/// </summary>
		public static System.Type MemberType( System.Type type, string memberName )
		{
			System.Type tt = null;
			if ( type != null ) {
				tt = SerializationInfo.PropertyType( type, memberName );
				if ( tt == null ) {
					tt = SerializationInfo.FieldType( type, memberName );
				}
			}
			return tt;
		}

		public static bool isProperty_List( string typeStr, string propertyName )
		{
			// Unlike GetType above, this uses System.Type.GetType alone, so the name must be
			// assembly-qualified unless the type is in the calling assembly or mscorlib.
			System.Type type = System.Type.GetType( typeStr );
			PropertyInfo info = type.GetProperty( propertyName );
			
			if ( info != null ) {
				return typeof(System.Collections.IList).IsAssignableFrom( info.PropertyType );
			}
			return false;
		}

		public static System.Type[] getGenericElementType( string typeStr, string listPropertyName )
		{
			System.Type type = System.Type.GetType( typeStr );
			
			PropertyInfo info = type.GetProperty( listPropertyName );
			
			System.Type genericListType = info.PropertyType;
			if ( genericListType.IsGenericType ) {
				
				return genericListType.GetGenericTypeDefinition().GetGenericArguments();
				
			}
			
			return null;
		}
		
		
		public static string XmlNodeToString( XmlNode node, int indentation )
		{

			using ( StringWriter sw = new StringWriter() ) {

				// The writer is disposed before sw.ToString runs, so everything it buffered has
				// been flushed into the StringWriter.
				using ( XmlTextWriter tx = new XmlTextWriter( sw ) ) {
					tx.Formatting = Formatting.Indented;
					tx.Indentation = indentation;
					node.WriteTo( tx );
				}
				return sw.ToString();
			}

		}
		

		public static XmlNode StringToXmlNode ( string value )
		{
			// LoadXml throws XmlException on malformed text; the returned root element stays owned
			// by this new document, so another document needs ImportNode to adopt it.
			var xmlDoc = new XmlDocument();
			xmlDoc.LoadXml( value );
			XmlNode returnNode = xmlDoc.DocumentElement;

			return returnNode;
		}

		public static List<T> reflectAllSerializableMembers<T> (object obj, bool recursivelySearch)
		{
			// Passes int.MaxValue when recursive and 1 otherwise; reflectAllMembers_Info descends only while
			// its count is positive.
			int recurseIter = recursivelySearch ? int.MaxValue : 1;
			var memberInfoValueDict = reflectAllMembers_Info<T>( obj, recurseIter, true );

			var returnList = new List<T>();

			// The result follows Dictionary enumeration order, which is not guaranteed, and holds
			// each distinct value once.
			foreach ( KeyValuePair<T,MemberInfo> entry in memberInfoValueDict ) {
				if ( !System.Attribute.IsDefined( entry.Value, typeof( XmlIgnoreAttribute ), false ) ) {
					returnList.Add( entry.Key );
				}
			}
			return returnList;
		}

		/// <summary>
		/// Maps every non-null T value found in obj's public properties and fields, alone or inside
		/// generic lists, to the member holding it. Values are keys, so a value reached twice keeps
		/// the last member stored. A null obj or a zero count returns null.
		/// </summary>
		public static Dictionary<T,MemberInfo> reflectAllMembers_Info<T>(object obj, int recursivelySearch_Iterations, bool excludeXmlIgnoreAttribute)
		{
			if ( obj == null || recursivelySearch_Iterations == 0) {
				return null;
			}

			Dictionary<T,MemberInfo> memberInfoValueDict = new Dictionary<T, MemberInfo>();

			// GetProperties returns public instance and static properties; with
			// excludeXmlIgnoreAttribute set, members marked XmlIgnore are dropped before any value
			// is read.
			var props = obj.GetType().GetProperties().
					Where( p => (
									!excludeXmlIgnoreAttribute ||
									!System.Attribute.IsDefined( p, typeof( XmlIgnoreAttribute ), false )
									)
					).ToArray();
		

			foreach ( PropertyInfo p in props ) {

				if ( p != null ) {

					if ( typeof(T).IsAssignableFrom( p.PropertyType ) ) {
						if (p.GetValue( obj, null ) != null ) {
							memberInfoValueDict[ (T)p.GetValue( obj, null ) ] = p;
						}

					} else if ( p.PropertyType.GetInterface( "IList" ) != null &&
					        p.PropertyType.IsGenericType &&
					        typeof(T).IsAssignableFrom( p.PropertyType.GetGenericArguments()[ 0 ])) {
					
						IList list = (IList)p.GetValue( obj, null );
						if ( list != null ) {
							for ( int i = 0; i < list.Count; i++ ) {
								memberInfoValueDict[ (T)list[i] ] = p;
							}
						}
					}
				}

				try {
					// With a count of 1, each child call gets 0 and returns null; the foreach over
					// that null throws into the catch, so only obj's own members are gathered.
					if ( recursivelySearch_Iterations > 0 ) {
						// Descends into members whose declared type is assignable to
						// iSerializable, or generic lists of it, giving each child one fewer
						// iteration and merging its entries over earlier ones.
						if ( typeof(iSerializable).IsAssignableFrom( p.PropertyType ) ) {

							object subObj = p.GetValue( obj, null );
							if ( subObj != null ) {
								var dict = reflectAllMembers_Info<T>( subObj, recursivelySearch_Iterations - 1, excludeXmlIgnoreAttribute );
								foreach ( var entry in dict ) {
									
									memberInfoValueDict[ entry.Key] = entry.Value;
								}
							}
						} else if ( p.PropertyType.GetInterface( "IList" ) != null &&
				                p.PropertyType.IsGenericType &&
				                typeof(iSerializable).IsAssignableFrom( p.PropertyType.GetGenericArguments()[ 0 ])) {
						
							IList list = (IList)p.GetValue( obj, null );
							if ( list != null ) {
								for ( int i = 0; i < list.Count; i++ ) {
									var dict = reflectAllMembers_Info<T>( list[ i ], recursivelySearch_Iterations - 1, excludeXmlIgnoreAttribute );

									foreach ( var entry in dict ) {
										
										memberInfoValueDict[ entry.Key] = entry.Value;
									}
								}
							}
						}
					}
				} catch (Exception) {
					
				}
			}

			var fields = obj.GetType().GetFields().
					Where( p => (
						!excludeXmlIgnoreAttribute ||
									!System.Attribute.IsDefined( p, typeof( XmlIgnoreAttribute ), false )
						)
					).ToArray();

			foreach ( FieldInfo p in fields ) {
				if ( p != null ) {
					if ( typeof(T).IsAssignableFrom( p.FieldType ) ) {
						if ( p.GetValue( obj ) != null ) {
							memberInfoValueDict[ (T)p.GetValue( obj ) ] = p;
						}
						
					} else if ( p.FieldType.GetInterface( "IList" ) != null &&
				        p.FieldType.IsGenericType &&
				        typeof(T).IsAssignableFrom( p.FieldType.GetGenericArguments()[ 0 ])) {
						
						IList list = (IList)p.GetValue( obj );
						if ( list != null ) {
							for ( int i = 0; i < list.Count; i++ ) {
								memberInfoValueDict[ (T)list[ i ] ] = p;
							}
						}
					}
				}

				try {
						if ( recursivelySearch_Iterations > 0 ) {
						// Here the null check sits in the condition, so a null iSerializable field
						// falls through to the list test instead of recursing.
						if ( typeof(iSerializable).IsAssignableFrom( p.FieldType ) && p.GetValue( obj ) != null ) {
							var dict = reflectAllMembers_Info<T>( p.GetValue( obj ), recursivelySearch_Iterations - 1, excludeXmlIgnoreAttribute );
							foreach ( var entry in dict ) {
								
								memberInfoValueDict[ entry.Key] = entry.Value;
							}
						
						} else if ( p.FieldType.GetInterface( "IList" ) != null &&
				                p.FieldType.IsGenericType &&
				                typeof(iSerializable).IsAssignableFrom( p.FieldType.GetGenericArguments()[ 0 ])&& p.GetValue( obj ) != null ) {
						
							IList list = (IList)p.GetValue( obj );
							if ( list != null ) {
								for ( int i = 0; i < list.Count; i++ ) {
									var dict = reflectAllMembers_Info<T>( list[ i ], recursivelySearch_Iterations - 1, excludeXmlIgnoreAttribute );

									foreach ( var entry in dict ) {
										
										memberInfoValueDict[ entry.Key] = entry.Value;
									}
								}
							}
						}
					}
				} catch ( Exception ) {
					
				}

			}

			return memberInfoValueDict;
		}
	}
}
