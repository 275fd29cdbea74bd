// Stand-in for the SimpleJSON library (no registry serves it): the part the scripts call, written on
// System.Text.Json. A missing member or index gives null.
using System.Globalization;
using System.Text.Json;

namespace SimpleJSON {
	public static class JSON {
		// null when the text is not JSON
		public static JSONNode Parse (string aJSON) {
			try {
				return new JSONNode(JsonDocument.Parse(aJSON).RootElement);
			} catch (JsonException) {
				return null;
			}
		}
	}

	public class JSONNode {
		readonly JsonElement element;
		internal JSONNode (JsonElement element) { this.element = element; }

		public JSONNode this[string aKey] {
			get { return element.ValueKind == JsonValueKind.Object && element.TryGetProperty(aKey, out JsonElement v) ? new JSONNode(v) : null; }
		}
		public JSONNode this[int aIndex] {
			get { return element.ValueKind == JsonValueKind.Array && aIndex >= 0 && aIndex < element.GetArrayLength() ? new JSONNode(element[aIndex]) : null; }
		}
		public string Value { get { return element.ValueKind == JsonValueKind.String ? element.GetString() : element.GetRawText(); } }
		public int AsInt { get { return double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out double d) ? (int)d : 0; } }

		public static implicit operator string (JSONNode d) { return d?.Value; }
		public static bool operator == (JSONNode a, string b) { return a is null ? b == null : a.Value == b; }
		public static bool operator != (JSONNode a, string b) { return !(a == b); }
	}
}
