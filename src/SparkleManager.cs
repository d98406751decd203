/*
 * Creates, tracks and animates sparkle effect objects. GetSelectedPrefab either builds a new
 * object for a SparklePrefab kind, usually a Sparkle plus an effect component whose fxPrefab comes
 * from the inspector fields, or clones a prefab. The CreateSparkle methods then name, parent and
 * place the result and register it through AddSparkle. Registered objects are kept in mSparkles,
 * which Update walks each frame to replay idle sprite animations and to switch each effect's emit
 * flag between sparkle and idle periods. The hide, show, move, rotate and scale methods act only
 * on objects in that list.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Sparkle manager.
/// </summary>
public class SparkleManager : MonoBehaviour 
{	
	static SparkleManager mInstance = null;
	public static SparkleManager Instance { get { return mInstance; } }
	
    public GameObject sparkleClothingRackPrefab = null;
    public GameObject sparkleButtonPrefab = null;
    public GameObject sparkleButtonFXPrefab = null;
    public GameObject sparkleButtonExplosionPrefab = null;
    public GameObject sparkleButtonParticlePrefab = null;
    /// <summary>
    /// Shared by every RibbonFX sparkle. The first RibbonFX request instantiates it and later
    /// requests reuse it as their fxPrefab.
    /// </summary>
    GameObject m_SparkleButton = null;
	
	/// <summary>
	/// None falls through to the final branch of GetSelectedPrefab, which clones the clothing rack
	/// prefab.
	/// </summary>
	public enum SparklePrefab
	{
		ClothingRack,
		Button,
		ButtonFX,
		ButtonExplosion,
		ButtonParticles,
        RibbonFX,
		None
	}
	
	/// <summary>
	/// Created in Start, so sparkles can only be added once this component has started. AddSparkle
	/// and Update use the list without a null check.
	/// </summary>
	List<GameObject> mSparkles = null;
	
	// ===========================================================
	
	void Start()
	{
		if( mInstance == null )
		{
			mInstance = this;
		}
		mSparkles = new List<GameObject>();
	}

	void OnDestroy()
	{
		if( mInstance == this )
		{
			mInstance = null;
		}
	}
	
	// ===========================================================
	
	public GameObject GetSelectedPrefab(SparklePrefab sPrefab)
	{
		// Stays null when the needed prefab is unassigned in the ButtonParticles and fallback
		// branches, so callers can receive null.
		GameObject sparklePrefab = null;
		
		if(sPrefab == SparklePrefab.ClothingRack)
		{
			// Each built object is a fresh scene GameObject, not an asset. The overloads that take
			// a SparklePrefab use it directly rather than instantiating it again.
			sparklePrefab = new GameObject();
			sparklePrefab.AddComponent<Sparkle>();
			ClothingRackFX fx = sparklePrefab.AddComponent<ClothingRackFX>();
			if(sparkleButtonPrefab)
			{
				fx.fxPrefab = sparkleClothingRackPrefab;
			}
		}
		else if (sPrefab == SparklePrefab.Button)
		{
			sparklePrefab = new GameObject();
			sparklePrefab.AddComponent<Sparkle>();
			ButtonFX fx = sparklePrefab.AddComponent<ButtonFX>();
			if(sparkleButtonPrefab)
			{
				fx.fxPrefab = sparkleButtonPrefab;
			}
		}
		else if (sPrefab == SparklePrefab.ButtonFX)
		{
			sparklePrefab = new GameObject();
			sparklePrefab.AddComponent<Sparkle>();
			ButtonFX fx = sparklePrefab.AddComponent<ButtonFX>();
			if(sparkleButtonPrefab)
			{
				fx.fxPrefab = sparkleButtonFXPrefab;
			}
		}
		else if (sPrefab == SparklePrefab.ButtonExplosion)
		{
			sparklePrefab = new GameObject();
			// This kind gets no Sparkle component, so AddSparkle and the sprite timer in Update
			// find none on the object itself.
			ButtonExplosionFX fx = sparklePrefab.AddComponent<ButtonExplosionFX>();
			if(sparkleButtonPrefab)
			{
				fx.fxPrefab = sparkleButtonExplosionPrefab;
			}
		}
		else if (sPrefab == SparklePrefab.ButtonParticles)
		{
			if(sparkleButtonParticlePrefab)
			{
				sparklePrefab = Instantiate(sparkleButtonParticlePrefab) as GameObject;
			}
		}
		else if(sPrefab == SparklePrefab.RibbonFX)
		{
			sparklePrefab = new GameObject();
			sparklePrefab.AddComponent<Sparkle>();
			RibbonFX fx = sparklePrefab.AddComponent<RibbonFX>();
			if(sparkleButtonPrefab)
			{
                // Instantiated once and cached, so every later RibbonFX request points at the same
                // instance.
                if(m_SparkleButton == null)
				    m_SparkleButton = Instantiate(sparkleButtonPrefab) as GameObject;
                if(m_SparkleButton)
                {
                    // Puts the clone's first child on the GUI Scroll View layer. The prefab must
                    // therefore have at least one child, or GetChild throws.
                    m_SparkleButton.transform.GetChild(0).gameObject.layer = LayerMask.NameToLayer("GUI Scroll View");
				    fx.fxPrefab = m_SparkleButton;
                }
			}
		}
		else
		{
			if(sparkleClothingRackPrefab)
			{
				sparklePrefab = Instantiate(sparkleClothingRackPrefab) as GameObject;
			}
		}
		return sparklePrefab;
	}
	
	public GameObject CreateSparkleFromScratch(GameObject objectToSparkle, GameObject sPrefab, 
												Transform parent, Vector3 pos, Quaternion rot, Vector3 scale)
	{
		// The GameObject overloads clone the prefab they are given, while the SparklePrefab
		// overloads use the object GetSelectedPrefab built.
		GameObject newSparkle = Instantiate(sPrefab) as GameObject;
		newSparkle.name = "Sparkle - " + objectToSparkle.ToString();
		newSparkle.transform.parent = parent;
		// Rotation is set in world space, while scale and position are local to the parent
		// assigned just before.
		newSparkle.transform.rotation = rot;
		newSparkle.transform.localScale = scale;
		newSparkle.transform.localPosition = pos;
		AddSparkle(newSparkle);
		return newSparkle;
	}
	
	public GameObject CreateSparkleFromScratch(GameObject objectToSparkle, SparklePrefab sPrefab, 
												Transform parent, Vector3 pos, Quaternion rot, Vector3 scale)
	{
		GameObject newSparkle = GetSelectedPrefab(sPrefab);
		newSparkle.name = "Sparkle - " + objectToSparkle.ToString();
		newSparkle.transform.parent = parent;
		newSparkle.transform.rotation = rot;
		newSparkle.transform.localScale = scale;
		newSparkle.transform.localPosition = pos;
		AddSparkle(newSparkle);
		return newSparkle;
	}
	
	public GameObject CreateSparkleFromObject(GameObject objectToSparkle, GameObject sPrefab, Vector3 scale)
	{
		GameObject newSparkle = Instantiate(sPrefab) as GameObject;
		newSparkle.name = "Sparkle - " + objectToSparkle.ToString();
		newSparkle.transform.parent = objectToSparkle.transform;
		// Turns the sparkle 180 degrees about the world up axis and centres it on the target
		// object.
		newSparkle.transform.rotation = Quaternion.AngleAxis(180, new Vector3(0, 1, 0));
		newSparkle.transform.localScale = scale;
		newSparkle.transform.localPosition = Vector3.zero;
		AddSparkle(newSparkle);
		return newSparkle;
	}
	
	public GameObject CreateSparkleFromObject(GameObject objectToSparkle, SparklePrefab sPrefab, Vector3 scale)
	{
		GameObject newSparkle = GetSelectedPrefab(sPrefab);
		newSparkle.name = "Sparkle - " + objectToSparkle.ToString();
		newSparkle.transform.parent = objectToSparkle.transform;
		newSparkle.transform.rotation = Quaternion.AngleAxis(180, new Vector3(0, 1, 0));
		newSparkle.transform.localScale = scale;
		newSparkle.transform.localPosition = Vector3.zero;
		AddSparkle(newSparkle);
		return newSparkle;
	}
	
	public GameObject CreateSparkleFromObject(GameObject objectToSparkle, SparklePrefab sPrefab)
	{
		GameObject newSparkle = GetSelectedPrefab(sPrefab);
		newSparkle.name = "Sparkle - " + objectToSparkle.ToString();
		newSparkle.transform.parent = objectToSparkle.transform;
		newSparkle.transform.localPosition = Vector3.zero;
		// This overload copies the target's own local scale and leaves the rotation as built.
		newSparkle.transform.localScale = objectToSparkle.transform.localScale;
		AddSparkle(newSparkle);
		return newSparkle;
	}
	
	public void AddSparkle(GameObject sparkleObject)
	{
		if(sparkleObject)
		{
			mSparkles.Add(sparkleObject);
			
			Sparkle sparkle = sparkleObject.GetComponent<Sparkle>();
			if(sparkle)
			{
				// A zero timer makes Update play the sprite on the first frame it finds the sprite
				// idle.
				sparkle.timeUntilNextSparkle = 0.0f;
			}
			
			// Random.Range with int arguments excludes the upper bound, so the rate is a whole
			// number from 24 to 31.
			SetSparkleRate(sparkleObject, Random.Range(24, 32));
		}
	}
	
	public void RemoveSparkle(GameObject sparkleToRemove)
	{
		if(sparkleToRemove)
		{
			if(mSparkles != null)
			{
				mSparkles.Remove(sparkleToRemove);
				// The object is destroyed at once even if it was never listed. Both the removal
				// and the destroy are skipped while mSparkles is null, that is, before Start.
				DestroyImmediate(sparkleToRemove.gameObject);
				sparkleToRemove = null;
			}
		}
	}
	
	public void RemoveSparkleFromObject(GameObject objectWithSparkleToRemove)
	{
		Sparkle[] children;
		
		if(objectWithSparkleToRemove)
		{
			// The true flag includes inactive objects, and the search covers the object itself, so
			// hidden sparkles and a Sparkle on the root are removed too.
			children = objectWithSparkleToRemove.transform.GetComponentsInChildren<Sparkle>(true);
		}
		else
		{
			children = null;
		}
		
		if(children != null)
		{
			foreach(Sparkle sparkle in children)
			{
				// A Sparkle nested under another may already be destroyed along with its parent.
				// The truthiness check in RemoveSparkle then skips it.
				RemoveSparkle(sparkle.gameObject);
			}
		}
	}
	
	public GameObject FindSparkleInObject(GameObject objectWithSparkleToFind)
	{
		Transform child;
		Sparkle[] children;
		
		if(objectWithSparkleToFind)
		{
			children = objectWithSparkleToFind.transform.GetComponentsInChildren<Sparkle>(true);
		}
		else
		{
			children = null;
		}
		
		if(children != null && children.Length > 0)
		{
			// The first match is taken; it is the object itself when that object carries a
			// Sparkle.
			child = children[0].transform;
		}
		else
		{
			child = null;
		}
		
		GameObject foundSparkle;
		if(child)
		{
			foundSparkle = child.gameObject;
		}
		else
		{
			foundSparkle = null;
		}
		return foundSparkle;
	}
	
	// ===========================================================
	public void HideSparkle(GameObject sparkleToHide)
	{
		if(sparkleToHide)
		{
			// Only sparkles registered through AddSparkle are affected; any other object is
			// ignored. The same lookup is used by ShowSparkle, MoveSparkle, RotateSparkle and
			// ScaleSparkle.
			foreach(GameObject sparkleObject in mSparkles)
			{
				if(sparkleObject == sparkleToHide)
				{
					sparkleObject.gameObject.SetActiveRecursively(false);
				}
			}
		}
	}
	
	public void ShowSparkle(GameObject sparkleToShow)
	{
		if(sparkleToShow)
		{
			foreach(GameObject sparkleObject in mSparkles)
			{
				if(sparkleObject == sparkleToShow)
				{
					sparkleObject.gameObject.SetActiveRecursively(true);
				}
			}
		}
	}
	
	public void MoveSparkle(GameObject sparkleToMove, Vector3 position)
	{
		if(sparkleToMove)
		{
			foreach(GameObject sparkleObject in mSparkles)
			{
				if(sparkleObject == sparkleToMove)
				{
					// Position, rotation and scale in these methods are local to the sparkle's
					// parent.
					sparkleObject.transform.localPosition = position;
				}
			}
		}
	}
	
	public void RotateSparkle(GameObject sparkleToRotate, Quaternion rotation)
	{
		if(sparkleToRotate)
		{
			foreach(GameObject sparkleObject in mSparkles)
			{
				if(sparkleObject == sparkleToRotate)
				{
					sparkleObject.transform.localRotation = rotation;
				}
			}
		}
	}
	
	public void ScaleSparkle(GameObject sparkleToScale, Vector3 scale)
	{
		if(sparkleToScale)
		{
			foreach(GameObject sparkleObject in mSparkles)
			{
				if(sparkleObject == sparkleToScale)
				{
					sparkleObject.transform.localScale = scale;
				}
			}
		}
	}
	
	public void SetSparkleRate(GameObject sparkle, float framerate)
	{
		if(sparkle)
		{
			// Only a PackedSprite on the object itself is affected; children are not searched.
			PackedSprite sparklePS = sparkle.transform.GetComponent<PackedSprite>();
			if(sparklePS)
			{
				sparklePS.SetFramerate(framerate);
			}
		}
	}
	
	public void ResetSparkleTimer(GameObject sparkle)
	{
		if(sparkle)
		{
			Sparkle sparkleComp = sparkle.GetComponent<Sparkle>();
			if(sparkleComp)
			{
				// Zeroing both timers makes the next frame start a sprite play, once the sprite is
				// idle, and end the idle phase immediately.
				sparkleComp.timeUntilNextSparkle = 0.0f;
				sparkleComp.idleDuration = 0.0f;
			}
		}
	}
	
	public void SetInitialSparkleTimer(GameObject sparkle, float time)
	{
		if(sparkle)
		{
			Sparkle sparkleComp = sparkle.GetComponent<Sparkle>();
			if(sparkleComp)
			{
				// Sets both the delay before the first sprite play and the first idle period.
				// After that first idle ends, Update fixes idleDuration at 4 seconds.
				sparkleComp.timeUntilNextSparkle = time;
				sparkleComp.idleDuration = time;
			}
		}
	}
	
	// ===========================================================
	
    // Update is called once per frame
    void Update () 
	{
		// The sprite timer counts down only while the object's PackedSprite is not animating. On
		// reaching 0 it plays animation 0 at a new random rate and waits 2 seconds. Example: a
		// timer at 0.01 with a 0.02 s frame drops to -0.01, plays, and resets to 2.
		foreach(GameObject sparkleObject in mSparkles)
		{
			// Destroyed entries stay in the list but fail this check and are skipped.
			if(sparkleObject)
			{
				PackedSprite sparklePS = sparkleObject.transform.GetComponent<PackedSprite>();
				if(sparklePS && sparklePS.IsAnimating() == false)
				{
					Sparkle sparkle = sparkleObject.GetComponent<Sparkle>();
					if(sparkle)
					{
						sparkle.timeUntilNextSparkle -= Time.deltaTime;
						if(sparkle.timeUntilNextSparkle <= 0.0f)
						{
							sparklePS.PlayAnim(0);
							SetSparkleRate(sparkleObject, Random.Range(24, 32));
							sparkle.timeUntilNextSparkle = 2.0f;
						}
					}
				}
				
				ButtonFX buttonFX = sparkleObject.GetComponent<ButtonFX>();
				ClothingRackFX rackFX = sparkleObject.GetComponent<ClothingRackFX>();
				RibbonFX ribbonFX = sparkleObject.GetComponent<RibbonFX>();
				
				// The emit phases read the first Sparkle on the object or its children, which is
				// the object's own when it has one.
				Sparkle sparkleChild = sparkleObject.GetComponentInChildren<Sparkle>();
				if(sparkleChild)
				{
					if(sparkleChild.shouldSparkle)
					{
						sparkleChild.sparkleTimer += Time.deltaTime;
						// Sparkle and idle phases alternate on one sparkleTimer: emitting lasts
						// sparkleDuration, idling lasts idleDuration. Example: after
						// SetInitialSparkleTimer(1) the object idles 1 s, emits for
						// sparkleDuration, then idles 4 s each time.
						if(sparkleChild.sparkleTimer > sparkleChild.sparkleDuration)
						{
							sparkleChild.sparkleTimer = 0.0f;
							sparkleChild.shouldSparkle = false;
						}
					}
					else if(sparkleChild.shouldSparkle == false)
					{
						sparkleChild.sparkleTimer += Time.deltaTime;
						if(sparkleChild.sparkleTimer > sparkleChild.idleDuration)
						{
							sparkleChild.sparkleTimer = 0.0f;
							sparkleChild.idleDuration = 4.0f;
							sparkleChild.shouldSparkle = true;
						}
					}
					// Each effect component present mirrors the current phase. Objects without any
					// Sparkle keep whatever emit value they had.
					if(buttonFX)
					{
						buttonFX.emit = sparkleChild.shouldSparkle;
					}
					if(rackFX)
					{
						rackFX.emit = sparkleChild.shouldSparkle;
					}
                    if(ribbonFX){
                        ribbonFX.emit = sparkleChild.shouldSparkle;
                    }
				}
			}
		}
    }
	
	// Sets the layer of the object and all of its descendants.
	// Returns false without changing anything if head is true
	// and the object has no children, otherwise returns true.
	public bool SetLayerRecursively (GameObject sparkle, bool head, string layerName) {
	    
		int childCount = sparkle.transform.childCount;
		
		if (head && childCount == 0) {
			return false;
		}
		
		sparkle.layer = LayerMask.NameToLayer(layerName);
	    
		// Recursive calls pass head as false, so childless descendants still get the layer.
		foreach (Transform child in sparkle.transform) 
			SetLayerRecursively(child.gameObject, false, layerName);
	    
		return true;
	}

}
