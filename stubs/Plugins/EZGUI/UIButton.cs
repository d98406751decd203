// EZ GUI stand-in: a push button; a tap calls methodToInvoke on scriptWithMethodToInvoke and the value-changed delegates (replaces UIButton).
using UnityEngine;

public class UIButton : AutoSpriteControlBase
{
	public enum CONTROL_STATE
	{
		NORMAL,
		OVER,
		ACTIVE,
		DISABLED
	}

	public MonoBehaviour scriptWithMethodToInvoke;
	public string methodToInvoke = "";
	public POINTER_INFO.INPUT_EVENT whenToInvoke = POINTER_INFO.INPUT_EVENT.TAP;
	public float delay;

	protected CONTROL_STATE m_ctrlState = CONTROL_STATE.NORMAL;

	/// <summary>
	/// NORMAL, OVER while the pointer is over it, ACTIVE while pressed, DISABLED while disabled.
	/// </summary>
	public CONTROL_STATE controlState
	{
		get { return m_ctrlState; }
	}

	public override bool controlIsEnabled
	{
		get { return m_controlIsEnabled; }
		set
		{
			m_controlIsEnabled = value;
			m_ctrlState = value ? CONTROL_STATE.NORMAL : CONTROL_STATE.DISABLED;
		}
	}

	protected override void OnInput(POINTER_INFO ptr)
	{
		switch (ptr.evt)
		{
			case POINTER_INFO.INPUT_EVENT.PRESS:
			case POINTER_INFO.INPUT_EVENT.DRAG:
				m_ctrlState = CONTROL_STATE.ACTIVE;
				break;
			case POINTER_INFO.INPUT_EVENT.MOVE:
				if (m_ctrlState != CONTROL_STATE.ACTIVE)
					m_ctrlState = CONTROL_STATE.OVER;
				break;
			case POINTER_INFO.INPUT_EVENT.TAP:
			case POINTER_INFO.INPUT_EVENT.RELEASE:
			case POINTER_INFO.INPUT_EVENT.RELEASE_OFF:
			case POINTER_INFO.INPUT_EVENT.MOVE_OFF:
				m_ctrlState = CONTROL_STATE.NORMAL;
				break;
		}

		if (ptr.evt == whenToInvoke)
			InvokeAndNotify(scriptWithMethodToInvoke, methodToInvoke, delay);
	}
}
