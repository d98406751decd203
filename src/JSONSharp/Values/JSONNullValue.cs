// JSONSharp JSONNullValue: written for the vendored library's missing file (JSON null).
using System;

namespace JSONSharp.Values {
	public class JSONNullValue : JSONValue {
		public override string ToString() {
			return "null";
		}

		public override string Value {
			get { return this.ToString(); }
		}

		public override string PrettyPrint() {
			return this.ToString();
		}
	}
}
