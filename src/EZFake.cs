using UnityEngine;

/// <summary>
/// Since we have more than 32 MonoBehaviours, they cannot all implement IUIObject, because
/// EZGUIMobile checks for the exact number of scripts in order to create a SendMessage call to
/// them, so we need to lie to it about some scripts derived from MonoBehaviour implementing
/// IUIObject.
/// </summary>
public class EZFake : MonoBehaviour, IUIObject
{
	private IUIContainer m_container;
	/// <summary>
	/// Reports itself always enabled and ignores assignments, so input code sees a constant answer.
	/// </summary>
	public bool controlIsEnabled { get { return true; } 
		set {    }
	}
    public bool DetargetOnDisable { get { return false; } 
		set {    }
	}
    public IUIContainer Container { get { return m_container; } 
		set { m_container = value; } 
	}

    /// <summary>
    /// Refuses containership and focus so EZ GUI never routes input or container handling to this
    /// object.
    /// </summary>
    public bool RequestContainership(IUIContainer cont) { return false; }
    public bool GotFocus() { return false; }

    public void OnEZInput(POINTER_INFO ptr) { }

    public void SetInputDelegate(EZInputDelegate del) { }
    public void AddInputDelegate(EZInputDelegate del) { }
    public void RemoveInputDelegate(EZInputDelegate del) { }
    public void SetValueChangedDelegate(EZValueChangedDelegate del) { }
    public void AddValueChangedDelegate(EZValueChangedDelegate del) { }
    public void RemoveValueChangedDelegate(EZValueChangedDelegate del) { }

    // MonoBehaviour implements this, but EZGUIMobile calls our implementation instead.
    GameObject IUIObject.gameObject { get { return base.gameObject; } }
    Transform IUIObject.transform { get { return base . transform; } }
}
