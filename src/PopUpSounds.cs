/*
 * Holds the sound name for each pop-up kind and plays it through the global audio listener; static
 * callers reach the names through the one registered instance.
 */
using UnityEngine;

public class PopUpSounds : MonoBehaviour {
	public enum PopUpSound {
		Normal, Negative, Positive, Friend, Purchase, Back, Confirm
	}
	
	public string popUpSoundString, negativeSoundString, positiveSoundString, newFriendSoundString;
	public string buySound;
	public string backSound;
	public string confirmSound;
	static PopUpSounds mInstance = null;
	
	public static PopUpSounds Instance {
		get {
			return mInstance;
		}
	}
	
	/// <summary>
	/// Only the first instance to wake registers; later ones keep their own fields, but PlaySound
	/// never reads them.
	/// </summary>
	void Awake() {
		if(mInstance == null) {
			mInstance = this;
		}
	}
	
	/// <summary>
	/// Clears the slot only when this object owns it, so destroying a duplicate leaves the
	/// registered one in place.
	/// </summary>
	void OnDestroy() {
		if(mInstance == this) {
			mInstance = null;
		}
	}
	
	/// <summary>
	/// Maps each enum value to its string field; a value outside the listed cases plays nothing.
	/// </summary>
	public static void PlaySound(PopUpSound sound)
	{
		switch(sound) {
		case PopUpSound.Normal:
			PlaySound(Instance.popUpSoundString);
			break;
		case PopUpSound.Negative:
			PlaySound(Instance.negativeSoundString);
			break;
		case PopUpSound.Positive:
			PlaySound(Instance.positiveSoundString);
			break;
		case PopUpSound.Friend:
			PlaySound(Instance.newFriendSoundString);
			break;
		case PopUpSound.Purchase:
			PlaySound(Instance.buySound);
			break;
		case PopUpSound.Back:
			PlaySound(Instance.backSound);
			break;
		case PopUpSound.Confirm:
			PlaySound(Instance.confirmSound);
			break;
		}
	}
	
	public static void PlaySound(string sound)
	{
		// With no global audio listener present, the call does nothing.
		if(GlobalAudioListener.instance != null) {
			GlobalAudioListener.instance.Play(sound,1);	
		}
	}
}
