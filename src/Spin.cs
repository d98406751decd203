/*
 * Turns the local rotation by rpm full turns per second on each axis, since Rad2Deg times 2π is
 * 360 degrees.
 */
using UnityEngine;

[AddComponentMenu("Common/Spin")]
public class Spin : MonoBehaviour { public Vector3 rpm = new Vector3(0f, 0f, 1f); void Update () { Transform t = transform; Vector3 euler = t.localRotation.eulerAngles; euler += rpm * Mathf.Rad2Deg * Time.deltaTime * Mathf.PI * 2f; t.localRotation = Quaternion.Euler(euler); } }
