// What the runway contest prefabs hold (replaces the inspector data of "GameData/ContestManager" and "GameData/ContestNPCs"): the texts' localization keys, the prize table and three NPC contestants.
using System.Reflection;
using UnityEngine;

namespace Host
{
	public static class Contest
	{
		/// <summary>Fills the contest manager prefab and registers the NPC contestants' prefab.</summary>
		public static void Configure(GameObject prefab)
		{
			ContestManager contest = prefab.GetComponent<ContestManager>();
			// Each text field takes the key CONTEST_<FIELD NAME>, e.g. enteredContestText -> CONTEST_ENTEREDCONTESTTEXT.
			foreach (FieldInfo field in typeof(ContestManager).GetFields(BindingFlags.Public | BindingFlags.Instance))
				if (field.FieldType == typeof(LocalizationKey))
					field.SetValue(contest, new LocalizationKey("CONTEST_" + field.Name.ToUpperInvariant()));
			contest.winnerComments = Keys("RUNWAY_TEXT_POSE_OPTIONS_GOOD_", 3);
			contest.loserComments = Keys("RUNWAY_TEXT_POSE_OPTIONS_BAD_", 3);
			contest.contestDiamondsReward = new[] { 50, 30, 20, 10, 10 };
			contest.top1PercentDiamondsReward = 5;
			contest.fashionWeekFirstPlaceRewardDiamonds = 100;
			contest.fashionWeekFirstPlaceRewardCoins = 5000;
			contest.fashionWeekSecondPlaceRewardDiamonds = 50;
			contest.fashionWeekSecondPlaceRewardCoins = 2500;
			contest.fashionWeekThirdPlaceRewardDiamonds = 25;
			contest.fashionWeekThirdPlaceRewardCoins = 1000;
			contest.fashionWeekThouthandsPlaceRewardDiamonds = 10;

			ContestNPCs npcs = StartScene.Prefab("GameData/ContestNPCs", typeof(ContestNPCs)).GetComponent<ContestNPCs>();
			npcs.npcs = new[]
			{
				Npc("Chloe", 1000, 3000, 4000),
				Npc("Ines", 6000, 4001, 5000),
				Npc("Maya", 1002, 3002, 5001),
			};
		}

		static LocalizationKey[] Keys(string prefix, int count)
		{
			LocalizationKey[] keys = new LocalizationKey[count];
			for (int i = 0; i < count; i++)
				keys[i] = new LocalizationKey(prefix + (i + 1));
			return keys;
		}

		static ContestNPC Npc(string name, params int[] items)
		{
			return new ContestNPC { name = name, clothing = new Clothing.ClothingDescription(0, 0, 0, Color.black, new System.Collections.Generic.List<int>(items)) };
		}
	}
}
