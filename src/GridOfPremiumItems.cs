/*
 * Builds the premium store grid with one icon per Consumable and keeps a pool of the icon objects
 * it creates. A refresh first marks all pooled icons free and disables them. PopulateList then
 * asks GetItem for each consumable, which re-enables a free pooled icon or instantiates a new one
 * and adds it to the pool. Drag settings are copied from dragToCopy only when the list is long
 * enough to scroll. Every PremiumStoreItem gets its consumable and the store script.
 */
using UnityEngine;
using System.Collections.Generic;

public class GridOfPremiumItems : GridOfIcons
{
    public UIDrag dragToCopy;
    
    public bool refresh = false;    
    public Camera scrollViewCamera;
    
    public PremiumStoreItem[] premiumItems;
    
    public System.Collections.Generic.List<Consumable> listConsumables;
    
    public PremiumStoreScript storeScript;
    
    private Vector3 mCamInitialPosition;    
    private List<PremiumItemContainer> premiumItemPool = new List<PremiumItemContainer>();
    
    private void Awake()
    {
        if (scrollViewCamera)
        {
            mCamInitialPosition = scrollViewCamera.transform.localPosition;
            
        }
        recycleItems = true;        
    }
    
    void Update()
    {
        if(refresh == true)
        {
            // Every pooled icon is freed and hidden first, so icons left over from a longer
            // earlier list stay hidden.
            DisableItemPool();
            Refresh();
            
            refresh = false;
            
            if (scrollViewCamera)
            {
                // The camera returns to the position captured in Awake, so a refreshed store is
                // shown from its start.
                scrollViewCamera.transform.localPosition = mCamInitialPosition;                
            }
        }
    }
    void OnDisable()
    {
        DisableItemPool();
    }
    
    void DisableItemPool()
    {
        foreach(PremiumItemContainer eic in premiumItemPool)
        {
            eic.used = false;
            // Disables the whole hierarchy of the pooled object, which hides it until GetItem
            // enables it again.
            UITools.EnableRecursive(eic.premiumItem, false);
        }
    }
    
    /// <summary>
    /// Hides the inherited Clear. It only resets through GridOfIcons.Clear and leaves the pool as
    /// it is.
    /// </summary>
    public new void Clear()
    {
        base.Clear();        
    }
    
    Transform GetItem(Transform root)
    {
        Transform iconTransform = null;
        
        // The first unused pooled object is placed into the next cell and enabled again.
        foreach(PremiumItemContainer eic in premiumItemPool)
        {
            if(eic.used == false)
            {
                iconTransform = AddIcon(root, eic.premiumItem);
                eic.used = true;
                UITools.EnableRecursive(eic.premiumItem, true);
                break;
            }
        }
        
        // A null result here means the pool had no free object, so a new instance is created and
        // pooled.
        if(iconTransform == null)
        {
            iconTransform = AddIcon(root);
            if(iconTransform != null)
            {
                PremiumItemContainer eic = new PremiumItemContainer();
                eic.premiumItem = iconTransform.gameObject;
                eic.used = true;
                premiumItemPool.Add(eic);
            }
        }
        
        return iconTransform;
    }

    protected override void PopulateList(Transform root)
    {
        foreach (Consumable consumable in listConsumables)
        {           
            Transform iconTransform = GetItem(root);
          
            if (iconTransform == null)
            {
                break;
            }
            
            // Drag settings are copied only when there are more consumables than
            // maxItemsWithoutScrollbar. Otherwise icons keep the drag settings they already have.
            if (listConsumables.Count > PremiumStoreScript.maxItemsWithoutScrollbar)
            {
                UIDrag uiDrag = iconTransform.GetComponentInChildren<UIDrag>();
                if (uiDrag != null && dragToCopy != null)
                {
                    uiDrag.enabled = dragToCopy.enabled;
                    if (!uiDrag.enabled)
                    {
                        BoxCollider bc = uiDrag.transform.GetComponent<BoxCollider>();
                        if (bc)
                        {
                            bc.enabled = false;
                        }
                    }
                    uiDrag.scale = dragToCopy.scale;
                    uiDrag.target = dragToCopy.target;
                    uiDrag.padding = dragToCopy.padding;
                    uiDrag.rootForBounds = dragToCopy.rootForBounds;
                    uiDrag.horizontalSlider = dragToCopy.horizontalSlider;
                    uiDrag.verticalSlider = dragToCopy.verticalSlider;
                }
            }
            
            // The store item is looked up on the icon's own object, not in its children.
            PremiumStoreItem psi = iconTransform.GetComponent<PremiumStoreItem>();
            if(psi)
            {
                psi.SetupItem(consumable);
                psi.storeScript = storeScript;
            }
        }
        // After every icon is placed, dragToCopy is told to update its target position.
        if (dragToCopy != null)
        {
            dragToCopy.UpdateTargetPosition();
        }
    }
    
    public class PremiumItemContainer
    {
        public bool used;
        public GameObject premiumItem;
    }
}
