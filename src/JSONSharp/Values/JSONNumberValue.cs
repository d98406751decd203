// JSONSharp JSONNumberValue: written for the vendored library's missing file (a JSON number).
using System;
using System.Globalization;

namespace JSONSharp.Values {
	public class JSONNumberValue : JSONValue {
		private string _value;

		public JSONNumberValue(int value) {
			_value = value.ToString(CultureInfo.InvariantCulture);
		}

		public JSONNumberValue(long value) {
			_value = value.ToString(CultureInfo.InvariantCulture);
		}

		public JSONNumberValue(float value) {
			_value = value.ToString("R", CultureInfo.InvariantCulture);
		}

		public JSONNumberValue(double value) {
			_value = value.ToString("R", CultureInfo.InvariantCulture);
		}

		public JSONNumberValue(decimal value) {
			_value = value.ToString(CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Keeps the number exactly as the reader found it in the text, so "3" stays "3" and
		/// "2.50" stays "2.50".
		/// </summary>
		internal JSONNumberValue(string text) {
			_value = text;
		}

		public override string ToString() {
			return _value;
		}

		public override string Value {
			get { return _value; }
		}

		public override string PrettyPrint() {
			return this.ToString();
		}
	}
}
