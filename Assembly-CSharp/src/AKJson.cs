using System;
using System.Collections;
using System.Collections.Generic;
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
    /// Writes dictionaries as objects, other collections as arrays, and strings, numbers, bools and
    /// null as themselves.
    /// </summary>
    public static string Encode(object value)
    {
        return JsonSerializer.Serialize(value);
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
}
