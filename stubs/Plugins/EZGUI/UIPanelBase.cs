// EZ GUI stand-in: panels that are brought in and dismissed by transitions lasting one frame (replaces EZTransition, UIPanelBase, UIPanel, UIInteractivePanel, UIBistateInteractivePanel).
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One of a panel's four transitions. Without art it runs from its start to the panel's next
/// update.
/// </summary>
public class EZTransition
{
	public string name;

	internal bool running;

	public EZTransition(string name)
	{
		this.name = name;
	}

	public bool IsRunning()
	{
		return running;
	}
}

public abstract class UIPanelBase : EZObjectBase, IUIContainer
{
	public delegate void TransitionCompleteDelegate(UIPanelBase panel, EZTransition transition);

	// One transition for each UIPanelManager.SHOW_MODE, in that order.
	protected EZTransition[] transitions = new EZTransition[]
	{
		new EZTransition("Bring In Forward"),
		new EZTransition("Bring In Back"),
		new EZTransition("Dismiss Forward"),
		new EZTransition("Dismiss Back")
	};

	protected EZTransition prevTransition;
	protected UIPanelManager.SHOW_MODE prevMode;
	protected List<TransitionCompleteDelegate> tempTransCompleteDel = new List<TransitionCompleteDelegate>();

	public EZTransition GetTransition(UIPanelManager.SHOW_MODE mode)
	{
		return transitions[(int)mode];
	}

	/// <summary>
	/// Starts the transition, stopping one still running. Bringing in shows the panel at once.
	/// </summary>
	public virtual void StartTransition(UIPanelManager.SHOW_MODE mode)
	{
		if (prevTransition != null)
			prevTransition.running = false;
		if (mode == UIPanelManager.SHOW_MODE.BringInForward || mode == UIPanelManager.SHOW_MODE.BringInBack)
			gameObject.SetActiveRecursively(true);
		prevMode = mode;
		prevTransition = transitions[(int)mode];
		prevTransition.running = true;
	}

	/// <summary>
	/// The delegate is called once, when the next transition ends.
	/// </summary>
	public void AddTempTransitionDelegate(TransitionCompleteDelegate del)
	{
		tempTransCompleteDel.Add(del);
	}

	/// <summary>
	/// Ends the running transition and calls the delegates waiting for it; a delegate added while
	/// they run waits for the next transition.
	/// </summary>
	protected virtual void Update()
	{
		if (prevTransition == null || !prevTransition.running)
			return;
		EZTransition done = prevTransition;
		done.running = false;
		OnTransitionEnd(prevMode);
		List<TransitionCompleteDelegate> dels = new List<TransitionCompleteDelegate>(tempTransCompleteDel);
		tempTransCompleteDel.Clear();
		foreach (TransitionCompleteDelegate del in dels)
			del(this, done);
	}

	/// <summary>
	/// A dismissed panel is hidden when its transition ends.
	/// </summary>
	protected virtual void OnTransitionEnd(UIPanelManager.SHOW_MODE mode)
	{
		if (mode == UIPanelManager.SHOW_MODE.DismissForward || mode == UIPanelManager.SHOW_MODE.DismissBack)
			gameObject.SetActiveRecursively(false);
	}

	protected virtual void Start()
	{
		EZTools.ClaimChildren(this);
	}
}

public class UIPanel : UIPanelBase
{
	public void BringIn()
	{
		StartTransition(UIPanelManager.SHOW_MODE.BringInForward);
	}

	public void Dismiss()
	{
		StartTransition(UIPanelManager.SHOW_MODE.DismissForward);
	}
}

public class UIInteractivePanel : UIPanelBase
{
}

/// <summary>
/// A panel with two states, showing and hidden, that stays active in both.
/// </summary>
public class UIBistateInteractivePanel : UIInteractivePanel
{
	public enum STATE
	{
		SHOWING,
		HIDDEN
	}

	protected STATE m_panelState = STATE.HIDDEN;

	public STATE State
	{
		get { return m_panelState; }
	}

	public override void StartTransition(UIPanelManager.SHOW_MODE mode)
	{
		m_panelState = (mode == UIPanelManager.SHOW_MODE.BringInForward || mode == UIPanelManager.SHOW_MODE.BringInBack) ? STATE.SHOWING : STATE.HIDDEN;
		base.StartTransition(mode);
	}

	/// <summary>
	/// Starts the dismiss transition if the panel is showing.
	/// </summary>
	public void Hide()
	{
		if (m_panelState == STATE.SHOWING)
			StartTransition(UIPanelManager.SHOW_MODE.DismissForward);
	}

	protected override void OnTransitionEnd(UIPanelManager.SHOW_MODE mode)
	{
	}
}
