/*
 * JSON text to and from plain collections: objects decode to Hashtable, arrays to ArrayList,
 * numbers to double, and strings, booleans and null as themselves. Encoding takes any dictionary
 * as an object and any other collection as an array. System.Text.Json does the reading and
 * writing.
 */
using System.Collections;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.Json;

public class NoFileJSON
	{
	/// <summary>
	/// Returns null when the text is not valid JSON.
	/// </summary>
	public static object JSONDecode(string inJson)
		{
		try
			{
			using(JsonDocument aDocument = JsonDocument.Parse(inJson))
				{
				return ToObject(aDocument.RootElement);
				}
			}
		catch(JsonException)
			{
			return null;
			}
		}

	public static string JSONEncode(object inObject)
		{
		using(MemoryStream aStream = new MemoryStream())
			{
			using(Utf8JsonWriter aWriter = new Utf8JsonWriter(aStream))
				{
				Write(aWriter, inObject);
				}
			return Encoding.UTF8.GetString(aStream.ToArray());
			}
		}

	private static object ToObject(JsonElement inElement)
		{
		switch(inElement.ValueKind)
			{
			case JsonValueKind.Object:
				Hashtable aTable = new Hashtable();
				foreach(JsonProperty aProperty in inElement.EnumerateObject())
					{
					aTable[aProperty.Name] = ToObject(aProperty.Value);
					}
				return aTable;

			case JsonValueKind.Array:
				ArrayList aList = new ArrayList();
				foreach(JsonElement aItem in inElement.EnumerateArray())
					{
					aList.Add(ToObject(aItem));
					}
				return aList;

			case JsonValueKind.String:
				return inElement.GetString();

			case JsonValueKind.Number:
				return inElement.GetDouble();

			case JsonValueKind.True:
				return true;

			case JsonValueKind.False:
				return false;

			default:
				return null;
			}
		}

	private static void Write(Utf8JsonWriter inWriter, object inObject)
		{
		switch(inObject)
			{
			case null:
				inWriter.WriteNullValue();
				break;

			case string aString:
				inWriter.WriteStringValue(aString);
				break;

			case bool aBool:
				inWriter.WriteBooleanValue(aBool);
				break;

			case IDictionary aDictionary:
				inWriter.WriteStartObject();
				foreach(DictionaryEntry aEntry in aDictionary)
					{
					inWriter.WritePropertyName(aEntry.Key.ToString());
					Write(inWriter, aEntry.Value);
					}
				inWriter.WriteEndObject();
				break;

			case IEnumerable aList:
				inWriter.WriteStartArray();
				foreach(object aItem in aList)
					{
					Write(inWriter, aItem);
					}
				inWriter.WriteEndArray();
				break;

			case float aFloat:
				inWriter.WriteNumberValue(aFloat);
				break;

			case double aDouble:
				inWriter.WriteNumberValue(aDouble);
				break;

			case System.IConvertible aNumber:
				inWriter.WriteNumberValue(aNumber.ToDecimal(CultureInfo.InvariantCulture));
				break;

			default:
				inWriter.WriteStringValue(inObject.ToString());
				break;
			}
		}
	}
