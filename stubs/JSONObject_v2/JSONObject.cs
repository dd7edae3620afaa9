// Stands in for the outside JSONObject library (namespace JSONObject_v2): only the members the
// project calls. Parsing and printing are handed to Newtonsoft.Json.
// - Parsing: text that is not JSON gives a node of type NULL (no exception). A parsed string's
//   .str holds its value with JSON escapes undone; dates stay plain strings. A number prints as
//   Newtonsoft reads it (an integer as written: "5" stays "5", not "5.0"), while .n holds it as
//   a float, as the library does (large ids lose digits there).
// - Printing: strings are written JSON-escaped by Newtonsoft, so the output is always valid JSON.
//   Keys keep their order; a repeated key in parsed text keeps its last value.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace JSONObject_v2
{
	public class JSONObject
	{
		public enum Type
		{
			NULL, STRING, NUMBER, OBJECT, ARRAY, BOOL
		}

		public Type type = Type.NULL;
		/// <summary>
		/// Values of an OBJECT (in the order of keys) or the items of an ARRAY.
		/// </summary>
		public List<JSONObject> list;
		/// <summary>
		/// Field names of an OBJECT, one for each entry of list.
		/// </summary>
		public List<string> keys;
		public string str;
		public float n;
		public bool b;

		// The parsed number as Newtonsoft prints it; printing writes it back.
		private string numberText;

		public JSONObject(Type t)
		{
			setType(t);
		}

		/// <summary>
		/// Parses text. maxDepth, storeExcessLevels and strict are accepted for the callers' sake
		/// and not used: the whole text is read, and anything that is not JSON gives type NULL.
		/// </summary>
		public JSONObject(string text, int maxDepth = -2, bool storeExcessLevels = false, bool strict = false)
		{
			JToken token = null;
			if (!string.IsNullOrEmpty(text))
			{
				try
				{
					using (JsonTextReader reader = new JsonTextReader(new StringReader(text)))
					{
						reader.DateParseHandling = DateParseHandling.None;
						reader.FloatParseHandling = FloatParseHandling.Double;
						token = JToken.ReadFrom(reader);
					}
				}
				catch (JsonException)
				{
					token = null;
				}
			}
			fill(token);
		}

		private JSONObject(JToken token)
		{
			fill(token);
		}

		private void setType(Type t)
		{
			type = t;
			if (t == Type.OBJECT || t == Type.ARRAY)
			{
				if (list == null)
				{
					list = new List<JSONObject>();
				}
				if (t == Type.OBJECT && keys == null)
				{
					keys = new List<string>();
				}
			}
		}

		private void fill(JToken token)
		{
			if (token == null)
			{
				setType(Type.NULL);
				return;
			}
			switch (token.Type)
			{
				case JTokenType.Object:
					setType(Type.OBJECT);
					foreach (JProperty p in ((JObject)token).Properties())
					{
						keys.Add(p.Name);
						list.Add(new JSONObject(p.Value));
					}
					break;
				case JTokenType.Array:
					setType(Type.ARRAY);
					foreach (JToken item in (JArray)token)
					{
						list.Add(new JSONObject(item));
					}
					break;
				case JTokenType.String:
					setType(Type.STRING);
					str = (string)token;
					break;
				case JTokenType.Integer:
				case JTokenType.Float:
					setType(Type.NUMBER);
					numberText = token.ToString(Formatting.None);
					double d;
					if (double.TryParse(numberText, NumberStyles.Float, CultureInfo.InvariantCulture, out d))
					{
						n = (float)d;
					}
					break;
				case JTokenType.Boolean:
					setType(Type.BOOL);
					b = (bool)token;
					break;
				case JTokenType.Null:
				case JTokenType.Undefined:
					setType(Type.NULL);
					break;
				default:
					setType(Type.STRING);
					str = token.ToString();
					break;
			}
		}

		/// <summary>
		/// Adds a string field; a NULL node becomes an OBJECT first.
		/// </summary>
		public void AddField(string name, string val)
		{
			JSONObject s = new JSONObject(Type.STRING);
			s.str = val;
			AddField(name, s);
		}

		public void AddField(string name, JSONObject obj)
		{
			if (type == Type.NULL)
			{
				setType(Type.OBJECT);
			}
			keys.Add(name);
			list.Add(obj);
		}

		/// <summary>
		/// Adds an item to an ARRAY; a NULL node becomes an ARRAY first.
		/// </summary>
		public void Add(JSONObject obj)
		{
			if (type == Type.NULL)
			{
				setType(Type.ARRAY);
			}
			list.Add(obj);
		}

		public string Print(bool pretty = false)
		{
			StringWriter sw = new StringWriter(CultureInfo.InvariantCulture);
			using (JsonTextWriter writer = new JsonTextWriter(sw))
			{
				writer.Formatting = pretty ? Formatting.Indented : Formatting.None;
				write(writer);
			}
			return sw.ToString();
		}

		private void write(JsonWriter writer)
		{
			switch (type)
			{
				case Type.OBJECT:
					writer.WriteStartObject();
					for (int i = 0; i < list.Count; i++)
					{
						writer.WritePropertyName(keys[i]);
						writeValue(writer, list[i]);
					}
					writer.WriteEndObject();
					break;
				case Type.ARRAY:
					writer.WriteStartArray();
					for (int i = 0; i < list.Count; i++)
					{
						writeValue(writer, list[i]);
					}
					writer.WriteEndArray();
					break;
				case Type.STRING:
					writer.WriteValue(str);
					break;
				case Type.NUMBER:
					writer.WriteRawValue(numberText != null ? numberText : n.ToString("R", CultureInfo.InvariantCulture));
					break;
				case Type.BOOL:
					writer.WriteValue(b);
					break;
				default:
					writer.WriteNull();
					break;
			}
		}

		private static void writeValue(JsonWriter writer, JSONObject value)
		{
			if (value == null)
			{
				writer.WriteNull();
			}
			else
			{
				value.write(writer);
			}
		}

		public override string ToString()
		{
			return Print(false);
		}
	}
}
