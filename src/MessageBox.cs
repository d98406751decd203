/*
 * A popup with up to three labelled buttons, an exit button, a title, and a message shown either
 * alone or beside one of several icons. Show pushes the popup and SetMessage fills it in. Each
 * button's UIInvokeWhenClicked calls back into this box, which closes itself around a by-name call
 * to the method stored for that button on the script passed to SetMessage. The stored method names
 * also decide IsExitGame, IsRunningLow and what the back key does.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("Scripts/UI/MessageBox")]
public class MessageBox : PopUp
{
	/// <summary>
	/// Each value's name is matched against the GameObject names of the widgets in icons. None
	/// selects the plain message text instead of the icon variant.
	/// </summary>
	public enum IconType
	{
		BadHairDay,
		BoyfriendMotivation,
		Coins,	
		ConfidenceDrinkMedium,
		ConfidenceDrinkSmall,
		Confidence,
		Diamonds,	
		EnergyDrinkMedium,
		EnergyDrinkSmall,
		Energy,
		FashionTip,
		NastyGossip,
		BlogPosted,
		Clothing,
		ClothingHanger,
		Restock,
		None,
	}
	
	public GameObject root;	
	public GameObject btn1;
	public GameObject btn2;
	public GameObject btn3;
	public GameObject btnExit;
	
	public SpriteText txtMessage;
	public SpriteText txtMessageWithIcon;
	public SpriteText txtTitle;
	
	public List<UIWidget> icons;
	
	
	/// <summary>
	/// Target of every button's stored method name. It is replaced on each SetMessage call.
	/// </summary>
	private MonoBehaviour mScriptWithMethodToInvoke;
	
	/// <summary>
	/// There is one wrapper per button. A wrapper whose button is unassigned still records a method
	/// name, so the name checks below keep working.
	/// </summary>
	private MessageBoxButton mBtn1 = new MessageBoxButton();
	private MessageBoxButton mBtn2 = new MessageBoxButton();
	private MessageBoxButton mBtn3 = new MessageBoxButton();
	private MessageBoxButton mBtnExit = new MessageBoxButton();
		
	/// <summary>
	/// Buttons are wired to this box's own click handlers rather than to the caller's script, and
	/// the popup starts hidden.
	/// </summary>
	public void Awake()
	{
		if(btn1)
		{
			mBtn1.Init(btn1, this, "OnClickBtn1");
		}
		
		if(btn2)
		{
			mBtn2.Init(btn2, this, "OnClickBtn2");
		}
		
		if(btn3)
		{
			mBtn3.Init(btn3, this, "OnClickBtn3");
		}
		
		if(btnExit)
		{
			mBtnExit.Init(btnExit, this, "OnClickExit");
		}
		
		Hide();
	}
	
	public void SetMessage(string message, string title, string btn1Text, string btn2Text, string btn3Text,
							IconType iconType, bool showExitBtn, MonoBehaviour scriptWithMethodToInvoke,
							string btn1MethodToInvoke, string btn2MethodToInvoke, string btn3MethodToInvoke,
							string exitMethodToInvoke)
	{
		if(txtTitle)
		{
			txtTitle.Text = title;
		}
	
		// A button is shown only when its text is neither null nor empty. The exit button has no
		// label, so its visibility comes from showExitBtn alone.
		bool showBtn1 = (false == string.IsNullOrEmpty(btn1Text));
		bool showBtn2 = (false == string.IsNullOrEmpty(btn2Text));
		bool showBtn3 = (false == string.IsNullOrEmpty(btn3Text));
		mBtn1.Set(btn1Text, showBtn1, btn1MethodToInvoke);
		mBtn2.Set(btn2Text, showBtn2, btn2MethodToInvoke);
		mBtn3.Set(btn3Text, showBtn3, btn3MethodToInvoke);
		mBtnExit.Set(null, showExitBtn, exitMethodToInvoke);
		
		mScriptWithMethodToInvoke = scriptWithMethodToInvoke;

		// Update the icons
		if (null != this.icons)
		{
			// A widget is enabled only if its name equals the enum name, for example a widget
			// named Diamonds for IconType.Diamonds. Every other icon is disabled.
			foreach (UIWidget icon in this.icons)
			{
				if (null != icon)
				{
					// Enable only the icon that matches our icon type
					UITools.EnableRecursive(icon.gameObject, icon.name == iconType.ToString());
				}
			}
		}
		
		// Japanese, Korean, Chinese and Russian each get a fixed font. Other languages pick the
		// small or medium font from the on-screen character size.
		if(txtMessage)
		{
			if(LocalizationText.Language == Languages.JA)
			{
				txtMessage.SetFont(LocalizeSpriteText.MatisseTextMedium);
			}
			else if(LocalizationText.Language == Languages.KO)
			{
				txtMessage.SetFont(LocalizeSpriteText.EunjinBTextMedium);
			}
			else if (LocalizationText.Language == Languages.ZH)
			{
				txtMessage.SetFont(LocalizeSpriteText.WenQuanYiTextMedium);
			}
			else if(LocalizationText.Language == Languages.RU)
			{
				txtMessage.SetFont(LocalizeSpriteText.PT_SansTextMedium);
			}
			else
			{	int j = 1;
				// This is character size times the length of the x/y world scale. With
				// characterSize 2 and lossy scale (1,1), the result is 2 × 1.414 ≈ 2.83, which is
				// below 4, so the small font is used. characterSize 3 gives about 4.24 and the
				// medium font.
				float scaleFactor = j*txtMessage.characterSize * new Vector2(gameObject.transform.lossyScale.x, gameObject.transform.lossyScale.y).magnitude;
				// A result under 0.01 becomes 0.5, which still selects the small font.
				if(scaleFactor<0.01) scaleFactor = (0.01f*50);
				
				if(scaleFactor < 4f)
				{
					txtMessage.SetFont(LocalizeSpriteText.AyitaTextSmall);
				}
				else
				{
					txtMessage.SetFont(LocalizeSpriteText.AyitaTextMedium);	
				}
			}
		}
		
		if(txtMessageWithIcon)
		{
			if(LocalizationText.Language == Languages.JA)
			{
				txtMessageWithIcon.SetFont(LocalizeSpriteText.MatisseTextMedium);
			}
			else if(LocalizationText.Language == Languages.KO)
			{
				txtMessageWithIcon.SetFont(LocalizeSpriteText.EunjinBTextMedium);
			}
			else if (LocalizationText.Language == Languages.ZH)
			{
				txtMessageWithIcon.SetFont(LocalizeSpriteText.WenQuanYiTextMedium);
			}
			else if(LocalizationText.Language == Languages.RU)
			{
				txtMessageWithIcon.SetFont(LocalizeSpriteText.PT_SansTextMedium);
			}
			else
			{
				int i=1;
				float scaleFactor = i*txtMessageWithIcon.characterSize * new Vector2(gameObject.transform.lossyScale.x, gameObject.transform.lossyScale.y).magnitude;
				if(scaleFactor<0.01) scaleFactor = (0.01f*50);
				
				if(scaleFactor < 4f)
				{
					txtMessageWithIcon.SetFont(LocalizeSpriteText.AyitaTextSmall);
				}
				else
				{
					txtMessageWithIcon.SetFont(LocalizeSpriteText.AyitaTextMedium);	
				}
			}
		}
		
		// With an icon, the message goes into the icon text and the plain text is hidden; without
		// one it is the reverse, so only one message text is visible.
		if(iconType != IconType.None)
		{
			if(txtMessageWithIcon)
			{
				txtMessageWithIcon.Text = message;
			}

			if(txtMessage)
			{
				txtMessage.Hide(true);
			}

			if(txtMessageWithIcon)
			{
				txtMessageWithIcon.Hide(false);
			}
		}
		else
		{
			if(txtMessage)
			{
				txtMessage.Text = message;
			}

			if(txtMessageWithIcon)
			{
				txtMessageWithIcon.Hide(true);
			}

			if(txtMessage)
			{
				txtMessage.Hide(false);
			}
		}
	}
	
	public virtual void Show(string message, string title, string btn1Text, string btn2Text, string btn3Text,
							IconType iconType, bool showExitBtn, MonoBehaviour scriptWithMethodToInvoke,
							string btn1MethodToInvoke, string btn2MethodToInvoke, string btn3MethodToInvoke,
							string exitMethodToInvoke)
	{
		// Push comes before filling in the content, so SetMessage runs on a popup that is already
		// on the stack.
		Push();
		SetMessage(message, title, btn1Text, btn2Text, btn3Text, iconType, showExitBtn, scriptWithMethodToInvoke, 
					btn1MethodToInvoke, btn2MethodToInvoke, btn3MethodToInvoke, exitMethodToInvoke);
	}
	
	public override void Show()
	{
		if(root)
		{
			root.SetActiveRecursively(true);
		}
	}
	
	public override void Hide()
	{
		if(root)
		{
			root.SetActiveRecursively(false);
		}
	}
	
	/// <summary>
	/// Close(false) and Close(true) bracket the callback. Depending on destroyOnPop, the popup is
	/// popped either before or after the stored method is invoked, once per click.
	/// </summary>
	void OnClickBtn1()
	{
		Close(false);

		mBtn1.OnClick(mScriptWithMethodToInvoke);
		
		Close(true);
		
		// Also closes the warning popup when its title equals the localized ONLINE_SNS_IXTAREXLIVE
		// text.
		if(WarningPopUp.Instance && WarningPopUp.Instance.txtTitle.text.Equals(LocalizationText.GetText("ONLINE_SNS_IXTAREXLIVE")))
		{
			WarningPopUp.Instance.Close();	
		}
	}
	
	void OnClickBtn2()
	{
		// The purse menu is hidden both before and after the callback while the warning popup
		// shows the breakup warning title.
		if(WarningPopUp.Instance && WarningPopUp.Instance.txtTitle.text.Equals(LocalizationText.GetText("BOY_MANAGEMENT_BREAKUP_WARNING_TITLE")))
		{
			PurseMenuController.Instance.Hide();
		}
	
		// When offline and this button reads SHARE, both closes are skipped, so the box stays open
		// while the callback runs.
		if((Application.internetReachability == NetworkReachability.NotReachable) && mBtn2.txtLabel.Text == "SHARE")
		{
			Debug.Log ("Skip close false");
		}
		else
		{
			Close(false);
		}

		mBtn2.OnClick(mScriptWithMethodToInvoke);
		
		if((Application.internetReachability == NetworkReachability.NotReachable) && mBtn2.txtLabel.Text == "SHARE")
		{
			Debug.Log ("Skip close true");
		}
		else
		{
			Close(true);
		}
		
		if(WarningPopUp.Instance && WarningPopUp.Instance.txtTitle.text.Equals(LocalizationText.GetText("BOY_MANAGEMENT_BREAKUP_WARNING_TITLE")))
		{
			PurseMenuController.Instance.Hide();
			
			// Confirming the breakup with YES ends the relationship and then opens the boyfriend
			// view through the HUD.
			if(mBtn2.txtLabel.Text.Equals("YES"))
			{
				BFManager.Instance.EndRelationship(true);
				HUDController.Instance.OnMyBoyfriendClick();
			}
		}
	}
	
	void OnClickBtn3()
	{
		bool closedWarning = false;
		
		// The condition groups as (consumable menu active) or (HUD exists). If the warning popup
		// is open and its title and button-3 label match none of the three listed texts, that
		// warning is closed and this button's own callback is skipped.
		if(ConsumableMenuController.Instance && ConsumableMenuController.Instance.IsActive() || HUDController.Instance)
		{
			if(WarningPopUp.Instance && !WarningPopUp.Instance.txtTitle.text.Equals(LocalizationText.GetText("EXTRA_TEXT_020")) && !WarningPopUp.Instance.txtTitle.text.Equals(LocalizationText.GetText("NEWFEATURES_TEXT_10")) && !WarningPopUp.Instance.mBtn3.txtLabel.Text.Equals(LocalizationText.GetText("EXTRA_TEXT_068")))
			{
				WarningPopUp.Instance.Close();
				closedWarning = true;
			}
		}
		
		if(!closedWarning)
		{
			EventListingsController.Instance.Hide();
			
			// A DO JOB label first hides the stats, collections, achievements, boyfriend
			// collection and settings menus.
			if(mBtn3.txtLabel.Text.Equals ("DO JOB"))
			{
				MyStatsController.Instance.Hide();
				CelebrityCollectionsController.Instance.Hide();
				AchievementsMenuController.Instance.Hide();
				BoyfriendCollectionController.Instance.Hide();
				SettingsMenuController.Instance.Hide();
			}
			
			Close(false);
			
			mBtn3.OnClick(mScriptWithMethodToInvoke);
			
			Close(true);
		}
		
		if(WarningPopUp.Instance && WarningPopUp.Instance.txtTitle.text.Equals(LocalizationText.GetText("EXTRA_TEXT_020")))
		{
			BFGUI.Instance.Hide();
		}
		
		if(WarningPopUp.Instance && WarningPopUp.Instance.txtTitle.text.Equals(LocalizationText.GetText("ONLINE_SNS_IXTAREXLIVE")))
		{
			WarningPopUp.Instance.Close();	
		}
	}
	
	void OnClickExit()
	{
		Close(false);
		
		mBtnExit.OnClick(mScriptWithMethodToInvoke);
		
		Close(true);
	}
	
	/// <summary>
	/// True only when button 2's stored method name is exactly ExitGame.
	/// </summary>
	public override bool IsExitGame()
	{
		bool exitApp = false;

		if(mBtn2.GetMethodToInvoke() != null)
		{
			if(mBtn2.GetMethodToInvoke().Equals("ExitGame"))
			{
				exitApp = true;
			}
		}

		return exitApp;
	}
	
	/// <summary>
	/// True only for the pairing of OnClickOkay on button 1 with OnClickGoToInventory on button 2.
	/// </summary>
	public override bool IsRunningLow()
	{
		bool isRunningLow = false;
		
		if(	mBtn1.GetMethodToInvoke() != null && 
			mBtn2.GetMethodToInvoke() != null)
		{
			if(mBtn1.GetMethodToInvoke().Equals("OnClickOkay") &&
				mBtn2.GetMethodToInvoke().Equals("OnClickGoToInventory"))
			{
				isRunningLow = true;
			}
		}
		
		return isRunningLow;
	}

	/// <summary>
	/// With no button methods, back just hides the box, and an ExitGame button 2 is pressed.
	/// Otherwise button 1 is pressed, but only if button 2 also has a method, so a box whose only
	/// method is on button 1 or 3 ignores back.
	/// </summary>
	public override void OnClickBack()
	{
		if(	mBtn1.GetMethodToInvoke() == null &&
			mBtn2.GetMethodToInvoke() == null &&
			mBtn3.GetMethodToInvoke() == null
			)
		{
			Hide();
		}
		else if(mBtn2.GetMethodToInvoke() != null)
		{
			if(mBtn2.GetMethodToInvoke().Equals("ExitGame"))
			{
				OnClickBtn2();
			}
			else if(mBtn1.GetMethodToInvoke() != null)
			{
				OnClickBtn1();
			}
		}
	}
	
	/// <summary>
	/// With destroyOnPop, the pop waits for the afterInvoke call so the box still exists while the
	/// callback runs. Otherwise it pops on the first call, before the callback.
	/// </summary>
	protected virtual void Close(bool afterInvoke)
	{
		if(destroyOnPop)
		{
			if(afterInvoke)
			{
				Close();
			}
		}else
		{
			if(!afterInvoke)
			{
				Close();
			}
		}
	}
	
	public virtual void Close()
	{
		Pop();
	}
	
	/// <summary>
	/// Only the icon variant is updated; the plain message text is left unchanged.
	/// </summary>
	public void UpdateMessageText(string text)
	{
		if(txtMessageWithIcon)
		{
			txtMessageWithIcon.Text = text;
		}
	}
	
	
	
	private class MessageBoxButton
	{
		private GameObject mBtn;
		private UIInvokeWhenClicked mBtnInvoke;
		private string mMethodToInvoke;
		public SpriteText txtLabel;
		private LocalizeSpriteText localizeSpriteText;
		
		/// <summary>
		/// The click component is pointed at this MessageBox's handler, not at the caller's script.
		/// The label is the first SpriteText found under the button.
		/// </summary>
		public void Init(GameObject btn, MessageBox scriptWithMethodToInvoke, string methodToInvoke)
		{
			mBtn	= btn;
			
			mBtnInvoke = btn.GetComponentInChildren<UIInvokeWhenClicked>();
			if(mBtnInvoke)
			{
				mBtnInvoke.scriptWithMethodToInvoke	= scriptWithMethodToInvoke;
				mBtnInvoke.methodToInvoke 			= methodToInvoke;
			}
			
			txtLabel = btn.GetComponentInChildren<SpriteText>();
			if(txtLabel)
			{
				localizeSpriteText = txtLabel.GetComponent<LocalizeSpriteText>();
			}
		}
		
		public void Set(string text, bool show, string methodToInvoke)
		{
			if(mBtn != null)
			{
				if(txtLabel)
				{
					// Null text becomes empty. An all-caps label is upper-cased, and in French its
					// diacritics are then stripped from the upper-case text.
					txtLabel.Text			= (null != text) ? text : string.Empty;

					if(localizeSpriteText && localizeSpriteText.allCaps)
					{
						txtLabel.Text			= txtLabel.Text.ToUpper();
					
						if(LocalizationText.Language == Languages.FR)
						{
							txtLabel.Text = LocalizeSpriteText.RemoveDiacriticsFromUpperOnly(txtLabel.Text);
						}
					}
				}
				UITools.EnableRecursive(mBtn, show);
			}
			
			// The method name is stored even when no button object is assigned.
			mMethodToInvoke			= methodToInvoke;
		}

		private void Hide()
		{
			if(mBtn)
			{
				UITools.EnableRecursive(mBtn, false);
			}
		}
		
		public void OnClick(MonoBehaviour scriptWithMethodToInvoke)
		{
			if(scriptWithMethodToInvoke != null && string.IsNullOrEmpty(mMethodToInvoke) == false)
			{
				Debug.Log("scriptWithMethodToInvoke != null && !string.IsNullOrEmpty(mMethodToInvoke)");
				
				// MonoBehaviour.Invoke looks up the method by name on the target, with zero delay.
				// Nothing is called if either the target or the name is missing.
				scriptWithMethodToInvoke.Invoke(mMethodToInvoke, 0f);
			}
		}

		/// <summary>
		/// Turns widgets, SpriteText mesh renderers and box colliders under root on or off,
		/// including those on inactive children.
		/// </summary>
		private void EnableRecursive(GameObject root, bool enable)
		{
			UIWidget[] widgets = root.GetComponentsInChildren<UIWidget>(true);

			foreach (UIWidget widget in widgets)
			{
				widget.enabled = enable;
			}

			SpriteText[] spriteTexts = root.GetComponentsInChildren<SpriteText>(true);

			foreach (SpriteText spriteText in spriteTexts)
			{
				MeshRenderer renderer = spriteText.GetComponent<MeshRenderer>();

				if(renderer)
				{
					renderer.enabled = enable;
				}
			}

			BoxCollider[] colliders = root.GetComponentsInChildren<BoxCollider>(true);

			foreach (BoxCollider collider in colliders)
			{
				collider.enabled = enable;
			}
		}

		public string GetMethodToInvoke()
		{
			return mMethodToInvoke;
		}
	}
}
