// JSONSharp JSONObjectValue: written for the vendored library's missing file (a JSON object as JSONReader returns it).
using System;
using JSONSharp.Collections;

namespace JSONSharp.Values {
	public class JSONObjectValue : JSONValue {
		private JSONObjectCollection _value;

		public JSONObjectValue(JSONObjectCollection value) {
			_value = value;
		}

		/// <summary>
		/// The object's members, looked up by name.
		/// </summary>
		public JSONObjectCollection ToObjectCollection() {
			return _value;
		}

		public override string ToString() {
			return _value.ToString();
		}

		public override string Value {
			get { return this.ToString(); }
		}

		public override string PrettyPrint() {
			return _value.PrettyPrint();
		}

		internal override string PrettyPrint(int depth) {
			return _value.PrettyPrint(depth);
		}
	}
}
