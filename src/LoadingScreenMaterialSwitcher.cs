/*
 * Picks one of three Inspector-assigned materials for this object's MeshRenderer from the current
 * date, using the same month and day ranges as the loading splash.
 */
using System;
using UnityEngine;

public class LoadingScreenMaterialSwitcher : MonoBehaviour
{
    public Material NormalMaterial;
    public Material NovemberMaterial;
    public Material DecemberMaterial;

    private void Awake()
    {
        MeshRenderer meshRenderer = GetComponent<MeshRenderer>();

        // If the renderer or any one of the three materials is missing, the renderer is left
        // unchanged.
        if (meshRenderer == null ||
            DecemberMaterial == null  ||
            NovemberMaterial == null  ||
            NormalMaterial == null)
        {
            return;
        }

        meshRenderer.material = NormalMaterial;

        DateTime current_time = DateTime.Now;

        // December 1–30, January 15–31 and February use NovemberMaterial. December 31 and January
        // 1–14 use DecemberMaterial.
        if (current_time.Month == 12 && current_time.Day <= 30 || current_time.Month == 1 && current_time.Day >= 15 || current_time.Month == 2)
        {
            meshRenderer.material = NovemberMaterial;
        }
        else if (current_time.Month == 12 && current_time.Day == 31 || current_time.Month == 1 && current_time.Day <= 14)
        {
            meshRenderer.material = DecemberMaterial;
        }
        else
        {
            meshRenderer.material = NormalMaterial;
        }
    }
}
