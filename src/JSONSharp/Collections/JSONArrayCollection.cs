// JSONSharp JSONArrayCollection: written for the vendored library's missing file (a JSON array).
using System;
using System.Collections.Generic;
using JSONSharp.Values;

namespace JSONSharp.Collections {
	/// <summary>
	/// Holds a JSON array's items in the order they were added; JSONReader fills it through Add and
	/// returns it as the array value itself, while the base class wraps ItemTexts in the brackets.
	/// </summary>
	public class JSONArrayCollection : JSONValueCollection {
		private List<JSONValue> _values;

		public JSONArrayCollection() {
			_values = new List<JSONValue>();
		}

		public JSONArrayCollection(List<JSONValue> values) {
			// Copies the given list, so later changes to the caller's list do not reach this
			// array.
			_values = new List<JSONValue>(values);
		}

		public void Add(JSONValue value) {
			_values.Add(value);
		}

		public int Length {
			get { return _values.Count; }
		}

		public JSONValue this[int index] {
			get { return _values[index]; }
		}

		protected override string BeginMarker {
			get { return "["; }
		}

		protected override string EndMarker {
			get { return "]"; }
		}

		protected override List<string> ItemTexts(bool pretty, int depth) {
			List<string> result = new List<string>();
			foreach(JSONValue value in _values) {
				// In pretty output each item gets the depth the base passed in, already one level
				// below this array, so nested collections indent one tab further.
				result.Add(pretty ? value.PrettyPrint(depth) : value.ToString());
			}
			return result;
		}
	}
}
