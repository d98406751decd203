/*
 * Shows a date-dependent splash texture on a child sprite while the "_Start" scene streams in
 * additively, and flags back-key presses for other code. Awake registers the first instance as the
 * static Instance and takes the sibling LoadingGraphicsController. Start picks and applies the
 * texture, turns on the camera and loading dots, then starts the async load. Update watches the
 * back key. OnDestroy clears Instance only when this object owns it.
 */
using System;
using UnityEngine;

[AddComponentMenu("Game/Loading Screen Fake")]
public class LoadingScreenFake : MonoBehaviour
{
	LoadingGraphicsController mGraphicsController;

	Texture mTex = null;
	UISprite mSprite = null;
	Material mMat = null;
	Camera mCamera = null;
	private string splash_name;
	/// <summary>
	/// Set to true here on a back press and never reset by this class.
	/// </summary>
	public static bool backPressed;

	/// <summary>
	/// True only when the default splash is chosen; Update then keeps the sprite width in step.
	/// </summary>
	private bool pink_sprite;
    private static LoadingScreenFake mInstance = null;
    public static LoadingScreenFake Instance { get { return mInstance; } }
	
	void Awake ()
	{
        // Only the first instance registers; later ones neither replace Instance nor fetch
        // mGraphicsController.
        if (mInstance == null)
        {
            mInstance = this;
            mGraphicsController = GetComponent<LoadingGraphicsController>();
        }
	}

    private void OnDestroy()
    {
        if (mInstance == this)
        {
            mInstance = null;
        }
    }

	void Start ()
	{
		mCamera = GetComponentInChildren<Camera>();
		mSprite = GetComponentInChildren<UISprite>();
		
		if (mCamera == null || mSprite == null)
		{
			// Without both a child camera and a child sprite, this component removes itself at
			// once, so Update never runs.
			DestroyImmediate(this);
			return;
		}

		DateTime current_time = DateTime.Now;
		
		// December 1–30, January 15–31 and all of February pick one texture; December 31 and
		// January 1–14 pick another; every other date uses the default splash.
		if ( current_time.Month == 12 && current_time.Day <= 30 || current_time.Month == 1 && current_time.Day >= 15 || current_time.Month == 2 ) {
			splash_name = "Sprite Atlases/LoadingScreen_November_800x480";
		} 
		else if ( current_time.Month == 12 && current_time.Day == 31 || current_time.Month == 1 && current_time.Day <= 14 ) {
			splash_name = "Sprite Atlases/LoadingScreen_December_800x480";
		} 
		else {
			splash_name = "Sprite Atlases/splashimage/800x480";
			pink_sprite = true;
		}

        // Resources.Load gives null if no texture exists at the path, leaving the material without
        // a main texture.
        mTex = Resources.Load(splash_name, typeof(Texture2D)) as Texture2D;
        mMat = mSprite.material;
        mMat.mainTexture = mTex;

        mCamera.enabled = true;
        mCamera.clearFlags = CameraClearFlags.SolidColor;
        mGraphicsController.EnableDots(true);

        // The additive, asynchronous load keeps this splash scene alive and rendering while
        // "_Start" loads.
        Application.LoadLevelAdditiveAsync("_Start");
	}

	void Update ()
	{
		// For Android, pressing BACK will disable the splash screen to prevent
		// it from flashing when Quicksilver suspends rendering.
		if(Tools.IsHighEndDevice() && message_reciver_h.getKeyState(message_reciver_h.KEYCODE_BACK))
		{
			backPressed = true;
			mGraphicsController.backKeyLocked.enabled = true;
		}

	   //foucibility the resizing of the planet on the splash screen.
	   if ( pink_sprite ) {
		 // Reapplied every frame while the default splash is shown.
		 mSprite.textureRect.width = 800;
	   }
	}
};
