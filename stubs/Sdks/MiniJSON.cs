// Stand-in for MiniJSON (the Hashtable/ArrayList JSON class of the game's plugins): real decoding and encoding, on System.Text.Json.
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.Json;

public static class MiniJSON
{
    /// <summary>
    /// Objects become Hashtable, arrays ArrayList, numbers double, and true/false/null bool and null.
    /// Text that is not JSON gives null.
    /// </summary>
    public static object JsonDecode(string json)
    {
        if (json == null)
        {
            return null;
        }
        try
        {
            using (JsonDocument doc = JsonDocument.Parse(json))
            {
                return ToValue(doc.RootElement);
            }
        }
        catch (JsonException)
        {
            return null;
        }
    }

    /// <summary>
    /// Encodes dictionaries, lists, strings, numbers, bools and null; anything else gives null.
    /// </summary>
    public static string JsonEncode(object json)
    {
        using (MemoryStream stream = new MemoryStream())
        {
            using (Utf8JsonWriter writer = new Utf8JsonWriter(stream, new JsonWriterOptions { Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
            {
                if (!Write(writer, json))
                {
                    return null;
                }
            }
            return Encoding.UTF8.GetString(stream.ToArray());
        }
    }

    static object ToValue(JsonElement e)
    {
        switch (e.ValueKind)
        {
            case JsonValueKind.Object:
                Hashtable table = new Hashtable();
                foreach (JsonProperty p in e.EnumerateObject())
                {
                    table[p.Name] = ToValue(p.Value);
                }
                return table;
            case JsonValueKind.Array:
                ArrayList list = new ArrayList();
                foreach (JsonElement item in e.EnumerateArray())
                {
                    list.Add(ToValue(item));
                }
                return list;
            case JsonValueKind.String:
                return e.GetString();
            case JsonValueKind.Number:
                return e.GetDouble();
            case JsonValueKind.True:
                return true;
            case JsonValueKind.False:
                return false;
            default:
                return null;
        }
    }

    static bool Write(Utf8JsonWriter w, object value)
    {
        if (value == null)
        {
            w.WriteNullValue();
        }
        else if (value is string || value is char)
        {
            w.WriteStringValue(value.ToString());
        }
        else if (value is bool)
        {
            w.WriteBooleanValue((bool)value);
        }
        else if (value is IDictionary)
        {
            w.WriteStartObject();
            foreach (DictionaryEntry entry in (IDictionary)value)
            {
                w.WritePropertyName(entry.Key.ToString());
                if (!Write(w, entry.Value))
                {
                    return false;
                }
            }
            w.WriteEndObject();
        }
        else if (value is IList)
        {
            w.WriteStartArray();
            foreach (object item in (IList)value)
            {
                if (!Write(w, item))
                {
                    return false;
                }
            }
            w.WriteEndArray();
        }
        else if (value is IConvertible && !(value is Enum) && !(value is DateTime) && !(value is DBNull))
        {
            w.WriteRawValue(Convert.ToDouble(value, CultureInfo.InvariantCulture).ToString("R", CultureInfo.InvariantCulture), true);
        }
        else
        {
            return false;
        }
        return true;
    }
}
