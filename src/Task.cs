/*
 * Base component for quest tasks. Subclasses set taskGroup and taskType in Awake and count
 * quantity down as the player acts, while Quest copies the starting quantity into initialQuantity.
 * TaskTypeToBITID turns a type into the number sent with analytics events, and DestroyTask removes
 * the task's whole GameObject.
 */
using System;
using UnityEngine;

/// <summary>
/// Original quest system put all quest information
/// in a master list.
/// In refinement, we will still have the master list
/// of all the quests, but information particular to
/// each quest will be stored in the quest's Task
/// class.
/// </summary>

[Serializable]
[AddComponentMenu("Scripts/Quest/Task")]
public class Task : MonoBehaviour
{
    /// <summary>
    /// Unity serializes enum fields by integer value, so inserting or reordering members changes
    /// what saved prefabs read. FriendsLeaderboard = 29 pins the value it would get anyway after
    /// SocialNPC's 28.
    /// </summary>
    public enum TaskType
    {
        None,
        BuyXItems,
        BuySpecifiedItems,
        IncreaseClosetSize,
        AttendParties,
        WinXStyleBattles,
        Celebrity,
        FlirtWithBoyOfXManliness,
        SearchAllRacks,
        BuyXConsumables,
        CompleteXEvents,
        FindXItems,
        BuyItemsInAllRegions,
        GiveXGifts,
        IncreaseFollowersByX,
        ShareMessageOnFacebook,
        DoXJobs,
        EditBlogStatusLine,
        LoginToSocialNetwork,
        ChangeAppearance,
        SearchMagazineRack,
        VisitXFollowersBlog,
        EnterRunwayCompetition,
        EnterRunwayCompetitionWithClothes,
        JudgeRunwayCompetition,
        TakeAPicture,
        SpinLotteryWheel,
        MergeItems,
        SocialNPC,
        FriendsLeaderboard = 29,
    }

    public enum Group
    {
        None,
        Shopping,
        Partying,
        Flirting,
        Mingling,
        Celebrity,
        Blogging,
        Gifting,
        Followers,
        Facebook,
        Jobs,
        Customization,
        MagazineRacks,
        Runway,
        Pictures,
        Lottery,
        Merging
    }
    
    [HideInInspector] public Group taskGroup;
    [HideInInspector] public TaskType taskType;
    /// <summary>
    /// Set by the subclasses when quantity reaches exactly zero.
    /// </summary>
    [HideInInspector] public bool complete;
    [HideInInspector] public int initialQuantity;
    
    /// <summary>
    /// Defaults to one action. Subclasses decrement it, and Quest.StartQuest first copies it into
    /// initialQuantity.
    /// </summary>
    public int quantity = 1;
    
    /// <summary>
    /// Several types share an ID: SpinLotteryWheel, TakeAPicture and MergeItems give 20,
    /// BuySpecifiedItems matches SearchMagazineRack at 18, and both runway entry types give 15.
    /// None, AttendParties, BuyXConsumables, SocialNPC, FriendsLeaderboard and any unlisted value
    /// return -1.
    /// </summary>
    public static int TaskTypeToBITID(TaskType taskType)
    {
        switch (taskType)
        {
            case TaskType.WinXStyleBattles:
                return 0;
            case TaskType.FlirtWithBoyOfXManliness:
                return 1;
            case TaskType.CompleteXEvents:
                return 2;
            case TaskType.BuyXItems:
                return 3;
            case TaskType.SearchAllRacks:
                return 4;
            case TaskType.FindXItems:
                return 5;
            case TaskType.IncreaseClosetSize:
                return 6;
            case TaskType.IncreaseFollowersByX:
                return 7;
            case TaskType.ShareMessageOnFacebook:
                return 8;
            case TaskType.GiveXGifts:
                return 9;
            case TaskType.BuyItemsInAllRegions:
                return 10;
            case TaskType.Celebrity:
                return 11;
            case TaskType.DoXJobs:
                return 12;
            case TaskType.EditBlogStatusLine:
                return 13;
            case TaskType.LoginToSocialNetwork:
                return 14;
            case TaskType.EnterRunwayCompetition:
                return 15;
            case TaskType.VisitXFollowersBlog:
                return 16;
            case TaskType.JudgeRunwayCompetition:
                return 17;
            case TaskType.SearchMagazineRack:
                return 18;
            case TaskType.ChangeAppearance:
                return 19;
            case TaskType.SpinLotteryWheel:
                return 20;
            case TaskType.TakeAPicture:
                return 20;
            case TaskType.MergeItems:
                return 20;
            case TaskType.BuySpecifiedItems:
                
                return 18;
            case TaskType.EnterRunwayCompetitionWithClothes:
                return 15;
            default:
                return -1;
        }
    }
    
    /// <summary>
    /// Unity's Destroy removes the object at the end of the current frame, together with its other
    /// components. A gameObject that is already destroyed tests false and is skipped.
    /// </summary>
    public void DestroyTask()
    {
        if(gameObject)
        {
            Destroy(gameObject);
        }
    }
}
