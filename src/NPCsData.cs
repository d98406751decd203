/*
 * Scene-wide singleton that holds NPC spawn points and point-of-interest sets. Awake caches spawn
 * positions, Start warns about points that PathFinding reports as impassable, and the Get methods
 * pick a set or a spawn position at random.
 */
using UnityEngine;
using System.Collections.Generic;

public class NPCsData : MonoBehaviour 
{
	public GameObject npcsRoot;
	
	public GameObject spawnPoints;
	
	public GameObject celebritySpawnPoint;

	/// <summary>
	/// An NPC can pick any one of the sets at random
	/// </summary>
	public GameObject[] pointsOfInterestSets;

	private static NPCsData mInstance = null;


	public GameObject boyfriendPointsOfInterest;


	[HideInInspector]
	public List<Vector3> spawnPointVectors;

	public static NPCsData Instance 
	{
		get { return mInstance; }
	}
	
	private void Awake()
	{
		// The first instance to wake becomes Instance; later ones still run but are never
		// returned. OnDestroy clears Instance only for the instance that holds it.
		if ( mInstance == null )
		{
			mInstance = this;
		}

		spawnPointVectors = new List<Vector3>();
	
		if (spawnPoints != null)
		{
			// Only direct children are read, and their positions are copied once here, so moving
			// them later has no effect.
			foreach (Transform point in spawnPoints.transform)
			{
				spawnPointVectors.Add(point.position);
			}
		}
		else
		{
			Debug.LogWarning ("spawnpoints is null");
		}
	}
	
	void Start()
	{
		foreach (GameObject set in pointsOfInterestSets)
		{
			Transform[] t = set.GetComponentsInChildren<Transform>(false);
			
			foreach ( Transform point in t )
			{
				// The set is skipped by comparing names, so a child that shares its set's name is
				// skipped too.
				if ( point.gameObject.name == set.gameObject.name )
				{
					continue;
				}
				
				if ( point.gameObject.name.Equals("ignore") )
				{
					continue;
				}
				
				PathFinding a = PathFinding.Instance;
				
				if ( a && !a.IsPassable(point.position) )
				{
					Debug.LogWarning("Path Node destination x: " + point.localPosition.x + 
					                 " y: " + point.localPosition.y + " is not valid");
				}				
			}
		}

		if(boyfriendPointsOfInterest != null)
		{
			Transform[] t = boyfriendPointsOfInterest.GetComponentsInChildren<Transform>(false);
			
			foreach ( Transform point in t )
			{
				if ( point.gameObject.name == boyfriendPointsOfInterest.gameObject.name )
				{
					continue;
				}
				
				if ( point.gameObject.name.Equals("ignore") )
				{
					continue;
				}
				
				PathFinding a = PathFinding.Instance;
				
				if ( a && !a.IsPassable(point.position) )
				{
					Debug.LogWarning("Path Node destination x: " + point.localPosition.x + 
					                 " y: " + point.localPosition.y + " is not valid");
				}				
			}
		}
	}
	
	void OnDestroy()
	{
		if ( mInstance == this )
		{
			mInstance = null;
		}
	}
	
	public GameObject GetRandomPOISet(ref int currentPOISet)
	{
		// The int Random.Range excludes the upper bound, so any set can be chosen. The chosen
		// index is written back for the caller to keep.
		currentPOISet = Random.Range(0, pointsOfInterestSets.Length);

		return pointsOfInterestSets[currentPOISet];
	}

	public Vector3 GetRandomSpawnPoint()
	{
		return spawnPointVectors[ Random.Range(0, spawnPointVectors.Count) ];
	}

}
