/*
 * Runs in edit mode as well, to save and restore per-device layouts for a UI tree. Each Save
 * method has every UIIPhoneIPadLayoutData under this object copy its current layout into the iPad,
 * iPhone or Kindle slot. Each Load method applies that slot and marks it as the current mode.
 */
using UnityEngine;

[ExecuteInEditMode]
public class UIEditIPhoneIPad:MonoBehaviour
{
	public bool loadIpad;
	public bool loadIphone;
	public bool loadKindle;
	public bool saveIpad;
	public bool saveIphone;
	public bool saveKindle;

	public bool iphoneMode;
	public bool ipadMode;
	public bool kindleMode;

	void Awake()
	{
	}
	
	
	
	public void SaveIPadSettings()
	{
		// Passing true includes inactive children, so hidden panels are saved and loaded too.
		UIIPhoneIPadLayoutData[] objects = gameObject.GetComponentsInChildren<UIIPhoneIPadLayoutData>(true);
		foreach(UIIPhoneIPadLayoutData l in objects)
		{
			l.CopyToIPad();
		}
	}
	
	public void SaveIPhoneSettings()
	{
		UIIPhoneIPadLayoutData[] objects = gameObject.GetComponentsInChildren<UIIPhoneIPadLayoutData>(true);
		foreach(UIIPhoneIPadLayoutData l in objects)
		{
			l.CopyToIPhone();
		}
	}

	public void SaveKindleSettings()
	{
		UIIPhoneIPadLayoutData[] objects = gameObject.GetComponentsInChildren<UIIPhoneIPadLayoutData>(true);
		foreach(UIIPhoneIPadLayoutData l in objects)
		{
			l.CopyToKindle();
		}
	}
	
	public void LoadIPadSettings()
	{
		UIIPhoneIPadLayoutData[] objects = gameObject.GetComponentsInChildren<UIIPhoneIPadLayoutData>(true);
		foreach(UIIPhoneIPadLayoutData l in objects)
		{
			l.LoadIPad();
		}
		// Exactly one of the three mode flags is true after a load.
		iphoneMode=false;
		ipadMode=true;
		kindleMode=false;
	}
	
	public void LoadIPhoneSettings()
	{
		UIIPhoneIPadLayoutData[] objects = gameObject.GetComponentsInChildren<UIIPhoneIPadLayoutData>(true);
		foreach(UIIPhoneIPadLayoutData l in objects)
		{
			l.LoadIPhone();
		}
		
		iphoneMode=true;
		ipadMode=false;
		kindleMode=false;
	}

	public void LoadKindleSettings()
	{
		UIIPhoneIPadLayoutData[] objects = gameObject.GetComponentsInChildren<UIIPhoneIPadLayoutData>(true);
		foreach(UIIPhoneIPadLayoutData l in objects)
		{
			l.LoadKindle();
		}
		
		iphoneMode=false;
		ipadMode=false;
		kindleMode=true;
	}
}
