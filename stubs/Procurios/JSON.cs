// Stand-in for Procurios.Public.JSON (Hashtable/ArrayList JSON), handing parsing and writing on to System.Text.Json.
using System.Collections;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace Procurios.Public
{
    public static class JSON
    {
        private static readonly JsonSerializerOptions Options = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        // Objects become Hashtable, arrays ArrayList, numbers double; null when the text is not valid JSON.
        public static object JsonDecode(string json)
        {
            if (json == null)
                return null;
            try
            {
                using (JsonDocument doc = JsonDocument.Parse(json))
                    return Read(doc.RootElement);
            }
            catch (JsonException)
            {
                return null;
            }
        }

        // Dictionaries (Hashtable) become objects, lists and arrays become arrays.
        public static string JsonEncode(object value)
        {
            // This stub writes any other object by its public properties, while Procurios writes
            // only strings, numbers, booleans, null, Hashtable and ArrayList and gives null for
            // anything else.
            return JsonSerializer.Serialize<object>(value, Options);
        }

        private static object Read(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object:
                    var table = new Hashtable();
                    foreach (JsonProperty p in e.EnumerateObject())
                        table[p.Name] = Read(p.Value);
                    return table;
                case JsonValueKind.Array:
                    var list = new ArrayList();
                    foreach (JsonElement item in e.EnumerateArray())
                        list.Add(Read(item));
                    return list;
                case JsonValueKind.String: return e.GetString();
                case JsonValueKind.Number: return e.GetDouble();
                case JsonValueKind.True: return true;
                case JsonValueKind.False: return false;
                default: return null;
            }
        }
    }
}
