/*
 * Each frame eases this object toward activePos when the player is dressed without locked items
 * (reversed by inverse), else toward inactivePos. It is forced inactive under Diamonds pricing,
 * and also when onlyOnClothingTab is set while the tutorial stage is 0 or higher and another page
 * shows.
 */
using UnityEngine;

[AddComponentMenu("UI/Hide If Not Clothed")]
public class UIHideIfNotClothed : MonoBehaviour
{
	public Vector3 activePos;
	public Vector3 inactivePos;
	public bool inverse = false;
	public bool onlyOnClothingTab = false;
	
	private Transform mTrans;
	
	void Start ()
	{
		mTrans = transform;
	}
	
	void Update ()
	{
		bool active = !onlyOnClothingTab || PlayerStats.Instance.tutorialStage > 0 || GridOfClothes.page == GridOfClothes.Page.Clothes;
		
		if( GridOfClothes.price == UIItem.Price.Diamonds )
			active = false;
		
		// With no PlayerClothes instance, a true active is left as is, so the object goes to
		// activePos.
		if( active && PlayerClothes.Instance != null )
		{
			bool IsClothed = PlayerClothes.Instance.isDressed && !PlayerClothes.Instance.isWearingLockedItem;
			active = inverse ? !IsClothed : IsClothed;
		}
		// The factor deltaTime*10 is clamped to 1. At 60 fps that is 10/60 ≈ 0.17, so each frame
		// closes about a sixth of the remaining gap.
		mTrans.position = Vector3.Lerp(mTrans.position, active ? activePos : inactivePos, Mathf.Clamp01(Time.deltaTime * 10f));
	}
}
