using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// On July 2014, there's a memory leak bug on Android SDK when doing string.Split.
/// This class is sort of a workaround for it.
/// </summary>
class SmartProfileSplitter
{
	/// <summary>
	/// A key must be non-empty, must not start with a digit, and may hold only letters, digits,
	/// '_', ' ' and '.'.
	/// </summary>
	bool IsValidKey(string key)
	{
		if (key.Length == 0 || Char.IsDigit(key[0])) return false;
		foreach (var c in key) 
		{
			var ok = Char.IsLetterOrDigit(c) || c == '_' || c == ' ' || c == '.';
			if (!ok) return false;
		}
		return true;
	}
	
	/// <summary>
	/// Splits "KEY=VALUE;KEY=VALUE;..." into pairs with unescaped values. It expects a trailing ';'
	/// after the last value.
	/// </summary>
	public List<KeyValuePair<string, string>> Split(string profile)
	{
		var keys = new HashSet<string>();
		
		// collect candidate '=' so we don't have to do multiple string.indexOf
		var candidateEqual = new List<int>();
		for (int i=0; i<profile.Length; i++)
		{
			if (profile[i] == '=')
			{
				candidateEqual.Add(i);
			}
		}
		
		// find a run of strings of type "KEY=VALUE;KEY=VALUE;...;KEY=VALUE"
		// this is used to skip [backup data] in my profile because the backup data may not escape "complicated characters" like ;=|
		var semicolons = new List<int>();
		var equals = new List<int>();
		int nextEqual = 0;
		for (int i=0; i<profile.Length; i++)
		{
			// Position 0 is treated like a semicolon so that the first key is found as well.
			if (i == 0 || profile[i] == ';')
			{
				// advance to next equal so that it's just ahead of current semicolon
				while (nextEqual < candidateEqual.Count && candidateEqual[nextEqual] < i) 
				{
					nextEqual++;
				}
				// With no '=' left, no further keys can follow.
				if (nextEqual == candidateEqual.Count) // we just need this equal to terminate this runaway!
				{
					break;
				}
				
				int startKey = i+1;
				if (i == 0) 
				{
					startKey = i;
				}
				string key = profile.Substring(startKey, candidateEqual[nextEqual]-startKey);
				
				// A segment with an invalid or repeated key is not a boundary, so its text stays
				// part of the previous value. The first occurrence of a key wins.
				if (IsValidKey(key) && !keys.Contains(key))
				{
					keys.Add(key);
					semicolons.Add(i);
					equals.Add(candidateEqual[nextEqual]);
				}
			}
		}
		// Closing boundary for the last value. It assumes the profile ends with ';'.
		semicolons.Add(profile.Length-1);
		
		var result = new List<KeyValuePair<string, string>>();
		for (int i=0; i<semicolons.Count-1; i++)
		{
			int startKey = semicolons[i]+1;
			// Boundary 0 stands for the start of the text, not a real ';'. Example: "a=1;b=2;"
			// gives boundaries 0, 3 and 7, which yield a=1 and b=2.
			if (startKey == 1) startKey = 0;
			var val = new KeyValuePair<string, string>(
				profile.Substring(startKey, equals[i]-startKey),
				StringEscapeUtils.UnescapeString(profile.Substring(equals[i]+1, semicolons[i+1]-equals[i]-1)));
			result.Add(val);
		}
		return result;
	}
}
