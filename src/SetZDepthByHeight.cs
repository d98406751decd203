/*
 * Keeps an object's z at minus five times its y, rewriting it only when y changes; for example, a
 * y of 2 gives a z of -10.
 */
using UnityEngine;

[AddComponentMenu("Game/Set Z By Height")]
public class SetZDepthByHeight : MonoBehaviour
{
	private float m_oldY;

	void Awake ()
	{
		Vector3 pos = gameObject.transform.position;
		pos.z = -pos.y * 5;
		gameObject.transform.position = pos;
		m_oldY = pos.y;
	}

	void LateUpdate()
	{
		Vector3 pos = gameObject.transform.position;
		if(pos.y != m_oldY)
		{
			pos.z = -pos.y * 5;
			gameObject.transform.position = pos;
			m_oldY = pos.y;
		}
	}
}
