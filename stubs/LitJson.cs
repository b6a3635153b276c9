// Stand-in for LitJson (JsonMapper.ToObject and JsonData as StaticData reads them: a missing key
// reads as null, and OutString/OutInt read it as null/0), handing the parsing to System.Text.Json.
using System.Text.Json;

namespace LitJson
{
    public class JsonData
    {
        readonly JsonElement element;
        internal JsonData(JsonElement element) { this.element = element; }

        public int Count { get { return element.ValueKind == JsonValueKind.Array ? element.GetArrayLength() : 0; } }
        public JsonData this[int index] { get { return new JsonData(element[index]); } }

        public JsonData this[string key]
        {
            get { return element.ValueKind == JsonValueKind.Object && element.TryGetProperty(key, out JsonElement v) ? new JsonData(v) : null; }
        }

        internal string Text { get { return element.ValueKind == JsonValueKind.String ? element.GetString() : element.GetRawText(); } }
        internal int Number { get { return element.ValueKind == JsonValueKind.String ? int.Parse(element.GetString()) : element.GetInt32(); } }
        public override string ToString() { return Text; }
    }

    /// <summary>OutString and OutInt read a missing key (null) as null and 0.</summary>
    public static class JsonDataOut
    {
        extension(JsonData data)
        {
            public string OutString { get { return data?.Text; } }
            public int OutInt { get { return data == null ? 0 : data.Number; } }
        }
    }

    public static class JsonMapper
    {
        public static JsonData ToObject(string json)
        {
            using JsonDocument doc = JsonDocument.Parse(json);
            return new JsonData(doc.RootElement.Clone());
        }
    }
}
