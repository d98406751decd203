/*
 * A component holding text arrays for titles, start and finish text, and blog outcomes for one
 * random quest type.
 */
using UnityEngine;
using System;

[AddComponentMenu("Scripts/Quest/Random Quest Text")]
public class RandomQuestText : MonoBehaviour
{
    public PlayerQuests.RandomQuestType QuestType;
    
    public string[] title;
    public string[] start;
    public string[] finish;
    public string[] blogPositive;
    public string[] blogMedium;
    public string[] blogNegative;    
}
