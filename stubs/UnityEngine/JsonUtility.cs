// Stands in for the Unity engine: JsonUtility.ToJson over the serialized fields, as Unity writes them.
using System;
using System.Collections;
using System.Globalization;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
	public static class JsonUtility
	{
		public static string ToJson(object obj)
		{
			return ToJson(obj, false);
		}

		public static string ToJson(object obj, bool prettyPrint)
		{
			if (obj == null)
			{
				return "";
			}
			Type t = obj.GetType();
			if (t.IsPrimitive || t == typeof(string) || t.IsArray || t.IsEnum)
			{
				throw new ArgumentException("JSON must represent an object type.");
			}
			StringBuilder sb = new StringBuilder();
			WriteObject(sb, obj, t, prettyPrint, 0);
			return sb.ToString();
		}

		static bool IsSerializedField(FieldInfo f)
		{
			if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsNotSerialized)
			{
				return false;
			}
			return f.IsPublic || f.IsDefined(typeof(SerializeField), true);
		}

		static bool IsSupported(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string))
			{
				return true;
			}
			if (t.IsArray)
			{
				return t.GetArrayRank() == 1 && !t.GetElementType().IsArray && IsSupported(t.GetElementType());
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(System.Collections.Generic.List<>))
			{
				return IsSupported(t.GetGenericArguments()[0]);
			}
			// Unity writes a field that references an engine object as its instance ID; this stub
			// leaves such fields out of the JSON.
			if (typeof(Object).IsAssignableFrom(t))
			{
				return false;
			}
			return t.IsDefined(typeof(SerializableAttribute), false) && !t.IsGenericType && !t.IsAbstract && !typeof(IDictionary).IsAssignableFrom(t);
		}

		static void WriteObject(StringBuilder sb, object obj, Type t, bool pretty, int depth)
		{
			sb.Append('{');
			bool first = true;
			foreach (FieldInfo f in SerializedFields(t))
			{
				if (!first)
				{
					sb.Append(',');
				}
				first = false;
				NewLine(sb, pretty, depth + 1);
				WriteString(sb, f.Name);
				sb.Append(pretty ? ": " : ":");
				WriteValue(sb, obj != null ? f.GetValue(obj) : null, f.FieldType, pretty, depth + 1);
			}
			if (!first)
			{
				NewLine(sb, pretty, depth);
			}
			sb.Append('}');
		}

		static System.Collections.Generic.List<FieldInfo> SerializedFields(Type t)
		{
			System.Collections.Generic.List<Type> chain = new System.Collections.Generic.List<Type>();
			for (Type c = t; c != null && c != typeof(object) && c != typeof(ValueType) && c.Assembly != typeof(Object).Assembly; c = c.BaseType)
			{
				chain.Insert(0, c);
			}
			if (chain.Count == 0)
			{
				chain.Add(t);
			}
			System.Collections.Generic.List<FieldInfo> fields = new System.Collections.Generic.List<FieldInfo>();
			foreach (Type c in chain)
			{
				foreach (FieldInfo f in c.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (IsSerializedField(f) && IsSupported(f.FieldType))
					{
						fields.Add(f);
					}
				}
			}
			return fields;
		}

		static void NewLine(StringBuilder sb, bool pretty, int depth)
		{
			if (pretty)
			{
				sb.Append('\n').Append(' ', depth * 4);
			}
		}

		static void WriteValue(StringBuilder sb, object value, Type t, bool pretty, int depth)
		{
			if (t == typeof(string))
			{
				WriteString(sb, (string)value ?? "");
			}
			else if (t == typeof(bool))
			{
				sb.Append((bool)value ? "true" : "false");
			}
			else if (t == typeof(float))
			{
				sb.Append(((float)value).ToString("R", CultureInfo.InvariantCulture));
			}
			else if (t == typeof(double))
			{
				sb.Append(((double)value).ToString("R", CultureInfo.InvariantCulture));
			}
			else if (t.IsEnum)
			{
				sb.Append(Convert.ToInt64(value).ToString(CultureInfo.InvariantCulture));
			}
			else if (t == typeof(char))
			{
				sb.Append(((int)(char)value).ToString(CultureInfo.InvariantCulture));
			}
			else if (t.IsPrimitive)
			{
				sb.Append(Convert.ToString(value, CultureInfo.InvariantCulture));
			}
			else if (t.IsArray || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(System.Collections.Generic.List<>)))
			{
				Type element = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
				sb.Append('[');
				bool first = true;
				if (value != null)
				{
					foreach (object item in (IEnumerable)value)
					{
						if (!first)
						{
							sb.Append(',');
						}
						first = false;
						NewLine(sb, pretty, depth + 1);
						WriteValue(sb, item, element, pretty, depth + 1);
					}
				}
				if (!first)
				{
					NewLine(sb, pretty, depth);
				}
				sb.Append(']');
			}
			else
			{
				// Unity stops nesting serialized classes at a depth limit, while this stub builds
				// and writes nested objects with no limit.
				if (value == null && !t.IsValueType)
				{
					value = Activator.CreateInstance(t, true);
				}
				WriteObject(sb, value, t, pretty, depth);
			}
		}

		static void WriteString(StringBuilder sb, string s)
		{
			sb.Append('"');
			foreach (char c in s)
			{
				switch (c)
				{
					case '"': sb.Append("\\\""); break;
					case '\\': sb.Append("\\\\"); break;
					case '\n': sb.Append("\\n"); break;
					case '\r': sb.Append("\\r"); break;
					case '\t': sb.Append("\\t"); break;
					case '\b': sb.Append("\\b"); break;
					case '\f': sb.Append("\\f"); break;
					default:
						if (c < 0x20)
						{
							sb.Append("\\u").Append(((int)c).ToString("x4"));
						}
						else
						{
							sb.Append(c);
						}
						break;
				}
			}
			sb.Append('"');
		}
	}
}
