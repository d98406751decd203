/*
 * Shows this object and its children only during holidays, deciding once at start.
 */
using UnityEngine;

public class HideBannersOnStreet : MonoBehaviour {
	// Use this for initialization
	void Start () {
		bool isHolidays = LoadingScreen.IsItHolidaysNow();
		gameObject.SetActiveRecursively(isHolidays);
	}
}
