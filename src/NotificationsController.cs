/*
 * Menu controller for notification settings, created on first access to Instance from the
 * GUI/NotificationsMenu resource, placed at y -2000 and parented under the "New Menu" object. Show
 * and Hide send OnState 1 or 0 to this object's components. OnClickBack saves the profile before
 * showing the settings menu.
 */
using UnityEngine;

[AddComponentMenu("Scripts/UI/Notifications Controller")]
public class NotificationsController : MenuController
{
	#region Singleton
	private static NotificationsController sInstance = null;
	public static NotificationsController Instance
	{
		get {
			if (sInstance == null)
			{
				// Bootstrap instance
				GameObject go = Instantiate(Resources.Load("GUI/NotificationsMenu"), new Vector3(0.0f, -2000.0f, 0.0f), Quaternion.AngleAxis(0.0f, Vector3.zero)) as GameObject;
				if (go != null)
				{
					sInstance = go.GetComponent<NotificationsController>();
					go.name = "NotificationsMenu";

					Tools.ChangeParent(go, GameObject.Find("New Menu"), true);
				}
			}
			
			return sInstance;
		}
	}
	#endregion

    public override void Show()
    {
        base.Show();
        // SendMessage reaches every component on this GameObject that has an OnState method;
        // DontRequireReceiver means no receiver is needed.
        gameObject.SendMessage("OnState", 1, SendMessageOptions.DontRequireReceiver);
    }

    public override void Hide()
    {
        base.Hide();
        gameObject.SendMessage("OnState", 0, SendMessageOptions.DontRequireReceiver);
    }

    public void OnClickBack()
    {
        //force save to commit any changes made
		Profile.Instance.Save();
		
		SettingsMenuController instance = SettingsMenuController.Instance;
		if (instance)
		{
			instance.Show();
		}
    }

}
