using UnityEngine;
using System.Collections;

/// <summary>
/// The scripted tutorial style battle: points the player to the Showdown button, then lets her
/// strike a style pose (scored 10 by StyleBattle) and finish with the Nasty Gossip special move
/// (scored 30), and afterwards shows how to post the win on the blog. Lives under the
/// TutorialController, which enables it for the battle part of the tutorial. Parts are hidden by
/// moving them off screen, as the other tutorial windows do.
/// </summary>
[AddComponentMenu("Scripts/Tutorial/Battle")]
public class TutorialBattleController : MonoBehaviour
{
	static TutorialBattleController mInstance = null;
	public static TutorialBattleController Instance
	{
		get { return mInstance; }
	}

	public SpriteText mainMessageField;
	public EZFake window;
	// points at the button to press
	public UISprite arrow;
	// point at the blog post choices
	public UISprite[] blogArrows = new UISprite[0];
	// darkens the battle screen around the button to press
	public GameObject overlay;

	// text keys for each step
	public string showdownText = "TUTORIAL_BATTLE_1";
	public string stylePoseText = "TUTORIAL_BATTLE_2";
	public string specialMoveText = "TUTORIAL_BATTLE_3";
	public string blogPostText = "TUTORIAL_BATTLE_4";

	/// <summary>
	/// Counts the player's scripted hits; StyleBattle reads it and moves it from 0 to 1 on the
	/// first hit.
	/// </summary>
	[HideInInspector]
	public int attackNum = 0;

	/// <summary>
	/// Set by StyleBattle once a style pose has been struck, so the next turn teaches the special
	/// move.
	/// </summary>
	[HideInInspector]
	public bool useSpecialMove = false;

	Vector3 mAwayPos = new Vector3(1000, 0, 0);
	Vector3 mArrowMovPos = new Vector3(0, 5, 0);
	float mArrowMovFactor = 5.0f;
	// the arrow sits above the button it points at
	Vector3 mArrowOffset = new Vector3(0, 0.4f, -0.05f);

	Vector3 mWindowPos;
	Vector3 mMessagePos;

	void Awake()
	{
		if (mInstance == null)
		{
			mInstance = this;
		}

		// The window keeps the place it has in the prefab whenever it is shown again.
		if (window)
			mWindowPos = window.transform.localPosition;
		if (mainMessageField)
		{
			mMessagePos = mainMessageField.transform.localPosition;
			mainMessageField.Text = string.Empty;
		}

		MoveAwayTutorial();
		MoveAwayArrows();
		RemoveOverLay();
	}

	void OnDestroy()
	{
		if (mInstance == this)
		{
			mInstance = null;
		}
	}

	/// <summary>
	/// Started by NPCClick when the battle opponent is tapped: waits a frame for the NPC pop-up to
	/// open, then points at its Showdown button.
	/// </summary>
	public IEnumerator StartShowDown()
	{
		yield return null;

		ShowMessage(showdownText);

		NPCPopUp popUp = NPCPopUp.Instance;
		if (popUp && popUp.btnAction)
		{
			PointArrowAt(arrow, popUp.btnAction.gameObject);
		}
	}

	/// <summary>
	/// The tutorial battle has begun: only the style pose button is live.
	/// </summary>
	public void StartBattle()
	{
		attackNum = 0;
		useSpecialMove = false;

		TeachButton(StyleBattleUIController.Instance ? StyleBattleUIController.Instance.button1 : null,
			StyleBattleUIController.Instance ? StyleBattleUIController.Instance.button1Text : null, stylePoseText);
	}

	/// <summary>
	/// The player's turn has come back. After a style pose the special move is taught; otherwise
	/// the style pose is asked for again.
	/// </summary>
	public void UseSpecialAction()
	{
		StyleBattleUIController sbc = StyleBattleUIController.Instance;
		if (useSpecialMove)
		{
			TeachButton(sbc ? sbc.button2 : null, sbc ? sbc.button2Text : null, specialMoveText);
		}
		else
		{
			TeachButton(sbc ? sbc.button1 : null, sbc ? sbc.button1Text : null, stylePoseText);
		}
	}

	/// <summary>
	/// Points the blog arrows at the three blog post choices of the quest pop-up.
	/// </summary>
	public void PostToBlog()
	{
		QuestUIController quest = QuestUIController.Instance;
		if (quest == null)
		{
			return;
		}

		SpriteText[] choices = { quest.positiveBlog, quest.neutralBlog, quest.negativeBlog };
		for (int i = 0; i < blogArrows.Length && i < choices.Length; ++i)
		{
			if (blogArrows[i] && choices[i])
			{
				PointArrowAt(blogArrows[i], choices[i].gameObject);
			}
		}
	}

	/// <summary>
	/// Shows the window telling the player to post her win on the blog.
	/// </summary>
	public void ExplainBlogPost()
	{
		ShowMessage(blogPostText);
	}

	/// <summary>
	/// Hides the window, its message and the button arrow.
	/// </summary>
	public void MoveAwayTutorial()
	{
		if (window)
			window.transform.localPosition = mAwayPos;
		if (mainMessageField)
			mainMessageField.transform.localPosition = mAwayPos;
		if (arrow)
			MoveAway(arrow);
	}

	/// <summary>
	/// Hides the blog arrows.
	/// </summary>
	public void MoveAwayArrows()
	{
		foreach (UISprite blogArrow in blogArrows)
		{
			if (blogArrow)
				MoveAway(blogArrow);
		}
	}

	public void RemoveOverLay()
	{
		if (overlay)
			overlay.SetActiveRecursively(false);
	}

	/// <summary>
	/// Ends the battle tutorial: every part is hidden and this controller stops.
	/// </summary>
	public void CloseTutorial()
	{
		MoveAwayTutorial();
		MoveAwayArrows();
		RemoveOverLay();
		attackNum = 0;
		useSpecialMove = false;
		enabled = false;
	}

	/// <summary>
	/// Greys every battle button, then makes btn the only live one and points at it.
	/// </summary>
	private void TeachButton(GameObject btn, SpriteText text, string messageKey)
	{
		StyleBattleUIController sbc = StyleBattleUIController.Instance;
		if (sbc)
		{
			sbc.DisableButtons();
			sbc.DisableButtonClicking(sbc.button1);
			sbc.DisableButtonClicking(sbc.button2);
			sbc.DisableButtonClicking(sbc.button3);
			sbc.DisableButtonClicking(sbc.button5);
			if (btn)
			{
				sbc.EnableButton(btn, text);
			}
		}

		if (overlay)
			overlay.SetActiveRecursively(true);

		ShowMessage(messageKey);

		if (btn)
		{
			PointArrowAt(arrow, btn);
		}
	}

	private void ShowMessage(string key)
	{
		if (window)
			window.transform.localPosition = mWindowPos;
		if (mainMessageField)
		{
			mainMessageField.transform.localPosition = mMessagePos;
			mainMessageField.Text = LocalizationText.GetText(key);
		}
	}

	/// <summary>
	/// Places the arrow just above the target and sets it bobbing. Any old bobbing is removed
	/// first, so two motions never stack.
	/// </summary>
	private void PointArrowAt(UISprite pointer, GameObject target)
	{
		if (pointer == null || target == null)
		{
			return;
		}

		SineMovement[] sm = pointer.GetComponents<SineMovement>();
		foreach (SineMovement smv in sm)
		{
			DestroyImmediate(smv);
		}
		pointer.transform.position = target.transform.position + mArrowOffset;
		SineMovement smObj = pointer.gameObject.AddComponent<SineMovement>();
		smObj.movement = mArrowMovPos;
		smObj.factor = mArrowMovFactor;
	}

	private void MoveAway(UISprite pointer)
	{
		SineMovement[] sm = pointer.GetComponents<SineMovement>();
		foreach (SineMovement smv in sm)
		{
			DestroyImmediate(smv);
		}
		pointer.transform.localPosition = mAwayPos;
	}
}
