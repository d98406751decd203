using UnityEngine;

/// <summary>
/// Tiny script that sends the specified message to the specified game object on click.
/// </summary>

[AddComponentMenu("UI/Send Message")]
public class UISendMessage : MonoBehaviour
{
    /// <summary>
    /// Explicit object; when unset, the lookup below runs on every click.
    /// </summary>
    public GameObject targetGO;	// Target object to send the message to
    public string target;		// Target object by name
    public string methodName;	// Function name to send
    public bool notifyChildren;	// Whether to notify all children of the change

    void OnClick ()
    {
        if (string.IsNullOrEmpty(methodName)) return;

        GameObject go = targetGO;
        // An assigned targetGO wins; otherwise an empty name means this object, and a name that
        // isn't found means nothing is sent.
        if (go == null) go = string.IsNullOrEmpty(target) ? gameObject : GameObject.Find(target);
        if (go == null) return;

        if (!notifyChildren)
        {
            // DontRequireReceiver: objects without the method are skipped silently.
            go.SendMessage(methodName, SendMessageOptions.DontRequireReceiver);
        }
        else
        {
            // The list includes go itself, so the root is messaged too.
            Transform[] list = go.GetComponentsInChildren<Transform>();

            for (int i = 0; i < list.Length; ++i) 
                list[i].gameObject.SendMessage(methodName, SendMessageOptions.DontRequireReceiver);
        }
    }
}
