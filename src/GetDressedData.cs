/*
 * Component that holds one social event reference, null until it is assigned elsewhere.
 */
using UnityEngine;

public class GetDressedData : MonoBehaviour
{
	public EventsManager.SocialEvent currentEvent = null;
}
