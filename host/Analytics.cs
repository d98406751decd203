// What the "GameData/EventTracker" prefab's inspector holds, built in code since prefabs are not written: sending and saving on, the analytics server, and the templates of the events the game registers.
using System;
using UnityEngine;

namespace Host
{
	/// <summary>
	/// Configure is the only public entry; it sets the tracker's switches and server, then calls
	/// Template once per event, and each call writes one entry into the tracker's templates
	/// dictionary keyed by the event name.
	/// </summary>
	public static class Analytics
	{
		/// <summary>
		/// Turns sending and saving on and gives the tracker a template for every event the game registers (name, id,
		/// details in the order the callers pass them). The server address is the tracker's `server` setting: the analytics stand-in that the start brings up.
		/// </summary>
		public static void Configure(GameObject prefab)
		{
			// The prefab must already carry a FashionistaEventTracker, since every following line
			// writes to it; it is also handed to Template as a GameEventTracker, so it has to be
			// one.
			FashionistaEventTracker tracker = prefab.GetComponent<FashionistaEventTracker>();
			tracker.sendEvents = true;
			tracker.saveEvents = true;
			tracker.maxBatchSize = 50;
			// The server's Url is read once, here, so Program.AnalyticsServer must exist before
			// Configure runs, and a Url set later does not reach the tracker.
			tracker.server = Program.AnalyticsServer.Url;
			// Ids run from 1 to 76, one per call, and detail names go in the order the game passes
			// values; "language:s" becomes a string detail named language, while an unsuffixed
			// name such as "diamonds" becomes an int detail.
			Template(tracker, "Launch Game (Fashionista)", 1, "diamonds", "coins", "confidence", "energy", "level", "time_spent_last_session", "followers", "minutes_since_last_session", "loading_time", "language:s");
			Template(tracker, "User's Device", 2, "device:s", "firmware:s", "jailbroken", "language:s");
			Template(tracker, "Local PN Status", 3, "pn_type", "status", "location");
			Template(tracker, "Rate the Game", 4, "action", "level");
			Template(tracker, "DLC Status", 5, "stage:s", "status", "percent");
			Template(tracker, "Launch Game from Local PN", 6, "pn_type");
			Template(tracker, "Launch Game from Remote PN", 7, "pn_type");
			// An event with no details passes no extra arguments, so the loop in Template does not
			// run and the template keeps only its name and id.
			Template(tracker, "First Time Launch the App - (Fashionista)", 8);
			Template(tracker, "Resume Game (Fashionista)", 9, "diamonds", "coins", "confidence", "energy", "level", "back_seconds", "followers", "back_minutes", "loading_time");
			Template(tracker, "App Updated", 10);
			Template(tracker, "Internet Loss", 11);
			Template(tracker, "Game Interrupt", 12, "location", "poses_used");
			Template(tracker, "Exit region", 13, "region", "seconds_spent");
			Template(tracker, "Avatar / User Customization at First Launch of the Game", 14, "hair_type", "eyes_type", "lips_type", "skin_tone", "hair_color", "eye_color", "lip_color", "name:s");
			// The key keeps the trailing space inside the quotes, so an event sent under this name
			// must carry the same space to find its template.
			Template(tracker, "Rename Character", 15, "renamed");
			Template(tracker, "Tutorial Interaction", 16, "completed");
			Template(tracker, "Level Up", 17, "level", "diamonds_reward", "coins_reward", "max_confidence", "max_energy");
			Template(tracker, "Get Reward by Time", 18, "confidence", "energy");
			Template(tracker, "Clicks", 19, "button");
			Template(tracker, "Click on Video Ad (Flurry)", 20, "diamonds");
			Template(tracker, "Get Free Cash", 21, "diamonds");
			Template(tracker, "Clicks on IAP", 22, "ecommerce_id:s", "price:s", "currency:s", "purchase_id");
			Template(tracker, "IAP Pack Purchased", 23, "ecommerce_id:s", "price:s", "currency:s", "location", "diamonds_amount", "coins_amount");
			Template(tracker, "Items Purchased form In-Game Shop", 24, "purchase_id", "in_shop_id", "type", "diamonds", "coins");
			Template(tracker, "Use Consumable Item", 25, "location", "item_id", "level", "confidence", "energy");
			Template(tracker, "Not Enough Prompt", 26, "resource", "action");
			Template(tracker, "Not enough style Prompt", 27, "style_type", "event", "casual", "nightlife", "formal");
			Template(tracker, "Shopping Started", 28, "region", "store", "store_type", "origin");
			Template(tracker, "Shopping", 29, "appropriateness", "category", "item", "location", "store", "store_type", "purchase_method", "browse_type", "entry_point", "diamonds", "coins");
			Template(tracker, "Restock Shop Racks", 30, "region", "store", "store_type", "purchased", "cash_spent");
			Template(tracker, "Store Unlocked through Gameplay", 31, "region", "store", "store_type", "level");
			Template(tracker, "Store Unlocked with Money", 32, "region", "store", "level", "store_type", "price");
			Template(tracker, "Equip/Use Item", 33, "appropriateness", "category", "item", "grid_location");
			Template(tracker, "Rewards Earned", 34, "reward_type", "item", "scene", "source", "diamonds", "coins", "xp");
			Template(tracker, "Interactions ", 35, "interaction", "target", "seconds", "reward", "amount");
			Template(tracker, "Select Boost (Merged Item)", 36, "boost");
			Template(tracker, "Do Job", 37, "job_type", "job", "ribbons", "ribbons_earned", "diamonds", "coins", "energy");
			Template(tracker, "Unlock Job though Gameplay", 38, "job_type", "job", "level");
			Template(tracker, "Unlock Job with Diamond", 39, "job_type", "job", "diamonds", "levels_before");
			Template(tracker, "Quest Started", 40, "task_type", "quest", "random");
			Template(tracker, "Quest Completed", 41, "task_type", "quest", "seconds", "random", "diamonds", "coins", "xp");
			Template(tracker, "Complete Quest with Diamonds", 42, "task_type", "quest", "random", "diamonds");
			Template(tracker, "Pay to skip a party", 43, "style_type", "party", "exclusive_type", "random", "region", "coins", "xp", "diamonds");
			Template(tracker, "Attending Parties", 44, "style_type", "party", "followers", "exclusive_type", "random", "region");
			// Like the other calls with no details, this registers a template that expects no
			// values.
			Template(tracker, "Post on blog", 45);
			Template(tracker, "Magazine Rack", 46);
			Template(tracker, "Achievement Unlocked Through Gameplay", 47, "achievement", "level", "category", "item");
			Template(tracker, "Celebrity Collection Completed", 48);
			Template(tracker, "Style Battle Started", 49, "interaction", "confidence", "sns");
			Template(tracker, "Style Battle Completed", 50, "interaction", "lost", "seconds", "coins", "xp", "confidence", "poses_used");
			Template(tracker, "Style Battle Started - With SNS Friend", 51, "sns");
			Template(tracker, "Style Battle Completed - With SNS Friend", 52, "sns", "lost", "seconds", "poses_used", "won");
			Template(tracker, "Action", 53, "action", "location");
			Template(tracker, "Flirt", 54, "category", "job", "interaction", "confidence");
			Template(tracker, "Flirt Completed with Diamonds", 55, "npc", "job_category", "job", "manliness", "diamonds", "confidence");
			// This last template ends the list; a further event needs a new call with the next id.
			Template(tracker, "Broke up with Boyfriend", 56, "reason", "seconds", "manliness");
			Template(tracker, "Buy Boyfriend with Diamonds", 57, "job_type", "manliness", "diamonds");
			Template(tracker, "Mentain Boyfriend with Diamond", 58, "npc", "job_type", "job", "manliness", "diamonds");
			Template(tracker, "Boyfriend - 3 days Prompt", 59, "option");
			Template(tracker, "Boyfriend collection Unlocked", 60, "category", "item", "collection");
			Template(tracker, "Buy Cheap Gift", 61, "coins");
			Template(tracker, "Buy Expensive Gift", 62, "diamonds");
			Template(tracker, "Send Gift", 63, "social", "friends", "followers", "gift_type", "from_follower_popup", "coins");
			Template(tracker, "Received gift", 64, "external_type", "category", "screen", "item", "source", "diamonds", "coins");
			Template(tracker, "Invite Friends", 65, "network");
			Template(tracker, "Connect to Social Network", 66, "network", "result", "connected", "mode", "uid:s", "name:s");
			Template(tracker, "Share Message", 67, "channel", "location");
			Template(tracker, "Post Published on OpenGraph (Facebook)", 68, "post_type");
			Template(tracker, "Daily Spin Bonus", 69, "day", "diamonds", "coins", "confidence", "energy", "level", "diamonds_won", "coins_won", "xp_won");
			Template(tracker, "Pay Diamonds to Spin Again", 70, "spins");
			Template(tracker, "Lottery Started", 71, "bid");
			Template(tracker, "Lottery Completed", 72, "bid", "placement", "consumable", "clothing", "coins", "xp", "required_bid");
			Template(tracker, "Runway Contest Started", 73, "diamonds");
			Template(tracker, "Runway Contest Completed", 74, "followers", "score", "rank", "reward");
			Template(tracker, "Pay to check Runway Contest Status", 75, "diamonds");
			Template(tracker, "Judge Contest", 76, "coins");
			// Called only after every setting and all 76 templates are in place on the tracker.
			tracker.Disassemble();
		}

		/// <summary>A detail is "name" (an int) or "name:s" / "name:f" (a string / a float).</summary>
		static void Template(GameEventTracker tracker, string name, int id, params string[] details)
		{
			// The name is stored both in the template and, at the end, as its key in the tracker's
			// dictionary; the two stay equal because both come from the same argument.
			GameEventTemplate template = new GameEventTemplate { name = name, id = id };
			// Details are added in argument order, which is the order the callers pass their
			// values in.
			foreach (string d in details)
			{
				// "price:s" splits into ["price", "s"], and "level" into ["level"]; only the first
				// colon-separated part ever becomes the detail's name.
				string[] parts = d.Split(':');
				// One part gives int; a suffix of exactly "s" gives string; any other suffix, "f"
				// or not, gives float. Tracing "loading_time" gives int, "ecommerce_id:s" gives
				// string, and a hypothetical "ratio:x" would give float.
				Type type = parts.Length == 1 ? typeof(int) : parts[1] == "s" ? typeof(string) : typeof(float);
				template.detailTemplates.Add(new GameEventTemplate.DetailTemplate(parts[0]) { valueType = type });
			}
			// The indexer replaces any template already stored under the same name instead of
			// throwing, so a repeated event name keeps only the last call's id and details.
			tracker.templates[name] = template;
		}
	}
}
