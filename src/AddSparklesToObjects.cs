/*
 * Attaches a clothing-rack sparkle to each listed object when play starts, and removes those
 * sparkles before a level load.
 */
using UnityEngine;

public class AddSparklesToObjects : MonoBehaviour 
{
	public GameObject[] objectsToSparkle;
	public GameObject sparklePrefab;
	public float scale;
	bool mRateChanged = false;
	
	void Start()
	{
		foreach(GameObject gO in objectsToSparkle)
		{
			if(SparkleManager.Instance)
			{
				GameObject sparkleGo = SparkleManager.Instance.CreateSparkleFromObject(gO, SparkleManager.SparklePrefab.ClothingRack);
				// Random.Range with ints excludes the upper bound, so each starting delay is 1 to
				// 4.
				SparkleManager.Instance.SetInitialSparkleTimer(sparkleGo, Random.Range(1, 5));
			}
		}
	}
	
	void OnAboutToLoadLevel()
	{
		foreach(GameObject gO in objectsToSparkle)
		{
			if(SparkleManager.Instance && gO)
			{
				SparkleManager.Instance.RemoveSparkleFromObject(gO);
			}
		}
		
		// Destroying the whole GameObject here stops it from carrying stale sparkle references
		// into the next level.
		DestroyImmediate(gameObject);
	}
	
	void LateUpdate()
	{
		if(mRateChanged == false)
		{
			foreach(GameObject gO in objectsToSparkle)
			{
				if(SparkleManager.Instance && gO)
				{
				}
			}
			
			mRateChanged = true;
		}
	}
	
}
