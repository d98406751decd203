/*
 * Builds and configures a warning dialog with up to three buttons, an optional clothing thumbnail,
 * an optional price with a currency icon and an optional live restock countdown. Callers use the
 * ShowOneButton, ShowTwoButton or shorter Show helpers. Each helper fills in defaults and forwards
 * to the next longer Show overload until the full one runs. That overload gets a fresh instance
 * from the pop-up manager through Create and records it as the static last instance. It then hands
 * text and callbacks to the inherited SetMessage and adjusts colors, layout, click sounds,
 * thumbnail and price. While a restock timer is attached, Update rewrites the body text every
 * frame.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using Object = UnityEngine.Object;

/// <summary>
/// btn1, btn2, btn3, btnExit, SetMessage and UpdateMessageText are not declared here, so they come
/// from MessageBox.
/// </summary>
[AddComponentMenu("Scripts/UI/Warning Pop Up")]
public class WarningPopUp : MessageBox
{
	/// Note: If you want to incorporate any additional functionality that depends on the pop-up manager,
	/// be sure to add it to the static Create() method below. 
	
	// PUBLIC DATA MEMBERS //
    public ItemThumbnail clothingThumbnail;
    /// <summary>
    /// Enabled and disabled together with the thumbnail's MeshRenderer, so the backdrop only shows
    /// when a clothing item is shown.
    /// </summary>
    public UISprite thumbnailBackground;
    /// <summary>
    /// Shows the price as text. Its children hold UISprites whose object names match
    /// Consumable.CostType names, and Show turns on only the one for the requested currency.
    /// </summary>
    public SpriteText diamondCost;
    /// <summary>
    /// Moved between the anchor transforms below depending on whether a price is shown and whether
    /// a third button has text.
    /// </summary>
    public SpriteText txtRightButton;
    public Transform rightButtonPositionWithPrice; // the position the right button moves to when the price is 
                                                   // displayed. Only used in the static Show() methods.
    public Transform rightButtonPositionWithPrice3Button;
    public Transform rightButtonPositionWithoutPrice; // the position the right button moves to when there is 
                                                      // no price. Only used in the static Show() methods.

    //for switching between the two and three button layout
    UIButtonColor mBtn1color;
    UIButtonColor mBtn2color;
    UIButtonColor mBtn3color;
    
    /// <summary>
    /// When active, these offsets shift buttons 1 and 2 and the price label into the three-button
    /// arrangement. When inactive, they leave them in the two-button one.
    /// </summary>
    UIButtonOffset mBtn1TripleButtonOffset;
    UIButtonOffset mBtn2TripleButtonOffset;
    UIButtonOffset mCostTripleButtonOffset;
    /// <summary>
    /// Collected with GetComponentsInChildren, which also includes components on diamondCost's own
    /// object. So this array can hold the same offset as mCostTripleButtonOffset.
    /// </summary>
    UIButtonOffset[] mCostIconsTripleButtonOffsets;
   
    /// used to pass a message unaffected by green pop up diamond timer.  For example; the bow mini game win pop up
    [HideInInspector]
    public string message = null;
    
	// PRIVATE DATA MEMBERS //
	//This gets set via ShowFoo and used to set the pop up's priority. Intended use is to not let pop up's overlap and display 'in the background'
	[HideInInspector]
	public RestockTimer restockTimer = null;
	/// <summary>
	/// Starts at Medium and is overwritten by every full Show call with its priority argument. The
	/// priorityLevel override reads it.
	/// </summary>
	[HideInInspector]
	private PopUpManager.PriorityLevel priorityLevelOfPopUp = PopUpManager.PriorityLevel.Medium;
	
    /// <summary>
    /// Meant to hold earlier warnings to restore after this one closes; nothing pushes to it, so
    /// Close's pop finds it empty.
    /// </summary>
    private Stack<WarningPopUpData> mStack = new Stack<WarningPopUpData>();
	
	// PUBLIC METHODS //
    
	/// <summary>
	/// A singleton accessor to the last opened warning pop up
	/// </summary>
	private static WarningPopUp mInstance = null;
	
	
	// A PopUp's priority determines if that pop up will be allowed to 'show'.  If it can't show, the queue is still maintained.
	// This allows pop up's not to be overlapped, and have more important pop ups 'take over.'
	// PopUpManager.PriorityLevel.High - Most important; Energy, free cash, Outside France, Gym
	// PopUpManager.PriorityLevel.Medium - midrange; clothing employee, 
	// PopUpManager.PriorityLevel.Low - Least important;
	// Note: This method depends on the defintion of priorityLevelOfPopUp for navigating the queue
	public override PopUpManager.PriorityLevel priorityLevel
	{
		get 
		{
			// Returns whatever priority the last Show call gave this instance, Medium unless a
			// caller passed another level.
			return priorityLevelOfPopUp;
		}
	}
	
    public override bool destroyOnPop
    {
        // Always true. Every Show call builds a new instance through Create instead of reusing an
        // existing one.
        get { return true; }
    }
    
	
	/// <summary>
	/// Returns the latest instance in case it's still there (it shouldn't)
	/// </summary>
	public static WarningPopUp Instance
	{
		// Show sets this to the newest instance, and Start sets it only if nothing is recorded.
		// OnDestroy clears it only when the destroyed object is the recorded one, so it can be
		// null while an older warning is still alive.
		get { return mInstance; }
	}
	
	/// <summary>
	/// Creates an instance of the warning pop up
	/// </summary>
	/// <returns>The pop up successfully created</returns>
	private static WarningPopUp Create()
	{
		// Stays null if no manager exists. The full Show then skips all setup.
		WarningPopUp instance = null;
		// The manager instance is needed both as the factory and as the holder of
		// warningPopUpPrefab.
		var prefabToUse = PopUpManager.Instance;

		if(prefabToUse != null)
		{
			// The manager instantiates warningPopUpPrefab and returns its WarningPopUp component.
			instance = PopUpManager.Instance.CreatePopUp<WarningPopUp>( prefabToUse.warningPopUpPrefab );
		}
		else
		{
			// No exception is thrown. The missing manager is only logged and the caller receives
			// null.
			Debug.LogError("NULL PopUpManager");
		}
		return instance;
	}

    private void Start()
    {
        // Does not overwrite an instance that Show has already recorded.
        if (mInstance == null)
        {
            mInstance = this;
        }
    }

    private void OnDestroy()
    {
        // Clears the reference only if it still points at this object, so destroying an older
        // warning does not erase the newer one.
        if (mInstance == this)
        {
            mInstance = null;
        }
    }

	// ShowOneButton and ShowTwoButton: shows the scripts specified functions called with the button pushes
	// ShowOneButtonWithSoundSettings: shows the pop up with the default button sound changed 
	// ShowTwoButtonWithSoundSettings: shows the pop up witt the default button sounds changed for button1 and button2
    public static void ShowOneButton(string message, string title, string btnText)
    {
        // Only btn3Text is set, so the layout step sees fewer than three labels and uses the
        // two-button arrangement. The shortest Show supplies colors Green, Purple, Green, no
        // thumbnail and a price of 0.
        Show(
            message, title,
            null, null, btnText,
            MessageBox.IconType.None,
            false,
            null,
            null, null, null, null
            );
    }

    /// <summary>
    /// The single button's methodName travels as btn3MethodToInvoke and is invoked on script, and
    /// no exit method is set.
    /// </summary>
    public static void ShowOneButtonWithEvent(string message, string title, string btnText,
        MonoBehaviour script, string methodName)
    {
        Show(
            message, title,
            null, null, btnText,
            IconType.None,
            false,
            script,
            null, null, methodName, null
            );
    }

    public static void ShowOneButtonWithSoundSettings(string message, string title, string btnText, bool enableBtnSound, string btnSound)
    {
        // Spells out every parameter, paints all three buttons purple, sets no price, and passes
        // enableBtnSound as btn1UseDefaultSound and btnSound as btn3Sound. The other two buttons
        // keep their default sound with the prefab's clip.
        Show(
            message, title,
            null, null, btnText,
            IconType.None,
            false,
            null,
            null, null, null, null,
            -1,
            UIButtonColor.ColorType.Purple, UIButtonColor.ColorType.Purple, UIButtonColor.ColorType.Purple,
            0, Consumable.CostType.Cash, null,
            btn1UseDefaultSound: enableBtnSound, btn2UseDefaultSound: true, btn3UseDefaultSound: true,
            btn1Sound: null, btn2Sound: null, btn3Sound: btnSound
            );
    }

    public static void ShowTwoButton(string message, string title,
        string leftBtnText, string rightBtnText,
        MonoBehaviour scriptWithMethodToInvoke,
        string leftBtnMethodToInvoke, string rightBtnMethodToInvoke,
        bool showExitBtn)
    {
        // The left button maps to btn1 and the right button to btn2, with no third button, so the
        // two-button layout is used.
        Show(
            message, title,
            leftBtnText, rightBtnText, null,
            MessageBox.IconType.None,
            showExitBtn,
            scriptWithMethodToInvoke,
            leftBtnMethodToInvoke, rightBtnMethodToInvoke, null, null
            );
    }
    public static void ShowTwoButtonWithSoundSettings(string message, string title,
        string leftBtnText, string rightBtnText,
        MonoBehaviour scriptWithMethodToInvoke,
        string leftBtnMethodToInvoke, string rightBtnMethodToInvoke,
        bool showExitBtn,
        bool enableLeftBtnSound, bool enableRightBtnSound)
    {
        // The left and right sound flags switch the default click sound of btn1 and btn2. btn3
        // keeps its sound enabled and no clip name is replaced.
        Show(
            message, title,
            leftBtnText, rightBtnText, null,
            MessageBox.IconType.None,
            showExitBtn,
            scriptWithMethodToInvoke,
            leftBtnMethodToInvoke, rightBtnMethodToInvoke, null, null,
            -1,
            UIButtonColor.ColorType.Green, UIButtonColor.ColorType.Purple, UIButtonColor.ColorType.Green,
            0, Consumable.CostType.Cash, null,
            btn1UseDefaultSound: enableLeftBtnSound, btn2UseDefaultSound: enableRightBtnSound, btn3UseDefaultSound: true,
            btn1Sound: null, btn2Sound: null, btn3Sound: null
            );
    }

    public static void ShowOneButtonWithIcon(string message, string title, string btnText, MonoBehaviour scriptWithMethodToInvoke, string btnMethodToInvoke = null, bool showExitBtn = false, MessageBox.IconType icon = MessageBox.IconType.None)
    {
        // Like ShowOneButtonWithEvent, but adds an icon and an optional exit button, and keeps the
        // default color trio explicitly.
        Show(
            message, title,
            null, null, btnText,
            icon,
            showExitBtn,
            scriptWithMethodToInvoke,
            null, null, btnMethodToInvoke, null,
            -1,
            UIButtonColor.ColorType.Green, UIButtonColor.ColorType.Purple, UIButtonColor.ColorType.Green
            );
    }
    public static void ShowTwoButtonWithIcon(string message, string title, string leftBtnText, string rightBtnText, MonoBehaviour scriptWithMethodToInvoke, string leftBtnMethodToInvoke, string rightBtnMethodToInvoke, bool showExitBtn, MessageBox.IconType icon)
    {
        // Same mapping as ShowTwoButton, plus the chosen icon.
        Show(
            message, title,
            leftBtnText, rightBtnText, null,
            icon,
            showExitBtn,
            scriptWithMethodToInvoke,
            leftBtnMethodToInvoke, rightBtnMethodToInvoke, null, null
            );
    }

    public static void Show(string message, string title,
        string btn1Text, string btn2Text, string btn3Text,
        MessageBox.IconType iconType, bool showExitBtn,
        MonoBehaviour scriptWithMethodToInvoke,
        string btn1MethodToInvoke, string btn2MethodToInvoke, string btn3MethodToInvoke, string exitMethodToInvoke
        )
    {
        // Shortest full form: no clothing item (-1), colors Green, Purple, Green, and a price of
        // 0. With a price of 0, the Diamonds cost type has no visible effect.
        WarningPopUp.Show(
            message, title,
            btn1Text, btn2Text, btn3Text, iconType, showExitBtn,
            scriptWithMethodToInvoke,
            btn1MethodToInvoke, btn2MethodToInvoke, btn3MethodToInvoke, exitMethodToInvoke,
            -1,
            UIButtonColor.ColorType.Green, UIButtonColor.ColorType.Purple, UIButtonColor.ColorType.Green,
            0, Consumable.CostType.Diamonds
            );
    }


    public static void Show(string message, string title,
        string btn1Text, string btn2Text, string btn3Text,
        MessageBox.IconType iconType, bool showExitBtn,
        MonoBehaviour scriptWithMethodToInvoke,
        string btn1MethodToInvoke, string btn2MethodToInvoke, string btn3MethodToInvoke, string exitMethodToInvoke,
        int clothingItemID, UIButtonColor.ColorType btn1Color, UIButtonColor.ColorType btn2Color, UIButtonColor.ColorType btn3Color)
    {
        // Adds a clothing item and colors, still with no price.
        WarningPopUp.Show(
            message, title,
            btn1Text, btn2Text, btn3Text, iconType, showExitBtn,
            scriptWithMethodToInvoke,
            btn1MethodToInvoke, btn2MethodToInvoke, btn3MethodToInvoke, exitMethodToInvoke,
            clothingItemID, btn1Color, btn2Color, btn3Color,
            0, Consumable.CostType.Diamonds
            );
    }

    public static void Show(string message, string title,
        string btn1Text, string btn2Text, string btn3Text,
        MessageBox.IconType iconType, bool showExitBtn,
        MonoBehaviour scriptWithMethodToInvoke,
        string btn1MethodToInvoke, string btn2MethodToInvoke, string btn3MethodToInvoke, string exitMethodToInvoke,
        int clothingItemID, UIButtonColor.ColorType btn1Color, UIButtonColor.ColorType btn2Color, UIButtonColor.ColorType btn3Color,
        int btnPrice, Consumable.CostType costType)
    {
        // Adds a price and currency but no restock timer.
        WarningPopUp.Show(
            message, title,
            btn1Text, btn2Text, btn3Text, iconType, showExitBtn,
            scriptWithMethodToInvoke,
            btn1MethodToInvoke, btn2MethodToInvoke, btn3MethodToInvoke, exitMethodToInvoke,
            clothingItemID, btn1Color, btn2Color, btn3Color,
            btnPrice, costType, null
            );
    }

    public static void Show(string message, string title,
        string btn1Text, string btn2Text, string btn3Text,
        MessageBox.IconType iconType, bool showExitBtn,
        MonoBehaviour scriptWithMethodToInvoke,
        string btn1MethodToInvoke, string btn2MethodToInvoke, string btn3MethodToInvoke, string exitMethodToInvoke,
        int clothingItemID, UIButtonColor.ColorType btn1Color, UIButtonColor.ColorType btn2Color, UIButtonColor.ColorType btn3Color,
        int btnPrice, Consumable.CostType costType, RestockTimer timer)
    {
        // Adds a restock timer. All three buttons keep their default click sound and their prefab
        // clip.
        WarningPopUp.Show(
            message, title,
            btn1Text, btn2Text, btn3Text, iconType, showExitBtn,
            scriptWithMethodToInvoke,
            btn1MethodToInvoke, btn2MethodToInvoke, btn3MethodToInvoke, exitMethodToInvoke,
            clothingItemID, btn1Color, btn2Color, btn3Color,
            btnPrice, costType, timer,
            btn1UseDefaultSound: true, btn2UseDefaultSound: true, btn3UseDefaultSound: true,
            btn1Sound: null, btn2Sound: null, btn3Sound: null
            );
    }

    public static void Show(string message, string title,
        string btn1Text, string btn2Text, string btn3Text,
        MessageBox.IconType iconType, bool showExitBtn,
        MonoBehaviour scriptWithMethodToInvoke,
        string btn1MethodToInvoke, string btn2MethodToInvoke, string btn3MethodToInvoke, string exitMethodToInvoke,
        int clothingItemID, UIButtonColor.ColorType btn1Color, UIButtonColor.ColorType btn2Color, UIButtonColor.ColorType btn3Color,
        int btnPrice, Consumable.CostType costType, RestockTimer timer,
        bool btn1UseDefaultSound, bool btn2UseDefaultSound, bool btn3UseDefaultSound,
        string btn1Sound, string btn2Sound, string btn3Sound)
    {
        // Adds per-button sound settings and fixes the priority at Medium.
        WarningPopUp.Show(
            message, title,
            btn1Text, btn2Text, btn3Text, iconType, showExitBtn,
            scriptWithMethodToInvoke,
            btn1MethodToInvoke, btn2MethodToInvoke, btn3MethodToInvoke, exitMethodToInvoke,
            clothingItemID, btn1Color, btn2Color, btn3Color,
            btnPrice, costType, timer,
            btn1UseDefaultSound, btn2UseDefaultSound, btn3UseDefaultSound,
            btn1Sound, btn2Sound, btn3Sound,
            PopUpManager.PriorityLevel.Medium
            );
    }

    // Show All the WarningPopUp variables //
    public static void Show(string message, string title,
        string btn1Text, string btn2Text, string btn3Text,
        MessageBox.IconType iconType, bool showExitBtn,
        MonoBehaviour scriptWithMethodToInvoke,
        string btn1MethodToInvoke, string btn2MethodToInvoke, string btn3MethodToInvoke, string exitMethodToInvoke,
        int clothingItemID, UIButtonColor.ColorType btn1Color, UIButtonColor.ColorType btn2Color, UIButtonColor.ColorType btn3Color,
        int btnPrice, Consumable.CostType costType, RestockTimer timer,
        bool btn1UseDefaultSound, bool btn2UseDefaultSound, bool btn3UseDefaultSound,
        string btn1Sound, string btn2Sound, string btn3Sound,
        PopUpManager.PriorityLevel priorityLevel)
    {
		//connect to the pop up manager
		WarningPopUp instance = WarningPopUp.Create();
		
	    // If Create returned null, nothing below runs and no pop-up appears.
	    if (instance != null)
        {
			
			// Overwritten even while an earlier warning is still open, so Instance always names
			// the most recent one.
			mInstance = instance; // keep track of the last created warning pop up
			
			// Must be set here because the priorityLevel override returns this field.
			instance.priorityLevelOfPopUp = priorityLevel;
			
            // add a data object to a stack, so that we could pop the old warning up after closing the new one
            instance.Push();
            
            // set colors of buttons
            if (instance.btn1 && instance.btn2 && instance.btn3 && instance.btnExit)
            {
                // cache for repeated use later
                instance.mBtn1color = instance.btn1.GetComponent<UIButtonColor>();
                // GetComponent returns null when a button lacks the component. The null checks
                // further down then skip that step.
                instance.mBtn2color = instance.btn2.GetComponent<UIButtonColor>();
                instance.mBtn3color = instance.btn3.GetComponent<UIButtonColor>();

                instance.mBtn1TripleButtonOffset = instance.btn1.GetComponent<UIButtonOffset>();
                instance.mBtn2TripleButtonOffset = instance.btn2.GetComponent<UIButtonOffset>();
                instance.mCostTripleButtonOffset = instance.diamondCost.GetComponent<UIButtonOffset>();
                // The true argument includes inactive children, so currency icons that are
                // currently hidden are still repositioned.
                instance.mCostIconsTripleButtonOffsets = instance.diamondCost.GetComponentsInChildren<UIButtonOffset>(true);
            }

            instance.SetMessage(message, title,
                                btn1Text, btn2Text, btn3Text, iconType, showExitBtn,
                                scriptWithMethodToInvoke,
                                btn1MethodToInvoke, btn2MethodToInvoke, btn3MethodToInvoke, exitMethodToInvoke);

            // Used to galvanize the message box for use in the bow mini games
            instance.message = message;
			// Update polls this timer every frame. A null timer leaves the text static.
			instance.restockTimer = timer;


            if (instance.mBtn1color)
            {
                // Applied after SetMessage, so the colors given here decide the final look.
                instance.mBtn1color.SetColor(btn1Color);
            }
            if (instance.mBtn2color)
            {
                instance.mBtn2color.SetColor(btn2Color);
            }
            if (instance.mBtn3color)
            {
                instance.mBtn3color.SetColor(btn3Color);
            }
            // An empty string counts the same as null when choosing the layout and the price
            // anchor.
            bool btn1TextValueExist = !string.IsNullOrEmpty(btn1Text);
            bool btn2TextValueExist = !string.IsNullOrEmpty(btn2Text);
            bool btn3textValueExist = !string.IsNullOrEmpty(btn3Text);
            // The three-button arrangement needs all three labels. For example, btn1 "No", btn2
            // "Yes" and btn3 null take the else branch and deactivate every offset.
            if (btn1TextValueExist && btn2TextValueExist && btn3textValueExist)
            {
                if (instance.mBtn1TripleButtonOffset)
                {
                    instance.mBtn1TripleButtonOffset.isActive = true;
                    // UpdatePosition is called right after the flag changes so the new arrangement
                    // shows at once.
                    instance.mBtn1TripleButtonOffset.UpdatePosition();
                }
                if (instance.mBtn2TripleButtonOffset)
                {
                    instance.mBtn2TripleButtonOffset.isActive = true;
                    instance.mBtn2TripleButtonOffset.UpdatePosition();
                }
                if (instance.mCostTripleButtonOffset)
                {
                    instance.mCostTripleButtonOffset.isActive = true;
                    instance.mCostTripleButtonOffset.UpdatePosition();
                }
                // The Length check lets an empty array skip the loop.
                if (instance.mCostIconsTripleButtonOffsets != null && instance.mCostIconsTripleButtonOffsets.Length > 0)
                {
                    foreach (var icon in instance.mCostIconsTripleButtonOffsets)
                    {
                        icon.isActive = true;
                        icon.UpdatePosition();
                    }
                }
            }
            else
            {
                // Both branches set the flag explicitly, so the layout does not depend on what the
                // prefab had active.
                if (instance.mBtn1TripleButtonOffset)
                {
                    instance.mBtn1TripleButtonOffset.isActive = false;
                    instance.mBtn1TripleButtonOffset.UpdatePosition();
                }
                if (instance.mBtn2TripleButtonOffset)
                {
                    instance.mBtn2TripleButtonOffset.isActive = false;
                    instance.mBtn2TripleButtonOffset.UpdatePosition();
                }
                if (instance.mCostTripleButtonOffset)
                {
                    instance.mCostTripleButtonOffset.isActive = false;
                    instance.mCostTripleButtonOffset.UpdatePosition();
                }
                if (instance.mCostIconsTripleButtonOffsets != null && instance.mCostIconsTripleButtonOffsets.Length > 0)
                {
                    foreach (var icon in instance.mCostIconsTripleButtonOffsets)
                    {
                        icon.isActive = false;
                        icon.UpdatePosition();
                    }
                }
            }

			// sets if the button sound is on or off
            if (instance.btn1 && instance.btn2 && instance.btn3)
            {
                // This block needs only the three buttons, not btnExit. Every UIClickSound under a
                // button, including inactive ones, gets the same enabled flag.
                UIClickSound[] tempBtnSounds = instance.btn1.GetComponentsInChildren<UIClickSound>(true);

                foreach (UIClickSound sound in tempBtnSounds)
                {
                    sound.enabled = btn1UseDefaultSound;

                    // A null clip name keeps the prefab's clip, and a non-null one replaces it on
                    // every sound under that button.
                    if (btn1Sound != null)
                    {
                        sound.clipName = btn1Sound;
                    }
                }

                tempBtnSounds = instance.btn2.GetComponentsInChildren<UIClickSound>(true);

                foreach (UIClickSound sound in tempBtnSounds)
                {
                    sound.enabled = btn2UseDefaultSound;
                    if (btn2Sound != null)
                    {
                        sound.clipName = btn2Sound;
                    }
                }


                tempBtnSounds = instance.btn3.GetComponentsInChildren<UIClickSound>(true);

                foreach (UIClickSound sound in tempBtnSounds)
                {
                    sound.enabled = btn3UseDefaultSound;
                    if (btn3Sound != null)
                    {
                        sound.clipName = btn3Sound;
                    }
                }
            }

            // clothing item
            if (clothingItemID != -1)
            {
                // -1 is the only value meaning no item. Any other ID, including 0, shows the
                // thumbnail and its background.
                if (instance.clothingThumbnail)
                {
                    instance.clothingThumbnail.itemID = clothingItemID;

                    // The thumbnail is shown or hidden through its MeshRenderer, not by
                    // deactivating the GameObject, so the ItemThumbnail component stays active.
                    MeshRenderer tempmr = instance.clothingThumbnail.gameObject.GetComponent<MeshRenderer>();

                    if (tempmr)
                    {
                        tempmr.enabled = true;
                    }
                }

                if (instance.thumbnailBackground)
                {
                    instance.thumbnailBackground.enabled = true;
                }
            }
            // no clothing item to display
            else
            {
                // Hides the renderer and background without clearing itemID.
                if (instance.clothingThumbnail)
                {
                    MeshRenderer tempmr = instance.clothingThumbnail.gameObject.GetComponent<MeshRenderer>();

                    if (tempmr)
                    {
                        tempmr.enabled = false;
                    }
                }
                if (instance.thumbnailBackground)
                {
                    instance.thumbnailBackground.enabled = false;
                }
            }

            // price
        
	
			if (btnPrice != 0)
			{
				// Any nonzero price, negative included, enters this branch. Nothing in it runs if
				// diamondCost is unassigned.
				if(instance.diamondCost)
				{
					// The price shows as plain integer text, for example 25 becomes "25".
					instance.diamondCost.Text = btnPrice.ToString();
					// The right button text moves only when the label and the with-price anchor
					// are both assigned. If either is missing, it stays where it is.
					if(instance.txtRightButton && instance.rightButtonPositionWithPrice)
					{
						if(btn3textValueExist && instance.rightButtonPositionWithPrice3Button)
						{
							instance.txtRightButton.gameObject.transform.position = instance.rightButtonPositionWithPrice3Button.transform.position;
						}					
						else
						{
							instance.txtRightButton.gameObject.transform.position = instance.rightButtonPositionWithPrice.transform.position;
						}
					}

                    // With a price shown, btn2 becomes Medium in the three-button layout and Long
                    // otherwise, for example Long for a two-button purchase prompt.
                    UIButtonSize button2Size = instance.btn2.GetComponent<UIButtonSize>();
                    if (button2Size)
                    {
                        if (btn3textValueExist)
                        {
                            button2Size.SetSize(UIButtonSize.ButtonSize.Medium);
                        }
                        else
                        {
                            button2Size.SetSize(UIButtonSize.ButtonSize.Long);
                        }
                    }

                    // Everything under the price label is switched on first, so the loop below can
                    // turn off the unneeded sprites.
                    UITools.EnableRecursive(instance.diamondCost.gameObject, true);

					//Enable only the diamond cost symbol that's needed
                    UISprite[] items = instance.diamondCost.transform.GetComponentsInChildren<UISprite>(true);
                    foreach(UISprite item in items)
                    {
                        // Exact, case-sensitive name match. For example, CostType.Cash keeps only
                        // a child sprite named "Cash" enabled, and any sprite with another name is
                        // disabled, even one that is not a currency icon.
                        if (String.Equals(item.transform.name, costType.ToString()))
                        {
                            item.enabled = true;
                        }
                        else
                        {
                            item.enabled = false;
                        }
                    }
				}
			}
			else if (instance.diamondCost)
			{
				// With no price, the whole price subtree is hidden. The right button text moves to
				// the no-price anchor and btn2 returns to Medium.
				UITools.EnableRecursive(instance.diamondCost.gameObject, false);

				if(instance.txtRightButton && instance.rightButtonPositionWithoutPrice)
				{
					instance.txtRightButton.gameObject.transform.position = instance.rightButtonPositionWithoutPrice.transform.position;
				}
                UIButtonSize button2Size = instance.btn2.GetComponent<UIButtonSize>();
                if (button2Size)
                {
                    button2Size.SetSize(UIButtonSize.ButtonSize.Medium);
                }
			}
        }        
    }

	public override void Show()
	{
		// Adds nothing to the base behavior.
		base.Show();
	}
	
	private void Update()
	{
        // Runs every frame. For example, message "Back in stock in" with a timer reading "02:15"
        // shows "Back in stock in 02:15".
        if (restockTimer != null)
        {
            // The suffix is built from the stored message each time, so the timer text never piles
            // up across frames.
            UpdateMessageText(message + " " + restockTimer.Text);
        }
	}
	
    protected override void Close(bool afterInvoke)
    {
        // Closes only when afterInvoke is true. With false, the pop-up stays open.
        if (afterInvoke)
            Close();
    }

    public override void Close()
    {
        // Any popped entry is discarded and never shown again.
        if (mStack.Count > 0)
        {
            mStack.Pop();          
        }

        // The base class does the actual closing.
        base.Close();
    }
    
	// A subclass that stores data representing parameters of previous invocations of WarningPopUp.Show
    public class WarningPopUpData
    {
        /// <summary>
        /// One complete set of arguments for the longest Show overload that has no priority, stored
        /// as public fields with the same names.
        /// </summary>
        public string message, title;
        public string btn1Text, btn2Text, btn3Text;
        public MessageBox.IconType iconType;
        public bool showExitBtn;
        public MonoBehaviour scriptWithMethodToInvoke;
        public string btn1MethodToInvoke, btn2MethodToInvoke, btn3MethodToInvoke, exitMethodToInvoke;
        public int clothingItemID;
        public UIButtonColor.ColorType btn1Color, btn2Color, btn3Color;
        public int btnPrice;
        public Consumable.CostType costType;
        public RestockTimer restockTimer;
        public bool btn1UseDefaultSound, btn2UseDefaultSound, btn3UseDefaultSound;
        public string btn1Sound, btn2Sound, btn3Sound;

        public WarningPopUpData(string message, string title,
            string btn1Text, string btn2Text, string btn3Text,
            MessageBox.IconType iconType, bool showExitBtn,
            MonoBehaviour scriptWithMethodToInvoke,
            string btn1MethodToInvoke, string btn2MethodToInvoke, string btn3MethodToInvoke, string exitMethodToInvoke,
            int clothingItemID, UIButtonColor.ColorType btn1Color, UIButtonColor.ColorType btn2Color, UIButtonColor.ColorType btn3Color,
            int btnPrice, Consumable.CostType costType, RestockTimer restockTimer,
            bool btn1UseDefaultSound, bool btn2UseDefaultSound, bool btn3UseDefaultSound,
            string btn1Sound, string btn2Sound, string btn3Sound
            )
        {
            this.message = message;
            this.title = title;
            this.btn1Text = btn1Text;
            this.btn2Text = btn2Text;
            this.btn3Text = btn3Text;
            this.iconType = iconType;
            this.showExitBtn = showExitBtn;
            this.scriptWithMethodToInvoke = scriptWithMethodToInvoke;
            this.btn1MethodToInvoke = btn1MethodToInvoke;
            this.btn2MethodToInvoke = btn2MethodToInvoke;
            this.btn3MethodToInvoke = btn3MethodToInvoke;
            this.exitMethodToInvoke = exitMethodToInvoke;
            this.clothingItemID = clothingItemID;
            this.btn1Color = btn1Color;
            this.btn2Color = btn2Color;
            this.btn3Color = btn3Color;
            this.btnPrice = btnPrice;
            this.costType = costType;
            this.restockTimer = restockTimer;
            this.btn1UseDefaultSound = btn1UseDefaultSound;
            // Logs the field before it is assigned, so it prints the default false next to the
            // incoming value.
            Debug.Log(this.btn2UseDefaultSound + " " + btn2UseDefaultSound);
            this.btn2UseDefaultSound = btn2UseDefaultSound;
            this.btn3UseDefaultSound = btn3UseDefaultSound;
            this.btn1Sound = btn1Sound;
            this.btn2Sound = btn2Sound;
            this.btn3Sound = btn3Sound;
        }
    }
}
