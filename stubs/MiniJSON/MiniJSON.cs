// Stand-in for the MiniJSON helper (MiniJSON.jsonDecode) that UpdateManager reads the progress server's
// answers with. Parsing is System.Text.Json's; this only turns its tree into the containers the callers cast
// to: objects as Hashtable, arrays as ArrayList, strings, whole numbers as long, other numbers as double,
// true/false as bool, null as null. Text that is not JSON decodes to null.
using System.Collections;
using System.Text.Json;

public static class MiniJSON
{
    public static object jsonDecode(string json)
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
                Hashtable table = new Hashtable();
                foreach (JsonProperty property in element.EnumerateObject())
                {
                    table[property.Name] = Convert(property.Value);
                }
                return table;
            case JsonValueKind.Array:
                ArrayList list = new ArrayList();
                foreach (JsonElement item in element.EnumerateArray())
                {
                    list.Add(Convert(item));
                }
                return list;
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
