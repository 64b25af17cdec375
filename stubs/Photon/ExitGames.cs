// Stand-in for the ExitGames Photon client library types (Hashtable, OperationResponse, ParameterCode, SupportClass, GizmoType); not the real library.
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace ExitGames.Client.Photon
{
    public class Hashtable : Dictionary<object, object>
    {
        public Hashtable() { }
        public Hashtable(int capacity) : base(capacity) { }
        public new object this[object key] { get { object v; TryGetValue(key, out v); return v; } set { base[key] = value; } }
        public override string ToString() { return SupportClass.DictionaryToString(this); }
    }

    public class OperationResponse
    {
        public Dictionary<byte, object> Parameters = new Dictionary<byte, object>();
    }

    public static class ParameterCode
    {
        public const byte UriPath = 209, WebRpcParameters = 208, WebRpcReturnCode = 207, WebRpcReturnMessage = 206;
    }

    public static class SupportClass
    {
        /// <summary>
        /// Writes plain key=value pairs, without the type names that Photon's
        /// SupportClass.DictionaryToString adds by default.
        /// </summary>
        public static string DictionaryToString(IDictionary dictionary)
        {
            if (dictionary == null) return "null";
            var sb = new StringBuilder("{");
            foreach (DictionaryEntry e in dictionary)
            {
                if (sb.Length > 1) sb.Append(", ");
                sb.Append(e.Key).Append('=').Append(e.Value is IDictionary d ? DictionaryToString(d) : e.Value ?? "null");
            }
            return sb.Append('}').ToString();
        }
    }
}

namespace ExitGames.Client.GUI
{
    public enum GizmoType { WireSphere, Sphere, WireCube, Cube }
}
