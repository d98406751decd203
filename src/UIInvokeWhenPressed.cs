/*
 * Runs the named method on press-down while enabled; Send on eventToSend fires on both press and
 * release.
 */
using UnityEngine;

public class UIInvokeWhenPressed : MonoBehaviour
{
	public MonoBehaviour scriptWithMethodToInvoke;
	public string methodToInvoke;
	public MonoBehaviour eventToSend;
	
	void OnPress(bool pressed)
	{
		if (pressed)
		{
			if (scriptWithMethodToInvoke != null && enabled)
			{
				scriptWithMethodToInvoke.Invoke( methodToInvoke,0 );
			}
		}
		
		if (eventToSend != null)
		{
			eventToSend.Invoke("Send", 0);
		}

	}
}
