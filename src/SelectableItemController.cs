/*
 * Base class for list entries that can be chosen. Start caches the parent list container and the
 * UIStateToggleBtn border, swaps in a dynamic thumbnail when a Mannequin exists, and hides the
 * renderers of entries that are not visible. OnSelected passes the entry to itemListController and
 * refreshes the border. HighLightBtn and Update keep the border in step with the subclass's
 * IsSelected, and mSelected marks a border shown as Selected so Update can clear it later.
 */
using UnityEngine;

[AddComponentMenu("Scripts/UI/Selectable Item Controller")]
public abstract class SelectableItemController : GenericItemController
{
	private bool mSelected = false;
	private UIListItemContainer mListItemContainer = null;
	private GameObject mChild = null;
	private UIStateToggleBtn mBorder = null;

	/// <summary>
	/// Get the id of the item this object represents.
	/// </summary>
	protected virtual int itemID
	{
		// Subclasses override this to supply the id that DynamicThumbnail.Replace receives.
		get { return -1;}
	}
	
    /*********************************************************
     * OnInitialize()
     */
	protected override void OnInitialize()
	{
	}
	
	/*********************************************************
	 * Start()
	 */
	public void Start()
	{
		if (transform.parent != null)
		{
			mListItemContainer = transform.parent.GetComponent<UIListItemContainer>();
			// Both references are set only when there is a parent, so OnRemoveFromList does
			// nothing for an entry without one.
			mChild = gameObject;
		}

		mBorder = gameObject.GetComponentInChildren<UIStateToggleBtn>();
		MeshRenderer[] renderers = gameObject.GetComponentsInChildren<MeshRenderer>();
		mSelected = false;

		//prefab UI model dynamic thumbnail support
		if (Mannequin.instance != null)
		{
            foreach (MeshRenderer uiRenderer in renderers)
            {
                // Only the first renderer named exactly "Thumbnail" is replaced.
                if (string.Equals(uiRenderer.name, "Thumbnail"))
                {
                    DynamicThumbnail.Replace(uiRenderer, itemID);
                    break;
                }
            }
		}

		// Hidden entries have every renderer on themselves and their children disabled; Update
		// repeats this every frame, so renderers enabled later stay off.
		if (!isVisible)
		{
			MeshRenderer[] meshRenderer = gameObject.GetComponents<MeshRenderer>();
			MeshRenderer[] meshChildRenderer = gameObject.GetComponentsInChildren<MeshRenderer>();

			foreach (MeshRenderer render in meshRenderer)
			{
				render.renderer.enabled = false;
			}
			foreach (MeshRenderer render in meshChildRenderer)
			{
				render.renderer.enabled = false;
			}
		}
		
		if (mBorder)
		{
			// A border click invokes a method by the name ShowWarning on this component.
			mBorder.scriptWithMethodToInvoke = this;
			mBorder.methodToInvoke = "ShowWarning";
		}
	}

	protected virtual void AddOnSelected()
	{
		Debug.Log("are you sure you want to buy more?");
	}

    /*********************************************************
     * OnSelected()
     */
    protected virtual void OnSelected()
    {
		if (itemListController != null)
		{
			itemListController.OnItemSelected( this );			
		}
		else
		{
			Debug.Log("Selectable item has no itemListController");
		}
        HighLightBtn();
    }
	
	
	/*********************************************************
	 * Update()
	 */
	public override void Update()
	{
		if(!isVisible)
		{
			MeshRenderer[] meshRenderer = gameObject.GetComponents<MeshRenderer>();
			MeshRenderer[] meshChildRenderer = gameObject.GetComponentsInChildren<MeshRenderer>();
			
			foreach(MeshRenderer render in meshRenderer)
			{
					render.renderer.enabled = false;
			}
			foreach(MeshRenderer render in meshChildRenderer)
			{
					render.renderer.enabled = false;
			}
		}
		// The check runs only while mSelected is set. Once the entry is no longer selected, the
		// border turns Unselected and checking stops until HighLightBtn marks it again.
		if (mSelected && mBorder != null)
		{
			if (IsSelected())
			{
				mBorder.SetState(mBorder.GetStateIndex("Selected"));
			}
			else
			{
				mBorder.SetState(mBorder.GetStateIndex("Unselected"));
				mSelected = false;
			}
		}
	}

	/// <summary>
	/// change the border's highlight state depending on IsSelected
	/// </summary>
	protected virtual void HighLightBtn()
	{
		// Without a border, neither the highlight nor mSelected changes.
		if (mBorder != null)
		{
			if (IsSelected())   
			{
				mSelected = true;
				mBorder.SetState(mBorder.GetStateIndex("Selected"));
			}
			else
			{
				mSelected = false;
				mBorder.SetState(mBorder.GetStateIndex("Unselected"));
			}
		}
	}

	/*********************************************************
	 * OnRemoveFromList()
	 */
	public override void OnRemoveFromList()
	{
		if (mListItemContainer != null && mChild != null)
		{
			mListItemContainer.RemoveChild(mChild);
			// The references are cleared so a second call cannot remove the child again.
			mListItemContainer = null;
			mChild = null;
		}
	}
}
