using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace DRAVATRO.MiniJSON
{
	/// <summary>
	/// MiniJSON-style JSON over System.Text.Json.
	/// Deserialize gives plain objects: an object is a Dictionary&lt;string, object&gt; (a repeated
	/// key keeps its last value), an array a List&lt;object&gt;, a string a string, a number a long
	/// when it is written without '.', 'e' or 'E' and fits, else a double, true/false a bool, null
	/// null. Text that is not JSON gives null.
	/// Serialize writes null, strings, bools, numbers, chars (as strings), IDictionary (keys
	/// written with ToString()) and IList (byte[] included: an array of numbers); any other value
	/// is written as the string of its ToString(). Numbers use the invariant culture.
	/// </summary>
	public static class Json
	{
		#region Public Methods
		public static object Deserialize(string json)
		{
			if (json == null)
			{
				return null;
			}

			try
			{
				using (JsonDocument l_Document = JsonDocument.Parse(json))
				{
					return ToObject(l_Document.RootElement);
				}
			}
			catch (JsonException)
			{
				return null;
			}
		}

		public static string Serialize(object obj)
		{
			JsonWriterOptions l_Options = new JsonWriterOptions();
			l_Options.Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping;

			using (MemoryStream l_Stream = new MemoryStream())
			{
				using (Utf8JsonWriter l_Writer = new Utf8JsonWriter(l_Stream, l_Options))
				{
					WriteValue(l_Writer, obj);
				}
				return Encoding.UTF8.GetString(l_Stream.ToArray());
			}
		}
		#endregion

		#region Private Methods
		private static object ToObject(JsonElement i_Element)
		{
			switch (i_Element.ValueKind)
			{
				case JsonValueKind.Object:
					Dictionary<string, object> l_Table = new Dictionary<string, object>();
					foreach (JsonProperty l_Property in i_Element.EnumerateObject())
					{
						l_Table[l_Property.Name] = ToObject(l_Property.Value);
					}
					return l_Table;

				case JsonValueKind.Array:
					List<object> l_Array = new List<object>();
					foreach (JsonElement l_Item in i_Element.EnumerateArray())
					{
						l_Array.Add(ToObject(l_Item));
					}
					return l_Array;

				case JsonValueKind.String:
					return i_Element.GetString();

				case JsonValueKind.Number:
					string l_Number = i_Element.GetRawText();
					long l_Long;
					if (l_Number.IndexOfAny(new char[] { '.', 'e', 'E' }) < 0
						&& long.TryParse(l_Number, NumberStyles.Integer, CultureInfo.InvariantCulture, out l_Long))
					{
						return l_Long;
					}
					return double.Parse(l_Number, NumberStyles.Float, CultureInfo.InvariantCulture);

				case JsonValueKind.True:
					return true;

				case JsonValueKind.False:
					return false;

				default:
					return null;
			}
		}

		private static void WriteValue(Utf8JsonWriter i_Writer, object i_Value)
		{
			if (i_Value == null)
			{
				i_Writer.WriteNullValue();
			}
			else if (i_Value is string)
			{
				i_Writer.WriteStringValue((string)i_Value);
			}
			else if (i_Value is bool)
			{
				i_Writer.WriteBooleanValue((bool)i_Value);
			}
			else if (i_Value is char)
			{
				i_Writer.WriteStringValue(i_Value.ToString());
			}
			else if (i_Value is IDictionary)
			{
				IDictionary l_Dictionary = (IDictionary)i_Value;
				i_Writer.WriteStartObject();
				foreach (DictionaryEntry l_Entry in l_Dictionary)
				{
					i_Writer.WritePropertyName(l_Entry.Key.ToString());
					WriteValue(i_Writer, l_Entry.Value);
				}
				i_Writer.WriteEndObject();
			}
			else if (i_Value is IList)
			{
				IList l_List = (IList)i_Value;
				i_Writer.WriteStartArray();
				for (int i = 0; i < l_List.Count; ++i)
				{
					WriteValue(i_Writer, l_List[i]);
				}
				i_Writer.WriteEndArray();
			}
			else if (i_Value is sbyte || i_Value is byte || i_Value is short || i_Value is ushort
				|| i_Value is int || i_Value is uint || i_Value is long)
			{
				i_Writer.WriteNumberValue(Convert.ToInt64(i_Value, CultureInfo.InvariantCulture));
			}
			else if (i_Value is ulong)
			{
				i_Writer.WriteNumberValue((ulong)i_Value);
			}
			else if (i_Value is float)
			{
				i_Writer.WriteNumberValue((float)i_Value);
			}
			else if (i_Value is double)
			{
				i_Writer.WriteNumberValue((double)i_Value);
			}
			else if (i_Value is decimal)
			{
				i_Writer.WriteNumberValue((decimal)i_Value);
			}
			else
			{
				i_Writer.WriteStringValue(i_Value.ToString());
			}
		}
		#endregion
	}
}
