// Stand-in for the game's server: one request's fields, read from the form field "_bdi" as
// BinaryPacker writes it, with helpers for the fields that carry MiniJSON / JsonUtility text.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;

namespace GameServerStandIn
{
	public sealed class Request
	{
		private readonly Dictionary<string, object> m_fields = new Dictionary<string, object>(StringComparer.Ordinal);

		public IReadOnlyDictionary<string, object> Fields { get { return m_fields; } }

		// an x-www-form-urlencoded body: "_bdi=..."
		public static Request FromForm(string _body)
		{
			string bdi = null;
			foreach (string pair in (_body ?? string.Empty).Split('&'))
			{
				int eq = pair.IndexOf('=');
				string key = eq < 0 ? pair : pair.Substring(0, eq);
				if (WebUtility.UrlDecode(key) == "_bdi")
				{
					bdi = eq < 0 ? string.Empty : WebUtility.UrlDecode(pair.Substring(eq + 1));
				}
			}
			return FromPacked(bdi ?? string.Empty);
		}

		// BinaryPacker.GetData's text
		public static Request FromPacked(string _data)
		{
			Request request = new Request();
			PackedReader.Read(_data, request.m_fields);
			return request;
		}

		public bool Has(string _name)
		{
			return m_fields.ContainsKey(_name);
		}

		public string Str(string _name)
		{
			object value;
			if (!m_fields.TryGetValue(_name, out value) || value == null)
			{
				return null;
			}
			return value is IFormattable ? ((IFormattable)value).ToString(null, CultureInfo.InvariantCulture) : value.ToString();
		}

		public int Int(string _name, int _default = 0)
		{
			object value;
			if (!m_fields.TryGetValue(_name, out value) || value == null)
			{
				return _default;
			}
			return ToInt(value);
		}

		public double Float(string _name, double _default = 0)
		{
			object value;
			if (!m_fields.TryGetValue(_name, out value) || value == null)
			{
				return _default;
			}
			return ToDouble(value);
		}

		public override string ToString()
		{
			return "{" + string.Join(", ", m_fields.Select(x => x.Key + "=" + Shorten(Convert.ToString(x.Value, CultureInfo.InvariantCulture)))) + "}";
		}

		private static string Shorten(string _text)
		{
			return _text == null ? "null" : _text.Length <= 60 ? _text : _text.Substring(0, 57) + "...";
		}

		#region values

		public static int ToInt(object _value)
		{
			if (_value == null)
			{
				return 0;
			}
			if (_value is bool)
			{
				return (bool)_value ? 1 : 0;
			}
			if (_value is string)
			{
				string text = ((string)_value).Trim();
				if (text.Length == 0)
				{
					return 0;
				}
				if (string.Equals(text, "true", StringComparison.OrdinalIgnoreCase)) { return 1; }
				if (string.Equals(text, "false", StringComparison.OrdinalIgnoreCase)) { return 0; }
				long l;
				if (long.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out l))
				{
					return (int)l;
				}
				return (int)ToDouble(text);
			}
			if (_value is Enum)
			{
				return Convert.ToInt32(_value, CultureInfo.InvariantCulture);
			}
			return (int)Convert.ToDouble(_value, CultureInfo.InvariantCulture);
		}

		public static double ToDouble(object _value)
		{
			if (_value == null)
			{
				return 0;
			}
			if (_value is bool)
			{
				return (bool)_value ? 1 : 0;
			}
			if (_value is string)
			{
				double d;
				return double.TryParse(((string)_value).Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? d : 0;
			}
			return Convert.ToDouble(_value, CultureInfo.InvariantCulture);
		}

		#endregion

		#region JSON in fields

		// a JSON value as MiniJSON's types: Dictionary<string, object>, List<object>, string, long, double, bool, null
		public static object ParseJson(string _json)
		{
			if (string.IsNullOrWhiteSpace(_json))
			{
				return null;
			}
			try
			{
				using (JsonDocument doc = JsonDocument.Parse(_json))
				{
					return FromElement(doc.RootElement);
				}
			}
			catch (JsonException)
			{
				return null;
			}
		}

		private static object FromElement(JsonElement _e)
		{
			switch (_e.ValueKind)
			{
			case JsonValueKind.Object:
				Dictionary<string, object> obj = new Dictionary<string, object>();
				foreach (JsonProperty p in _e.EnumerateObject()) { obj[p.Name] = FromElement(p.Value); }
				return obj;
			case JsonValueKind.Array:
				return _e.EnumerateArray().Select(FromElement).ToList();
			case JsonValueKind.String:
				return _e.GetString();
			case JsonValueKind.Number:
				long l;
				if (_e.TryGetInt64(out l)) { return l; }
				return _e.GetDouble();
			case JsonValueKind.True:
				return true;
			case JsonValueKind.False:
				return false;
			default:
				return null;
			}
		}

		public static Dictionary<string, object> JsonObject(string _json)
		{
			return ParseJson(_json) as Dictionary<string, object>;
		}

		// the objects of a JSON array, or the values of a JSON object ({"0":{..},"1":{..}})
		public static IEnumerable<Dictionary<string, object>> JsonObjects(string _json)
		{
			object value = ParseJson(_json);
			IEnumerable<object> items = value is List<object> ? (List<object>)value
				: value is Dictionary<string, object> ? ((Dictionary<string, object>)value).Values
				: Enumerable.Empty<object>();
			return items.OfType<Dictionary<string, object>>();
		}

		// [1,2,3] (numbers or number strings)
		public static IEnumerable<int> JsonInts(string _json)
		{
			List<object> list = ParseJson(_json) as List<object>;
			return list == null ? Enumerable.Empty<int>() : list.Where(x => x != null).Select(ToInt);
		}

		#endregion
	}
}
