/*
 * Holds a plain, publicly editable list of Consumable components, with no behaviour of its own.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("Scripts/Consumable/ConsumableCollection")]
public class ConsumableCollection : MonoBehaviour {
	
	public List<Consumable> consumableItems = new List<Consumable>();
		
}
