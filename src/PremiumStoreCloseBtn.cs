/*
 * A store close button that calls HideAll on the parent object's PremiumStoreScript.
 */
using UnityEngine;

public class PremiumStoreCloseBtn : MonoBehaviour 
{
	private PremiumStoreScript storeScript;
	
	void Start () 
	{
		storeScript = (PremiumStoreScript) transform.parent.gameObject.GetComponent("PremiumStoreScript");
	}
	
	void Update ()  
	{	
		
	}

	public void OnClick()
	{
		storeScript.HideAll();
	}	
}
