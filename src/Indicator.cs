/*
 * Floating notification that shows a chosen icon and a signed amount near the player, rises over
 * its lifetime, then removes itself and tells Notifications. SetIcon picks the graphic, the text
 * and the horizontal slot. Each frame, Update moves it by projecting the player's position from
 * the main camera into GUI camera space. It destroys itself when its animation time runs out, or
 * when the panel's "Bring In Forward" transition completes after Show.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("Scripts/UI/Notifications/Indicator")]
public class Indicator : MonoBehaviour
{
	public SpriteText text = null;
	public UIPanel panel = null;

	public List<IconGraphic> icons = new List<IconGraphic>();
	public Icon iconType = Icon.Energy;
	
	/// <summary>
	/// Seconds elapsed since creation; this drives both the rise and the lifetime limit.
	/// </summary>
	float mAnimValue = 0f;
	float mAnimDuration = 1.25f;
	float mAnimDistance = 20.0f;
	int mIndicatorSlot = 1;
	/// <summary>
	/// Captured in Start so the XP bonus colour can be undone on hide and on destroy.
	/// </summary>
	Color mOriginalColour = Color.white;
	

	#region UnityMethods
	void Start()
	{
		if (SceneRoot.instance)
		{
			gameObject.transform.parent = SceneRoot.instance.gameObject.transform;
		}
		
		if (text)
		{
			mOriginalColour = text.color;
		}
	}
	#endregion
	

	public void SetIcon(Icon icon, float num, int indicatorSlot)
	{
		foreach (IconGraphic iconGraphic in icons)
		{
			// Graphics are matched by GameObject name against the enum name, so each sprite must
			// be named exactly, e.g. "XP" or "Coins".
			if (iconGraphic.graphic.name == icon.ToString())
			{
				iconGraphic.graphic.enabled = true;
			}
			else
			{
				iconGraphic.graphic.enabled = false;
			}
		}
		
		// Non-negative amounts get a "+" prefix; negative amounts already carry their minus sign
		// from ToString.
		if (num >= 0)
		{
			if(icon == Indicator.Icon.XP && PlayerStats.Instance 
				&& PlayerStats.Instance.BFJobXPBonus > 0)
			{
				text.SetColor(UIBonusHelper.COIN_BONUS_COLOUR);
			}
			else
			{
				text.SetColor(mOriginalColour);
			}
			
			text.Text = "+" + num.ToString();
		}
		else
		{
			text.Text = num.ToString();
		}

		mIndicatorSlot = indicatorSlot;
	}

	void Update()
	{
		mAnimValue += Time.deltaTime;

		if (mAnimValue >= mAnimDuration)
		{
			if (Notifications.Instance)
		    {
		        Notifications.Instance.RemoveIndicator();
		    }
		
		    if (text)
		    {
		        text.SetColor(mOriginalColour);
		    }
			
			DestroyImmediate(gameObject);
		}
		else
		{
			UpdatePosition();
		}
	}


	void UpdatePosition()
	{
		if (Player.Instance)
		{
			Vector3 worldPos = Player.Instance.transform.position;
			worldPos += new Vector3(-1.0f, 1.1f, 0.0f);
			
			Vector3 pos = TranslateWorldToGUI(worldPos, 0.0f, 0.0f);
			// Each slot shifts the indicator 28 GUI units left, so indicators in different slots
			// do not overlap.
			pos += new Vector3(mIndicatorSlot * -28f, 0f, 0f);
			Transform t = gameObject.transform;
			
			// Rises 20 units per second; at the 1.25 s limit it sits 25 units above its start.
			t.position = new Vector3(pos.x, pos.y + (mAnimValue * mAnimDistance), pos.z);
		}
	}


	#region UIMethods
	public void Show()
	{
		if (panel)
		{
			panel.BringIn();
		
			panel.AddTempTransitionDelegate(TransitionCompleteDelegate);
		}
	}
	
	public void Hide()
	{
		if (panel)
		{
			panel.Dismiss();
		}
		
		if (text)
		{
			text.SetColor(mOriginalColour);
		}
	}
	#endregion

	
	#region TransitionDelegates
	void TransitionCompleteDelegate(UIPanelBase panel, EZTransition transition)
	{
		if (transition.name == "Bring In Forward")
		{
			if (Notifications.Instance)
			{
				Notifications.Instance.RemoveIndicator();
			}
			DestroyImmediate(gameObject);
		}
	}
	#endregion


	#region Helpers
	/// <summary>
	/// Translate world to gui.
	/// </summary>
	/// <param name='worldPos'>
	/// World position.
	/// </param>
	/// <param name='z'>
	/// Z indicates where the object NOT the camera sits on the Z axis.
	/// A default of 0.0f will position the item at x, y world position.
	/// </param>
	/// <param name="popUpSize">
	/// Popul up size.
	/// </param>
	Vector3 TranslateWorldToGUI(Vector3 worldPos, float z, float popUpSize)
	{
		Camera mainCamera = Camera.main;
		GUICamera uiCamera = GUICamera.Instance;
		Camera guiCamera = null;
		if (uiCamera)
			guiCamera = uiCamera.GetComponent<Camera>();
		if (mainCamera != null && guiCamera != null)
		{
			// Get main camera/gui camera data
			Vector3 gameCameraPos = mainCamera.transform.position;
			float gameCameraSize = mainCamera.orthographicSize;
			float guiCameraSize = guiCamera.orthographicSize;
			
			// Convert world position to be relative to main camera
			float popUpSizeAdjusted = popUpSize * (gameCameraSize / guiCameraSize); // world units
			// Scales the offset from the main camera by the ratio of the orthographic sizes and
			// mirrors x; e.g. GUI size 400, game size 5 and a point 1 unit right of the camera
			// give x = -80.
			return new Vector3((guiCameraSize/gameCameraSize)*-(worldPos.x - gameCameraPos.x),
			                   (guiCameraSize/gameCameraSize)*(worldPos.y - gameCameraPos.y + popUpSizeAdjusted),
			                    z);
		}
		else
		{
			Debug.LogWarning("Camera not found");
		}
		
		// If either camera is missing, this fallback puts the indicator at the GUI origin.
		return new Vector3(0, 0, 0);
	}
	#endregion


	#region Data Classes
	[System.Serializable]
	public class IconGraphic
	{
		public UISprite graphic = null;
	}
	
	public enum Icon
	{
		Energy,
		Confidence, 
		XP,
		Diamond,
		Coins
	};
	#endregion
}
