/*
 * Builds and publishes timeline posts for in-game events to the FACEBOOK SNS. PostTimeline picks a
 * post class by Types. Its constructor sets the action and type, then fills the title, description
 * and image placeholders of a builder-page URL from the string array it is given. Post sends that
 * URL through SocialPlugin only if the argument count matched and no placeholder is left. Each
 * published post is also reported as an analytics event with a numeric ID from GetBITrackingID.
 * The tempGraph fields keep the most recently set title, description and image path, and
 * Debug_PostAllTypes cycles through three sample posts.
 */
using UnityEngine;

public static class OpengraphManager
{
	public enum Types
	{
		Post = 0,
		Quest,
		Achievement,
		Runway,
		Boyfriend,
		Present,
		Reward,
		Level,
		FreeBee_Send,
		FreeBee_Receive,
		Contest,
		Battle,

		Count
	};


	/// <summary>
	/// Overwritten by SetTitle, SetDescription and SetImage on every post object, so they hold the
	/// values of whichever post was filled last.
	/// </summary>
	public static string				tempGraph1 = null;
	public static string				tempGraph2 = null;
	public static string				tempGraph3 = null;
	
	/// <summary>
	/// Position in the three-step cycle of Debug_PostAllTypes.
	/// </summary>
	static int							post_count = 0;
	
	/// <summary>
	/// Each constructor checks the length of _Info for its type; Count or any other value without a
	/// case yields null.
	/// </summary>
	private static OG_Entry_Base CreatePostObject(Types _Type, string[] _Info)
	{
		switch (_Type)
		{
		case Types.Post:			return new OG_Post(_Info);
		case Types.Quest:			return new OG_Quest(_Info);
		case Types.Achievement:		return new OG_Achievement(_Info);
		case Types.Runway:			return new OG_Runway(_Info);
		case Types.Boyfriend:		return new OG_Boyfriend(_Info);
		case Types.Present:			return new OG_Present(_Info);
		case Types.Reward:			return new OG_Reward(_Info);
		case Types.Level:			return new OG_Level(_Info);
		case Types.FreeBee_Send:	return new OG_FreeBee_Send(_Info);
		case Types.FreeBee_Receive:	return new OG_FreeBee_Receive(_Info);
		case Types.Contest:			return new OG_Contest(_Info);
		case Types.Battle:			return new OG_Battle(_Info);
		}
		
		return null;
	}
	
	public static void PostTimeline(Types _Type, string []_Info)
	{
		// Does nothing unless the FACEBOOK network instance exists and is logged in; _Info must
		// have the length the chosen post class expects, or Post only logs.
		if (FacebookNetwork.Instance != null && FacebookNetwork.Instance.IsLoggedIn())
		{
			OG_Entry_Base ptr = CreatePostObject(_Type, _Info);
			ptr.Post();

			// Post event to BI
			if(FashionistaEventTracker.Instance != null)
			{
				FashionistaEventTracker.Instance.RegisterEvent("Post Published on OpenGraph (Facebook)", new object[] { OpengraphManager.GetBITrackingID(_Type) });
			}
		}
	}
	
	abstract private class OG_Entry_Base
	{
		/// <summary>
		/// Template filled in place by the Set methods; each placeholder is replaced once, so a
		/// second call for the same field leaves the URL unchanged.
		/// </summary>
		private string	URL = BASE_URL + 
						"?type={_TYPE_}&desc={_DESC_}&title={_TITLE_}&image={_IMAGE_}";
		/// <summary>
		/// Set by derived constructors when _Info has the wrong length; they then return before
		/// filling title, description and image.
		/// </summary>
		protected bool m_Error;
		
		string m_Action = string.Empty;
		string m_Type = string.Empty;
		
		private static string BASE_URL = "http://game-portal-beta.example/ios/1279/public/builder.php";
		
		private static string Escape(string _Value)
		{
			// A null value stays null, and string.Replace with a null replacement removes the
			// placeholder, so a null field still passes CheckURL with an empty parameter.
			return _Value == null ? _Value : System.Uri.EscapeDataString(_Value);
		}
		
		protected void SetAction(string _Action)
		{
			m_Action = _Action;
		}
		
		protected void SetType(string _Type)
		{
			// Replace substitutes the text URL-encoded.
			URL = URL.Replace("{_TYPE_}", Escape(_Type));
			m_Type = _Type;
		}
		
		protected void SetDescription(string _Desc)
		{
			URL = URL.Replace("{_DESC_}", Escape(_Desc));
			
			tempGraph2 = _Desc;
		}
		
		protected void SetTitle(string _Title)
		{
			URL = URL.Replace("{_TITLE_}", Escape(_Title));
			tempGraph1 = _Title;
		}
		
		protected void SetImage(string _Image)
		{
			URL = URL.Replace("{_IMAGE_}", Escape(_Image));
			// The URL carries the relative image path, while tempGraph3 stores it prefixed with
			// the site's public folder.
			tempGraph3 = "http://game-portal-beta.example/ios/1279/public/" + _Image;
		}
		
		/// <summary>
		/// Rejects a post whose argument count was wrong or whose URL still holds a placeholder, as
		/// happens when a constructor returned early or a Set method was never called.
		/// </summary>
		protected virtual bool CheckURL()
		{
			if(m_Error)
				return false;
			
			if (URL.Contains("{_TYPE_}") || URL.Contains("{_DESC_}") || URL.Contains("{_TITLE_}") || URL.Contains("{_IMAGE_}"))
				return false;
			
			return true;
		}
		
		public void Post()
		{
			// When CheckURL fails, it logs through NativeUtils instead of posting.
			if(CheckURL())
			{
				SocialPlugin.SNS_PostObject(SocialPlugin.SNS.FACEBOOK, "fashion_icon", m_Action, m_Type, URL);
			}
			else
			{
				NativeUtils.NativeLog("OG_Entry_Base::Post - incorrect data to post check it!");
				return;
			}
		}

		/// <summary>
		/// Fills generic values from the runtime type name and a placeholder image, then posts
		/// without CheckURL. After a derived override has filled the fields, these Set calls find
		/// no placeholders, so the URL keeps the override's values but the tempGraph fields are
		/// reset to the generic ones.
		/// </summary>
		public virtual void Debug_Post()
		{
			SetTitle(this.GetType().ToString() + "_TITLE");
			SetDescription(this.GetType().ToString() + "_DESCRIPTION");
			SetImage("Images/Placeholder.png");
			SocialPlugin.SNS_PostObject(SocialPlugin.SNS.FACEBOOK, "fashion_icon", m_Action, m_Type, URL);
		}
	};
	
	private class OG_Post : OG_Entry_Base
	{
		string m_Title = "New Post";
		string m_Image = "Images/Post/Post.png";

		public OG_Post()
		{
			SetAction("add");
			SetType("post");
		}
		
		/// <summary>
		/// Expects one entry, used as the description; title and image are fixed.
		/// </summary>
		public OG_Post(string []_Info)
		{
			SetAction("add");
			SetType("post");
			m_Error = (_Info.Length != 1);
			if (m_Error)
				return;
			
			SetTitle(m_Title);
			SetDescription(_Info[0]);
			SetImage(m_Image);
		}
	};
	
	private class OG_Quest : OG_Entry_Base
	{
		string m_Description = "Player completed {0} quest and obtained great rewards!";
		string m_ImageFolder = "Images/Quest/";												
		
		public OG_Quest()
		{
			SetAction("complete");
			SetType("quest");
		}
		
		/// <summary>
		/// Expects three entries: the title, the quest name put into the description, and an image
		/// name, so "q1" gives Images/Quest/q1.png.
		/// </summary>
		public OG_Quest(string []_Info)
		{
			SetAction("complete");
			SetType("quest");
			m_Error = (_Info.Length != 3);
			if (m_Error)
				return;
			
			SetTitle(_Info[0]);
			SetDescription(m_Description.Replace("{0}", _Info[1]));
			SetImage(m_ImageFolder + _Info[2] + ".png");
		}
	};
	
	private class OG_Achievement : OG_Entry_Base
	{
		private string m_ImageFolder = "Images/Achievement/";
		
		public OG_Achievement()
		{
			SetAction("earn");
			SetType("achievement_");
		}
		
		/// <summary>
		/// Expects three entries: title, description and image name under Images/Achievement/.
		/// </summary>
		public OG_Achievement(string []_Info)
		{
			SetAction("earn");
			SetType("achievement_");
			m_Error = (_Info.Length != 3);
			if (m_Error)
				return;
			
			SetTitle(_Info[0]);
			SetDescription(_Info[1]);
			SetImage(m_ImageFolder + _Info[2] + ".png");
		}
	};

	private class OG_Runway : OG_Entry_Base
	{
		string m_Title = "Runway";
		string m_Description = "Show yourself in a Runway and get amazing prizes! New challenges waiting for you!";
		string m_Image = "Images/Runway/EnterRunway.png";

		public OG_Runway()
		{
			SetAction("enter");
			SetType("runway");
		}
		
		/// <summary>
		/// Takes no entries; any non-empty array sets the error.
		/// </summary>
		public OG_Runway(string []_Info)
		{
			SetAction("enter");
			SetType("runway");
			m_Error = (_Info.Length != 0);
			if (m_Error)
				return;
			
			SetTitle(m_Title);
			SetDescription(m_Description);
			SetImage(m_Image);
		}
	};

	private class OG_Boyfriend : OG_Entry_Base
	{
		string m_Title = "New Boyfriend";
		string m_Description = "{name}, {job} Manliness: {manliness}";
		string m_Image = "Images/Boyfriend/Boyfriend.png";
		
		public OG_Boyfriend()
		{
			SetAction("got");
			SetType("boyfriend");
		}

		/// <summary>
		/// Expects three entries substituted into the description as name, job and manliness.
		/// </summary>
		public OG_Boyfriend(string []_Info)
		{
			SetAction("got");
			SetType("boyfriend");
			m_Error = (_Info.Length != 3);
			if (m_Error)
				return;

			// m_Description itself is rewritten, so each instance can substitute only once.
			m_Description = m_Description.Replace("{name}", _Info[0]);
			m_Description = m_Description.Replace("{job}", _Info[1]);
			m_Description = m_Description.Replace("{manliness}", _Info[2]);
			
			SetTitle(m_Title);
			SetDescription(m_Description);
			SetImage(m_Image);
		}
	};

	private class OG_Present : OG_Entry_Base
	{
		string m_Title = "Boyfriend's Cheers";
		string m_Description = "Small present from your boyfriend {name}!"; //(name of boyfriend)
		string m_ImageFolder = "Images/Present/";

		
		public OG_Present()
		{
			SetAction("got");
			SetType("present");
		}
		
		/// <summary>
		/// Expects two entries: the name put into the description and an image name under
		/// Images/Present/.
		/// </summary>
		public OG_Present(string []_Info)
		{
			SetAction("got");
			SetType("present");
			m_Error = (_Info.Length != 2);
			if (m_Error)
				return;
			
			SetTitle(m_Title);
			SetDescription(m_Description.Replace("{name}", _Info[0]));
			SetImage(m_ImageFolder + _Info[1] + ".png");
		}
	};

	private class OG_Reward : OG_Entry_Base
	{
		string m_Description = "Buying all items in the shop will give you a unique possibility to get the most stylish items!";
		string m_Image = "Images/Reward/Reward.png";
		
		public OG_Reward()
		{
			SetAction("obtain");
			SetType("reward");
		}
		
		/// <summary>
		/// Expects one entry, used as the title; description and image are fixed.
		/// </summary>
		public OG_Reward(string []_Info)
		{
			SetAction("obtain");
			SetType("reward");
			m_Error = (_Info.Length != 1);
			if (m_Error)
				return;
			
			SetTitle(_Info[0]);
			SetDescription(m_Description);
			SetImage(m_Image);
		}
	};

	private class OG_Level : OG_Entry_Base
	{
		string m_Description = "Reaching a new level give you access to more items and shops";
		string m_Image = "Images/Level/Level.png";
		
		public OG_Level()
		{
			SetAction("reach");
			SetType("level");
		}
		
		/// <summary>
		/// Expects one entry, used as the title; description and image are fixed.
		/// </summary>
		public OG_Level(string []_Info)
		{
			SetAction("reach");
			SetType("level");
			m_Error = (_Info.Length != 1);
			if (m_Error)
				return;
			
			SetTitle(_Info[0]);
			SetDescription(m_Description);
			SetImage(m_Image);
		}
	};

	private class OG_FreeBee_Send : OG_Entry_Base
	{
		string m_Title = "Presents - {0}";
		string m_Description = "Send more nice presents to your friends!";
		string m_ImageFolder = "Images/Freebee/";
		
		public OG_FreeBee_Send()
		{
			SetAction("send");
			SetType("freebee");
		}
		
		/// <summary>
		/// Expects two entries: a count for the title and an image name. GiftManager passes its
		/// tracked-gift count and the gift type, so {"3", "CoinPack"} gives the title "Presents -
		/// 3" and the image Images/Freebee/CoinPack.png.
		/// </summary>
		public OG_FreeBee_Send(string []_Info)
		{
			SetAction("send");
			SetType("freebee");
			m_Error = (_Info.Length != 2);
			if (m_Error)
				return;
			
			SetTitle(m_Title.Replace("{0}", _Info[0]));
			SetDescription(m_Description);
			SetImage(m_ImageFolder + _Info[1] + ".png");
		}
	};
	
	private class OG_FreeBee_Receive : OG_Entry_Base
	{
		string m_Title = "New Present!";
		string m_Description = "You've just received gift from {name}";
		string m_ImageFolder = "Images/Freebee/";
		
		public OG_FreeBee_Receive()
		{
			SetAction("receive");
			SetType("freebee");
		}
		
		/// <summary>
		/// Expects two entries: the giver's name for the description and an image name under
		/// Images/Freebee/.
		/// </summary>
		public OG_FreeBee_Receive(string []_Info)
		{
			SetAction("receive");
			SetType("freebee");
			m_Error = (_Info.Length != 2);
			if (m_Error)
				return;
			
			SetTitle(m_Title);
			SetDescription(m_Description.Replace("{name}", _Info[0]));
			SetImage(m_ImageFolder + _Info[1] + ".png");
		}

		/// <summary>
		/// Fills the fields with a fixed sample giver and the diamonds image before the base method
		/// posts.
		/// </summary>
		public override void Debug_Post()
		{
			SetTitle(m_Title);
			SetDescription(m_Description.Replace("{name}", "Mike"));
			SetImage(m_ImageFolder + "Diamonds.png");
			base.Debug_Post();
		}
	};

	private class OG_Contest : OG_Entry_Base
	{
		string m_Title = "Won Runway Contest";
		string m_Description = "Player took 1st place in runway contest!";
		string m_Image = "Images/Runway/WinContest.png";
		
		public OG_Contest()
		{
			SetAction("win");
			SetType("contest");
		}
		
		/// <summary>
		/// Requires exactly one entry but uses none of it; title, description and image are fixed.
		/// </summary>
		public OG_Contest(string []_Info)
		{
			SetAction("win");
			SetType("contest");
			m_Error = (_Info.Length != 1);
			if (m_Error)
				return;
			
			SetTitle(m_Title);
			SetDescription(m_Description);
			SetImage(m_Image);
		}
		
		public override void Debug_Post()
		{
			SetTitle(m_Title);
			SetDescription(m_Description);
			SetImage(m_Image);
			base.Debug_Post();
		}
	};
	
	private class OG_Battle : OG_Entry_Base
	{
		string m_Title = "Battle";
		string m_Description = "Player wins {0} battles in shutdown against her friends.";
		string m_Image = "Images/Battle/Battle.png";
		
		public OG_Battle()
		{
			SetAction("accomplish");
			SetType("battle");
		}
		
		/// <summary>
		/// Expects one entry: the number of battles put into the description.
		/// </summary>
		public OG_Battle(string []_Info)
		{
			SetAction("accomplish");
			SetType("battle");
			m_Error = (_Info.Length != 1);
			if (m_Error)
				return;
			
			SetTitle(m_Title);
			SetDescription(m_Description.Replace("{0}", _Info[0]));
			SetImage(m_Image);
		}
		
		public override void Debug_Post()
		{
			SetTitle(m_Title);
			// Uses "1" as the sample battle count.
			SetDescription(m_Description.Replace("{0}", "1"));
			SetImage(m_Image);
			base.Debug_Post();
		}
	};
	
	/// <summary>
	/// Posts one sample per call in the order Contest, FreeBee_Receive, Battle: post_count goes 0,
	/// 1, 2 and wraps to 0 after the third call. Unlike PostTimeline, it does not check login.
	/// </summary>
	public static void Debug_PostAllTypes()
	{
		if (post_count == 0)
			Debug_CreatePostObject(Types.Contest).Debug_Post();
		
		if (post_count == 1)
			Debug_CreatePostObject(Types.FreeBee_Receive).Debug_Post();

		if (post_count == 2)
			Debug_CreatePostObject(Types.Battle).Debug_Post();
		
		post_count++;
		if (post_count == 3)
			post_count = 0;
	}
	
	private static OG_Entry_Base Debug_CreatePostObject(Types _Type)
	{
		// Uses the parameterless constructors, which set only action and type, so Debug_Post must
		// fill the rest.
		switch (_Type)
		{
		case Types.Post:			return new OG_Post();
		case Types.Quest:			return new OG_Quest();
		case Types.Achievement:		return new OG_Achievement();
		case Types.Runway:			return new OG_Runway();
		case Types.Boyfriend:		return new OG_Boyfriend();
		case Types.Present:			return new OG_Present();
		case Types.Reward:			return new OG_Reward();
		case Types.Level:			return new OG_Level();
		case Types.FreeBee_Send:	return new OG_FreeBee_Send();
		case Types.FreeBee_Receive:	return new OG_FreeBee_Receive();
		case Types.Contest:			return new OG_Contest();
		case Types.Battle:			return new OG_Battle();
		}
		
		return null;
	}

	/// <summary>
	///     Need to convert BI IDs to string rows in BI tables.
	/// </summary>
	private static int GetBITrackingID(Types postType)
	{
		// Types without a case, such as FreeBee_Send and Battle, fall to the default and report 0,
		// the same ID as Achievement.
		switch (postType)
		{
			case OpengraphManager.Types.Achievement:		return 0;
			case OpengraphManager.Types.Level:				return 1;
			case OpengraphManager.Types.Quest:				return 2;
			case OpengraphManager.Types.Boyfriend:			return 3;
			case OpengraphManager.Types.Post:				return 4;
			case OpengraphManager.Types.Runway:				return 5;
			case OpengraphManager.Types.Present:			return 6;
			case OpengraphManager.Types.Reward:				return 7;
			case OpengraphManager.Types.Contest:			return 8;
			case OpengraphManager.Types.FreeBee_Receive:	return 9;
			default:										return 0;
		}
	}
};
