using UnityEngine;

/// <summary>
/// Tiny script that sends the specified message to the specified game object on click.
/// </summary>

[AddComponentMenu("UI/Set State")]
public class UISetState : MonoBehaviour
{
	public GameObject target;
	public int state;
	public bool notifyChildren;

	void OnClick ()
	{
		if (this.enabled)
		{
			// A null target falls back to this object; the message name is always OnState.
			GameObject go = target != null ? target : this.gameObject;
			
			if (!notifyChildren)
			{
				go.SendMessage("OnState", state, SendMessageOptions.DontRequireReceiver);
			}
			else
			{
				// The list includes go itself, so the root also gets OnState.
				Transform[] transforms = go.GetComponentsInChildren<Transform>();
			
				foreach (Transform t in transforms)
				{
					t.gameObject.SendMessage("OnState", state, SendMessageOptions.DontRequireReceiver);
				}
			}
		}
	}
}
