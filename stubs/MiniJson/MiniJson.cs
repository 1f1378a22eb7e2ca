// Stand-in for Utils.MiniJson (a small JSON writer bundled with a plugin), handing writing on to System.Text.Json.
using System.Text.Encodings.Web;
using System.Text.Json;

namespace Utils
{
    public static class MiniJson
    {
        private static readonly JsonSerializerOptions Options = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        // Dictionaries (Dictionary<string, object>, Hashtable) become objects, lists and arrays become arrays.
        public static string Serialize(object obj)
        {
            return JsonSerializer.Serialize<object>(obj, Options);
        }
    }
}
