// What the quest prefabs hold (replaces the quest list, task prefabs and random quest texts set in the editor), read from Resources/Quests, and the quest and collection screens' prefabs.
using System.Reflection;
using System.Text.Json;
using UnityEngine;

namespace Host
{
	public static class Quests
	{
		static readonly JsonSerializerOptions Options = new JsonSerializerOptions { IncludeFields = true };

		/// <summary>
		/// Fills the quest database with the shipped quests, each with its task prefab (the task component and its inspector
		/// fields, as "taskPrefab": {"type": ..., "quantity": ..., other fields}), and keeps the database under the given
		/// persistent root so it lives across level loads as the player's quests do.
		/// </summary>
		public static void Build(GameObject root)
		{
			QuestDatabase database = QuestDatabase.Instance;
			database.transform.parent = root.transform;
			TextAsset asset = (TextAsset)Resources.Load("Quests/QuestDatabase", typeof(TextAsset));
			using JsonDocument doc = JsonDocument.Parse(asset.text);
			foreach (JsonElement row in doc.RootElement.GetProperty("quests").EnumerateArray())
			{
				Quest quest = row.Deserialize<Quest>(Options);
				JsonElement taskData = row.GetProperty("taskPrefab");
				string type = taskData.GetProperty("type").GetString();
				GameObject prefab = StartScene.Prefab("Quests/" + quest.ID + "/" + type, typeof(Task).Assembly.GetType(type));
				Task task = prefab.GetComponent<Task>();
				foreach (JsonProperty p in taskData.EnumerateObject())
				{
					FieldInfo field = task.GetType().GetField(p.Name, BindingFlags.Public | BindingFlags.Instance);
					if (field != null) field.SetValue(task, p.Value.Deserialize(field.FieldType, Options));
				}
				quest.prefab = prefab;
				database.AddQuest(quest);
			}

			// The random quests' text pools (GameText/RndQuestText_<type>), one RandomQuestText each.
			asset = (TextAsset)Resources.Load("Quests/RandomQuestText", typeof(TextAsset));
			using JsonDocument texts = JsonDocument.Parse(asset.text);
			foreach (JsonElement row in texts.RootElement.GetProperty("texts").EnumerateArray())
			{
				RandomQuestText text = StartScene.Prefab("GameText/" + row.GetProperty("name").GetString(), typeof(RandomQuestText)).GetComponent<RandomQuestText>();
				foreach (string slot in new[] { "title", "start", "finish", "blogPositive", "blogMedium", "blogNegative" })
					typeof(RandomQuestText).GetField(slot).SetValue(text, row.GetProperty(slot).Deserialize<string[]>());
			}

			// The quest screen's prefab and the GUI root it is put under (kept across levels with the root).
			Child(Child(root, "QuestUI"), "EZScreenCenter");
			// The dialog's parts are under dialogRoot and the completion's OK under completedRoot, which the screen shows and hides.
			QuestUIController screen = Screen("GUI/QuestUI", typeof(QuestUIController)).GetComponent<QuestUIController>();
			foreach (GameObject part in new[] { screen.btnGoNow, screen.btnDialogOK, screen.completeNowRoot }) part.transform.parent = screen.dialogRoot.transform;
			screen.btnCompletedOK.transform.parent = screen.completedRoot.transform;
			Buttons(screen.dialogRoot, screen, "OnClickBack");
			Button(screen.btnGoNow, screen, "OnClickGoNow");
			Button(screen.btnDialogOK, screen, "OnClickOkay");
			Button(screen.completeNowRoot, screen, "OnCompleteQuest");
			Button(screen.btnCompletedOK, screen, "BlogThis");
			Buttons(screen.blogPanel.gameObject, screen, "PostBlogPositive", "PostBlogNeutral", "PostBlogNegative");
			// The collection menus, the listings and the lotto, and the scene root the menus are put under.
			new GameObject("New Menu", typeof(MakePersistent));
			Collections.Register();
		}

		/// <summary>
		/// A GUI prefab stand-in, registered under its Resources path: the controller, with one child object (named after the
		/// field) for each GameObject, Transform or component that its inspector fields name; a field of an abstract widget type
		/// (UIWidget) gets a blank UISprite; and a button, named after it, for each tap handler given.
		/// </summary>
		public static GameObject Screen(string path, System.Type controller, params string[] handlers)
		{
			GameObject go = new GameObject(path.Substring(path.LastIndexOf('/') + 1));
			go.active = false;
			Component c = go.AddComponent(controller);
			foreach (FieldInfo f in controller.GetFields(BindingFlags.Public | BindingFlags.Instance))
			{
				if (f.IsDefined(typeof(HideInInspector), true) || f.GetValue(c) as Object != null) continue;
				if (f.FieldType == typeof(GameObject)) f.SetValue(c, Child(go, f.Name));
				else if (f.FieldType == typeof(Transform)) f.SetValue(c, Child(go, f.Name).transform);
				else if (typeof(Component).IsAssignableFrom(f.FieldType) && !f.FieldType.IsAbstract) f.SetValue(c, Child(go, f.Name).AddComponent(f.FieldType));
				else if (f.FieldType.IsAbstract && f.FieldType.IsAssignableFrom(typeof(UISprite))) f.SetValue(c, Child(go, f.Name).AddComponent<UISprite>());
			}
			Buttons(go, (MonoBehaviour)c, handlers);
			PlayerLoop.RegisterResource(path, go);
			return go;
		}

		/// <summary>Makes the object a button: its collider (unless it has one), and an EZ GUI button that calls the method on the controller when tapped.</summary>
		internal static void Button(GameObject go, MonoBehaviour controller, string method)
		{
			if (go.GetComponent<BoxCollider>() == null) go.AddComponent<BoxCollider>();
			UIButton button = go.AddComponent<UIButton>();
			button.scriptWithMethodToInvoke = controller;
			button.methodToInvoke = method;
		}

		/// <summary>A button under the parent for each tap handler, named after it, that calls it on the controller.</summary>
		internal static void Buttons(GameObject parent, MonoBehaviour controller, params string[] handlers)
		{
			foreach (string handler in handlers) Button(Child(parent, handler), controller, handler);
		}

		/// <summary>A new object put under the parent.</summary>
		internal static GameObject Child(GameObject parent, string name)
		{
			GameObject go = new GameObject(name);
			go.transform.parent = parent.transform;
			return go;
		}
	}
}
