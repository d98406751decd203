/*
 * Base component for one entry in an item list. A list controller calls Initialize with itself, a
 * parent object and the entry's data. The entry counts as visible only when that data is non-null.
 * The subclass's OnInitialize runs last, so it sees all the stored fields. While the entry is
 * hidden, every Update turns off the renderers on this object and all its children.
 */
using UnityEngine;

public abstract class GenericItemController : MonoBehaviour 
{
		// Accessors.
		public bool isVisible { get { return mIsVisible; } }
		public ItemData itemData { get { return mItemData; } }
		public GenericItemListController itemListController { get { return mItemListController; } }
		public GameObject parent { get { return mParent; } }
		public abstract string itemName { get; }

		// Public functions.
		public void Initialize(GenericItemListController itemListControllerParam, GameObject parentParam, ItemData itemDataParam)
		{
				mItemListController = itemListControllerParam;
				mParent = parentParam;
				mItemData = itemDataParam;
				mIsVisible = (mItemData != null);
				OnInitialize();
		}

		public virtual void Update()
		{
				// This runs every frame, so any renderer that gets enabled later is switched off
				// again.
				if (!mIsVisible)
				{
						MeshRenderer[] parentMeshRenderers = GetComponents<MeshRenderer>();
						MeshRenderer[] childMeshRenderers = GetComponentsInChildren<MeshRenderer>();

						foreach (MeshRenderer renderer in parentMeshRenderers)
						{
								renderer.renderer.enabled = false;
						}

						foreach (MeshRenderer renderer in childMeshRenderers)
						{
								renderer.renderer.enabled = false;
						}
				}
		}

		public abstract bool IsSelected();
		protected abstract void OnInitialize();
		public abstract void OnRemoveFromList();

		// Private variables.
		private bool mIsVisible;
		private ItemData mItemData;
		private GenericItemListController mItemListController;
		private GameObject mParent;
}
