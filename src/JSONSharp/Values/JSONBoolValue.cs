// JSONSharp JSONBoolValue: written for the vendored library's missing file (JSON true and false).
using System;

namespace JSONSharp.Values {
	public class JSONBoolValue : JSONValue {
		private bool _value;

		public JSONBoolValue(bool value) {
			_value = value;
		}

		public override string ToString() {
			return _value ? "true" : "false";
		}

		public override string Value {
			get { return this.ToString(); }
		}

		public override string PrettyPrint() {
			return this.ToString();
		}
	}
}
