/*
 * Lazily builds one free-spin popup from the GUI/FreeSpinUI resource and parents it under the
 * player UI's screen-center node. Show and Hide also switch an extra controller object on and off.
 * Both click handlers hide the popup, and the get-free-spin handler then loads the Casino scene.
 */
using UnityEngine;

[AddComponentMenu("Scripts/UI/FreeSpinUI")]
public class CasinoFreeSpinUI : MenuController
{
	public GameObject m_FreeSpinMenuController;

    private static CasinoFreeSpinUI m_Instance = null;
    public static CasinoFreeSpinUI Instance
    {
        get
        {
            // The popup is built only on first access. If the resource does not load, or the
            // instance lacks the component, m_Instance stays null and the next access tries again.
            if(m_Instance == null)
            {
                GameObject newPopup = Instantiate(Resources.Load("GUI/FreeSpinUI")) as GameObject;
                if (newPopup != null)
                {
                    m_Instance = newPopup.GetComponent<CasinoFreeSpinUI>();
                    newPopup.name = "FreeSpinUI";
                    Tools.ChangeParent(newPopup, GameObject.Find("PlayerUI/EZScreenCenter"), true);
                }
            }
            return m_Instance;
        }
    }

	public override void Show()
    {
        base.Show();

		if(m_FreeSpinMenuController)
		{
			m_FreeSpinMenuController.SetActiveRecursively(true);
		}
    }
	
	void OnClickGetFreeSpin()
	{
		// Hiding first closes the popup and its controller object before the scene load starts.
		Hide();
        LoadingScreen.Load("Casino");
	}
    private void Hide()
    {
        base.Hide();

        if(m_FreeSpinMenuController != null)
        {
            m_FreeSpinMenuController.SetActiveRecursively(false);
        }
    }

	void OnClickExit()
	{
		Hide();
	}
}
