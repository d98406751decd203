using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

public static class BannedWords {
	// Hardcoded
	private static readonly string[] WORD_DELIMITERS_STR = new string[] { " ", ".", ",", "!", "@", "#", "$", "%", "^", "&", "*", "(", ")", "-", "_", "=", "+" };

	// Externally configurable
	private static List<string> mBadWordsList = new List<string>();
	private static readonly string BAD_WORD_FILE_NAME = "badWordList";

	private static bool mIsPopulated = false;
	public static bool s_badWordFound = false;

	public static bool badWordFound
	{
		get
		{
			return s_badWordFound;
		}
	}

	public static void PopulateBannedWordList()
	{
		// Loads only once; later calls do nothing.
		if (mIsPopulated) {
			return;
		}

		Debug.Log("Start populating bad word list");
		TextAsset asset = Resources.Load("DataFiles/" + BAD_WORD_FILE_NAME) as TextAsset;
		// Splitting on both '\n' and '\r' with empty entries removed lets CRLF files load.
		string[] phrases = asset.text.Split(new char[] { '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries);
		foreach (string phrase in phrases) {
			// Some turds might still get in, since the posix file read write differences.
			// Comments are denoted with the root word starting with //
			if (string.IsNullOrEmpty(phrase) || phrase.StartsWith ("//")) {
				continue;
			}
			mBadWordsList.Add (phrase.Trim ()); // Need to strip the /r again
		}	
		Debug.Log("Finished populating bad word list");
		mIsPopulated = true;
	}

	// this function checks if the text contains a banned word
	// it lower cases and checks for whole word usage of the phrase. 
	// any of the listed delimiters may act as a delimiter for word boundaries
	// the routine stops as soon as a match is found
	// result can be checked with badWordFound
	public static IEnumerator ContainsBannedWord(string _text)
	{
		// Callers read badWordFound after this routine finishes, and it is reset here. A null
		// _text throws.
		s_badWordFound = false;
		string text = _text.ToLower();
		int counter;

		if (!string.IsNullOrEmpty(text)) {
			// Every delimiter becomes a space so that \b marks a word boundary.
			string delimiterRegex = "[" + string.Join(string.Empty, WORD_DELIMITERS_STR).Replace("-", @"\-") + "]"; // because delim joiner does not work for regex matching
			text = Regex.Replace(text, delimiterRegex, " ");
			counter = 0;
			foreach (string _bannedPhrase in mBadWordsList) {
				string bannedPhrase = _bannedPhrase;

				if (bannedPhrase.Length > text.Length) {
					continue;
				}

				// List entries act as regex patterns against lowercased text, so they must be
				// lowercase.
				if (Regex.IsMatch (text, @"\b" + bannedPhrase + @"\b")) {
					s_badWordFound = true;
					yield break;
				}

				counter++;
				// Yields after every 20 phrases to spread a long list across frames.
				if (counter % 20 == 0) {
					yield return new WaitForFixedUpdate ();
				}
			}
		}

		s_badWordFound = false;
		yield break;
	}
}
