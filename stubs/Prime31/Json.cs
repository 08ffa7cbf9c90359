// Stand-in for Prime31's JSON helper (Prime31.Json.decode) that SocialNetworkingManager reads the Facebook
// answers with. Parsing is System.Text.Json's; this only turns its tree into the containers the callers cast
// to: objects as Dictionary<string, object>, arrays as List<object>, strings, whole numbers as long, other
// numbers as double, true/false as bool, null as null. Text that is not JSON decodes to null.
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace Prime31
{
    public static class Json
    {
        public static object decode(string json)
        {
            try
            {
                using (JsonDocument document = JsonDocument.Parse(json))
                {
                    return Convert(document.RootElement);
                }
            }
            catch (JsonException)
            {
                return null;
            }
        }

        static object Convert(JsonElement element)
        {
            switch (element.ValueKind)
            {
                case JsonValueKind.Object:
                    Dictionary<string, object> dict = new Dictionary<string, object>();
                    foreach (JsonProperty property in element.EnumerateObject())
                    {
                        dict[property.Name] = Convert(property.Value);
                    }
                    return dict;
                case JsonValueKind.Array:
                    return element.EnumerateArray().Select(Convert).ToList();
                case JsonValueKind.String:
                    return element.GetString();
                case JsonValueKind.Number:
                    long whole;
                    return element.TryGetInt64(out whole) ? (object)whole : element.GetDouble();
                case JsonValueKind.True:
                    return true;
                case JsonValueKind.False:
                    return false;
                default:
                    return null;
            }
        }
    }
}
