using UnityEngine;
using System.Collections.Generic;

public class WearRandomClothesEventBoy : WearRandomClothes
{
	private List<int> jobClothes = new List<int>();

	protected override void OnFinishedChoosingClothes(List<int> clothes)
	{
		// Job items are appended after the random picks; SetJobClothes must run before Start for
		// them to be included.
		foreach(int id in jobClothes)
		{
			clothes.Add(id);
		}
	}

	// return the clothes suited for this job.
	public void SetJobClothes(BFManager.Job job)
	{
		// Each call appends without clearing, so calling it twice adds both jobs' items; unlisted
		// jobs add nothing.
		switch(job)
		{
		case BFManager.Job.Actor:
			// Each job uses IDs from 26xxx, 27xxx and 28xxx, some adding 20xxx to 24xxx items as
			// well.
			jobClothes.Add(26000); // Press Bluejeans
			jobClothes.Add(27000); // Press TShirt
			jobClothes.Add(28005); // Makeup
			break;
		case BFManager.Job.Director:
			jobClothes.Add(26006); // Press Khakis
			jobClothes.Add(27020); // Press Sweater
			jobClothes.Add(28004); // Makeup
			break;
		case BFManager.Job.MovieCritic:
			jobClothes.Add(26002); // Blue Jeans
			jobClothes.Add(27012); // White Button Down
			jobClothes.Add(28020); // Makeup
			break;
		case BFManager.Job.Screenwriter:
			jobClothes.Add(27023); // jobDefault
			jobClothes.Add(26023); // jobDefault
			jobClothes.Add(28023); // jobDefault
			break;
		case BFManager.Job.Model:
			jobClothes.Add(28005); // Makeup
			jobClothes.Add(27000); // Press TShirt
			jobClothes.Add(26009); // Cut Khakis
			break;
		case BFManager.Job.Designer:
			jobClothes.Add(28006); // Makeup
			jobClothes.Add(26002); // Blue Jeans
			jobClothes.Add(27006); // Striped Top
			break;
		case BFManager.Job.Stylist:
			jobClothes.Add(20000); // Center Part
			jobClothes.Add(22000); // Large Hairband
			jobClothes.Add(24000); // Long 
			jobClothes.Add(23016);  // Professional Glasses
			jobClothes.Add(26006); // Press Khakis
			jobClothes.Add(27000); // Press TShirt
			break;
		case BFManager.Job.Photographer:
			jobClothes.Add(28051); // Makeup
			jobClothes.Add(26022); // Ripped Jeans
			jobClothes.Add(27020); // Press Sweater
			break;
		case BFManager.Job.Blogger:
			jobClothes.Add(23015);  // Glasses
			jobClothes.Add(26027); // Shortshorts
			jobClothes.Add(27014); // Plain Jacket
			break;
		case BFManager.Job.Reporter:
			jobClothes.Add(28031); // Makeup
			jobClothes.Add(26030); // Turn Up Jeans
			jobClothes.Add(27006); // Striped top
			break;
		case BFManager.Job.MagazineEditor:
			jobClothes.Add(27000); // Press TShirt
			jobClothes.Add(26006); // Press Khakis
			jobClothes.Add(28004); // Makeup
			break;
		case BFManager.Job.Journalist:
			jobClothes.Add(28022); // Makeup
			jobClothes.Add(26002); // Blue Jeans
			jobClothes.Add(27013); // Plain Shirt
			break;
		case BFManager.Job.RockStar:
			jobClothes.Add(28007); // Makeup
			jobClothes.Add(26002); // Blue Jeans
			jobClothes.Add(27013); // Plain Shirt
			break;
		case BFManager.Job.DJ:
			jobClothes.Add(26002); // RJ_BlueJeans
			jobClothes.Add(27007); // SM_StripedTop_001b
			jobClothes.Add(28023); // SM_Makeup_01
			break;
		case BFManager.Job.Tenor:
			jobClothes.Add(28023); // SM_Makeup_01
			jobClothes.Add(27001); // RJ_TShirt
			jobClothes.Add(26000); // RJ_CleanJeans
			break;
		case BFManager.Job.Idol:
			jobClothes.Add(28009); // SM_Makeup
			jobClothes.Add(26002); // BLUE JEANS
			jobClothes.Add(27010); // SM_WhiteBD
			break;
		case BFManager.Job.Trucker:
			jobClothes.Add(28009); // SM_Makeup
			jobClothes.Add(26002); // BLUE JEANS
			jobClothes.Add(27010); // SM_WhiteBD
			break;
		case BFManager.Job.StuntRacer:
			jobClothes.Add(26040); // RJ_Jumpsuit
			jobClothes.Add(27020); // SM_ThickSweater
			jobClothes.Add(28051); // SM_Makeup
			break;
		case BFManager.Job.Mechanic:
			jobClothes.Add(26000); // RJ_CleanJeans
			jobClothes.Add(27005); // Ivy
			jobClothes.Add(28028); // SM_Makeup
			break;
		case BFManager.Job.BusDriver:
			jobClothes.Add(26008); // RJ_RipJeans
			jobClothes.Add(27010); // SM_WhiteBD
			jobClothes.Add(28009); // SM_Makeup
			break;
		case BFManager.Job.Chef:
			jobClothes.Add(27001); // RJ_TShirt
			jobClothes.Add(28005); // SM_Makeup
			jobClothes.Add(26000); // RJ_CleanJeans
			break;
		case BFManager.Job.Dietitian:
			jobClothes.Add(28031); // SM_Makeup
			jobClothes.Add(26033); // SH_RJ_Overall
			jobClothes.Add(27004); // SM_StripedTop_Longsleeve
			break;
		case BFManager.Job.Waiter:
			jobClothes.Add(26026); // RJ_RolledJeans
			jobClothes.Add(27010); // SM_WhiteBD
			jobClothes.Add(28010); // SM_Makeup
			break;
		case BFManager.Job.Farmer:
			jobClothes.Add(26000); // RJ_CleanJeans
			jobClothes.Add(27000); // SM_TShirt
			jobClothes.Add(28004); // SM_Makeup
			break;
		case BFManager.Job.ChessMaster:
			jobClothes.Add(26042); // RJ_Casual
			jobClothes.Add(28050); // SM_Makeup
			jobClothes.Add(27000); // SM_TShirt
			break;
		case BFManager.Job.PokerStar:
			jobClothes.Add(28026); // SM_Makeup
			jobClothes.Add(26026); // RJ_RolledJeans
			jobClothes.Add(27014); // SM_PlainJacket
			break;
		case BFManager.Job.Contestant:
			jobClothes.Add(28004); // SM_Makeup
			jobClothes.Add(27000); // SM_TShirt
			jobClothes.Add(26013); // RJ_HobbleJeans
			break;
		case BFManager.Job.PoolShark:
			jobClothes.Add(28009); // SM_Makeup
			jobClothes.Add(27009); // SM_Highneck
			jobClothes.Add(26009); // CutKhaki
			break;
		case BFManager.Job.Athlete:
			jobClothes.Add(28011); // SM_Makeup
			jobClothes.Add(27011); // SM_WhiteBD
			jobClothes.Add(26011); // CutKhaki
			break;
		case BFManager.Job.Referee:
			jobClothes.Add(26013); // HobbleJeans
			jobClothes.Add(28013); // Makeup
			jobClothes.Add(27015); // RedPlain
			break;
		case BFManager.Job.Timekeeper:
			jobClothes.Add(28014); // Makeup
			jobClothes.Add(27014); // PlainJacket
			jobClothes.Add(26014); // CurledJeans
			break;
		case BFManager.Job.Scorekeeper:
			jobClothes.Add(28015); // Makeup
			jobClothes.Add(27015); // redplain
			jobClothes.Add(26015); // SH_Hemjeans
			break;
		}
	}

}
