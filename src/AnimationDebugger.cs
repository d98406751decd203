/*
 * Only declares an inspector debug target, cached animation references and two scroll positions;
 * the class shows no code reading them.
 */
using UnityEngine;

[AddComponentMenu("Scripts/Animation/AnimationDebugger")]
public class AnimationDebugger : MonoBehaviour
{
	#region Member Variables

	public GameObject debugGameObject;

	CharacterAnimation mCharacterAnimation;
	Animation mAnimation;
	GameObject mCurrentDebugGameObject;
	Vector2 mScrollView1 = Vector2.zero;
	Vector2 mScrollView2 = Vector2.zero;
	#endregion
}
