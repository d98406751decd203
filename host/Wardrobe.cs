// What the "_Start" scene's wardrobe objects hold (replaces the clothing collection prefabs, the colour palettes and the player's outfit fields set in the editor): read from Resources/Wardrobe.
#pragma warning disable 0649
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;
using UnityEngine;

namespace Host
{
	public static class Wardrobe
	{
		static readonly JsonSerializerOptions Options = new JsonSerializerOptions
		{
			IncludeFields = true,
			Converters = { new JsonStringEnumConverter() },
		};

		class Collection
		{
			public int collectionID;
			public List<Item> items = new List<Item>();
		}

		class AllClothesFile
		{
			public List<Collection> collections = new List<Collection>();
		}

		class AvatarFile
		{
			public List<int> startingItems;
			public List<int> underwear;
			public SkinToneDatabase.SkinTone[] skinTones;
			public HairColors.Entry[] hairColors;
			public Color[] eyeColors;
			public LipColors.Entry[] lipColors;
		}

		/// <summary>
		/// Puts "AllClothes" under the given root, one child per collection (ClothingCollection and AddCollectionToDatabase,
		/// as the prefabs hold them), fills the colour palettes found under the root, and gives the player her starting
		/// items and underwear.
		/// </summary>
		public static void Build(GameObject root, GameObject player)
		{
			GameObject all = new GameObject("AllClothes", typeof(AllClothes));
			all.transform.parent = root.transform;
			foreach (Collection c in Read<AllClothesFile>("Wardrobe/AllClothes").collections)
			{
				GameObject go = new GameObject("Collection " + c.collectionID, typeof(ClothingCollection));
				go.transform.parent = all.transform;
				go.GetComponent<ClothingCollection>().items = c.items;
				go.AddComponent<AddCollectionToDatabase>().collectionID = c.collectionID;
			}

			AvatarFile avatar = Read<AvatarFile>("Wardrobe/Avatar");
			root.GetComponentInChildren<SkinToneDatabase>().skinTones = avatar.skinTones;
			root.GetComponentInChildren<HairColors>().list = avatar.hairColors;
			root.GetComponentInChildren<EyeColors>().list = avatar.eyeColors;
			root.GetComponentInChildren<LipColors>().list = avatar.lipColors;
			player.GetComponent<PlayerClothes>().startingItems = avatar.startingItems;
			player.GetComponentInChildren<Clothing>().underwear = avatar.underwear;
		}

		static T Read<T>(string path)
		{
			TextAsset asset = (TextAsset)Resources.Load(path, typeof(TextAsset));
			return JsonSerializer.Deserialize<T>(asset.text, Options);
		}
	}
}
