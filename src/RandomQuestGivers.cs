using UnityEngine;
using System;
using Fashionista.Items;

[AddComponentMenu("Scripts/Quest/Random Quest Givers")]
public class RandomQuestGivers : MonoBehaviour
{
    /// <summary>
    /// Each entry is one set of clothing for random quest givers.
    /// </summary>
    public string[] clothingsSets;
}
