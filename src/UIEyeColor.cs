using UnityEngine;

/// <summary>
/// Eye color class handles color changing
/// </summary>
[RequireComponent(typeof(UIWidget))]
[AddComponentMenu("UI/Eye Color")]
public class UIEyeColor : MonoBehaviour
{
	public int index;
	public UIWidget colorWidget;
	public UIWidget backgroundWidget;
	
	Color mColor;
	Transform mTrans;
	Vector3 mScale;
		
	/// Get a certain color from the master list
	Color GetColor (int idx)
	{
		// An out-of-range index yields magenta, making a misconfigured swatch visible.
		if (EyeColors.instance != null && idx < EyeColors.instance.list.Length)
			return EyeColors.instance.list[idx];

		return Color.magenta;
	}

	/// Get current eye color
	Color playerEyeColor { get { 
			// Without a player or clothing, black is reported as the current colour.
			if(PlayerClothes.Instance == null) return Color.black; 
			if(PlayerClothes.Instance.clothing == null) return Color.black; 
			return PlayerClothes.Instance.clothing.eyeColor;
			}
	}

	/// Is this color selected?
	bool isSelected { get { return Tools.ColorToInt(playerEyeColor) == Tools.ColorToInt(mColor); }}

	void Start ()
	{
		mColor = GetColor(index);

		if (colorWidget == null)
			colorWidget = GetComponent<UIWidget>();

		if (colorWidget != null)
			colorWidget.color = mColor;

		mTrans = transform;
		mScale = mTrans.localScale;
	}
	
	void Update ()
	{
		Color selCol = playerEyeColor;
		bool sel = Tools.ColorToInt(mColor) == Tools.ColorToInt(selCol);
		
		// Fade away the background if selected, make it visible if deselected
		mTrans.localScale = Vector3.Lerp(mTrans.localScale, sel ? mScale * 1.4f : mScale, Time.deltaTime * 10f);
		
		// Raises the selected swatch above its neighbours.
		if(colorWidget)  colorWidget.depth = sel ? 2 : 1;
		
		if (backgroundWidget != null)
		{
			backgroundWidget.color = Color.Lerp(backgroundWidget.color, sel ?
				new Color(1f, 1f, 1f, 0f) : Color.white, Time.deltaTime * 10f);
		}
	}

	void OnClick ()
	{
		// Clicks are ignored while the icon list is reloading.
		if (ListOfIcons.isReloading) return;
		
		// Update the colors of the guy
		if (PlayerClothes.Instance != null)
		{
			Clothing cl = PlayerClothes.Instance.clothing;
			if (cl != null) 
			{
				// Clicking the current colour only suppresses the icon refresh instead of
				// remerging.
				if (isSelected){ 
					ListOfIcons.ignoreRefresh = true; // HACK: I don't need to relaod the icon. this just causes it to blink
				}else{
					cl.eyeColor = GetColor(index);
					cl.RemergeNextFrame();
				}
			}
		}
	}
}
