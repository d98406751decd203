// EZ GUI stand-in: a button that steps through named states on each tap (replaces UIStateToggleBtn).
using UnityEngine;

public class UIStateToggleBtn : AutoSpriteControlBase
{
	public MonoBehaviour scriptWithMethodToInvoke;
	public string methodToInvoke = "";
	public POINTER_INFO.INPUT_EVENT whenToInvoke = POINTER_INFO.INPUT_EVENT.TAP;
	public float delay;
	/// <summary>
	/// The named states, in the order a tap steps through them.
	/// </summary>
	public TextureAnim[] states = new TextureAnim[0];
	public int defaultState;

	protected int curStateIndex = -1;

	public int StateNum
	{
		get { return curStateIndex < 0 ? defaultState : curStateIndex; }
	}

	/// <summary>
	/// The index of the state with the name, or -1.
	/// </summary>
	public int GetStateIndex(string stateName)
	{
		for (int i = 0; i < states.Length; i++)
		{
			if (states[i].name == stateName)
				return i;
		}
		return -1;
	}

	/// <summary>
	/// Sets the state without calling anyone; an index outside the states changes nothing.
	/// </summary>
	public virtual void SetToggleState(int s)
	{
		if (s < 0 || s >= states.Length)
			return;
		curStateIndex = s;
		SetState(s);
	}

	public virtual void SetToggleState(string stateName)
	{
		SetToggleState(GetStateIndex(stateName));
	}

	/// <summary>
	/// Moves to the next state, back to the first after the last.
	/// </summary>
	public virtual void ToggleState()
	{
		if (states.Length > 0)
			SetToggleState((StateNum + 1) % states.Length);
	}

	protected override void OnInput(POINTER_INFO ptr)
	{
		if (ptr.evt != whenToInvoke)
			return;
		ToggleState();
		InvokeAndNotify(scriptWithMethodToInvoke, methodToInvoke, delay);
	}
}
