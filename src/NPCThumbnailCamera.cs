using UnityEngine;

[AddComponentMenu("Scripts/UI/NPC/NPCThumbnailCamera")]
public class NPCThumbnailCamera : MonoBehaviour
{
	#region Singleton
	private static NPCThumbnailCamera mInstance = null;
	public static NPCThumbnailCamera Instance
	{
		get {
			return mInstance;
		}
	}

    // Cached access to child elements
    public RenderTexture renderTexture;
    public Camera thumbnailCamera;

    // Cache the last selected target
    private GameObject mCurrentNPC;
	#endregion
	
	void Start()
	{
        if (mInstance == null)
        {
			mInstance = this;
		}

        // Set camera enabled once everything has been Awakened
        thumbnailCamera.enabled = true;
	}

    void Update()
    {
    }
	
    void OnDestroy()
    {
        if (mInstance == this)
        {
        	mInstance = null;
        }
    }

    /// <summary>
    /// Moves the NPC onto the "Thumbnail" layer and frames the camera on it. Passing null clears
    /// the current target without touching the camera; call Reset before picking another NPC so the
    /// previous one returns to Default.
    /// </summary>
    public void GenerateThumbnail(GameObject npc)
    {
        mCurrentNPC = npc;
        if (npc != null)
        {
            // Place the clicked NPC in the thumbnail layer and move the camera over them
            SetLayerRecursively(mCurrentNPC, LayerMask.NameToLayer("Thumbnail"));

            Transform t = mCurrentNPC.transform;
            Vector3 npcPosition = t.position;

            // A local x scale of exactly 1 gets a -0.03 x offset; any other value, such as a
            // mirrored -1, gets +0.03. The y and z offsets are the same for both.
            if (t.localScale.x == 1.0f)
            {
                thumbnailCamera.transform.position = new Vector3(npcPosition.x - 0.03f, npcPosition.y + 0.94f, npcPosition.z + 10.0f);
            }
            else
            {
                thumbnailCamera.transform.position = new Vector3(npcPosition.x + 0.03f, npcPosition.y + 0.94f, npcPosition.z + 10.0f);
            }

            NPCClick npcClick = mCurrentNPC.GetComponent<NPCClick>();
            if (npcClick != null)
            {
                // Boy and Boyfriend NPCs get the camera raised another 0.13, so y ends at npc.y +
                // 1.07.
                if (npcClick.npcType == NPCClick.NPCType.Boy || npcClick.npcType == NPCClick.NPCType.Boyfriend)
                {
                    thumbnailCamera.transform.position += new Vector3(0.0f, 0.13f, 0.0f);
                }
            }

            thumbnailCamera.orthographicSize = 0.16f;
            
            // need to switch to this render texture to force an update, otherwise it will be blank
            RenderTexture.active = renderTexture;
        }
    }

    public RenderTexture GetTexture()
    {
        return renderTexture;
    }

    /// <summary>
    /// Always puts the NPC on Default, whatever layer it was on before GenerateThumbnail.
    /// </summary>
    public void Reset()
    {
        if (mCurrentNPC != null)
        {
            // Put the clicked NPC back on the default layer
            SetLayerRecursively(mCurrentNPC, LayerMask.NameToLayer("Default"));
        }

        mCurrentNPC = null;
    }

    // Sets a layer on a game object and all its children, skipping follower icons
    private void SetLayerRecursively(GameObject obj, int newLayer)
    {
        obj.layer = newLayer;

        foreach (Transform child in obj.transform)
        {
            if(child.name.Contains("FollowerIcon"))
            {
                continue;
            }
            SetLayerRecursively(child.gameObject, newLayer);
        }
    }

}
