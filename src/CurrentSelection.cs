using UnityEngine;

[AddComponentMenu("UI/Current Selection")]
public class CurrentSelection : MonoBehaviour {

	public SpriteText textSprite;
	
	/// <summary>
	/// Keep a copy for the current selected item (so that
	/// when app resumes, it can update PlayerClothes) see OnApplicationPause() below
	/// </summary>
	int mItemID = -1;
	
	//To Avoid more than 1 instance of CurrentSelection by Appstartup
	static CurrentSelection mInstance = null;	
	public CurrentSelection instance {
		get { return mInstance; }
	}
	
	void Awake () {
		mInstance = this;
	}	
	
	void OnDestroy () {
		if(mInstance == this)
		{
			mInstance = null;
		}
	}
	
	/// <summary>
	/// Setting this renames the label. A value of -10 or less is a skin tone at index -10 - value,
	/// so -10 gives index 0 and -12 gives index 2. Zero or more is an item ID. Values from -9 to -1
	/// show an empty name. The value is lost if no instance exists.
	/// </summary>
	public static int itemID{
		get{
			return (mInstance != null) ? mInstance.mItemID : -1;
		}
		set{
			if(mInstance != null){
				mInstance.mItemID = value;
				string itemName = string.Empty;
				if(value <= -10){
					itemName = LocalizationText.GetText(SkinToneDatabase.Instance.skinTones[-10 - value].name);
				}else if(value >= 0){
					Item tmpItem = Database.Instance.GetItem(value);
					if(tmpItem != null){
						itemName = tmpItem.name;
					}
				}
				if(mInstance.textSprite != null){
					mInstance.textSprite.Text = itemName;
				}
			}else{
				Debug.LogWarning("No selection present");
			}
		}
	}
	
	/// <summary>
	/// When the game is put to background, confidence assist clothing losses its purchased state if
	/// the player purchased it during that short-lived selection. By adding this method, when
	/// app resumes, a dummy instance of this object will be created then we can check if that
	/// dummy instance has an itemid, which indicates a purchased confidence item. We then see
	/// if player clothes if updated/updates.
	/// </summary>
	/// <param name='paused'>
	/// Resumes
	/// </param>
	void OnApplicationPause(bool paused){
		// Only on resume: equips the stored item again if it is no longer worn. A skin tone value
		// of -10 or less is also passed to Equip.
		if(!paused){
			if(mItemID != -1 && PlayerClothes.Instance && PlayerClothes.Instance.clothing
				&& !PlayerClothes.Instance.clothing.IsEquipped(mItemID)){
				PlayerClothes.Instance.clothing.Equip(mItemID);
			}
		}
	}
}
