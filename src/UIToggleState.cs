/*
 * Flips between inactiveState and activeState on click and broadcasts each change as an OnState
 * message, to this object and target, or to this object and every active descendant.
 */
using UnityEngine;

[AddComponentMenu("UI/Toggle State")]
public class UIToggleState : MonoBehaviour
{
	public GameObject target;

	public int inactiveState = 0;
	public int currentState = 0;
	public int activeState = 1;


/// <summary>
/// On-click event handler.
/// </summary>

	void OnClick () { Toggle(); }

	/// <summary>
	/// State change notification sent by the UIToggleState.
	/// </summary>

	void OnState (int state) { currentState = state; }

	void Start ()
	{
		int state = currentState;
		// Resetting to -1 forces SetCurrentState to broadcast the starting state, since it skips
		// values equal to currentState.
		currentState = -1;
		SetCurrentState(state);
	}

	public void Toggle () { if (currentState == (int)inactiveState) SetCurrentState((int)activeState); else SetCurrentState((int)inactiveState); }

	public void SetCurrentState (int state)
	{
		// currentState is not assigned here; it updates only when this object receives its own
		// OnState message back.
		if (currentState != state)
		{
		    if (target != null)
		    {
				SendMessage("OnState", state, SendMessageOptions.DontRequireReceiver);
				target.SendMessage("OnState", state, SendMessageOptions.DontRequireReceiver);
		    }
		    else
		    {
		        Transform[] transforms = GetComponentsInChildren<Transform>();
		        foreach (Transform go in transforms) go.gameObject.SendMessage("OnState", state, SendMessageOptions.DontRequireReceiver);
		    }
		}
	}
}
