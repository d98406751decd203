/*
 * Gives descendant widgets, inactive ones included, that use the chosen material a group number
 * unique to this component, counting up from 1000 per instance in Awake order.
 */
using UnityEngine;

[AddComponentMenu("UI/UIUniqueWidgetGroup")]
public class UIUniqueWidgetGroup : MonoBehaviour {
    public Material material;

    private int mGroup = 0;

    private static int sNextGroup = 1000;

    public void Awake()
    {
        mGroup = sNextGroup++;
        UIWidget[] widgets = gameObject.GetComponentsInChildren<UIWidget>(true);
        foreach (UIWidget w in widgets)
        {
            if (w.material == material)
            {
                w.group = mGroup;
            }
        }
    }
}
