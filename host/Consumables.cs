// What the consumable database object holds (replaces the Consumable children set in the editor): one child per pack, drink, battle item or bonus, read from Resources/Stores/Consumables, each with a blank icon.
using System.Collections.Generic;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;
using UnityEngine;

namespace Host
{
	public static class Consumables
	{
		/// <summary>Puts one Consumable child, with a blank icon, under the database object per row; each row names the Consumable fields it sets.</summary>
		public static GameObject Build(GameObject database)
		{
			var options = new JsonSerializerOptions { IncludeFields = true, Converters = { new JsonStringEnumConverter() } };
			TextAsset asset = (TextAsset)Resources.Load("Stores/Consumables", typeof(TextAsset));
			foreach (JsonNode row in JsonNode.Parse(asset.text)["consumables"].AsArray())
			{
				GameObject go = new GameObject((string)row["consumableName"], typeof(Consumable));
				go.transform.parent = database.transform;
				Consumable consumable = go.GetComponent<Consumable>();
				foreach (KeyValuePair<string, JsonNode> field in row.AsObject())
				{
					FieldInfo f = typeof(Consumable).GetField(field.Key);
					f.SetValue(consumable, field.Value.Deserialize(f.FieldType, options));
				}
				// A blank icon (the atlas art is not written), which the store and the casino copy.
				GameObject icon = new GameObject("Icon", typeof(UISprite));
				icon.transform.parent = go.transform;
				consumable.icon = icon.GetComponent<UISprite>();
			}
			return database;
		}
	}
}
