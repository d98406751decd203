// What BFManager's inspector fields hold in the "_Start" scene (replaces the boyfriend, boy and rival-girl NPC prefabs and the collection reward items set in the editor): blank NPCs with the components the code looks up.
using UnityEngine;

namespace Host
{
	public static class Boyfriends
	{
		/// <summary>Gives the BFManager under the given root its NPC prefabs: the boyfriend brought back after a load, a bought boy, and the rival girl; and the job categories' reward items.</summary>
		public static void Build(GameObject root)
		{
			BFManager manager = root.GetComponentInChildren<BFManager>();
			manager.npcPrefab = StartScene.Prefab("NPCs/Boyfriend", typeof(NPCMovement), typeof(Clothing), typeof(CharacterAnimation));
			manager.maleNPCPrefab = StartScene.Prefab("NPCs/MaleNPC", typeof(NPCMovement), typeof(NPCClick), typeof(Clothing), typeof(CharacterAnimation));
			manager.girlOpponentPrefab = StartScene.Prefab("NPCs/GirlOpponent", typeof(NPCMovement), typeof(NPCClick), typeof(Clothing), typeof(CharacterAnimation), typeof(WearClothes), typeof(BoxCollider));
			// The job categories' collection rewards: the gift items of Resources/Wardrobe (collection 9).
			manager.clothingGiftMovies = 9002; manager.clothingGiftFashion = 9003; manager.clothingGiftMedia = 9004; manager.clothingGiftMusic = 9005;
			manager.clothingGiftCars = 9006; manager.clothingGiftFood = 9007; manager.clothingGiftGames = 9008; manager.clothingGiftSports = 9009;
		}
	}
}
