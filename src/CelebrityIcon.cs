/*
 * Shows a celebrity's progress by toggling a silhouette and a check mark, and null-checks each
 * reference so missing parts are skipped. Lock shows the silhouette, hides the check and replaces
 * the name with a question mark. Unlock sets the same two sprites but leaves the name alone.
 * Completed swaps them so the check mark shows.
 */
using UnityEngine;

public class CelebrityIcon : MonoBehaviour
{

    public SpriteText npcName;
    public UISprite checkMark;
    public UISprite silhouette;

    public void Lock()
    {
        if (silhouette)
        {
            silhouette.gameObject.SetActiveRecursively(true);
        }

        if (checkMark)
        {
            checkMark.gameObject.SetActiveRecursively(false);
        }

        if (npcName)
        {
            npcName.Text = "?";
        }
    }

    public void Unlock()
    {
        if (silhouette)
        {
            silhouette.gameObject.SetActiveRecursively(true);
        }

        if (checkMark)
        {
            checkMark.gameObject.SetActiveRecursively(false);
        }
    }

    public void Completed()
    {
        if (silhouette)
        {
            silhouette.gameObject.SetActiveRecursively(false);
        }

        if (checkMark)
        {
            checkMark.gameObject.SetActiveRecursively(true);
        }
    }
}
