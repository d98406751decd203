/*
 * A MonoBehaviour holding a serialized list of Quest definitions.
 */
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("Scripts/Quest/Collection")]
public class QuestCollection : MonoBehaviour
{
    public List<Quest> quests = new List<Quest>();
}
