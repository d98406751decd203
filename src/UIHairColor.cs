using UnityEngine;

/// <summary>
/// Hair color class handles color changing
/// </summary>
[RequireComponent(typeof(UIWidget))]
[AddComponentMenu("UI/Hair Color")]
public class UIHairColor : MonoBehaviour
{
	public int index;
	public UIWidget colorWidget;
	public UIWidget backgroundWidget;
	
	Color mColor;
	Transform mTrans;
	Vector3 mScale;
	
	/// Get a certain color from the master list
	HairColors.Entry Get (int idx)
	{
		// Returns null past the list end; Start then leaves the swatch colour at its default.
		if (HairColors.instance != null && idx < HairColors.instance.list.Length)
			return HairColors.instance.list[idx];

		return null;
	}
	
	/// Is this color selected?
	bool isSelected { get {
			
			if(!PlayerClothes.Instance) return false;
			if(!PlayerClothes.Instance.clothing) return false;
			// Selection is matched by index against the stored hair colour ID, not by colour
			// value.
			return index == PlayerClothes.Instance.clothing.hairColorID; }}

	void Start ()
	{
		HairColors.Entry ent = Get(index);
		if (ent != null) mColor = ent.main;

		if (colorWidget == null)
			colorWidget = GetComponent<UIWidget>();
		
		if (colorWidget != null)
			colorWidget.color = mColor;

		mTrans = transform;
		mScale = mTrans.localScale;
	}
	
	void Update ()
	{
		bool sel = isSelected;
		
		// Fade away the background if selected, make it visible if deselected
		mTrans.localScale = Vector3.Lerp(mTrans.localScale, sel ? mScale * 1.4f : mScale, Time.deltaTime * 10f);
		
		if(colorWidget)  colorWidget.depth = sel ? 2 : 1;
		
		if (backgroundWidget != null)
		{
			backgroundWidget.color = Color.Lerp(backgroundWidget.color, sel ?
				new Color(1f, 1f, 1f, 0f) : Color.white, Time.deltaTime * 10f);
		}
	}

	void OnClick ()
	{
		// Ignored while icons reload, which prevents overlapping remerges.
		if (ListOfIcons.isReloading) return;

		// Update the colors of the guy
		if (PlayerClothes.Instance != null)
		{
			Clothing cl = PlayerClothes.Instance.clothing;
			if (cl != null) 
			{
				// Re-clicking the current hair colour skips the remerge and only suppresses the
				// refresh.
				if(cl.hairColorID == index){
					ListOfIcons.ignoreRefresh = true; // HACK: I don't need to relaod the icon. this just causes it to blink
				}else{
					cl.hairColorID = index;
					cl.RemergeNextFrame(); // resets chache and remerges the guy
				}
			}
		}
	}
}
