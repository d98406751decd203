using UnityEngine;

/// <summary>
/// Root component of the player character. The same object carries PlayerStats, PlayerClothes,
/// PlayerQuests, ClickToMove, Movement and SetZDepthByHeight; the model below it carries Clothing,
/// CharacterAnimation and the Animation. The object's name is the player's name.
/// </summary>
[AddComponentMenu("Game/Player")]
public class Player : MonoBehaviour
{
	static Player mInstance = null;
	public static Player Instance { get { return mInstance; } }

	void Awake()
	{
		// Only the first player becomes the instance. A later copy removes just this component.
		if (mInstance == null)
		{
			mInstance = this;
		}
		else if (mInstance != this)
		{
			DestroyImmediate(this);
		}
	}

	void OnDestroy()
	{
		if (mInstance == this)
		{
			mInstance = null;
		}
	}
}
