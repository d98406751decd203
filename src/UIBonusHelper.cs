using UnityEngine;

/// <summary>
/// Writes a reward amount into its text, with the bonuses the player has running added and the
/// text tinted in COIN_BONUS_COLOUR while one is; otherwise the plain amount in the text's own
/// colour. The text is always a plain integer, since some callers parse it back.
/// </summary>
public static class UIBonusHelper
{
	/// <summary>
	/// Tint of a reward raised by a bonus; the XP bonus uses it too.
	/// </summary>
	public static readonly Color COIN_BONUS_COLOUR = new Color(0.2f, 0.8f, 0.2f, 1f);

	public static void PrepCoinRewardForDisplay(SpriteText text, int coins, Color originalColour)
	{
		if (text == null)
			return;

		PlayerStats stats = PlayerStats.Instance;
		if (stats != null && stats.IsAnyCoinBonusActive())
		{
			text.SetColor(COIN_BONUS_COLOUR);
			text.Text = stats.CalculateCoinRewardWithBonuses(coins).ToString();
		}
		else
		{
			text.SetColor(originalColour);
			text.Text = coins.ToString();
		}
	}

	public static void PrepXPRewardForDisplay(SpriteText text, int xp, Color originalColour)
	{
		if (text == null)
			return;

		PlayerStats stats = PlayerStats.Instance;
		if (stats != null && stats.BFJobXPBonus > 0f)
		{
			text.SetColor(COIN_BONUS_COLOUR);
			text.Text = stats.CalculateXPRewardWithBonuses(xp).ToString();
		}
		else
		{
			text.SetColor(originalColour);
			text.Text = xp.ToString();
		}
	}

	/// <summary>
	/// No bonus raises diamonds, so the amount is shown as is.
	/// </summary>
	public static void PrepDiamondRewardForDisplay(SpriteText text, int diamonds, Color originalColour)
	{
		if (text == null)
			return;

		text.SetColor(originalColour);
		text.Text = diamonds.ToString();
	}
}
