// EZ GUI stand-in: what every sprite-based control shares, its label, delegates and container (replaces AutoSpriteControlBase).
using UnityEngine;

public abstract class AutoSpriteControlBase : AutoSpriteBase, IUIObject
{
	protected bool m_controlIsEnabled = true;
	protected IUIContainer container;
	protected EZInputDelegate inputDelegate;
	protected EZValueChangedDelegate changeDelegate;
	protected SpriteText m_spriteText;

	/// <summary>
	/// The control's label: the SpriteText on it or below it.
	/// </summary>
	public SpriteText spriteText
	{
		get
		{
			if (m_spriteText == null)
				m_spriteText = GetComponentInChildren<SpriteText>();
			return m_spriteText;
		}
		set { m_spriteText = value; }
	}

	/// <summary>
	/// The label's string. Setting it on a control with no label gives it one, on a child object
	/// named "control_text", as EZ GUI does.
	/// </summary>
	public virtual string Text
	{
		get { return spriteText != null ? spriteText.Text : ""; }
		set
		{
			if (spriteText == null)
			{
				GameObject go = new GameObject("control_text");
				go.transform.parent = transform;
				m_spriteText = go.AddComponent<SpriteText>();
			}
			spriteText.Text = value;
		}
	}

	public override void Hide(bool tf)
	{
		base.Hide(tf);
		if (spriteText != null)
			spriteText.Hide(tf);
	}

	public virtual bool controlIsEnabled
	{
		get { return m_controlIsEnabled; }
		set { m_controlIsEnabled = value; }
	}

	public virtual bool DetargetOnDisable { get; set; }

	public virtual IUIContainer Container
	{
		get { return container; }
		set { container = value; }
	}

	public virtual bool RequestContainership(IUIContainer cont)
	{
		return EZTools.TakeContainer(this, ref container, cont);
	}

	public virtual bool GotFocus()
	{
		return false;
	}

	/// <summary>
	/// Input reaches the input delegates first and then the container; a control that is disabled
	/// or hidden does nothing more with it.
	/// </summary>
	public virtual void OnEZInput(POINTER_INFO ptr)
	{
		if (inputDelegate != null)
			inputDelegate(ref ptr);
		if (container != null)
			container.OnEZInput(ptr);
		if (!m_controlIsEnabled || IsHidden())
			return;
		OnInput(ptr);
	}

	/// <summary>
	/// What the control does with input while it is enabled and shown.
	/// </summary>
	protected virtual void OnInput(POINTER_INFO ptr)
	{
	}

	public virtual void SetInputDelegate(EZInputDelegate del)
	{
		inputDelegate = del;
	}

	public virtual void AddInputDelegate(EZInputDelegate del)
	{
		inputDelegate += del;
	}

	public virtual void RemoveInputDelegate(EZInputDelegate del)
	{
		inputDelegate -= del;
	}

	public virtual void SetValueChangedDelegate(EZValueChangedDelegate del)
	{
		changeDelegate = del;
	}

	public virtual void AddValueChangedDelegate(EZValueChangedDelegate del)
	{
		changeDelegate += del;
	}

	public virtual void RemoveValueChangedDelegate(EZValueChangedDelegate del)
	{
		changeDelegate -= del;
	}

	/// <summary>
	/// Calls the method named methodToInvoke on the script after delay seconds (Unity's Invoke,
	/// as EZ GUI does), then the value-changed delegates.
	/// </summary>
	protected void InvokeAndNotify(MonoBehaviour script, string method, float delay)
	{
		if (script != null && !string.IsNullOrEmpty(method))
			script.Invoke(method, delay);
		if (changeDelegate != null)
			changeDelegate(this);
	}

	/// <summary>
	/// Looks for the nearest container above the control when no container has claimed it yet.
	/// </summary>
	protected virtual void Start()
	{
		for (Transform t = transform.parent; t != null && container == null; t = t.parent)
		{
			IUIContainer cont = EZTools.FindInterface<IUIContainer>(t.gameObject);
			if (cont != null)
				container = cont;
		}
	}
}
