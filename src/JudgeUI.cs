using UnityEngine;

/// <summary>
/// UI for the Judge! Contest
/// </summary>
public class JudgeUI : MonoBehaviour
{
	public SpriteText castMoreVotesText;
	public SpriteText castMoreVotesReward;
	public SpriteText topTitle;
	public SpriteText bottomTitle;
	
	public GameObject nextButton;

	/// <summary>
	/// The flow is SelectContestants → WaitForContestants → WaitForVote → Voting → VotedLeft or
	/// VotedRight → Next, which leads either back to SelectContestants or to the reward and Exit.
	/// </summary>
	private enum State
	{
		SelectContestants,		// choose contestants from among likes
		WaitForContestants,		// waiting for server to respond with the chosen contestants
		DressContestants,		// describing what the contestants are wearing
		WaitForVote,			// waiting for user input
		Voting,					// busy submitting vote
		VotedLeft, 				// the player voted for the contestant on the left
		VotedRight,				// the player voted for the contestant on the right
		Exit,					// user is exiting the UI
	}
	
	private enum ContestantState
	{
		Voting,
		Winner,
		Loser,
	}
	
	public DummyNPC leftNPC;
	public UIStateToggle leftResultState;
	public UIStateToggle leftVoteState;
	public SpriteText leftName;
	public GameObject leftNameObject;
  	public SpriteText leftComment;
	public GameObject leftCommentObject;
	public SpriteText leftWinnerStatText;
	public SpriteText leftLoserStatText;
	public GameObject leftFriendBadge;

	public DummyNPC rightNPC;
	public UIStateToggle rightResultState;
	public UIStateToggle rightVoteState;
	public SpriteText rightName;
	public GameObject rightNameObject;
  	public SpriteText rightComment;
	public GameObject rightCommentObject;
	public SpriteText rightWinnerStatText;
	public SpriteText rightLoserStatText;
	public GameObject rightFriendBadge;
	
	private State mState = State.SelectContestants;
	
	private FullScreenBusyIndicator mBusyIndicator = null;
	
	/// <summary>
	/// mIsShowContestants is what is shown. mWantIsShowContestants is what was last asked for, and
	/// UpdateContestants keeps retrying until the two match.
	/// </summary>
	private bool mIsShowContestants = false;
	private bool mWantIsShowContestants = false;
	
	private bool mLeftIsFriend = false;
	private bool mRightIsFriend = false;
	
	private Clothing.ClothingDescription mLeftClothing = null;
	private Clothing.ClothingDescription mRightClothing = null;
	
  	private string mLeftStatText = string.Empty;
  	private string mRightStatText = string.Empty;

  	private string mLeftComment = string.Empty;
  	private string mRightComment = string.Empty;
  
	public static void Load()
	{
		HUDController.Instance.setJudgeState(true);
		LoadingScreen.Load("JudgeUI");
	}
	
	void OnClickPopUpRetrySelectYes()
	{
		// try again
		SetState(State.SelectContestants, true);
	}
	
	void OnClickPopUpRetrySelectNo()
	{
		OnClickBack();
	}
	
	void OnClickPopUpNoContestants()
	{
		OnClickBack();
	}
	
	void OnClickBack()
	{
		Exit();
	}
	
	/// <summary>
	/// Exit is ignored while a vote request is in flight, so the vote callback never arrives after
	/// the UI has left.
	/// </summary>
	void Exit()
	{
		// can't exit while voting
		if(mState != State.Voting)
		{
			HUDController.Instance.setJudgeState(false);
			
			SetState(State.Exit);
			
			if (MenuController.ShowLastMenu())
			{
				MenuController.lastMenu.Show();
			}
			
			LoadingScreen.LoadPrevious();
		}
	}
	
	/// <summary>
	/// Forced so the NPCs and name plates are hidden on every enable, whatever the flags held
	/// before.
	/// </summary>
	void OnEnable()
	{
		// start out with no visible contestants
		ShowContestants(false, true);
				
		// start our state machine
		SetState(State.SelectContestants);
	}
	
	void ShowContestants(bool show)
	{
		ShowContestants(show, false);
	}
	
	void ShowContestants(bool show, bool force)
	{
		mWantIsShowContestants = show;
		
		// Force bypasses the already-in-this-state check. OnEnable uses it because the flags may
		// not match the scene.
		if(mIsShowContestants != show || force)
		{
			if(leftNPC != null && rightNPC != null && leftNameObject != null && rightNameObject != null)
			{
				if (show)
				{
					// Without clothing for both sides nothing is activated and mIsShowContestants
					// stays false, so the request is retried every frame.
					if (mLeftClothing != null && mRightClothing != null)	// do we have anything to dress the NPCs with?
					{
						leftNPC.gameObject.SetActiveRecursively(show);
  						rightNPC.gameObject.SetActiveRecursively(show);
					
						// change the npc layers to the same layer as the user's npc or they won't show up
						Tools.SetLayerRecursively(leftNPC.gameObject, LayerMask.NameToLayer("Hidden"));
						Tools.SetLayerRecursively(rightNPC.gameObject, LayerMask.NameToLayer("Hidden"));
						
						// the NPCs give a licensing error if we start dressing them before they are done loading
						// everything else is fine, so we just keep trying until they are in a legit state to be dressed
						if (leftNPC.Ready() && rightNPC.Ready())
						{
							mIsShowContestants = show;
						
							leftNameObject.SetActiveRecursively(true);
							rightNameObject.SetActiveRecursively(true);
							
							// the NPC names
							leftName.Text = ContestManager.Instance.faceoff.leftContestant.displayName;
							rightName.Text = ContestManager.Instance.faceoff.rightContestant.displayName;
							
							leftNPC.DressDummy(mLeftClothing);
							rightNPC.DressDummy(mRightClothing);
						}
					}
				}
				else
				{
					mIsShowContestants = show;
					
					leftNPC.gameObject.SetActiveRecursively(show);
  					rightNPC.gameObject.SetActiveRecursively(show);
					
					leftNameObject.SetActiveRecursively(false);
					rightNameObject.SetActiveRecursively(false);
				}
			}
		}
	}
	
	/// <summary>
	/// Guarded so repeated busy states (for example WaitForContestants after SelectContestants)
	/// keep one indicator instead of stacking them.
	/// </summary>
	void StartBusyIndicator()
	{
		// only start if we aren't already busy
		if(mBusyIndicator == null)
		{
			StopBusyIndicator();
			
			mBusyIndicator = FullScreenBusyIndicator.Push(
				false, true, ContestManager.sShowBusyIndicators, true);
		}
	}
	
	void StopBusyIndicator()
	{
		if(mBusyIndicator != null)
		{
			mBusyIndicator.End();
			mBusyIndicator = null;
		}
	}
	
	void UpdateContestants()
	{
		// handle any updates of the contestants
		
		// transition to the next state when we have the contestants
		if(mState == State.WaitForContestants)
		{
			
			// Reset on every frame spent waiting, so the badges stay off until a ready faceoff is
			// read.
			mLeftIsFriend = false;
			mRightIsFriend = false;
			
			// do we have all of the contestants now?
			if( leftName != null && rightName != null &&
				ContestManager.Instance != null &&
				ContestManager.Instance.faceoff != null && 
				ContestManager.Instance.faceoff.leftContestant != null &&
				ContestManager.Instance.faceoff.rightContestant != null &&
				ContestManager.Instance.faceoff.state == ContestManager.Faceoff.State.Ready)
			{
				ContestManager.ContestEntry leftEntry = ContestManager.Instance.faceoff.leftContestant;
				ContestManager.ContestEntry rightEntry = ContestManager.Instance.faceoff.rightContestant;
				
				mLeftIsFriend = SocialNetwork.IsFollower(SocialPlugin.SNS.FACEBOOK, leftEntry.facebookUID) ||
								SocialNetwork.IsFollower(SocialPlugin.SNS.LANVONO, leftEntry.lanvonoUID);
				mRightIsFriend = SocialNetwork.IsFollower(SocialPlugin.SNS.FACEBOOK, rightEntry.facebookUID) ||
								SocialNetwork.IsFollower(SocialPlugin.SNS.LANVONO, rightEntry.lanvonoUID);
				
				mLeftClothing = leftEntry.clothingDescription;
				mRightClothing = rightEntry.clothingDescription;
				
				// calculate their win percentages
				float totalVotesLeft = leftEntry.numWins + leftEntry.numLosses;
				// A contestant with no votes yet counts as 0.5.
				float winRatioLeft = totalVotesLeft > 0 ? leftEntry.numWins / totalVotesLeft : 0.5f;
				
				float totalVotesRight = rightEntry.numWins + rightEntry.numLosses;
				float winRatioRight = totalVotesRight > 0 ? rightEntry.numWins / totalVotesRight : 0.5f;
				
				// Splits 100 between the two sides by relative win ratio. Left 3 wins and 1 loss
				// (0.75) against right 1 win and 3 losses (0.25) gives 75 and 25.
				float totalVotes = winRatioLeft + winRatioRight;
				// If both ratios are 0, for example both contestants have only losses, the split
				// falls back to 50/50.
				float percentLeft = totalVotes > 0 ? winRatioLeft / totalVotes : 0.5f;
				
				int winPercentLeft = Mathf.Clamp((int)(percentLeft * 100), 0, 100);
				// Keeps either side from showing below 5 or above 95. Left 10-0 against right 0-10
				// would be 100, and is shown as 95 and 5.
				winPercentLeft = Mathf.Clamp(winPercentLeft, 5, 95);
				int winPercentRight = Mathf.Clamp(100 - winPercentLeft, 0, 100);
				
			  	mLeftStatText = string.Format(ContestManager.Instance.judgeStatText.text, winPercentLeft);
			  	mRightStatText = string.Format(ContestManager.Instance.judgeStatText.text, winPercentRight);
			  		
				// move to the next state
				SetState(State.WaitForVote);
			}
		}
		
		// Retries a show request that ShowContestants could not finish yet.
		if(mWantIsShowContestants != mIsShowContestants)
		{
			ShowContestants(mWantIsShowContestants);
		}
		
		// the NPCs become un-hidden after they are loaded
		if (mIsShowContestants && leftNPC != null && rightNPC != null && !LoadingResourceTracker.isLoading)
		{
			if (leftNPC.gameObject.layer == LayerMask.NameToLayer("Hidden"))
			{
				Tools.SetLayerRecursively(leftNPC.gameObject, LayerMask.NameToLayer("GUI"));
			}

			if (rightNPC.gameObject.layer == LayerMask.NameToLayer("Hidden"))
			{
				Tools.SetLayerRecursively(rightNPC.gameObject, LayerMask.NameToLayer("GUI"));
			}
		}
	}
	
	/// <summary>
	/// Called every frame. After the request is sent, the state change stops it from being sent
	/// again.
	/// </summary>
	void SelectContestants()
	{
		// can we select contestants
		if( mState == State.SelectContestants && 
			ContestManager.Instance != null &&
			ContestManager.Instance.faceoff != null && !ContestManager.Instance.faceoff.IsBusy())
		{
			// select contestants
			ContestManager.Instance.faceoff.SelectContestants(OnSelectContestants);
			
			// go to the next state
			SetState(State.WaitForContestants);
		}
	}
	
	// done selecting the contestants
	public void OnSelectContestants(bool succeeded)
	{
		// if we couldn't get contestants then there are none - allow the user to blow out
		if(succeeded && 
			ContestManager.Instance != null &&
			ContestManager.Instance.faceoff != null && 
			ContestManager.Instance.faceoff.state == ContestManager.Faceoff.State.NoContestants)
		{
			// the server told us we couldn't select any contestants
			// display a popup to inform the user
			WarningPopUp.ShowOneButtonWithIcon(
				ContestManager.Instance.errorNoContestantsMsg.text,
				ContestManager.Instance.errorNoContestantsTitle.text,
				LocalizationText.GetText("GLOBAL_OK"),
				this,
				"OnClickPopUpNoContestants");
		}
		
		// display an error if we couldn't get the contestants
		if(!succeeded)
		{
			// display a popup telling them they won't be able to get the bonus for this contest
			WarningPopUp.Show(
				ContestManager.Instance.errorSelectContestantsMsg.text,
				ContestManager.Instance.errorSelectContestantsTitle.text,
				LocalizationText.GetText("GLOBAL_YES"),
				LocalizationText.GetText("GLOBAL_NO"), null, MessageBox.IconType.None, false,
				this, "OnClickPopUpRetrySelectYes", "OnClickPopUpRetrySelectNo",
				null, null, -1, UIButtonColor.ColorType.Green, UIButtonColor.ColorType.Purple,
				UIButtonColor.ColorType.Red, 0, Consumable.CostType.Diamonds,
				null, true, true,
				false,
				null,
				"sfx_menu_back", null); // the No button plays the back sound
		}
	}

	// Update is called once per frame
	public void Update ()
	{
		SelectContestants();
		
		UpdateContestants();
		
		if(message_reciver_h.getKeyState(message_reciver_h.KEYCODE_BACK))
		{
			Exit();
		}
	}
	
	// change the current state
	void SetState(State newState)
	{
		SetState(newState, false);
	}
	
	/// <summary>
	/// Force re-runs the display setup even when the state is unchanged. The retry after a
	/// selection error uses this.
	/// </summary>
	void SetState(State newState, bool force)
	{
		State prevState = mState;
		
		// always update the states
		if(prevState != newState || force)
		{
			Debug.Log(string.Format("JudgeUI: New State: {0} Prev State: {1}",
				newState.ToString(), prevState.ToString()));
		
			mState = newState;
			
			bool isShowBussyIndicator = false;
			bool isShowContestants = false;
			
			ContestantState leftVoteContestantState = ContestantState.Voting;
			ContestantState leftResultContestantState = ContestantState.Voting;
			
			// These defaults apply to states the switch does not override, such as
			// SelectContestants, WaitForContestants and Exit.
			ContestantState rightVoteContestantState = ContestantState.Voting;
			ContestantState rightResultContestantState = ContestantState.Voting;
		
			// what to show/hide for the new state
			switch(newState)
			{
			case State.SelectContestants:
				isShowBussyIndicator = true;
				break;
				
			case State.WaitForContestants:
				isShowBussyIndicator = true;
				mLeftIsFriend = false;
				mRightIsFriend = false;
				break;
				
			case State.WaitForVote:
				isShowContestants = true;
				leftVoteContestantState = ContestantState.Voting;
				rightVoteContestantState = ContestantState.Voting;
				break;
				
			case State.Voting:
				isShowContestants = true;
				isShowBussyIndicator = true;
				leftVoteContestantState = ContestantState.Winner;
				rightVoteContestantState = ContestantState.Winner;
				break;
				
			case State.VotedLeft:
				isShowContestants = true;
			
				leftResultContestantState = ContestantState.Winner;
				leftVoteContestantState = ContestantState.Winner;
				rightResultContestantState = ContestantState.Loser;
				rightVoteContestantState = ContestantState.Loser;
				
		    	// The comments are picked once per vote, so redrawing the text does not pick new
		    	// ones.
		    	mLeftComment = SelectWinnerComment();
		    	mRightComment = SelectLoserComment();
				break;
				
			case State.VotedRight:
				isShowContestants = true;
			
				leftResultContestantState = ContestantState.Loser;
				leftVoteContestantState = ContestantState.Loser;
				rightResultContestantState = ContestantState.Winner;
				rightVoteContestantState = ContestantState.Winner;

		    	mLeftComment = SelectLoserComment();
		    	mRightComment = SelectWinnerComment();
				break;
				
			case State.Exit:
				break;
			}
			
			// set the result display states
			if(leftVoteState != null && rightVoteState != null &&
			  leftResultState != null && rightResultState != null)
			{
				leftVoteState.SetState(leftVoteContestantState.ToString());
				leftResultState.SetState(leftResultContestantState.ToString());
				rightVoteState.SetState(rightVoteContestantState.ToString());
				rightResultState.SetState(rightResultContestantState.ToString());
			}
			
			// busy indicators
			if(isShowBussyIndicator)
				StartBusyIndicator();
			else
				StopBusyIndicator();
			
			// start disabled, only show the contestants if it is time
			ShowContestants(isShowContestants);
			
			// the next button
			if(nextButton != null)
			{
				// Next is available only after a vote result.
				nextButton.SetActiveRecursively(mState == State.VotedLeft || mState == State.VotedRight);
			}
			
			// the friend badges
			UpdateFriendBadges();
			
			// The text is rebuilt on every state change. Before a vote the titles show the choose
			// prompts and the comments are hidden.
			UpdateText();
		}
	}
	
	void UpdateFriendBadges()
	{
		// update the facebook friend badges
		if(leftFriendBadge != null && rightFriendBadge != null)
		{
			leftFriendBadge.SetActiveRecursively(mLeftIsFriend);
			rightFriendBadge.SetActiveRecursively(mRightIsFriend);
		}
	}
	
	void UpdateText()
	{
		// update localized text
		if(topTitle != null && bottomTitle != null && 
		   leftName != null && rightName != null &&
		   castMoreVotesText != null && castMoreVotesReward != null &&
		   leftWinnerStatText != null && rightLoserStatText != null &&
		   leftLoserStatText != null && rightWinnerStatText != null &&
		   leftComment != null && leftCommentObject != null &&
		   rightComment != null && rightCommentObject != null)
		{
			// the titles
			bool showComments = false;
	    	
			// the judgement title
			if(mState == State.VotedLeft)
			{
				// you preferred
				topTitle.Text = string.Format(ContestManager.Instance.winnerMsg.text, leftName.Text);
				bottomTitle.Text = string.Format(ContestManager.Instance.loserMsg.text, rightName.Text);
				showComments = true;
			}
			else if(mState == State.VotedRight)
			{
				// you preferred
				topTitle.Text = string.Format(ContestManager.Instance.winnerMsg.text, rightName.Text);
				bottomTitle.Text = string.Format(ContestManager.Instance.loserMsg.text, leftName.Text);
				showComments = true;
			}
			else
			{
				// choose your favorite
				topTitle.Text = ContestManager.Instance.chooseYourFavoriteTitle.text;
				bottomTitle.Text = ContestManager.Instance.clickAGirlTitle.text;
			}
			
			// the commentary
			if(showComments)
			{
		    	leftCommentObject.SetActiveRecursively(true);
		    	rightCommentObject.SetActiveRecursively(true);

		    	leftComment.Text = mLeftComment;
		    	rightComment.Text = mRightComment;
			}
			else
			{
		    	leftCommentObject.SetActiveRecursively(false);
		    	rightCommentObject.SetActiveRecursively(false);
			}
	    
			// the message text
			string castMsg = string.Empty;
			
			if(ContestManager.Instance != null && ContestManager.Instance.votingContest != null &&
			   ContestManager.Instance.votingContest.contestData != null)
			{
				ContestManager.VotingContestData votingContestData = ContestManager.Instance.votingContest.contestData;
				// Left empty when there is no voting contest data.
				castMsg = string.Format(ContestManager.Instance.castMoreVotesMsg.text, votingContestData.numVotesRemainingThisPeriod);
			}
			
			castMoreVotesText.Text = castMsg;
			
			// the reward coins
			castMoreVotesReward.Text = ContestManager.Instance.judgeCoinsReward.ToString();
			
		  	// Each side's winner and loser labels show the same percentage. The result toggle
		  	// decides which label is visible.
		  	leftWinnerStatText.Text = mLeftStatText;
		  	leftLoserStatText.Text = mLeftStatText;
		  	rightWinnerStatText.Text = mRightStatText;
		  	rightLoserStatText.Text = mRightStatText;

		}
	}
	
	void OnClickVoteLeft()
	{
		Vote(true);
	}
	
	void OnClickVoteRight()
	{
		Vote(false);
	}
	
	/// <summary>
	/// No remaining votes means this was the last vote of the period. The reward popup then closes
	/// the judge UI through Exit, and otherwise a new faceoff is requested.
	/// </summary>
	void OnClickNext()
	{
		if(mState == State.VotedLeft || mState == State.VotedRight)
		{
			if (ContestManager.Instance != null && ContestManager.Instance.votingContest != null &&
				ContestManager.Instance.votingContest.contestData != null &&
				ContestManager.Instance.votingContest.contestData.numVotesRemainingThisPeriod == 0)
			{
				// give the reward
				JudgeRewardUI.Display(ContestManager.Instance.judgeCoinsReward, Exit);
			}
			else
			{
				// that's not the last vote
				SetState(State.SelectContestants);
			}
		}
		else
		{
			Debug.LogError ("OnClickNext: Unexpected state: " + mState.ToString());
		}
	}

	/// <summary>
	/// Votes only when the faceoff is Ready. Entering Voting first blocks Exit and shows the busy
	/// indicator until the result arrives.
	/// </summary>
	void Vote(bool left)
	{
		if( ContestManager.Instance != null &&
			ContestManager.Instance.faceoff != null &&
			ContestManager.Instance.faceoff.state == ContestManager.Faceoff.State.Ready)
		{
			SetState(State.Voting);
			
			if(left)
			{
				ContestManager.Instance.faceoff.Vote(left, OnLeftVoteResult);

			}
			else
			{
				ContestManager.Instance.faceoff.Vote(left, OnRightVoteResult);
			}
		}
	}
	
	void OnLeftVoteResult(bool succeeded)
	{
		OnVoteResult(succeeded, true);
	}
	
	void OnRightVoteResult(bool succeeded)
	{
		OnVoteResult(succeeded, false);
	}
	
	void OnVoteResult(bool succeeded, bool votedLeft)
	{
		if(succeeded)
		{
			// The state changes before the reward check, so the vote count read here reflects the
			// vote just cast.
			SetState(votedLeft ? State.VotedLeft : State.VotedRight);

			// Reported to the tracker and nonzero only on the vote that uses up the period. The
			// coins themselves are granted by JudgeRewardUI.
			int coinReward = 0;

			if (ContestManager.Instance != null && ContestManager.Instance.votingContest != null &&
				ContestManager.Instance.votingContest.contestData != null &&
				ContestManager.Instance.votingContest.contestData.numVotesRemainingThisPeriod == 0)
			{
				coinReward = ContestManager.Instance.judgeCoinsReward;
			}

			FashionistaEventTracker.Instance.RegisterEvent("Judge Contest", coinReward);
		}
		else
		{
			// display a popup if the vote failed
			WarningPopUp.ShowOneButtonWithIcon(
				ContestManager.Instance.errorVoteMsg.text,
				ContestManager.Instance.errorVoteTitle.text,
				LocalizationText.GetText("GLOBAL_OK"),
				this,
				"OnClickPopUpVoteError");
		}
	}
	
	/// <summary>
	/// After a failed vote the same faceoff is offered again.
	/// </summary>
	void OnClickPopUpVoteError()
	{
		SetState(State.WaitForVote);
	}
	
  	private string SelectWinnerComment()
  	{
		string comment = string.Empty;
		
	    if (ContestManager.Instance != null && ContestManager.Instance.winnerComments != null && ContestManager.Instance.winnerComments.Length > 0)
	    {
		    // The integer Random.Range excludes its upper bound, so any index from 0 to Length-1
		    // can be picked.
		    LocalizationKey commentKey = ContestManager.Instance.winnerComments[Random.Range(0, ContestManager.Instance.winnerComments.Length)];
		    if(commentKey != null)
		    {
		    	comment = commentKey.text;
		    }
	    }
	    
	    return(comment);
  	}

  	private string SelectLoserComment()
  	{
		// Stays empty when no loser comments are configured or the picked key is null.
		string comment = string.Empty;
		
	    if (ContestManager.Instance != null && ContestManager.Instance.loserComments != null && ContestManager.Instance.loserComments.Length > 0)
	    {
	    	LocalizationKey commentKey = ContestManager.Instance.loserComments[Random.Range(0, ContestManager.Instance.loserComments.Length)];
	    	if(commentKey != null)
	    	{
	    		comment = commentKey.text;
	    	}
	    }
		return( comment );
  	}
}
