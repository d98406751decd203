/*
 * Inspector-held array of wheel definitions, created with three slots.
 */
using UnityEngine;

public class CasinoWheelDefinitions : MonoBehaviour
{
	public Casino.Wheel[] wheels = new Casino.Wheel[3];
}
