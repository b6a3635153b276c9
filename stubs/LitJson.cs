// Stand-in for LitJson (JsonMapper.ToObject and JsonData as StaticData reads them: a missing key
// reads as null, OutString, OutInt), handing the parsing to System.Text.Json.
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

        public string OutString { get { return element.ValueKind == JsonValueKind.String ? element.GetString() : element.GetRawText(); } }
        public int OutInt { get { return element.ValueKind == JsonValueKind.String ? int.Parse(element.GetString()) : element.GetInt32(); } }
        public override string ToString() { return OutString; }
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
