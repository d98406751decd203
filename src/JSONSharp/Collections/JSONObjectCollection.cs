// JSONSharp JSONObjectCollection: written for the vendored library's missing file (the members of a JSON object).
using System;
using System.Collections.Generic;
using JSONSharp.Values;

namespace JSONSharp.Collections {
	public class JSONObjectCollection : JSONValueCollection {
		private List<KeyValuePair<JSONStringValue, JSONValue>> _members = new List<KeyValuePair<JSONStringValue, JSONValue>>();
		private Dictionary<string, JSONValue> _byName = new Dictionary<string, JSONValue>();

		public JSONObjectCollection() {
		}

		/// <summary>
		/// Members keep the order they were added in; a name added again takes the later value.
		/// </summary>
		public void Add(JSONStringValue key, JSONValue value) {
			for(int i = 0; i < _members.Count; i++) {
				if(_members[i].Key.Value == key.Value) {
					_members[i] = new KeyValuePair<JSONStringValue, JSONValue>(key, value);
					_byName[key.Value] = value;
					return;
				}
			}
			_members.Add(new KeyValuePair<JSONStringValue, JSONValue>(key, value));
			_byName[key.Value] = value;
		}

		/// <summary>
		/// The member's value, or null when the object has no member of that name.
		/// </summary>
		public JSONValue this[string key] {
			get {
				JSONValue value;
				return _byName.TryGetValue(key, out value) ? value : null;
			}
		}

		public int Count {
			get { return _members.Count; }
		}

		protected override string BeginMarker {
			get { return "{"; }
		}

		protected override string EndMarker {
			get { return "}"; }
		}

		protected override List<string> ItemTexts(bool pretty, int depth) {
			List<string> result = new List<string>();
			foreach(KeyValuePair<JSONStringValue, JSONValue> member in _members) {
				string value = pretty ? member.Value.PrettyPrint(depth) : member.Value.ToString();
				result.Add(member.Key.ToString() + (pretty ? ": " : ":") + value);
			}
			return result;
		}
	}
}
