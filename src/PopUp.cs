/*
 * Base class for popups handled by PopUpManager. Its virtual properties tell the manager how to
 * stack the popup: whether it hides others or is hidden by them, closes when uncovered, sets a HUD
 * mode, sits below the HUD, stops music, and what priority it has. Subclasses override Show and
 * Hide to do the visible work, and call Push and Pop to enter or leave the manager's stack.
 */
using UnityEngine;

[AddComponentMenu("Scripts/UI/Pop Up")]
public class PopUp : MonoBehaviour
{
    /// <summary>
    /// Starts as white; GiftPopUpUI overwrites it with its description's colour.
    /// </summary>
    protected Color mOriginalTextColour = Color.white;

    public virtual bool hiddenByOtherPopUps
    {
        get
        {
            return true;
        }
    }

    public virtual bool hideOtherPopUps
    {
        get
        {
            return true;
        }
    }

    public virtual bool destroyOnPop
    {
        get
        {
            return false;
        }
    }

    /// <summary>
    /// When true, the manager removes this popup instead of re-showing it once a popup above it is
    /// removed.
    /// </summary>
    public virtual bool closeOnHide
    {
        get
        {
            return false;
        }
    }

    public virtual bool hudOnTop
    {
        get
        {
            return false;
        }
    }

    public virtual bool autoSetHudMode
    {
        get
        {
            return true;
        }
    }

    public virtual HUDController.Mode hudMode
    {
        get
        {
            return HUDController.Mode.Menu;
        }
    }

    public virtual PopUpManager.PriorityLevel priorityLevel
    {
        get
        {
            return PopUpManager.PriorityLevel.Medium;
        }
    }

    // eg. contest music
    public virtual bool stopBGM
    {
        get
        {
            return false;
        }
    }

    /// <summary>
    /// Hands this popup to PopUpManager, which may queue it instead when its priority is below the
    /// manager's minimum; without a manager, only an error is logged.
    /// </summary>
    protected void Push()
    {
        PopUpManager popUpManager = PopUpManager.Instance;
        if(popUpManager)
        {
            popUpManager.Push(this);
        }
        else
        {
            Debug.LogError("NULL PopUpManager.  Check: " + Tools.GetHierarchy(gameObject));
        }
    }

    public bool IsPushed()
    {
        PopUpManager popUpManager = PopUpManager.Instance;
        if(popUpManager)
        {
            return popUpManager.IsPushed(this);
        }
        else
        {
            Debug.LogError("NULL PopUpManager.  Check: " + Tools.GetHierarchy(gameObject));
        }
        return false;
    }

    protected void Pop()
    {
        PopUpManager popUpManager = PopUpManager.Instance;
        if(popUpManager)
        {
            popUpManager.Remove(this);
        }
        else
        {
            Debug.LogError("NULL PopUpManager.  Check: " + Tools.GetHierarchy(gameObject));
        }

        // Destruction follows removal, so the manager has already hidden this entry and re-shown
        // the one below.
        if(destroyOnPop)
        {
            Destroy(gameObject);
        }
    }

    public virtual void Show()
    {
    }

    public virtual void Hide()
    {
    }

    /// <summary>
    /// The default back behaviour removes this popup; GiftPopUpUI overrides it to run its Okay
    /// handling.
    /// </summary>
    public virtual void OnClickBack()
    {
        Pop();
    }

    public virtual bool IsExitGame()
    {
        return false;
    }
    
    public virtual bool IsRunningLow()
    {
        return false;
    }

}
