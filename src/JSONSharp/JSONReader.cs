// JSONSharp JSONReader: written for the vendored library's missing file (parses JSON text into JSONSharp values).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using JSONSharp.Collections;
using JSONSharp.Values;

namespace JSONSharp {
	/// <summary>
	/// A recursive-descent parser: _pos is the cursor all private methods share, each starting at
	/// _pos and leaving it just past what it consumed, so the order of calls follows the text.
	/// </summary>
	public class JSONReader {
		private string _text;
		private int _pos;

		public JSONReader(string text) {
			_text = text;
		}

		/// <summary>
		/// Parses the whole text. An object comes back as a JSONObjectValue, an array as a
		/// JSONArrayCollection, then JSONStringValue, JSONNumberValue, JSONBoolValue or JSONNullValue.
		/// Text that is empty, not JSON, or has anything but whitespace after the value gives null.
		/// </summary>
		public JSONValue read() {
			if(_text == null) {
				return null;
			}
			// Resetting the cursor lets read be called again on the same reader to parse the text
			// anew.
			_pos = 0;
			try {
				JSONValue result = ReadValue();
				SkipWhitespace();
				// For "1 2" the value 1 is read, the space skipped, and _pos stops at '2' short of
				// the end, so the result is null.
				return _pos == _text.Length ? result : null;
			} catch(FormatException) {
				// Every syntax error raised below is a FormatException, and each one ends here as
				// null.
				return null;
			}
		}

		private JSONValue ReadValue() {
			SkipWhitespace();
			if(_pos >= _text.Length) {
				throw new FormatException("JSON ends where a value was expected");
			}
			char c = _text[_pos];
			if(c == '{') {
				return ReadObject();
			} else if(c == '[') {
				return ReadArray();
			} else if(c == '"') {
				return new JSONStringValue(ReadString());
			} else if(c == '-' || (c >= '0' && c <= '9')) {
				return ReadNumber();
			} else if(ReadWord("true")) {
				return new JSONBoolValue(true);
			} else if(ReadWord("false")) {
				return new JSONBoolValue(false);
			} else if(ReadWord("null")) {
				return new JSONNullValue();
			}
			throw new FormatException("Unexpected character '" + c + "' at " + _pos);
		}

		private JSONObjectValue ReadObject() {
			JSONObjectCollection members = new JSONObjectCollection();
			_pos++; // {
			SkipWhitespace();
			// The empty object is taken before the loop because the loop demands a member name
			// first.
			if(Peek() == '}') {
				_pos++;
				return new JSONObjectValue(members);
			}
			while(true) {
				SkipWhitespace();
				if(Peek() != '"') {
					throw new FormatException("Member name expected at " + _pos);
				}
				string name = ReadString();
				SkipWhitespace();
				Expect(':');
				JSONValue value = ReadValue();
				// A name repeated within one object keeps its later value, through
				// JSONObjectCollection.Add.
				members.Add(new JSONStringValue(name), value);
				SkipWhitespace();
				if(Peek() == ',') {
					_pos++;
				} else {
					// Anything but a comma must close the object; in {"a":1,} the name check
					// throws at the '}'.
					Expect('}');
					return new JSONObjectValue(members);
				}
			}
		}

		private JSONArrayCollection ReadArray() {
			JSONArrayCollection values = new JSONArrayCollection();
			_pos++; // [
			SkipWhitespace();
			if(Peek() == ']') {
				_pos++;
				return values;
			}
			while(true) {
				// After a trailing comma, as in [1,], ReadValue meets ']' and throws.
				values.Add(ReadValue());
				SkipWhitespace();
				if(Peek() == ',') {
					_pos++;
				} else {
					Expect(']');
					return values;
				}
			}
		}

		/// <summary>
		/// Reads a quoted string. Besides the JSON escapes, a backslash before any other character
		/// keeps that character, so a "\," reads back as a comma.
		/// </summary>
		private string ReadString() {
			StringBuilder result = new StringBuilder();
			_pos++; // opening quote
			while(true) {
				if(_pos >= _text.Length) {
					throw new FormatException("Unterminated string");
				}
				char c = _text[_pos++];
				if(c == '"') {
					return result.ToString();
				}
				if(c != '\\') {
					result.Append(c);
					continue;
				}
				if(_pos >= _text.Length) {
					throw new FormatException("Unterminated string");
				}
				char e = _text[_pos++];
				if(e == 'b') {
					result.Append((char)8);
				} else if(e == 't') {
					result.Append('\t');
				} else if(e == 'n') {
					result.Append('\n');
				} else if(e == 'f') {
					result.Append((char)12);
				} else if(e == 'r') {
					result.Append('\r');
				} else if(e == 'u') {
					int code;
					if(_pos + 4 > _text.Length || !int.TryParse(_text.Substring(_pos, 4), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out code)) {
						throw new FormatException("Bad \\u escape at " + _pos);
					}
					result.Append((char)code);
					_pos += 4;
				} else {
					// This also covers \" \\ and \/, which keep their character.
					result.Append(e);
				}
			}
		}

		private JSONNumberValue ReadNumber() {
			int start = _pos;
			if(Peek() == '-') {
				_pos++;
			}
			// "-1.5e+3" walks through here as minus, "1", ".", "5", "e", "+", "3"; each part that
			// starts must have digits.
			if(ReadDigits() == 0) {
				throw new FormatException("Digit expected at " + _pos);
			}
			if(Peek() == '.') {
				_pos++;
				if(ReadDigits() == 0) {
					throw new FormatException("Digit expected at " + _pos);
				}
			}
			if(Peek() == 'e' || Peek() == 'E') {
				_pos++;
				if(Peek() == '+' || Peek() == '-') {
					_pos++;
				}
				if(ReadDigits() == 0) {
					throw new FormatException("Digit expected at " + _pos);
				}
			}
			// The slice is kept verbatim, with no conversion, so leading zeros and exponents
			// survive as written.
			return new JSONNumberValue(_text.Substring(start, _pos - start));
		}

		private int ReadDigits() {
			int start = _pos;
			while(_pos < _text.Length && _text[_pos] >= '0' && _text[_pos] <= '9') {
				_pos++;
			}
			return _pos - start;
		}

		private bool ReadWord(string word) {
			if(String.CompareOrdinal(_text, _pos, word, 0, word.Length) == 0) {
				_pos += word.Length;
				return true;
			}
			return false;
		}

		private void Expect(char c) {
			if(Peek() != c) {
				throw new FormatException("'" + c + "' expected at " + _pos);
			}
			_pos++;
		}

		private char Peek() {
			// Returning '\0' past the end lets callers compare the next character without their
			// own bounds checks.
			return _pos < _text.Length ? _text[_pos] : '\0';
		}

		private void SkipWhitespace() {
			while(_pos < _text.Length && Char.IsWhiteSpace(_text[_pos])) {
				_pos++;
			}
		}
	}
}
