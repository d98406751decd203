/*
 * Runs a photo-sharing screen. Show checks the Facebook login and the outfit, then opens the
 * screen and sizes the capture to the snapshot camera. The user cycles backdrops placed in front
 * of that camera and types a message, which is checked for banned words once editing finishes.
 * SubmitTexture renders the camera into the shared texture, shows it on a sprite and runs
 * SubmitImage, which PNG-encodes it for a native plugin. That texture is released after submitting
 * or by Hide.
 */
using UnityEngine;
using System.Collections;
using System.Runtime.InteropServices;

public class FacebookPhotoGuiController : MonoBehaviour 
{
	public GameObject[] backgrounds = null;
	/// <summary>
	/// updateBackground wraps this index, so it may step one past either end before being
	/// corrected.
	/// </summary>
	private int currentBackgroundIndex = 0;
	
	Texture2D texture = null;
	
	public UISprite snapshotSprite = null;
	public Camera snapCam = null;
	public UISprite watermark = null;

	public GameObject warningMessage = null;
	public GameObject popupBlocker = null;
	public Camera popupViewingCamera = null;

	private FullScreenBusyIndicator mBusyIndicator = null;

	public GameObject child = null;
	public UIEZInput TextBox = null;

	public GameObject LeftButton = null;
	public GameObject RightButton = null;
	
	/// <summary>
	/// Native entry taking JNI references to the PNG bytes and the message text.
	/// </summary>
	[DllImport ("androidcore")]
	public static extern void SubmitImageToFacebook(System.IntPtr data, System.IntPtr message);

	[DllImport ("androidcore")]
	public static extern int DidSubmissionSucceed();
	
	/// <summary>
	/// Copied from the snapshot camera in Show; AvatarShot allocates its texture with this size, so
	/// Show must run first.
	/// </summary>
	private int textureWidth;
	private int textureHeight;

	/// <summary>
	/// Rounds up to a power of two through the base-2 log: 100 gives 6.64, ceiling 7, result 128;
	/// rounding down instead gives 64.
	/// </summary>
	private int closestPowerOf2RoundedUp( int number )
    {
       float logBase2 = Mathf.Log( number, 2);
       int roundUp = Mathf.CeilToInt(logBase2);
       return 1 << roundUp; //instead of raising 2 to the power eg, Mathf.Pow( 2, roundUp).
    }
	
	private int closestPowerOf2RoundedDown( int number )
    {
       float logBase2 = Mathf.Log( number, 2);
       int roundDown = Mathf.FloorToInt(logBase2);
       return 1 << roundDown;
    }
	
	public void Show()
	{
		// Without a Facebook login a warning opens the social UI instead; during the picture
		// tutorial the warning also offers OnLeaveTutorial.
		if(!SocialPlugin.SNS_IsLoggedIn(SocialPlugin.SNS.FACEBOOK))
		{
			if((TutorialManager.Instance)&&(TutorialManager.Instance.ActiveTutorial == TutorialManager.FeatureTutorialType.TakingPictures))
			{
				WarningPopUp.Show(	LocalizationText.GetText("EVO_CONNECT_TO_FACEBOOK"),
									LocalizationText.GetText("EXTRA_TEXT_035"), //"Warning",
									LocalizationText.GetText("GLOBAL_NOTNOW"), //"Close",
									LocalizationText.GetText("GLOBAL_OK"), //"Ok",
									null,
									MessageBox.IconType.None,
									false,
									this, "OnLeaveTutorial",
									null,
									null,
									null);
			}
			else
			{
				WarningPopUp.ShowOneButton(LocalizationText.GetText("EVO_CONNECT_TO_FACEBOOK"),
				                           	LocalizationText.GetText("EXTRA_TEXT_035"), //"Warning",
				                         	LocalizationText.GetText("GLOBAL_OK")); //"Ok",
			}
			SocialUI.Instance.ShowWithBackAsExit();
			return;
		}		

		updateBackground();

		//wearing locked clothes?
		bool isDressedNormal = PlayerClothes.Instance.isDressed && !PlayerClothes.Instance.isWearingLockedItem;// not undressed OR wearing locked items

		// Being undressed or wearing a locked item blocks the photo, flags the warning object and
		// plays a negative sound.
		if(!isDressedNormal)
		{
			if(!warningMessage)
				Debug.LogError("warning Message Gameobject is NULL");
			else 
				warningMessage.SendMessage("OnState", 1, SendMessageOptions.DontRequireReceiver);

			if(GlobalAudioListener.instance) 
				GlobalAudioListener.instance.Play("sfx_menu_negative");
			return;
		}
		else
		{
			if(GlobalAudioListener.instance) 
				GlobalAudioListener.instance.Play("sfx_camera_shutter");
		}

		if((TutorialManager.Instance)&&(TutorialManager.Instance.ActiveTutorial == TutorialManager.FeatureTutorialType.TakingPictures))
		{
			TutorialManager.Instance.NextTutorialStage();
			TutorialManager.Instance.ExecuteTutorialStage();
		}
		
		if(!TextBox)
			Debug.LogError("Textbox is NULL");
		else
		{
			// Removing before adding keeps repeated Show calls from subscribing OnEditText twice.
			TextBox.onEdit -= OnEditText;
			TextBox.onEdit += OnEditText;
			TextBox.text = string.Empty;
		}
		
		gameObject.active = true;
		
		textureWidth = (int)snapCam.pixelWidth;
		textureHeight = (int)snapCam.pixelHeight;
		
		gameObject.SetActiveRecursively(true);
		
		popupBlocker.active = false;
	}

	public void OnNextColor()
	{
		removeOldBackground();
		currentBackgroundIndex++;
		updateBackground();
	}

	public void OnPreviousColor()
	{
		removeOldBackground();
		currentBackgroundIndex--;
		updateBackground();
	}
	
	/// <summary>
	/// Deactivates the current backdrop and parks it far from the snapshot camera's view.
	/// </summary>
	private void removeOldBackground()
	{
		backgrounds[currentBackgroundIndex].SetActiveRecursively(false);
		backgrounds[currentBackgroundIndex].transform.position = new Vector3(100000, 100000, 0);
	}
	
	/// <summary>
	/// Wraps once in each direction (-1 becomes the last slot, Length becomes 0), then centres that
	/// backdrop on the snapshot camera; backgrounds must hold at least one entry.
	/// </summary>
	private void updateBackground()
	{
		if(currentBackgroundIndex < 0)
		{
			currentBackgroundIndex = backgrounds.Length-1;
		}
		if(currentBackgroundIndex >= backgrounds.Length)
		{
			currentBackgroundIndex = 0;
		}
		backgrounds[currentBackgroundIndex].SetActiveRecursively(true);
		backgrounds[currentBackgroundIndex].transform.position = new Vector3(snapCam.transform.position.x, snapCam.transform.position.y, 460);
	}
	
	public void SubmitTexture()
	{
		// With no network the screen closes before any capture is made.
		if(Application.internetReachability == NetworkReachability.NotReachable)
		{
			Hide();
			//show error popup, we have no internet connection that we can submit to
			WarningPopUp.ShowOneButton(
			                           LocalizationText.GetText("EXTRA_TEXT_180"),
			                           LocalizationText.GetText("EXTRA_TEXT_035"), //"Warning",
			                           LocalizationText.GetText("GLOBAL_OK")); //"Ok",	
			return;
		}
		
		StartBusyIndicatorHack();
		AvatarShot();
		snapCam.gameObject.active = false;

		snapshotSprite.material.mainTexture = texture;//add the texture to the gui   
		snapshotSprite.textureRect.width = textureWidth;
		snapshotSprite.textureRect.height = textureHeight;

		// Switching the sprite object off and on runs its disable and enable callbacks after the
		// texture and rect change.
		snapshotSprite.gameObject.active = false;
		snapshotSprite.gameObject.active = true;

		StartCoroutine(SubmitImage());
	}
	
	/// <summary>
	/// Shifts the indicator by the popup camera's x and y so it appears in that camera's view.
	/// </summary>
	private void StartBusyIndicatorHack()
	{
		StopBusyIndicator();
		mBusyIndicator = FullScreenBusyIndicator.Push(false, true, true, true);
		mBusyIndicator.transform.position += new Vector3(popupViewingCamera.transform.position.x, popupViewingCamera.transform.position.y, 0);		
	}
	
	private void StartBusyIndicator()
	{
		StopBusyIndicator();
		mBusyIndicator = FullScreenBusyIndicator.Push(false, true, true, true);
	}
	
	/// <summary>
	/// Calling this with no indicator active does nothing.
	/// </summary>
	private void StopBusyIndicator()
	{
		if(mBusyIndicator != null)
		{
			mBusyIndicator.End();
			mBusyIndicator = null;
		}
	}
	
	/// <summary>
	/// All work happens before the single final yield. A missing texture skips everything, and a
	/// lost login closes the screen with an error.
	/// </summary>
	private IEnumerator SubmitImage()
	{
		if(texture!=null)
		{
			//bail if likely account error
			if(!SocialPlugin.SNS_IsLoggedIn(SocialPlugin.SNS.FACEBOOK))
			{
				Hide();
				//show error popup, the account is not connected
				WarningPopUp.ShowOneButton(
				                           LocalizationText.GetText("EXTRA_TEXT_204"),
				                           LocalizationText.GetText("EXTRA_TEXT_174"), //"Sorry",
				                           LocalizationText.GetText("GLOBAL_OK")); //"Ok",	
			}
			else
			{
				bool done = false;
				byte[] bytes = texture.EncodeToPNG ();
				
				SubmitImageToFacebook(AndroidJNI.ToByteArray(bytes), AndroidJNI.NewStringUTF(TextBox.text));
				int status = -1;
				
				StopBusyIndicator();
				
				FashionistaEventTracker.Instance.RegisterEvent("Share Message", new object[] {1,6}); //1 = Tutorial 6 = Message
				
				if((TutorialManager.Instance)&&(TutorialManager.Instance.ActiveTutorial == TutorialManager.FeatureTutorialType.TakingPictures))
				{
					TutorialManager.Instance.NextTutorialStage();
					TutorialManager.Instance.ExecuteTutorialStage();
				}

				if(!child)
					Debug.LogError("Child is NULL");
				else
					child.gameObject.SetActiveRecursively(false);
				
				// The sprite is detached before the texture is destroyed, and the field is nulled
				// so Hide does not destroy it again.
				snapshotSprite.material.mainTexture = null;
				DestroyImmediate( texture, true );
				texture = null;
			}
		}
		yield return null;
	}
	
	public void Hide()
	{
		gameObject.SetActiveRecursively(false);

		if(!watermark)
			Debug.LogError("Watermark is NULL");
		else
			watermark.gameObject.active = true;

		snapshotSprite.material.mainTexture = null;
		if( texture )
			DestroyImmediate( texture, true );
		texture = null;
	}

	/// <summary>
	/// Only finished edits are checked. The busy indicator and popupBlocker stay up during the
	/// banned-word coroutine; on a match the text is cleared only once the warning popup is gone or
	/// no longer pushed.
	/// </summary>
	private IEnumerator OnEditText(string text, bool finished)
	{
		//this will be triggered every key stroke. Lets only worry about the finished line
		if(finished)
		{
			StartBusyIndicatorHack();
			popupBlocker.active = true;
			yield return StartCoroutine(BannedWords.ContainsBannedWord(TextBox.text));	
			
			StopBusyIndicator();
			
			if(BannedWords.badWordFound == true)
			{
				PopUpSounds.PlaySound(PopUpSounds.PopUpSound.Negative);
				
				//show error popup, with one button
				WarningPopUp.ShowOneButton( 
				                           LocalizationText.GetText("NEWFEATURES_TEXT_22"),
				                           LocalizationText.GetText("EXTRA_TEXT_035"), //"Warning",
				                           LocalizationText.GetText("GLOBAL_OK")); //"Ok",	
				
				WarningPopUp.Instance.transform.position += new Vector3(popupViewingCamera.transform.position.x, popupViewingCamera.transform.position.y, 0);
				
				while(true)
				{
					if( WarningPopUp.Instance == null )
						break;
					
					if( !( WarningPopUp.Instance.IsPushed() ) )
						break;
					
					yield return null;
				}
				
				TextBox.text = string.Empty;
			}
			popupBlocker.active = false;
		}
	}
	
	/// <summary>
	/// With RenderTexture.active null, ReadPixels reads the screen: on 800x600 with viewport (0.25,
	/// 0, 0.5, 1) it copies a 400x600 block starting at x 200, y 0.
	/// </summary>
	private void AvatarShot() 
	{
		RenderTexture.active = null;
		if(texture) 
			DestroyImmediate(texture, true);
		texture = null;
		texture = new Texture2D(textureWidth, textureHeight, TextureFormat.RGB24, false);
		
		if(!watermark)
			Debug.LogError("Watermark is NULL");
		else
			watermark.gameObject.active = true;
		
		snapCam.Render();
		float left = Screen.width * snapCam.rect.x;
		float top = Screen.height * snapCam.rect.y;
		float width = Screen.width * snapCam.rect.width;
		float height = Screen.height * snapCam.rect.height;
		
		texture.ReadPixels(new Rect(left, top, width, height), 0, 0);
		texture.Apply();
	}
	
	/// <summary>
	/// Captures the full screen after the frame ends, waiting one more frame before reading pixels.
	/// </summary>
	private IEnumerator Screenshot()
	{
		yield return new WaitForEndOfFrame();
		
		RenderTexture.active = null;
		
		texture = new Texture2D(Screen.width, Screen.height, TextureFormat.ARGB32, false);
		yield return 0;
		texture.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
		texture.Apply();
	}
	
	/// <summary>
	/// Named as the callback in Show's tutorial warning; leaves the tutorial and loads the Closet
	/// scene.
	/// </summary>
	private void OnLeaveTutorial()
	{
		if( SocialUI.Instance )
			SocialUI.Instance.Close();
		
		if( TutorialManager.Instance )
			TutorialManager.Instance.ResetTutorial();
		
		GlobalAudioListener.instance.Play("sfx_menu_back");
		LoadingScreen.Load("Closet");
	}
}
