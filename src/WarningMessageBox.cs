/*
 * A MessageBox exposed as a static singleton: the first instance to run Start becomes Instance,
 * and only that one clears it when destroyed.
 */
using UnityEngine;

[AddComponentMenu("Scripts/UI/WarningMessageBox")]
public class WarningMessageBox : MessageBox
{
	private static WarningMessageBox mInstance = null;
	public static WarningMessageBox Instance
	{
		get
		{
			return mInstance;
		}
	}
	
	void Start()
	{
		if (mInstance == null)
			mInstance = this;
	}
	
	void OnDestroy()
	{
		if (mInstance == this)
			mInstance = null;
	}	
	
	public void Show(string message,  string title, string leftBtnText, string rightBtnText, MonoBehaviour scriptWithMethodToInvoke, string rightMethodToInvoke, string leftMethodToInvoke, string exitMethodToInvoke)
	{

	}
}
