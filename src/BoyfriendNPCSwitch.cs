/*
 * Removes the two boy NPC objects for players who are still before the PicUp2 tutorial stage, and
 * shows a download message prefab while PlayerStats.showDoanloadMessage is set. Update makes each
 * tutorial check only once, after PlayerStats exists, and sets the flag once when the tutorial is
 * completed. The message's buttons named "btn" and "btn2" destroy the message and clear the flag,
 * which stops it from being shown again.
 */
using UnityEngine;

public class BoyfriendNPCSwitch : MonoBehaviour {

    public NPCClick    boy;
    public NPCClick    boy1;
    public GameObject  messagePrefab;

    private bool      mUpdated;
    private bool      mMessageUpdated;
    private bool      mDisableBoyNPC;
    private GameObject message;

	// Update is called once per frame
	void Update () {
        if ( !mUpdated && PlayerStats.Instance )
        {
            // Tutorial stages are compared as ints, so this relies on their declaration order.
            if ( (int)PlayerStats.Instance.tutorialStage < (int)PlayerStats.TutorialStage.PicUp2 )
            {
                mDisableBoyNPC = true;
            }
            mUpdated = true;
        }
        if ( !mMessageUpdated && PlayerStats.Instance && 
             PlayerStats.Instance.tutorialStage == PlayerStats.TutorialStage.Completed )
        {
            PlayerStats.Instance.showDoanloadMessage = true;
            mMessageUpdated = true;
        }
        if ( mDisableBoyNPC )
        {
            if ( boy )  DisableBoyNPC( boy );
            if ( boy1 ) DisableBoyNPC( boy1 );
            mDisableBoyNPC = false;
        }
		if (PlayerStats.Instance && PlayerStats.Instance.showDoanloadMessage && messagePrefab != null)
			ShowDownloadMessage();
	}
    private void DisableBoyNPC( NPCClick npc )
    {
        // The array includes the NPC's own transform, and children already destroyed along with a
        // parent compare equal to null and are skipped.
        Transform[] objects = npc.gameObject.GetComponentsInChildren<Transform>();
        foreach (Transform obj in objects)
            if (obj != null)
                DestroyImmediate(obj.gameObject);
    }
	
	private void ShowDownloadMessage()
	{
		// Update calls this every frame while the flag is set, so the null check keeps the message
		// to a single instance.
		if ( message == null )
		{
			message = (GameObject)Instantiate(messagePrefab);
			message.transform.rotation = Quaternion.AngleAxis(180, Vector3.zero);
			message.transform.parent = transform;
			UIButton[] buttons = message.GetComponentsInChildren<UIButton>();
			foreach ( UIButton b in buttons )
			{
				if ( string.Equals( b.name, "btn" ) || string.Equals(b.name, "btn2") )
				{
					b.methodToInvoke = "HideDownLoadMessage";
					b.scriptWithMethodToInvoke = this;
				}
			}
		}
	}

	private void HideDownLoadMessage()
	{
		if (message != null)
		{
			DestroyImmediate(message);
			PlayerStats.Instance.showDoanloadMessage = false;
		}
	}
}
