/*
 * Runs the merge menu. On its first Update it registers itself as the static Instance, finds its
 * recipe grid, and disables it; the grid is enabled only while OnState reports the window open.
 * Show refreshes the stat panel and then signals the opened state through SendMessage. Hide
 * signals the closed state, and OnClickBack and Close also clear the grid. RefreshStats reads the
 * static buff state MergeItem writes, plus the player's clothing, to draw the active style slots,
 * buff numbers and colored stat totals.
 */
using UnityEngine;
using System.Xml.Serialization;

[AddComponentMenu("Scripts/UI/Jobs/Job Listings Controller")]
public class MergeListingsController : MenuController
{
    public GameObject scrollList;

    public BoxCollider closeButton;

    Clothing clothes;
    public SpriteText txtCasual;
    public SpriteText txtNightlife;
    public SpriteText txtFormal;
    public SpriteText txtBattlesLeft;
    public SpriteText txtBuffLeft;
    public SpriteText txtBuffCentre;
    public SpriteText txtBuffRight;
    public UISprite styleLeft;
    public UISprite styleCentre;
    public UISprite styleRight;
    /// <summary>
    /// Public so MergeItem.DoMerge can play the per-style sparkles through Instance.
    /// </summary>
    public Animation casualSparkleGold;
    public Animation casualSparklePink;
    public Animation nightlifeSparkleGold;
    public Animation nightlifeSparklePink;
    public Animation formalSparkleGold;
    public Animation formalSparklePink;
    public Animation sparkleLeftGold;
    public Animation sparkleCentreGold;
    public Animation sparkleRightGold;
    public Animation sparkleLeftPink;
    public Animation sparkleCentrePink;
    public Animation sparkleRightPink;


    /// <summary>
    /// Set by the first Update rather than Awake, so Instance stays null until this object has
    /// updated once.
    /// </summary>
    private static MergeListingsController mInstance = null;
    public static MergeListingsController Instance
    {
        get { return mInstance; }
    }


    private GameObject mTutorialHint;
    private GridOfRecipes mGrid = null;
    /// <summary>
    /// Takes the first GridOfRecipes found among the children, inactive ones included, and disables
    /// it until the opened state arrives.
    /// </summary>
    private void Update()
    {
        if (mInstance == null)
        {
            mInstance = this;
            GridOfRecipes[] grids = GetComponentsInChildren<GridOfRecipes>(true);

            if (grids != null && grids.Length > 0)
            {
                mGrid = grids[0];
            }
            if (mGrid)
                mGrid.enabled = false;
        }

    }

    /// <summary>
    /// Clears Instance only while it still points to this object, so a newer controller keeps its
    /// registration.
    /// </summary>
    private void OnDestroy()
    {
        if (mInstance == this)
        {
            mInstance = null;
        }
    }

    /// <summary>
    /// Receives the state that Show and Hide send through SendMessage; any state other than Opened
    /// disables the grid.
    /// </summary>
    private void OnState(int state)
    {

        NativeUtils.NativeLog("MergeListingsController::OnState");

        if (state == UISlidingWindow.State.Opened)
        {
            if (mGrid)
                mGrid.enabled = true;
        }
        else
        {
            if (mGrid)
                mGrid.enabled = false;
        }


    }
    public override void Show()
    {
        base.Show();

        RefreshStats();
        // RefreshStats runs before the opened state enables the grid, so the stat panel is already
        // current.
        gameObject.SendMessage("OnState", UISlidingWindow.State.Opened, SendMessageOptions.DontRequireReceiver);
    }

    public override void Hide()
    {
        base.Hide();

        gameObject.SendMessage("OnState", UISlidingWindow.State.Closed, SendMessageOptions.DontRequireReceiver);
    }

    public void OnClickBack()
    {
        Hide();
        ClearGrid();
    }

    /// <summary>
    /// Spawns the hint only if it has not been shown yet and the completed quests include the
    /// tutorial's job quest id. It then sets tutorialIGMHintShowed so later closes skip the check.
    /// This check runs before base.Close.
    /// </summary>
    public override void Close()
    {
        if (PlayerStats.Instance && !PlayerStats.Instance.tutorialIGMHintShowed)
        {
            Profile pro = Profile.Instance;

            if (pro && TutorialController.Instance)
            {
                PlayerQuests quest = PlayerQuests.Instance;

                if (quest && quest.questsCompleted.Count > 0)
                {
                    foreach (int id in quest.questsCompleted)
                    {
                        if (id == TutorialController.Instance.jobQuestID)
                        {
                            ShowTutorialHint();
                            PlayerStats.Instance.tutorialIGMHintShowed = true;
                        }
                    }
                }
            }
        }
        
        base.Close();
        ClearGrid();
    }
    
    /// <summary>
    /// A null style or buff is skipped, but both sparkles must be non-null, and each plays only if
    /// its GameObject is active. The text is the static MergeItem.buffValue, so every slot shows
    /// the same number.
    /// </summary>
    public void ShowStyleSprites(UISprite style, SpriteText buff, Rect texRect, Animation sparkleGold, Animation sparklePink)
    {
        if (style)
        {
            style.enabled = true;
            style.textureRect = texRect;
        }
        if (buff){
            buff.Text = MergeItem.buffValue.ToString();
        }
        if (sparkleGold.gameObject.active)
        {
            sparkleGold.Play();
        }
        if (sparklePink.gameObject.active)
        {
            sparklePink.Play();
        }

    }

    /// <summary>
    /// Resets all three slots to hidden and blank. Then, only while Clothing.isBuffActive, it fills
    /// the centre slot for a single-style gem or the left and right slots for a two-style gem. The
    /// three rects equal MergeItem's style icon rects: rectBlue is Orange's, rectGreen is Green's
    /// and rectRed is Red's. So Teal, for example, shows rectBlue on the left and rectGreen on the
    /// right.
    /// </summary>
    public void RefreshStats()
    {
        txtBattlesLeft.Text = Clothing.buffedBattlesLeft.ToString();
        clothes = PlayerClothes.Instance.clothing;
        //Ensure all buff text is blank and all buff images are turned off
        txtBuffLeft.Text = string.Empty;
        txtBuffCentre.Text = string.Empty;
        txtBuffRight.Text = string.Empty;
        styleCentre.enabled = false;
        styleLeft.enabled = false;
        styleRight.enabled = false;
        Rect rectBlue = new Rect(2, 2, 65, 67);
        Rect rectGreen = new Rect(158, 203, 43, 51);
        Rect rectRed = new Rect(2, 204, 62, 50);
        if (Clothing.isBuffActive){
            switch (MergeItem.buffGemType)
            {
                case MergeItem.TypesOfGems.Orange:
                    ShowStyleSprites(styleCentre, txtBuffCentre, rectBlue, sparkleCentreGold, sparkleCentrePink);
                    break;
                case MergeItem.TypesOfGems.Green:
                    ShowStyleSprites(styleCentre, txtBuffCentre, rectGreen, sparkleCentreGold, sparkleCentrePink);
                    break;
                case MergeItem.TypesOfGems.Red:
                    ShowStyleSprites(styleCentre, txtBuffCentre, rectRed, sparkleCentreGold, sparkleCentrePink);
                    break;
                case MergeItem.TypesOfGems.Purple:
                    ShowStyleSprites(styleLeft, txtBuffLeft, rectGreen, sparkleLeftGold, sparkleLeftPink);
                    ShowStyleSprites(styleRight, txtBuffRight, rectRed, sparkleRightGold, sparkleRightPink);
                    break;
                case MergeItem.TypesOfGems.Teal:
                    ShowStyleSprites(styleLeft, txtBuffLeft, rectBlue, sparkleLeftGold, sparkleLeftPink);
                    ShowStyleSprites(styleRight, txtBuffRight, rectGreen, sparkleRightGold, sparkleRightPink);
                    break;
                case MergeItem.TypesOfGems.Blue:
                    ShowStyleSprites(styleLeft, txtBuffLeft, rectBlue, sparkleLeftGold, sparkleLeftPink);
                    ShowStyleSprites(styleRight, txtBuffRight, rectRed, sparkleRightGold, sparkleRightPink);
                    break;
            }
        }

        // Each stat turns blue when its buff field is above zero and black otherwise, while the
        // numbers come from the clothing's base stats.
        if (clothes.buffCasual > 0)
        {
            txtCasual.color = Color.blue;
        }
        else
        {
            txtCasual.color = Color.black;
        }
        if (clothes.buffNightlife > 0)
        {
            txtNightlife.color = Color.blue;
        }
        else
        {
            txtNightlife.color = Color.black;
        }
        if (clothes.buffFormal > 0)
        {
            txtFormal.color = Color.blue;
        }
        else
        {
            txtFormal.color = Color.black;
        }

        txtCasual.Text = clothes.casual.ToString();
        txtNightlife.Text = clothes.nightlife.ToString();
        txtFormal.Text = clothes.formal.ToString();
    }

    private void ClearGrid()
    {
        if (mGrid)
        {
            mGrid.Clear();
        }
    }

    /// <summary>
    /// Instantiates the smartphone hint prefab at local z -720 and sets its message text. It then
    /// points the OK button's UISendMessage at this object's DismissTutorial by name and moves the
    /// background collider down 50 units. Each step is skipped when its part is missing.
    /// </summary>
    private void ShowTutorialHint()
    {
        SmartphoneUIController smartPhone = SmartphoneUIController.Instance;
        if (smartPhone != null && smartPhone.tutorialHintPrefab != null)
        {
            mTutorialHint = GameObject.Instantiate(smartPhone.tutorialHintPrefab) as GameObject;

            if (mTutorialHint)
            {
                mTutorialHint.transform.localPosition = new Vector3(0, 0, -720f);

                //Set the tutorial text
                TutorialMessage message = mTutorialHint.GetComponent<TutorialMessage>();

                if (message)
                {
                    SpriteText textGO = message.txtMessage;

                    if (textGO)
                    {
                        textGO.Text = LocalizationText.GetText("TUTORIAL_HOW_TO_REACH_INGAME_MENU");
                    }

                    GameObject btnOkay = message.btnOkay;
                    if (btnOkay)
                    {
                        UISendMessage send = btnOkay.GetComponentInChildren<UISendMessage>();
                        if (send)
                        {
                            send.targetGO = gameObject;
                            send.methodName = "DismissTutorial";
                        }
                    }

                    BoxCollider bgCollider = message.backgroundCollider;
                    if (bgCollider)
                    {  
                        bgCollider.transform.Translate(0, -50, 0);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Destroys the hint only if it still exists, so repeated OK clicks do nothing more.
    /// </summary>
    private void DismissTutorial()
    {
        if (mTutorialHint)
        {
            UnityEngine.GameObject.Destroy(mTutorialHint);
        }
    }
}
