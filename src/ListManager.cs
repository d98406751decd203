/*
 * Keeps named lists of value-and-name entries. Unity serializes them as two parallel lists;
 * Assemble rebuilds the lookup dictionary from them and Disassemble writes the dictionary back.
 * Static helpers find entries by trimmed list and entry names, by index or by value, and return -1
 * when nothing matches.
 */
using UnityEngine;
using System.Collections.Generic;

public class ListManager : MonoBehaviour
{
	public Dictionary<string, List<Entry>> lists = new Dictionary<string, List<Entry>> ();

	[SerializeField]
	private List<string> mListNames = new List<string> ();

	[SerializeField]
	private List<ListContainer> mLists = new List<ListContainer> ();
	
	public void Awake ()
	{
		Assemble ();
	}

	public void Assemble ()
	{
		// Assemble Lists
		lists.Clear ();
		// Name i pairs with list i. Clearing first lets both Awake and the tracker's Initialize
		// run this, but a repeated name makes Add throw.
		for (int i = 0; i < mLists.Count; i++)
			lists.Add (mListNames [i], mLists [i].list);
	}

	public void Disassemble ()
	{
		// Disassemble List
		mListNames.Clear ();
		mLists.Clear ();
		foreach (string key in lists.Keys) {
			mListNames.Add (key);
			ListContainer temp = new ListContainer ();
			temp.list = lists [key];
			mLists.Add (temp);
		}
	}

	public string[] GetListNames ()
	{
		Dictionary<string, List<Entry>>.KeyCollection dictionaryObjects = lists.Keys;
		
		// Slot 0 holds "None", so two lists give ["None", first, second].
		string[] listNames = new string[lists.Count + 1];
		int index = 0;
		
		listNames [index] = "None";
		index++;
		
		foreach (string entry in dictionaryObjects) {
			listNames [index] = entry;
			index++;
		}

		return listNames;
	}

	public static int GetIndexByNameInList (Dictionary<string, List<Entry>> lists, string listName, string name)
	{
		if (lists == null) {
			return -1;
		}
		
		int entryIndex = -1;
		List<Entry> list;
		string listNameOut = string.Empty;
		// Only the stored key is trimmed. With no match, the lookup uses an empty key and the
		// result stays -1.
		foreach (string key in lists.Keys) {
			if(key.Trim() == listName) {
				listNameOut = key;
				break;
			}
		}
		
		lists.TryGetValue (listNameOut, out list);
		
		if (list != null) {
			// There is no break, so the last match wins: names A, B, A give 2.
			for (int i = 0; i < list.Count; i++) {
				if (list [i].name.Trim () == name) {
					entryIndex = i;
				}
			}
		}
		return entryIndex;
	}
	
	public static int GetBITrackingIDByIndex (Dictionary<string, List<Entry>> lists, string listName, int index)
	{
		if (lists == null) {
			return -1;
		}
		
		int entryID = -1;
		
		List<Entry> list;
		string listNameOut = string.Empty;
		foreach (string key in lists.Keys) {
			if(key.Trim() == listName) {
				listNameOut = key;
				break;
			}
		}
		lists.TryGetValue (listNameOut, out list);
		
		if (list != null) {
			// The index is not range-checked, so one outside the list throws.
			entryID = list [index].value;
		}
		
		return entryID;
	}
	
	public static int GetIndexByValue(List<Entry> list, int value) {
		int entryIndex = -1;
		// Unlike the name search, this returns the first match.
		for(int i = 0; i < list.Count; ++i) {
			if (list[i].value == value) {
				entryIndex = i;
				break;
			}
		}
		return entryIndex;
	}
	
	[System.Serializable]
	public class Entry
	{
		public int value;
		public string name = string.Empty;
	}

	[System.Serializable]
	private class ListContainer {
		public List<Entry> list = new List<Entry>();
	}
}
