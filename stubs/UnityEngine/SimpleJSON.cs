// Stand-in de SimpleJSON: los miembros que usan los scripts, sobre System.Text.Json.Nodes.
// Una clave que falta se lee como un nodo nulo (IsNull), como el JSONNull de SimpleJSON.
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace SimpleJSON
{
    public static class JSON
    {
        public static JSONNode Parse(string texto)
        {
            return string.IsNullOrEmpty(texto) ? null : JSONNode.Envolver(JsonNode.Parse(texto));
        }
    }

    public class JSONNode
    {
        internal JsonNode nodo;

        internal static JSONNode Envolver(JsonNode nodo)
        {
            JSONNode envuelto = nodo is JsonObject ? new JSONObject() : nodo is JsonArray ? new JSONArray() : new JSONNode();
            envuelto.nodo = nodo;
            return envuelto;
        }

        public JSONNode this[string clave] => Envolver((nodo as JsonObject)?[clave]);

        public bool IsNull => nodo == null;

        public string Value => nodo is JsonValue valor
            ? (valor.GetValueKind() == JsonValueKind.String ? valor.GetValue<string>() : valor.ToJsonString())
            : "";

        public bool AsBool => bool.TryParse(Value, out bool b) ? b : !string.IsNullOrEmpty(Value);

        public decimal AsDecimal => decimal.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out decimal d) ? d : 0;

        public int AsInt => (int)AsDecimal;

        public JSONArray AsArray => this as JSONArray;

        /// <summary>
        /// In this stub an object has no children, whereas SimpleJSON's JSONObject yields each of
        /// its values.
        /// </summary>
        public IEnumerable<JSONNode> Children => (nodo as JsonArray)?.Select(Envolver) ?? Enumerable.Empty<JSONNode>();

        public static implicit operator string(JSONNode n) => n == null || n.IsNull ? null : n.Value;

        public override string ToString() => nodo?.ToJsonString() ?? "null";
    }

    public class JSONObject : JSONNode
    {
    }

    public class JSONArray : JSONNode, IEnumerable<JSONNode>
    {
        public IEnumerator<JSONNode> GetEnumerator() => Children.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
