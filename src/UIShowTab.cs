using UnityEngine;

/// <summary>
/// Allows specificying the currently active tab.
/// </summary>

[AddComponentMenu("UI/Show Tab")]
public class UIShowTab : MonoBehaviour
{
    public UISlidingTab.Tab tabID = UISlidingTab.Tab.None;

    /// <summary>
    /// Sets the shared static; every UISlidingTab whose id matches slides in.
    /// </summary>
    void OnClick () { UISlidingTab.activeTab = tabID; }
}
