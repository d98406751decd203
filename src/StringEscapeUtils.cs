using System.Text;
using System;

/// <summary>
/// NOTE: NGUI only preserves 64 characters, including '[' and ']', so our escaping has to be really limited.
/// </summary>
internal static class StringEscapeUtils
{	
	/// <summary>
	/// These characters separate keys, values and entries in the profile text. Raw, they would
	/// break SmartProfileSplitter.
	/// </summary>
	private static bool NeedEscape(char c)
	{
		return c == ';' || c == '|' || c == '=' || c == '&' /*delimiters*/
			|| c == ',' || c == '.' /*when I use StringBuilder.appendFormat, these delimiters mess it up*/;
	}
	
	public static string EscapeString(string s)
	{
        var builder = new StringBuilder();
		for (int i=0; i<s.Length; i++)
		{
			if (NeedEscape(s[i]))
			{
				// Writes '&' plus the char code padded to three digits. For example ';' (59)
				// becomes "&059" and '|' (124) becomes "&124".
				builder.Append(String.Format("&{0:000}", (int)s[i]));
			}
			else
			{
				builder.Append(s[i]);
			}
		}
		return builder.ToString();
	}
	
	public static string UnescapeString(string s)
	{
        var builder = new StringBuilder();
		for (int i=0; i<s.Length; i++)
		{
			// Decodes only '&' followed by exactly three digits. Any other '&' is copied as is.
			if (s[i] == '&')
			{
				bool success = true;
				char c = (char)0;
				for (int j=0; j<3; j++)
				{
					if (i+j+1 >= s.Length || !Char.IsDigit(s[i+j+1]))
					{
						success = false;
						break;
					}
					c = (char)(c*10 + s[i+j+1] - '0');
				}
				if (success)
				{
					builder.Append(c);
					// Skips the three digits just consumed. The loop's own i++ then moves past the
					// whole "&NNN".
					i += 3;
				}
				else
				{
					builder.Append(s[i]);
				}
			}
			else
			{
				builder.Append(s[i]);
			}
		}
		return builder.ToString();
	}
}
