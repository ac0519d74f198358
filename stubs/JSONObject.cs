// Replacement for the JSONObject library, written from the game's calls: a JSON tree that
// parses (through System.Text.Json), is built field by field, and prints back as JSON.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Encodings.Web;
using System.Text.Json;

public class JSONObject
{
    public enum Type { NULL, STRING, NUMBER, OBJECT, ARRAY, BOOL }

    private static readonly JsonSerializerOptions printOptions = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

    public Type type = Type.NULL;
    public List<JSONObject> list = new List<JSONObject>();
    public List<string> keys = new List<string>();
    public string str;
    public double n;
    public bool useInt;
    public bool b;

    public JSONObject() { type = Type.OBJECT; }

    public JSONObject(string json)
    {
        try
        {
            using JsonDocument doc = JsonDocument.Parse(json);
            Read(doc.RootElement);
        }
        catch (JsonException)
        {
            type = Type.NULL;
        }
    }

    private JSONObject(JsonElement e) { Read(e); }

    private void Read(JsonElement e)
    {
        switch (e.ValueKind)
        {
            case JsonValueKind.Object:
                type = Type.OBJECT;
                foreach (JsonProperty p in e.EnumerateObject()) { keys.Add(p.Name); list.Add(new JSONObject(p.Value)); }
                break;
            case JsonValueKind.Array:
                type = Type.ARRAY;
                foreach (JsonElement item in e.EnumerateArray()) list.Add(new JSONObject(item));
                break;
            case JsonValueKind.String: type = Type.STRING; str = e.GetString(); break;
            case JsonValueKind.Number:
                type = Type.NUMBER;
                n = e.GetDouble();
                useInt = e.TryGetInt64(out _);
                break;
            case JsonValueKind.True:
            case JsonValueKind.False: type = Type.BOOL; b = e.GetBoolean(); break;
            default: type = Type.NULL; break;
        }
    }

    public long i => (long)n;
    public bool IsNull => type == Type.NULL;

    public JSONObject this[string key] => keys.IndexOf(key) is int at && at >= 0 ? list[at] : null;

    public bool HasField(string name) => keys.Contains(name);

    /// <summary>
    /// The JSONObject library's AddField ignores a null obj and, on an object whose type is not
    /// OBJECT, first turns it into one (an array's items get their indexes as keys); this stub
    /// keeps the type as it is and stores a JSON null for a null obj.
    /// </summary>
    public void AddField(string name, JSONObject obj)
    {
        keys.Add(name);
        list.Add(obj ?? new JSONObject("null"));
    }

    public void AddField(string name, string val) => AddField(name, new JSONObject { type = val == null ? Type.NULL : Type.STRING, str = val });
    public void AddField(string name, long val) => AddField(name, new JSONObject { type = Type.NUMBER, n = val, useInt = true });
    public void AddField(string name, int val) => AddField(name, (long)val);
    public void AddField(string name, bool val) => AddField(name, new JSONObject { type = Type.BOOL, b = val });

    public void RemoveField(string name)
    {
        int at = keys.IndexOf(name);
        if (at < 0) return;
        keys.RemoveAt(at);
        list.RemoveAt(at);
    }

    public int ToInt() => type switch
    {
        Type.NUMBER => (int)n,
        Type.STRING => int.TryParse(str, out int v) ? v : 0,
        Type.BOOL => b ? 1 : 0,
        _ => 0,
    };

    public override string ToString() => type switch
    {
        Type.OBJECT => "{" + string.Join(",", keys.Select((k, at) => Quote(k) + ":" + list[at])) + "}",
        Type.ARRAY => "[" + string.Join(",", list) + "]",
        Type.STRING => Quote(str),
        Type.NUMBER => useInt ? ((long)n).ToString(CultureInfo.InvariantCulture) : n.ToString("R", CultureInfo.InvariantCulture),
        Type.BOOL => b ? "true" : "false",
        _ => "null",
    };

    private static string Quote(string s) => JsonSerializer.Serialize(s, printOptions);
}
