/*
 * Moves a character into a GUI presentation and puts it back in the world afterwards. Awake
 * records the world position, scale, rotation and layer. SendToGUI moves the object and its
 * children to the "GUI" layer, stops movement and input components, disables the first BoxCollider
 * found under it and copies a target transform's position, scale and rotation. OnDestroy undoes
 * these steps from the recorded values, so removing this component is what returns the character.
 * Update can run SendToGUI after a short frame delay.
 */
using UnityEngine;

[AddComponentMenu("Scripts/UI/Character To GUI")]
public class CharacterToGUI : MonoBehaviour
{
	public Vector3 worldPosition;
	public Vector3 worldScale;
	public Quaternion worldRotation;
	public int worldLayer;
	
	private bool mPanCamWasDisabled;
	private Transform mTransform;
	/// <summary>
	/// -1 means no call is pending. SendToGUI(t, true) sets it to 2 and Update counts it down, so
	/// the real call happens on the second Update after the request.
	/// </summary>
	private int mSendToGUIDelay = -1;

	void Awake()
	{
		// This runs once, before any SendToGUI, so it records the character's world state that
		// OnDestroy restores.
		Transform transform = gameObject.transform;
		
		worldPosition = transform.position;
		worldScale = transform.localScale;
		worldLayer = gameObject.layer;
		worldRotation = transform.rotation;
	}
	
	void OnDestroy()
	{
		Transform transform = gameObject.transform;
		
		transform.position   = worldPosition;
		transform.localScale = worldScale;
		transform.rotation   = worldRotation;
		
		SetLayerRecursively(gameObject, worldLayer);
		
		SetZDepthByHeight setZDepthByHeightScript = gameObject.GetComponent<SetZDepthByHeight>();
		if(setZDepthByHeightScript)
		{
			setZDepthByHeightScript.enabled = true;	
		}

		ClickToMove clickToMove = (ClickToMove)gameObject.GetComponent(typeof(ClickToMove));
		// ClickToMove is only changed when PlayerStats exists. During the Battle tutorial stage it
		// stays disabled even after leaving the GUI.
		if (PlayerStats.Instance)
		{
			if (PlayerStats.Instance.tutorialStage != PlayerStats.TutorialStage.Battle)
			{
				if(clickToMove)
				{
					clickToMove.enabled = true;
				}	
			}
			else
			{
				if (clickToMove)
				{
					clickToMove.enabled = false;
				}
			}
		}

	 	NPCMovement npcScript = (NPCMovement)gameObject.GetComponent(typeof(NPCMovement));
		if (npcScript != null)
			npcScript.Continue();
		
		BoxCollider boxCollider = (BoxCollider)gameObject.GetComponentInChildren(typeof(BoxCollider));
		if (boxCollider != null)
			boxCollider.enabled = true;
		
		
		if(Camera.main != null)
		{
			// The pan camera is only turned back on if this component turned it off, and not
			// during the Shopping tutorial stage.
			if (PlayerStats.Instance != null && PlayerStats.Instance.tutorialStage != PlayerStats.TutorialStage.Shopping)
			{
				PanCamera pCam = (PanCamera)Camera.main.GetComponent(typeof(PanCamera));
				if(pCam != null && mPanCamWasDisabled)
					pCam.enabled = true;
			}
		}

		// Random animations are resumed and any animation sequence is removed before Idle plays,
		// so the sequence cannot override Idle.
		ReleaseCharacter(gameObject);

		CharacterAnimation anim = 
			(CharacterAnimation)gameObject.GetComponentInChildren(typeof(CharacterAnimation));
		
		if (anim != null)
		{
			anim.Play(CharacterAnimation.Common.Idle);
		}
		
	}

	void Update()
	{
		if(mSendToGUIDelay != -1)
		{
			mSendToGUIDelay--;
			
			if(mSendToGUIDelay <= 0)
			{
				mSendToGUIDelay = -1;
				SendToGUI(mTransform, false);
			}
		}
	}
	
	/// <summary>
	/// A call with one argument binds to this overload rather than the one with the optional
	/// parameter, so it never delays.
	/// </summary>
	public void SendToGUI(Transform t)
	{
		SendToGUI(t, false);
	}
	
	public void SendToGUI(Transform transform, bool delay = false)
	{
		if(delay)
		{
			mSendToGUIDelay = 2;
			mTransform = transform;
			return;
		}
		
		// If another CharacterToGUI exists on this object or its children, including inactive
		// ones, this instance destroys itself and returns before changing any state.
		CharacterToGUI[] scipts = (CharacterToGUI[]) gameObject.GetComponentsInChildren(typeof(CharacterToGUI), true);
		foreach(CharacterToGUI script in scipts)
		{
			if(script != this)
			{
				Debug.LogWarning("warning: trying to attach two characterToGUI scripts");
				DestroyImmediate(this);
				return;
			}	
		}
		
		SetLayerRecursively(gameObject, LayerMask.NameToLayer("GUI"));
		
		SetZDepthByHeight setZDepthByHeightScript = gameObject.GetComponent<SetZDepthByHeight>();
		if(setZDepthByHeightScript)
		{
			setZDepthByHeightScript.enabled = false;	
		}
		
		Movement movement = (Movement)gameObject.GetComponent(typeof(Movement));
		if (movement != null)
			movement.StopMovement();
		
		NPCMovement npcScript = (NPCMovement)gameObject.GetComponent(typeof(NPCMovement));
		if (npcScript != null)
			npcScript.Pause();

		ClickToMove clickToMove = (ClickToMove)gameObject.GetComponent(typeof(ClickToMove));
		if(clickToMove)
		{
			clickToMove.enabled = false;	
		}
		
		BoxCollider boxCollider = (BoxCollider)gameObject.GetComponentInChildren(typeof(BoxCollider));
		if (boxCollider != null)
			boxCollider.enabled = false;
		
		// This is cleared first so the flag only reports what the current call did. Only objects
		// with a Player component have the pan camera turned off.
		mPanCamWasDisabled = false;
		if(Camera.main != null)
		{
			PanCamera pCam = (PanCamera)Camera.main.GetComponent(typeof(PanCamera));
			if(pCam != null && gameObject.GetComponent<Player>() != null)
			{
				pCam.enabled = false;
				mPanCamWasDisabled = true;
			}
		}
		
		// The target's local scale is copied, not its world scale, so the result depends on how
		// the two objects are parented.
		Transform t = gameObject.transform;
		t.position   = transform.position;
		t.localScale = transform.localScale;
		t.rotation   = transform.rotation;
		
		return;
	}
	
	/// <summary>
	/// Walks every descendant depth-first, so an object's whole hierarchy changes layer together.
	/// </summary>
	void SetLayerRecursively(GameObject obj, int newLayer)
	{
		obj.layer = newLayer;
		
		foreach (Transform child in obj.transform)
		{
			SetLayerRecursively(child.gameObject, newLayer);
		}
	}
	
	public void ReleaseCharacter(GameObject character) 
	{
		if (character) {
			PlayRandomAnimations playRandomAnimations = (PlayRandomAnimations)character.GetComponentInChildren(typeof(PlayRandomAnimations));
			if (playRandomAnimations != null) {
				playRandomAnimations.Resume();
			}
			
			PlayAnimationSequence playAnimationSequence = (PlayAnimationSequence)character.GetComponentInChildren(typeof(PlayAnimationSequence));
			if (playAnimationSequence != null) 
			{
				DestroyImmediate(playAnimationSequence);
			}
		}
	}
}
