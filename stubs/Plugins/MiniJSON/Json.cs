// Stand-in for MiniJSON (MiniJSON.Json): Serialize/Deserialize with MiniJSON's value types
// (Dictionary<string, object>, List<object>, long, double, string, bool, null); the parsing and
// writing are handed to Newtonsoft.Json.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Numerics;
using Newtonsoft.Json;

namespace MiniJSON
{
	public static class Json
	{
		/// <summary>Parses a JSON text into Dictionary&lt;string, object&gt;, List&lt;object&gt;, long, double, string, bool or null.
		/// Returns null for null or malformed text, as MiniJSON does.</summary>
		public static object Deserialize(string json)
		{
			if (json == null) return null;
			try
			{
				using (var reader = new JsonTextReader(new StringReader(json)))
				{
					reader.DateParseHandling = DateParseHandling.None;
					reader.FloatParseHandling = FloatParseHandling.Double;
					if (!reader.Read()) return null;
					var value = ReadValue(reader);
					// Anything after the value other than whitespace makes the text malformed.
					return reader.Read() ? null : value;
				}
			}
			catch (JsonException)
			{
				return null;
			}
		}

		static object ReadValue(JsonReader reader)
		{
			while (reader.TokenType == JsonToken.Comment) reader.Read();
			switch (reader.TokenType)
			{
				case JsonToken.StartObject:
				{
					var dict = new Dictionary<string, object>();
					while (reader.Read() && reader.TokenType != JsonToken.EndObject)
					{
						if (reader.TokenType == JsonToken.Comment) continue;
						var key = (string)reader.Value;
						if (!reader.Read()) throw new JsonReaderException("Unexpected end of JSON.");
						dict[key] = ReadValue(reader);
					}
					if (reader.TokenType != JsonToken.EndObject) throw new JsonReaderException("Unterminated object.");
					return dict;
				}
				case JsonToken.StartArray:
				{
					var list = new List<object>();
					while (reader.Read() && reader.TokenType != JsonToken.EndArray)
					{
						if (reader.TokenType == JsonToken.Comment) continue;
						list.Add(ReadValue(reader));
					}
					if (reader.TokenType != JsonToken.EndArray) throw new JsonReaderException("Unterminated array.");
					return list;
				}
				case JsonToken.Integer:
					if (reader.Value is BigInteger big) return (double)big;
					return Convert.ToInt64(reader.Value, CultureInfo.InvariantCulture);
				case JsonToken.Float:
					return Convert.ToDouble(reader.Value, CultureInfo.InvariantCulture);
				case JsonToken.String:
					return (string)reader.Value;
				case JsonToken.Boolean:
					return (bool)reader.Value;
				case JsonToken.Null:
				case JsonToken.Undefined:
					return null;
				default:
					throw new JsonReaderException("Unexpected token " + reader.TokenType + ".");
			}
		}

		/// <summary>Writes a value as JSON the way MiniJSON does: dictionaries as objects (keys by ToString),
		/// lists as arrays, numbers as numbers, chars as strings, and any other object as its ToString().</summary>
		public static string Serialize(object obj)
		{
			var sw = new StringWriter(CultureInfo.InvariantCulture);
			using (var writer = new JsonTextWriter(sw))
			{
				writer.Formatting = Formatting.None;
				writer.FloatFormatHandling = FloatFormatHandling.String;
				WriteValue(writer, obj);
			}
			return sw.ToString();
		}

		static void WriteValue(JsonWriter writer, object value)
		{
			switch (value)
			{
				case null: writer.WriteNull(); return;
				case string s: writer.WriteValue(s); return;
				case bool b: writer.WriteValue(b); return;
				case IDictionary dict:
					writer.WriteStartObject();
					foreach (DictionaryEntry e in dict)
					{
						writer.WritePropertyName(e.Key.ToString());
						WriteValue(writer, e.Value);
					}
					writer.WriteEndObject();
					return;
				case IList list:
					writer.WriteStartArray();
					foreach (var item in list) WriteValue(writer, item);
					writer.WriteEndArray();
					return;
				case char c: writer.WriteValue(c.ToString()); return;
				case float f: writer.WriteRawValue(f.ToString("R", CultureInfo.InvariantCulture)); return;
				case int _:
				case uint _:
				case long _:
				case sbyte _:
				case byte _:
				case short _:
				case ushort _:
				case ulong _:
					writer.WriteRawValue(Convert.ToString(value, CultureInfo.InvariantCulture)); return;
				case double _:
				case decimal _:
					writer.WriteRawValue(Convert.ToDouble(value, CultureInfo.InvariantCulture).ToString("R", CultureInfo.InvariantCulture)); return;
				default: writer.WriteValue(value.ToString()); return;
			}
		}
	}
}
