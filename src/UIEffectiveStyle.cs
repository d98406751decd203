/*
 * Shows one of the player's three style scores on a SpriteText, in blue when that style's buff is
 * above zero and in black otherwise. The component caches six values from PlayerClothes, and
 * Update redraws only when CanRefresh finds that any of them has changed.
 */
using UnityEngine;

[AddComponentMenu("UI/Effective Style")]
[RequireComponent(typeof(SpriteText))]
public class UIEffectiveStyle : MonoBehaviour
{
	public enum Style
	{
		Casual,
		Formal,
		Nightlife
	}
	public Style style = Style.Casual;
	
	private SpriteText mText;
	/// <summary>
	/// The cached values start at 0, so when every live value is also 0, Start draws nothing and
	/// the text keeps its value from the scene.
	/// </summary>
	private int m_casual;
	private int m_formal;
	private int m_nightlife;
	private int m_buffcasual;
	private int m_buffformal;
	private int m_buffnightlife;
	
	void Start()
	{
		mText = gameObject.GetComponent<SpriteText>();
		if(CanRefresh())
			Refresh();
	}
	
	void Update()
	{
		if(CanRefresh())
			Refresh();
	}
	
	void Refresh()
	{
		m_casual = PlayerClothes.Instance.clothing.casual;
		m_formal = PlayerClothes.Instance.clothing.formal;
		m_nightlife = PlayerClothes.Instance.clothing.nightlife;
		m_buffcasual = PlayerClothes.Instance.clothing.buffCasual;
		m_buffformal = PlayerClothes.Instance.clothing.buffFormal;
		m_buffnightlife = PlayerClothes.Instance.clothing.buffNightlife;
		
		if(style == Style.Casual)
		{
			mText.Text = m_casual.ToString();
			// Example: casual 12 with buffCasual 3 shows "12" in blue.
			mText.SetColor(m_buffcasual > 0 ? Color.blue : Color.black);
		}
		else if(style == Style.Formal)
		{
			mText.Text = m_formal.ToString();
			mText.SetColor(m_buffformal > 0 ? Color.blue : Color.black);
		}
		else if(style == Style.Nightlife)
		{
			mText.Text = m_nightlife.ToString();
			mText.SetColor(m_buffnightlife > 0 ? Color.blue : Color.black);
		}
	}
	
	private bool CanRefresh()
	{
		// Without a PlayerClothes instance there is nothing to show, so no refresh happens.
		if(PlayerClothes.Instance == null)
			return false;
		if(m_casual != PlayerClothes.Instance.clothing.casual)
			return true;
		if(m_formal != PlayerClothes.Instance.clothing.formal)
			return true;
		if(m_nightlife != PlayerClothes.Instance.clothing.nightlife)
			return true;
		if(m_buffcasual != PlayerClothes.Instance.clothing.buffCasual)
			return true;
		if(m_buffformal != PlayerClothes.Instance.clothing.buffFormal)
			return true;
		if(m_buffnightlife != PlayerClothes.Instance.clothing.buffNightlife)
			return true;
		
		return false;
	}
}
