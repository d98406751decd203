// EZ GUI stand-in: shows one panel of its children at a time and keeps which one is up (replaces UIPanelManager).
using UnityEngine;

public class UIPanelManager : MonoBehaviour
{
	public enum SHOW_MODE
	{
		BringInForward,
		BringInBack,
		DismissForward,
		DismissBack
	}

	protected UIPanelBase curPanel;

	/// <summary>
	/// Dismisses the panel that is up and brings this one in.
	/// </summary>
	public void BringIn(UIPanelBase panel)
	{
		if (panel == null)
			return;
		if (curPanel != null && curPanel != panel)
			curPanel.StartTransition(SHOW_MODE.DismissForward);
		curPanel = panel;
		panel.StartTransition(SHOW_MODE.BringInForward);
	}

	/// <summary>
	/// Brings in the child panel with the name; an unknown name changes nothing.
	/// </summary>
	public void BringIn(string panelName)
	{
		foreach (UIPanelBase panel in GetComponentsInChildren<UIPanelBase>(true))
		{
			if (panel.name == panelName)
			{
				BringIn(panel);
				return;
			}
		}
	}

	/// <summary>
	/// Dismisses the panel that is up, leaving none up.
	/// </summary>
	public void Dismiss()
	{
		if (curPanel == null)
			return;
		curPanel.StartTransition(SHOW_MODE.DismissForward);
		curPanel = null;
	}
}
