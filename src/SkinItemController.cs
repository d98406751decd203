/*
 * A skin-tone list entry. It counts as selected when the player's Clothing skinToneID equals this
 * entry's itemIndex, and choosing it writes that index. Update looks up the Clothing from Player
 * lazily and then refreshes the highlight, after which the base Update keeps the border in step.
 */
using UnityEngine;

[AddComponentMenu("Scripts/UI/Skin Item Controller")]
public class SkinItemController : SelectableItemController
{
    private GenericItemData<SkinToneDatabase.SkinTone> mItemData = null;
	private Clothing mClothing = null;
	
	/// <summary>
	/// Get the id of the item this object represents.
	/// </summary>
	protected override int itemID
	{
        // Maps itemIndex to ids counting down from -10; for example, index 0 gives -10 and index 2
        // gives -12.
        get { return -10 - mItemData.itemIndex; }
	}

    public override string itemName
    {
        get
        {
            if (mItemData != null && mItemData.item != null)
            {
                return mItemData.item.name;
            }
            return string.Empty;
        }
    }

   /**********************************************************
    * IsSelected()
    */
    public override bool IsSelected()
    {
        if (mClothing != null && mItemData != null)
        {
            return (mClothing.skinToneID == mItemData.itemIndex);
        }
        return false;
    }

    public override void Update()
    {
        if (mClothing == null)
        {
            // The lookup repeats every frame until a Clothing is found, and Player.Instance must
            // exist while it does.
            mClothing = Player.Instance.gameObject.GetComponentInChildren<Clothing>();
            HighLightBtn();
        }

        base.Update();
    }

    /*********************************************************
     * OnInitialize()
     */
	protected override void OnInitialize()
	{
        // Any other data type leaves mItemData null, so the entry can never be selected.
        if (itemData is GenericItemData<SkinToneDatabase.SkinTone>)
        {
            mItemData = (GenericItemData<SkinToneDatabase.SkinTone>)itemData;

        }		
	}
	
    /*********************************************************
	 * OnSelected()
	 */
    protected override void OnSelected()
    {
		// Unlike the base class, this does not notify itemListController; it changes the skin tone
		// directly and refreshes the border.
		if ( mClothing != null && mItemData != null)
		{
            mClothing.skinToneID = mItemData.itemIndex;
            HighLightBtn();
		}
    }

	/*********************************************************
	 * OnRemoveFromList()
	 */
	public override void OnRemoveFromList()
	{
        // NOTE: We do not explicitly call the superclass methods because it
        // breaks our layout.
	}
}
