/*
 * Saves the color of the UIWidget on the same object during Awake so other code can read it later.
 */
using UnityEngine;

public class WidgetPreviousColor : MonoBehaviour
{
    [HideInInspector]
    public Color previousColor;
    private void Awake()
    {
        UIWidget uiWidget = GetComponent<UIWidget>();
        if (uiWidget)
        {
            previousColor = uiWidget.color;
        }
    }
}
