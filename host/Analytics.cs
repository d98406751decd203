// What the "GameData/EventTracker" prefab's inspector holds, built in code since prefabs are not written: sending and saving on, the analytics server, and the templates of the events the game registers.
using System;
using UnityEngine;

namespace Host
{
	public static class Analytics
	{
		/// <summary>
		/// Turns sending and saving on and gives the tracker its event templates (name, id, details in the order the
		/// callers pass them). The server address is the tracker's `server` setting: the analytics stand-in that the start brings up.
		/// </summary>
		public static void Configure(GameObject prefab)
		{
			FashionistaEventTracker tracker = prefab.GetComponent<FashionistaEventTracker>();
			tracker.sendEvents = true;
			tracker.saveEvents = true;
			tracker.maxBatchSize = 50;
			tracker.server = Program.AnalyticsServer.Url;
			Template(tracker, "Launch Game (Fashionista)", 1, "diamonds", "coins", "confidence", "energy", "level", "time_spent_last_session", "followers", "minutes_since_last_session", "loading_time", "language:s");
			Template(tracker, "User's Device", 2, "device:s", "firmware:s", "jailbroken", "language:s");
			Template(tracker, "Local PN Status", 3, "pn_type", "status", "location");
			Template(tracker, "Rate the Game", 4, "action", "level");
			Template(tracker, "DLC Status", 5, "stage:s", "status", "percent");
			tracker.Disassemble();
		}

		/// <summary>A detail is "name" (an int) or "name:s" / "name:f" (a string / a float).</summary>
		static void Template(GameEventTracker tracker, string name, int id, params string[] details)
		{
			GameEventTemplate template = new GameEventTemplate { name = name, id = id };
			foreach (string d in details)
			{
				string[] parts = d.Split(':');
				Type type = parts.Length == 1 ? typeof(int) : parts[1] == "s" ? typeof(string) : typeof(float);
				template.detailTemplates.Add(new GameEventTemplate.DetailTemplate(parts[0]) { valueType = type });
			}
			tracker.templates[name] = template;
		}
	}
}
