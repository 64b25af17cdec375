// Stand-in for SimpleJSON's JSONNode; parsing is done by System.Text.Json.
using System.Text.Json.Nodes;

namespace SimpleJSON
{
    // A missing key reads as an empty node whose Value is "".
    public class JSONNode
    {
        readonly JsonNode node;
        JSONNode(JsonNode n) { node = n; }

        public static JSONNode Parse(string json) { return new JSONNode(JsonNode.Parse(json)); }

        public JSONNode this[string key] { get { return new JSONNode(node is JsonObject o && o.TryGetPropertyValue(key, out var v) ? v : null); } }
        public JSONNode this[int index] { get { return new JSONNode(node is JsonArray a && index >= 0 && index < a.Count ? a[index] : null); } }

        public string Value
        {
            get
            {
                if (node is JsonValue v) return v.TryGetValue(out string s) ? s : v.ToJsonString();
                return node == null ? "" : node.ToJsonString();
            }
        }

        public override string ToString() { return node == null ? "" : node.ToJsonString(); }
    }
}
