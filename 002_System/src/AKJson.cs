using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

/// <summary>
/// JSON reading and writing over System.Text.Json. Decode gives Dictionary&lt;string, object&gt;,
/// List&lt;object&gt;, string, long, double, bool or null; Encode writes such values back.
/// </summary>
public static class AKJson
{
    /// <summary>
    /// Parses the text; throws on malformed JSON.
    /// </summary>
    public static object Decode(string json)
    {
        using (var document = JsonDocument.Parse(json))
        {
            return ToObject(document.RootElement);
        }
    }

    /// <summary>
    /// Writes dictionaries as objects, other enumerables as arrays, and strings, numbers (enums
    /// too), bools and null as themselves; anything else as its invariant string form.
    /// </summary>
    public static string Encode(object value)
    {
        using (var stream = new MemoryStream())
        {
            using (var writer = new Utf8JsonWriter(stream))
            {
                Write(writer, value);
            }
            return System.Text.Encoding.UTF8.GetString(stream.ToArray());
        }
    }

    /// <summary>
    /// Deserializes the text into T, or gives default(T) for null, empty or malformed text.
    /// </summary>
    public static T DecodeOrNull<T>(string json)
    {
        if (string.IsNullOrEmpty(json))
            return default(T);
        try
        {
            return JsonSerializer.Deserialize<T>(json);
        }
        catch (Exception)
        {
            return default(T);
        }
    }

    static object ToObject(JsonElement element)
    {
        switch (element.ValueKind)
        {
            case JsonValueKind.Object:
                var dict = new Dictionary<string, object>();
                foreach (var property in element.EnumerateObject())
                    dict[property.Name] = ToObject(property.Value);
                return dict;
            case JsonValueKind.Array:
                var list = new List<object>();
                foreach (var item in element.EnumerateArray())
                    list.Add(ToObject(item));
                return list;
            case JsonValueKind.String:
                return element.GetString();
            case JsonValueKind.Number:
                long integral;
                if (element.TryGetInt64(out integral))
                    return integral;
                return element.GetDouble();
            case JsonValueKind.True:
                return true;
            case JsonValueKind.False:
                return false;
            default:
                return null;
        }
    }

    static void Write(Utf8JsonWriter writer, object value)
    {
        switch (Convert.GetTypeCode(value))
        {
            case TypeCode.Empty:
            case TypeCode.DBNull:
                writer.WriteNullValue();
                return;
            case TypeCode.Boolean:
                writer.WriteBooleanValue((bool)value);
                return;
            case TypeCode.SByte:
            case TypeCode.Byte:
            case TypeCode.Int16:
            case TypeCode.UInt16:
            case TypeCode.Int32:
            case TypeCode.UInt32:
            case TypeCode.Int64:
                writer.WriteNumberValue(Convert.ToInt64(value, CultureInfo.InvariantCulture));
                return;
            case TypeCode.UInt64:
                writer.WriteNumberValue((ulong)value);
                return;
            case TypeCode.Decimal:
                writer.WriteNumberValue((decimal)value);
                return;
            case TypeCode.Single:
            case TypeCode.Double:
                double number = Convert.ToDouble(value, CultureInfo.InvariantCulture);
                if (double.IsNaN(number) || double.IsInfinity(number))
                    writer.WriteNullValue();
                else
                    writer.WriteNumberValue(number);
                return;
            case TypeCode.Char:
            case TypeCode.String:
                writer.WriteStringValue(value.ToString());
                return;
        }

        var dictionary = value as IDictionary;
        var enumerable = value as IEnumerable;
        if (dictionary != null)
        {
            writer.WriteStartObject();
            foreach (DictionaryEntry entry in dictionary)
            {
                writer.WritePropertyName(Convert.ToString(entry.Key, CultureInfo.InvariantCulture));
                Write(writer, entry.Value);
            }
            writer.WriteEndObject();
        }
        else if (enumerable != null)
        {
            writer.WriteStartArray();
            foreach (var item in enumerable)
                Write(writer, item);
            writer.WriteEndArray();
        }
        else
        {
            writer.WriteStringValue(Convert.ToString(value, CultureInfo.InvariantCulture));
        }
    }
}
