/*
 * Lip colour swatch. Start tints its widget with entry index of the LipColors list. Update
 * enlarges the swatch, raises its depth and fades the background out while the worn lip colour
 * matches index. Clicking selects that colour.
 */
using UnityEngine;

[AddComponentMenu("UI/Lip Color")]
[RequireComponent(typeof(UIWidget))]
public class UILipColor : MonoBehaviour
{
    public int index = 0;
    public UIWidget colorWidget;
    public UIWidget backgroundWidget;

    /// <summary>
    /// Returns null when the list is missing or idx is past its end.
    /// </summary>
    LipColors.Entry Get (int idx)
    {
		if (LipColors.instance != null && idx < LipColors.instance.list.Length)
			return LipColors.instance.list[idx];
        return null;
    }

    bool isSelected
    {
        get
        {
            if (PlayerClothes.Instance == null) return false;
            if (PlayerClothes.Instance.clothing == null) return false;
            return (index == PlayerClothes.Instance.clothing.lipColorID);
        }
    }

    /// <summary>
    /// mScale is the resting scale captured in Start. If no entry exists, mColor keeps the default
    /// Color.
    /// </summary>
    Color mColor;
    Transform mTrans;
    Vector3 mScale;

    void Start ()
    {
		LipColors.Entry ice = Get (index);

        if (ice != null)
        {
            mColor = ice.main;
        }

        if (colorWidget == null) colorWidget = GetComponent<UIWidget>();
        if (colorWidget != null) colorWidget.color = mColor;

        mTrans = transform;
        mScale = mTrans.localScale;
    }

    void Update ()
    {
        bool selected = isSelected;

        // Update the scale
        mTrans.localScale = Vector3.Lerp(mTrans.localScale, selected ? mScale * 1.4f : mScale, Time.deltaTime * 10f);

        if (colorWidget)
            colorWidget.depth = selected ? 2 : 1;

        // Update the background color
        if (backgroundWidget != null)
            backgroundWidget.color = Color.Lerp(backgroundWidget.color, selected ? new Color(1f, 1f, 1f, 0f) : Color.white, Time.deltaTime * 10f);
    }

    void OnClick ()
    {
        // Ignored while the icon list reloads.
        if (ListOfIcons.isReloading) return;

		if (PlayerClothes.Instance != null)
		{
	        Clothing cl = PlayerClothes.Instance.clothing;

	        if (cl != null)
	        {
				// Clicking the colour already worn only sets ignoreRefresh. A different colour
				// remerges the clothing on the next frame.
				if (cl.lipColorID == index)
				{
					ListOfIcons.ignoreRefresh = true;
				}
				else
				{
					cl.lipColorID = index;
					cl.RemergeNextFrame();
				}
	        }
		}
    }
}
