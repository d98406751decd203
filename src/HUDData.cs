/*
 * Lazily created singleton holding the HUD's animated progress, coins, diamonds, confidence and
 * energy values, set up from PlayerStats on the first Update after PlayerStats exists.
 */
using UnityEngine;

/* Simple class just to create the singleton for the HUD controller */
[AddComponentMenu("Scripts/UI/HUDData")]
public class HUDData : MonoBehaviour
{
	private static HUDData sInstance = null;
	private bool mInitialized = false;
	
	public HUDAnimatedValue progress = new HUDAnimatedValue();
	public HUDAnimatedValue coins = new HUDAnimatedValue();
	public HUDAnimatedValue diamonds = new HUDAnimatedValue();
	public HUDAnimatedValue confidence = new HUDAnimatedValue();
	public HUDAnimatedValue energy = new HUDAnimatedValue();
	
	public static HUDData Instance
	{
		get
		{
			// Outside play mode nothing is created and null may be returned.
			if (sInstance == null && Application.isPlaying)
			{
				GameObject go = new GameObject("_HUDData");
				sInstance = go.AddComponent<HUDData>();
			}
			return sInstance;
		}
	}
	
	private void Update()
	{
		if (!mInitialized)
		{
			PlayerStats player = PlayerStats.Instance;
			if (player != null)
			{
				mInitialized = true;
				
				// Progress uses a delta range of 0.5 because its encoded value moves by 1.0 per
				// level, while the others use 10.
				progress.Initialize(EncodeProgressAndLevel(player.progress, player.level), 1.0f, 2.0f, 0.5f);
				coins.Initialize(player.coins, 1.0f, 2.0f, 10.0f);
				diamonds.Initialize(player.diamonds, 1.0f, 2.0f, 10.0f);
				confidence.Initialize(player.confidence, 1.0f, 2.0f, 10.0f);
				energy.Initialize(player.energy, 1.0f, 2.0f, 10.0f);
			}
		}
	}
	
	
	public static float EncodeProgressAndLevel(float progress, int level)
	{
		float progressAndLevel = progress;
		// Capping below 1 keeps a full bar from reading as the next level: level 3 with progress
		// 1.0 encodes to 3.99999, and 3.25 decodes to level 3, progress 0.25.
		progressAndLevel = Mathf.Min(progressAndLevel, 0.99999f);
		progressAndLevel += level;
		return progressAndLevel;
	}
	
	public static void DecodeProgressAndLevel(float progressAndLevel, ref float progress, ref int level)
	{
		level = Mathf.FloorToInt(progressAndLevel);
		progress = progressAndLevel - level;
	}
}
