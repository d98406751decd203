// Tests of the player's wardrobe (PlayerClothes on the player object) through the real classes.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

public class PlayerClothesTests : IDisposable
{
	public PlayerClothesTests()
	{
		PlayerLoop.Reset();
		string data = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
		Environment.SetEnvironmentVariable("GAME_DATA_PATH", data);
	}

	public void Dispose()
	{
		PlayerLoop.Reset();
	}

	static Item MakeItem(int id, Limbs.Slot slot, int casual, int formal, int nightlife)
	{
		Item item = new Item { itemID = id, slot = slot, casual = casual, formal = formal, nightlife = nightlife };
		item.effectiveCasual = casual;
		item.effectiveFormal = formal;
		item.effectiveNightlife = nightlife;
		return item;
	}

	// The item database and the player object as the game's persistent scene holds them.
	static PlayerClothes BuildPlayer(params int[] startingItems)
	{
		PlayerLoop.Build(() =>
		{
			Database db = Database.Instance;
			db.items.Add(MakeItem(100, Limbs.Slot.Shirt, 5, 1, 2));
			db.items.Add(MakeItem(200, Limbs.Slot.Pants, 7, 3, 1));
			db.items.Add(MakeItem(300, Limbs.Slot.Boots_Short, 2, 9, 4));

			GameObject player = new GameObject("Player");
			player.AddComponent<Player>();
			player.AddComponent<PlayerClothes>().startingItems = new List<int>(startingItems);
			GameObject model = new GameObject("Model");
			model.transform.parent = player.transform;
			model.AddComponent<Clothing>();
			model.AddComponent<CharacterAnimation>();
		});
		PlayerLoop.Run(2);
		return PlayerClothes.Instance;
	}

	[Fact]
	public void StyleScoreComesFromTheTwoWornItems()
	{
		PlayerClothes clothes = BuildPlayer(100, 200);

		Xunit.Assert.True(clothes.clothing.IsEquipped(100) && clothes.clothing.IsEquipped(200));
		// casual 5 + 7 beats formal 1 + 3 and nightlife 2 + 1
		Xunit.Assert.Equal(12, clothes.CalculateStyleScore());
		Xunit.Assert.Equal(Clothing.StyleType.Casual, clothes.GetMaxStyle());

		clothes.clothing.buffCasual = 3;
		Xunit.Assert.Equal(15, clothes.CalculateStyleScore());
		Xunit.Assert.Equal(12, clothes.CalculateUnbuffedStyleScore());
	}

	[Fact]
	public void UndressedPlayerIsDressedAgainByWearPlayerClothes()
	{
		PlayerClothes clothes = BuildPlayer(100, 200, 300);
		Xunit.Assert.True(clothes.isDressed);
		Xunit.Assert.False(clothes.isWearingLockedItem);
		Xunit.Assert.Equal(3, clothes.CalculateClosetScore());

		clothes.Undress();
		Xunit.Assert.False(clothes.isDressed);

		clothes.WearPlayerClothes();
		Xunit.Assert.True(clothes.isDressed && clothes.clothing.IsEquipped(300));
	}

	[Fact]
	public void UnlockingAddsToTheCloset()
	{
		PlayerClothes clothes = BuildPlayer(100, 200);
		clothes.clothing.Equip(300);
		Xunit.Assert.True(clothes.isWearingLockedItem);
		Xunit.Assert.False(clothes.isValidForSaving);
		Xunit.Assert.False(clothes.CanMeetStyleRequirements(11, Clothing.StyleType.Formal));

		clothes.Unlock(300);
		Xunit.Assert.True(clothes.HasUnlocked(300));
		Xunit.Assert.True(clothes.unlocked.Contains(300));
		Xunit.Assert.True(clothes.isValidForSaving);
		// formal 1 + 3 + 9
		Xunit.Assert.True(clothes.CanMeetStyleRequirements(13, Clothing.StyleType.Formal));
	}
}
