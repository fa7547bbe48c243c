// Stand-in for the JSONObject plug-in (a small JSON reader): parses with Newtonsoft.Json and exposes
// the fields the ranking client reads (GetField, b, str, n, keys).
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class JSONObject {
	public enum Type { NULL, STRING, NUMBER, OBJECT, ARRAY, BOOL }

	public Type type = Type.NULL;
	public bool b;
	public string str;
	public float n;
	public List<string> keys;			// object field names
	public List<JSONObject> list;		// object field values or array items

	// Text that is not JSON (an empty answer, an error page) gives a NULL object, as the plug-in does.
	public JSONObject(string text) {
		JToken token = null;
		try {
			JsonTextReader reader = new JsonTextReader(new StringReader(text));
			reader.DateParseHandling = DateParseHandling.None;
			token = JToken.ReadFrom(reader);
		} catch (System.Exception) {
		}
		Fill(token);
	}

	JSONObject(JToken token) {
		Fill(token);
	}

	void Fill(JToken token) {
		if (token == null) {
			return;
		}
		switch (token.Type) {
		case JTokenType.Object:
			type = Type.OBJECT;
			keys = new List<string>();
			list = new List<JSONObject>();
			foreach (JProperty prop in ((JObject)token).Properties()) {
				keys.Add(prop.Name);
				list.Add(new JSONObject(prop.Value));
			}
			break;
		case JTokenType.Array:
			type = Type.ARRAY;
			list = new List<JSONObject>();
			foreach (JToken item in (JArray)token) {
				list.Add(new JSONObject(item));
			}
			break;
		case JTokenType.Integer:
		case JTokenType.Float:
			type = Type.NUMBER;
			n = token.Value<float>();
			break;
		case JTokenType.Boolean:
			type = Type.BOOL;
			b = token.Value<bool>();
			break;
		case JTokenType.String:
			type = Type.STRING;
			str = token.Value<string>();
			break;
		}
	}

	// The field's value, or null when the field is absent.
	public JSONObject GetField(string name) {
		int i = keys != null ? keys.IndexOf(name) : -1;
		return i >= 0 ? list[i] : null;
	}
}
