/*
 * Shows enabledIcon when the player has unlocked at least one accessory item and disabledIcon
 * otherwise; the check runs once, at Start.
 */
using UnityEngine;

public class UIEnableAccessories : MonoBehaviour
{
	public GameObject enabledIcon;
	public GameObject disabledIcon;
	bool mHasAccessories;

	void Start ()
	{
		Database db = Database.Instance;
		PlayerClothes pc = PlayerClothes.Instance;

		// Without either singleton the flag stays false, so the disabled icon is shown.
		if (db && pc)
		{
			foreach (Item i in db.items)
			{
				if (i.group == Item.Group.Accessory && pc.HasUnlocked(i.itemID))
				{
					mHasAccessories = true;
					break;
				}
			}
		}

		if (enabledIcon)  enabledIcon.SetActiveRecursively(mHasAccessories);
		if (disabledIcon) disabledIcon.SetActiveRecursively(!mHasAccessories);
	}

	void Update () {}
}
