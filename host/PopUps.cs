// What the popup manager's inspector holds, built in code since prefabs are not written: the warning popup and the Louise popup.
using UnityEngine;

namespace Host
{
	public static class PopUps
	{
		/// <summary>Gives the popup manager its two message-box prefabs: a root with the title, the message (plain and beside an icon) and three buttons plus an exit button, each button a clickable with its label.</summary>
		public static void Build(GameObject manager)
		{
			PopUpManager popUps = manager.GetComponent<PopUpManager>();
			popUps.warningPopUpPrefab = MessageBox<WarningPopUp>("PopUps/WarningPopUp");
			popUps.warningPopUpPrefab.diamondCost = Child(popUps.warningPopUpPrefab.root, "Cost", typeof(SpriteText)).GetComponent<SpriteText>();
			popUps.louisePopUpPrefab = MessageBox<LouisePopUpUI>("PopUps/LouisePopUp");
		}

		static T MessageBox<T>(string path) where T : MessageBox
		{
			GameObject go = new GameObject(path.Substring(path.LastIndexOf('/') + 1));
			go.active = false;
			T box = go.AddComponent<T>();
			box.root = Child(go, "Root");
			box.txtTitle = Child(box.root, "Title", typeof(SpriteText)).GetComponent<SpriteText>();
			box.txtMessage = Child(box.root, "Message", typeof(SpriteText)).GetComponent<SpriteText>();
			box.txtMessageWithIcon = Child(box.root, "MessageWithIcon", typeof(SpriteText)).GetComponent<SpriteText>();
			box.btn1 = Button(box.root, "Button1");
			box.btn2 = Button(box.root, "Button2");
			box.btn3 = Button(box.root, "Button3");
			box.btnExit = Button(box.root, "Exit");
			PlayerLoop.RegisterResource(path, go);
			return box;
		}

		static GameObject Button(GameObject parent, string name)
		{
			GameObject button = Child(parent, name, typeof(UIButton), typeof(UIInvokeWhenClicked));
			Child(button, "Label", typeof(SpriteText));
			return button;
		}

		static GameObject Child(GameObject parent, string name, params System.Type[] components)
		{
			GameObject go = new GameObject(name, components);
			go.transform.parent = parent.transform;
			return go;
		}
	}
}
