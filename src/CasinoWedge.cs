/*
 * Sets up one wheel segment's visuals. It tints the wedge sprite, then for each prize type enables
 * exactly one of the seven icon sprites, hides the other six and sets the amount label. Coins and
 * Experience show the segment's numeric amount, Pose and Merge show localized text, and
 * ClothingItem, Consumable and Loss leave the label empty.
 */
using UnityEngine;

public class CasinoWedge : MonoBehaviour
{
    public SpriteText amount;
    public UISprite mergeIcon;
    public UISprite box;
    public UISprite xpIcon;
    public UISprite coinIcon;
    public UISprite poseIcon;
    public UISprite consumableIcon;
    public UISprite wedge;
	public UISprite lossIcon;

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    /// <summary>
    /// The color is applied for every type. For a type with no case below, only the color changes,
    /// and the icons and label keep their previous settings.
    /// </summary>
    public void SetWedge(Casino.WheelSegment segment, Color color)
    {
        wedge.color = color;

        switch (segment.type)
        {
            // ClothingItem uses the box sprite as its icon.
            case Prize.Type.ClothingItem:
                amount.Text = string.Empty;
                box.enabled = true;
                xpIcon.enabled = false;
                coinIcon.enabled = false;
                mergeIcon.enabled = false;
                consumableIcon.enabled = false;
                poseIcon.enabled = false;
				lossIcon.enabled = false;
                break;

            case Prize.Type.Coins:
                // Example: a Coins segment with amount 250 shows the text 250 beside the coin
                // icon.
                amount.Text = segment.amount.ToString();
                box.enabled = false;
                xpIcon.enabled = false;
                coinIcon.enabled = true;
                mergeIcon.enabled = false;
                consumableIcon.enabled = false;
                poseIcon.enabled = false;
				lossIcon.enabled = false;
                break;

            case Prize.Type.Consumable:
                amount.Text = string.Empty;
                box.enabled = false;
                xpIcon.enabled = false;
                coinIcon.enabled = false;
                mergeIcon.enabled = false;
                consumableIcon.enabled = true;
                poseIcon.enabled = false;
				lossIcon.enabled = false;
                break;

            case Prize.Type.Loss:
                amount.Text = string.Empty;
                box.enabled = false;
                xpIcon.enabled = false;
                coinIcon.enabled = false;
                mergeIcon.enabled = false;
                consumableIcon.enabled = false;
                poseIcon.enabled = false;
				lossIcon.enabled = true;
                break;

            case Prize.Type.Pose:
			{
			    amount.Text = LocalizationText.GetText("EVO_UPDATE1_LOTTERY_WEDGE_POSE");
                box.enabled = false;
                xpIcon.enabled = false;
                coinIcon.enabled = false;
                mergeIcon.enabled = false;
                consumableIcon.enabled = false;
                poseIcon.enabled = true;
				lossIcon.enabled = false;
			}
                break;

            case Prize.Type.Experience:
                // Experience uses the same numeric label as Coins, paired with the XP icon.
                amount.Text =  segment.amount.ToString();
                box.enabled = false;
			xpIcon.enabled = true;
		        coinIcon.enabled = false;
                mergeIcon.enabled = false;
                consumableIcon.enabled = false;
                poseIcon.enabled = false;
				lossIcon.enabled = false;
                break;

            case Prize.Type.Merge:
            {
                amount.Text = LocalizationText.GetText("EVO_UPDATE1_MERGE_OVERLAY");
                box.enabled = false;
                xpIcon.enabled = false;
                coinIcon.enabled = false;
                mergeIcon.enabled = true;
                consumableIcon.enabled = false;
                poseIcon.enabled = false;
				lossIcon.enabled = false;
            }
                break;
        }

    }
}
