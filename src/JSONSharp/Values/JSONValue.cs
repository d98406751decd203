// JSONSharp JSONValue: written for the vendored library's missing file (base of every JSON value).
using System;

namespace JSONSharp.Values {
	public abstract class JSONValue {
		/// <summary>
		/// The value as plain text: a string's characters, a number's digits, or for an object or
		/// array its JSON text.
		/// </summary>
		public abstract string Value {
			get;
		}

		public abstract string PrettyPrint();

		/// <summary>
		/// Pretty text for a value nested at the given depth; only collections indent.
		/// </summary>
		internal virtual string PrettyPrint(int depth) {
			return this.PrettyPrint();
		}
	}
}
