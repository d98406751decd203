// What the tutorial manager's inspector holds (replaces its arrow, message popup and click blocker prefabs set in the editor), built in code since prefabs are not written.
using UnityEngine;

namespace Host
{
	public static class Tutorials
	{
		/// <summary>Gives the tutorial manager its prefabs: a bobbing arrow, the message popup (TutorialMessage with its text and OK button) and a click blocker.</summary>
		public static void Build(GameObject manager)
		{
			TutorialManager tutorials = manager.GetComponent<TutorialManager>();
			tutorials.arrowPrefab = StartScene.Prefab("Tutorials/Arrow", typeof(UISprite), typeof(SineMovement));
			TutorialMessage message = Quests.Screen("Tutorials/MessagePopup", typeof(TutorialMessage)).GetComponent<TutorialMessage>();
			Quests.Button(message.btnOkay, message, "OnClickOK");
			tutorials.messagePopupPrefab = message.gameObject;
			tutorials.genericBlockerPrefab = StartScene.Prefab("Tutorials/ClickBlocker", typeof(BoxCollider));
		}
	}
}
