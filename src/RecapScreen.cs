/*
 * When the screen starts, it shows the player's name and attaches a button sparkle to the Done
 * button, or to that button's first object that has a BoxCollider. On destroy, the sparkle is
 * removed from that same object.
 */
using UnityEngine;

public class RecapScreen : MonoBehaviour
{
	public SpriteText playerName;

	/// <summary>
	/// Remembers exactly where the sparkle was attached, so OnDestroy removes it from the right
	/// object.
	/// </summary>
	private GameObject mObjectToSparkle = null;

	/*****************************************************************
	 * Start()
	 */
	private void Start ()
	{
		// Set the player's name
		if ( PlayerStats.Instance && playerName != null)
		{
			playerName.Text = PlayerStats.Instance.name;
		}

		if (SparkleManager.Instance)
		{
			Transform doneBtnTransform = Tools.FindChild(transform, "Button - Done", true);
			mObjectToSparkle = (doneBtnTransform != null) ? doneBtnTransform.gameObject : null;
			if (mObjectToSparkle)
			{
				// GetComponentInChildren also searches the button itself, so the target moves only
				// if the collider sits on another object.
				BoxCollider collider = mObjectToSparkle.GetComponentInChildren<BoxCollider>();
				if (collider)
				{
					mObjectToSparkle = collider.gameObject;
				}

				SparkleManager.Instance.CreateSparkleFromScratch(mObjectToSparkle, SparkleManager.SparklePrefab.Button, mObjectToSparkle.transform, new Vector3(0, 0, -5), Quaternion.AngleAxis(180, Vector3.zero), new Vector3(1, 1, 1));
			}
		}
	}

	/*****************************************************************
	 * OnDestroy()
	 */
	private void OnDestroy()
	{
		if (SparkleManager.Instance && mObjectToSparkle)
		{
			SparkleManager.Instance.RemoveSparkleFromObject(mObjectToSparkle);
		}
	}
}
