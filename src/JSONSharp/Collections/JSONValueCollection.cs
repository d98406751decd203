// JSONSharp JSONValueCollection: written for the vendored library's missing file (base of JSON objects and arrays).
using System;
using System.Collections.Generic;
using JSONSharp.Values;

namespace JSONSharp.Collections {
	public abstract class JSONValueCollection : JSONValue {
		protected abstract string BeginMarker {
			get;
		}

		protected abstract string EndMarker {
			get;
		}

		/// <summary>
		/// The text of each item: compact, or pretty for items nested at the given depth.
		/// </summary>
		protected abstract List<string> ItemTexts(bool pretty, int depth);

		public override string ToString() {
			return BeginMarker + String.Join(",", ItemTexts(false, 0).ToArray()) + EndMarker;
		}

		public override string Value {
			get { return this.ToString(); }
		}

		/// <summary>
		/// One item a line, indented by a tab a level; an empty collection stays on one line.
		/// </summary>
		public override string PrettyPrint() {
			return PrettyPrint(0);
		}

		internal override string PrettyPrint(int depth) {
			List<string> items = ItemTexts(true, depth + 1);
			if(items.Count == 0) {
				return BeginMarker + EndMarker;
			}
			string indent = new string('\t', depth + 1);
			return BeginMarker + "\n" + indent + String.Join(",\n" + indent, items.ToArray()) + "\n" + new string('\t', depth) + EndMarker;
		}
	}
}
