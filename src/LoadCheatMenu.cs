using UnityEngine;

/// <summary>
/// Has no members; adding it to an object does nothing beyond existing as a component.
/// </summary>
public class LoadCheatMenu : MonoBehaviour
{}
