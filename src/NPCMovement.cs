/*
 * Walks an NPC between points of interest defined by the child transforms of a scene object, using
 * a Movement component, and plays a random animation on each arrival. Start reads the points and
 * sets speed and gender. Update picks a random point once the wait after the last arrival has
 * passed. Movement reports back through OnFinishedMoving. A static table shared by all NPCs
 * reserves points so that two ordinary NPCs never head for the same one. Pause and Idle hold the
 * NPC until Continue is called or the idle timer runs out.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("Scripts/NPC/NPC Movement")]
public class NPCMovement : MonoBehaviour
{
	public enum Gender
	{
		Female,
		Male
	}

	[System.Serializable]
	public class PointOfInterest
	{
		public GameObject objectReference;
		public Transform destination;
		public float delay;
		public string[] animations;
	}
	
	public GameObject pointsOfInterest;
	
	public Gender gender = Gender.Male;

	/// <summary>
	/// Reservation flags shared by every NPC. A point's slot is the sum of the child counts of the
	/// sets before this NPC's set, plus the point's index within its own set. Each NPC's Start
	/// clears the whole table.
	/// </summary>
	public static bool[] POITaken = new bool[20];

	public const float MALE_WALKING_SPEED = 0.8f;
	
	public const float FEMALE_WALKING_SPEED = 0.7f;

	private List<PointOfInterest> mPoints = new List<PointOfInterest>();

	private int currentPOIIndex;

	/// <summary>
	/// Slot in POITaken this NPC holds; it is released when the NPC claims another point.
	/// </summary>
	private int currentPOIFullListIndex;
	
	/// <summary>
	/// Index into NPCsData.pointsOfInterestSets, used here only to offset this NPC's points within
	/// POITaken.
	/// </summary>
	public int currentPOISet;

	private PointOfInterest mCurrent = null;

	private Movement mMovement = null;
	
	private Animation mAnim;
	
	private CharacterAnimation mCharacterAnim;

	private float mContinueAt = 0.0f;

	private bool mActive = false;

	private bool mPause = false;

	private bool mIsBoyfriend = false;

	private bool mIdle = false;

	private float mIdleTime = 0.0f;

	private void Start()
	{
		mMovement = GetComponentInChildren<Movement>();
		
		mAnim = GetComponentInChildren<Animation>();
		
		mCharacterAnim = GetComponentInChildren<CharacterAnimation>();
		
		if ( mMovement == null )
		{
			mMovement = gameObject.AddComponent<Movement>();
		}

		switch ( gender )
		{
			case Gender.Female:
			{
				if ( mMovement )
				{
					mMovement.movementSpeed = FEMALE_WALKING_SPEED;
					mMovement.gender = gender;
				}
				if ( mCharacterAnim )
				{
					mCharacterAnim.gender = gender;
				}
				break;
			}
			
			case Gender.Male:
			{
				if ( mMovement )
				{
					mMovement.movementSpeed = MALE_WALKING_SPEED;
					mMovement.gender = gender;
				}
				if ( mCharacterAnim )
				{
					mCharacterAnim.gender = gender;
				}
				break;
			}
		}

		if ( pointsOfInterest != null )
		{
			Transform[] t = pointsOfInterest.GetComponentsInChildren<Transform>(false);
			
			char[] seperators = { ',' };
			
			// Populate the list
			foreach ( Transform point in t )
			{
				// Ignore set-level transform
				if ( point == pointsOfInterest.transform )
				{
					continue;
				}

				if ( point.name.Equals("ignore") )
				{
					continue;
				}
				
				// A point's name encodes its behaviour: the first comma-separated token is the
				// wait in seconds and the rest are animation names. For example, "3, Wave, Sit"
				// gives delay 3 and animations Wave and Sit. A non-numeric first token leaves
				// delay at 0.
				string[] split = point.name.Split(seperators, System.StringSplitOptions.RemoveEmptyEntries);

				PointOfInterest poi = new PointOfInterest();

				poi.animations = new string[split.Length-1];
				poi.objectReference = point.gameObject;
				poi.destination = point;
				poi.delay = 0.0f;

				float.TryParse(split[0], out poi.delay);
				
				for ( int i = 0; i < (split.Length-1); ++i )
				{
					poi.animations[i] = split[i+1].Trim();
				}
				
				mPoints.Add(poi);
			}
		}
		else
		{
			Debug.LogWarning(name + " has no points of interest set");
			
			DestroyImmediate(this);
		}

		for(int i = 0; i < POITaken.Length; ++i)
			POITaken[i] = false;

		// The boyfriend's points are kept out of POITaken, so he neither reserves points nor waits
		// for them.
		if( NPCsData.Instance && NPCsData.Instance.boyfriendPointsOfInterest == pointsOfInterest )
			mIsBoyfriend = true;

		//Tutorial: for now, we don't want him to move until the message is gone
		if (TutorialManager.Instance != null)
		{
			if (TutorialManager.Instance.ActiveTutorial == TutorialManager.FeatureTutorialType.SocialNPC)
			{
				// During the social NPC tutorial a follower NPC starts paused and stays that way
				// until Continue is called.
				NPCClick npcClick = gameObject.GetComponentInChildren<NPCClick> ();
				if(npcClick != null && npcClick.npcType == NPCClick.NPCType.Follower)
					Pause ();
			}
		}
	}
	
	void OnFinishedMoving( bool reachedDestination )
	{
		// On arrival the NPC takes on the destination's rotation and scale.
		gameObject.transform.localRotation = mCurrent.destination.localRotation;
		gameObject.transform.localScale = mCurrent.destination.localScale;
		mActive = false;

		// Wait until continue to do anymore stuff
		if ( mPoints.Count > 0 && mCurrent.animations.Length > 0 )
    	{
        	// The int overload of Random.Range excludes the upper bound, so every animation can be
        	// picked. Names of one character or fewer are not played, but the wait below still
        	// applies.
        	int index = Random.Range(0, mCurrent.animations.Length);
			
			if ( mAnim != null &&
			    !string.IsNullOrEmpty(mCurrent.animations[index]) && 
			    mCurrent.animations[index].Length > 1 )
			{
				CharacterAnimation c = GetComponentInChildren<CharacterAnimation>();
				
				if ( c )
				{
					c.Play(mCurrent.animations[index]);

					c.SortClothingProperly ();
				}
			}
			
			mContinueAt = Time.time + mCurrent.delay;
		}
	}
	
	// Can be while paused
	void Update()
	{
		if ( mIdleTime > 0.0f )
		{
			mIdleTime -= Time.deltaTime;
			
			if ( mIdleTime < 0.0f )
			{
				ResetIdle();
			}
		}
		
		if ( !mIdle && !mPause && !mActive && 
			mPoints.Count > 0 && mContinueAt < Time.time )
		{
			// Rounding Random.value times Count-1 gives the first and last points half the chance
			// of the others. With 4 points, 0 covers values below 1/6, while 1 covers 1/6 to 1/2.
			int ind = Mathf.RoundToInt( Random.value * (mPoints.Count - 1) );

            int pn = 0;
            NPCsData npcs = NPCsData.Instance;
            if (npcs) {
                for (int i = 0; i < currentPOISet; i++) {
                    pn += npcs.pointsOfInterestSets[i].transform.childCount;
                }
            }

            // Example: earlier sets with 6 and 5 children give pn 11, so point 3 uses slot 14.
            // Returning here simply retries on the next frame.
            int temp = pn + ind;
            if (temp >= POITaken.Length) {
                Debug.LogError("Full-List POI Index is Out of Range. If you have over 20 points of interest in your scene, consider increasing the length of POITaken[]");
                return;
            }

			if (!mIsBoyfriend)
			{
				// If another NPC holds that slot, this frame is skipped and a new point is rolled
				// next frame. The NPC's own current point counts as free.
				if (currentPOIIndex != ind && POITaken [temp] == true)
					return;

                POITaken[currentPOIFullListIndex] = false;
                POITaken[temp] = true;
				currentPOIIndex = ind;
				currentPOIFullListIndex = temp;
			}

			PointOfInterest poi = mPoints[ind];
			
			// Picking the point it already stands on restarts the wait instead of moving.
			if ( poi == mCurrent )
			{
				mContinueAt = Time.time + mCurrent.delay;
				
				return;
			}

			mCurrent = poi;
			
			mMovement.MoveTo(mCurrent.destination.position, OnFinishedMoving);

			mActive = true;
		}
	}
	
	public void Pause()
	{
		mPause = true;
		
		mMovement.StopMovement();
		
		CharacterAnimation c = GetComponentInChildren<CharacterAnimation>();

		if ( c != null )
		{
			c.Play(CharacterAnimation.Common.Idle);
		}
	}
	
	public void Continue()
	{
		ResetIdle();
		
		mPause = false;
	}

	/// <summary>
	/// With zero or fewer seconds the countdown in Update never runs, so the NPC stays idle until
	/// Continue.
	/// </summary>
	public void Idle( float seconds )
	{
		mIdleTime = seconds;
		mIdle = true;
		
		if ( mMovement )
		{
			mMovement.StopMovement();
		}

		CharacterAnimation c = GetComponentInChildren<CharacterAnimation>();

		if(c != null)
		{
			c.Play(CharacterAnimation.Common.Idle);
		}
	}

	private void ResetIdle()
	{
		mIdle = false;
		mIdleTime = 0.0f;
	}
}
