using UnityEngine;

/// <summary>
/// Tiny script that sends the specified message to the specified game object on click, along with a state value.
/// </summary>

[AddComponentMenu("UI/Send State")]
public class UISendState : MonoBehaviour
{
    public string target;		// Target object by name
    public string methodName;	// Function name to send
    public int state = 0;		// State value to send
    public bool notifyChildren;	// Whether to notify all children of the change

    void OnClick ()
    {
        if (string.IsNullOrEmpty(methodName)) return;

        // An empty name means this object; a name that isn't found sends nothing.
        GameObject go = string.IsNullOrEmpty(target) ? gameObject : GameObject.Find(target);
        if (go == null) return;

        if (!notifyChildren)
        {
            // Every receiver gets the same state value; objects without the method are skipped.
            go.SendMessage(methodName, state, SendMessageOptions.DontRequireReceiver);
        }
        else
        {
            // The list includes go itself, so the root is messaged as well.
            Transform[] list = go.GetComponentsInChildren<Transform>();

            for (int i = 0; i < list.Length; ++i)
                list[i].gameObject.SendMessage(methodName, state, SendMessageOptions.DontRequireReceiver);
        }
    }
}
