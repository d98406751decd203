using UnityEngine;
using System;
using System.Collections.Generic;

public static class Utils
{
	/* Encoding a list of Boolean values into PlayerPref's int.
	 * Each bit in an int corresponds a single item in a list of Booleans
	 * First 32 item will be stored in PlayerPref Key0.
	 * Next 32 will be stored in Key1
	 * */
	public static void Encode(List<bool> list, string prefix)
	{
		// Always writes one extra int when the count is a multiple of 32, e.g. 64 flags write keys
		// 0..2, the last being 0.
		int SIZE = (list.Count / 32) + 1; // Each int stores 32 bits of Boolean data
		
		for (int j = 0; j < SIZE; j++ )
		{
			int i = 0;
			/*
			 * the last int only stores the remaining bits
			 */ 
			int endCnt = (j < SIZE - 1) ? 32 : list.Count % 32;
			for (int k = 0; k < endCnt; k++ )
			{
				int value = 0;
				if(list[k + j * 32])
				{
					// Flag k of block j goes in bit k, so bit 31 makes the stored int negative.
					value = (1 << k);
					i |= value;
				}
			}
			
			PlayerPrefs.SetInt(prefix + j, i); // Sets PlayerPref data in ANDROID
		}
	}	
	
	/* Decoding a an int value from the PlayerPref ANDROID into list of Boolean
	 * Will return a list of Boolean values
	 * */
	public static List<bool> Decode(string prefix)
	{	
		List<bool> bList = new List<bool>();
		
		// Reads consecutive keys until one is missing, so a gap stops decoding.
		for (int i = 0; PlayerPrefs.HasKey(prefix + i); i++)
		{
			int val = PlayerPrefs.GetInt(prefix + i);
		
			// Always yields 32 flags per key, so the list can be longer than the one encoded.
			for (int j = 0; j < 8*4; ++j)
			{
				// The test is != 0, so bit 31 of a negative int also reads back as true.
				bList.Add((val & (1 << j)) != 0);
			}
		}
		
		return bList;
	}

	public static void Shuffle<T>(List<T>  list)  
	{  
		int n = list.Count;  
		System.Random rng = new System.Random();
		while (n > 1) 
		{  
	        // Fisher-Yates: swap a random element from the first n into position n-1, then shrink
	        // n.
	        int k = (rng.Next(0, n));
	        n--;
	        T value = list[k];  
	        list[k] = list[n];  
	        list[n] = value;  
		}  
	}
}
