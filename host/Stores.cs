// What the "GameData/StoreIDs" prefab holds (replaces the store list set in the editor): one StoreID child per store, read from Resources/Stores/StoreIDs.
using System.Collections.Generic;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization;
using UnityEngine;

namespace Host
{
	public static class Stores
	{
		class Row
		{
			public string storeName;
			public StoreID.StoreLocation location;
			public int unlockLevel;
			public int price = 1;
			public string sceneName;
			public int restockPeriodInMinutes = 60;
		}

		class StoresFile
		{
			public List<Row> stores = new List<Row>();
		}

		/// <summary>Registers the StoreIDs prefab that StoreIDs.Instance loads and puts under "_Persistent Objects".</summary>
		public static void Register()
		{
			var options = new JsonSerializerOptions { IncludeFields = true, Converters = { new JsonStringEnumConverter() } };
			TextAsset asset = (TextAsset)Resources.Load("Stores/StoreIDs", typeof(TextAsset));
			// storeName is a private serialized field, set here as the editor's serializer sets it.
			FieldInfo storeName = typeof(StoreID).GetField("storeName", BindingFlags.Instance | BindingFlags.NonPublic);

			GameObject prefab = new GameObject("StoreIDs", typeof(StoreIDs));
			foreach (Row row in JsonSerializer.Deserialize<StoresFile>(asset.text, options).stores)
			{
				GameObject go = new GameObject(row.sceneName, typeof(StoreID));
				go.transform.parent = prefab.transform;
				StoreID id = go.GetComponent<StoreID>();
				storeName.SetValue(id, row.storeName);
				id.location = row.location;
				id.unlockLevel = row.unlockLevel;
				id.price = row.price;
				id.sceneName = row.sceneName;
				id.restockPeriodInMinutes = row.restockPeriodInMinutes;
			}
			PlayerLoop.RegisterResource("GameData/StoreIDs", prefab);
		}
	}
}
