using UnityEngine;

/// <summary>
/// Marks the scroll slider that sits in an EZ GUI scroll list. The game only finds it to hide it,
/// since its lists are paged through their footers instead.
/// </summary>
public class UIEZSlider : MonoBehaviour
{
}
