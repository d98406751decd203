/*
 * On click, runs the named method on the target script while enabled, and calls Send on
 * eventToSend regardless, both via zero-delay Invoke.
 */
using UnityEngine;

[AddComponentMenu("UI/Invoke When Clicked")]
public class UIInvokeWhenClicked : MonoBehaviour
{
	public MonoBehaviour scriptWithMethodToInvoke;
	public string methodToInvoke;
	public MonoBehaviour eventToSend;
	
	void OnClick()
	{
		if (scriptWithMethodToInvoke != null && enabled)
		{
			scriptWithMethodToInvoke.Invoke( methodToInvoke,0 );
		}

		if (eventToSend != null)
		{
			eventToSend.Invoke("Send", 0);
		}
	}
}
