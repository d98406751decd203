/*
 * A component holding an inspector-set array of clothing set strings.
 */
using UnityEngine;
using System;

[AddComponentMenu("Scripts/Quest/Random Quest Givers")]
public class RandomQuestGivers : MonoBehaviour
{
    public string[] clothingsSets;
}
