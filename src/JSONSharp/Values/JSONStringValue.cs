using System;
using System.Collections.Generic;
using UnityEngine;

namespace JSONSharp.Values {
	public class JSONStringValue : JSONValue {
		private string _value;

		public JSONStringValue(string value) {
			_value = value;
		}

		public override string ToString() {
			return ToJSONString(_value);
		}
		
		public override string Value {
			get { return _value; }
		}

		public override string PrettyPrint() {
			return this.ToString();
		}
		
		/// <summary>
		/// Escapes text as a quoted JSON string literal. Control characters below 32 other than
		/// backspace, tab, newline, form feed and carriage return are dropped. A null text throws on
		/// ToCharArray.
		/// </summary>
		public static string ToJSONString(string text) {
			char[] chars = text.ToCharArray();
			List<string> result = new List<string>();
			
			foreach(char c in chars) {
				if(c == (char)8) { // backspace
					result.Add("\\b");
				} else if(c == '\t') {
					result.Add("\\t");
				} else if(c == '\n') {
					result.Add("\\n");
				} else if(c == (char)12) { // form feed
					result.Add("\\f");
				} else if(c == '\r') {
					result.Add("\\r");
				} else if(c == '"') {
					result.Add("\\"+c);
				} else if(c == '/') {
					result.Add("\\"+c);
				} else if(c == '\\') {
					result.Add("\\"+c);
				} else if(c > (char)31) {
					result.Add(c.ToString());
				}
			}
			// An empty input gives just the two quotes, "".
			return "\"" + String.Join("", result.ToArray()) + "\"";
		}
	}
}
