/*
 * Spawns indicator objects and keeps a running count of them. SpawnIndicator raises
 * numberIndicators before instantiating, so the first indicator gets index 1, and passes that
 * count to Indicator.SetIcon; RemoveIndicator lowers the count again.
 */
using UnityEngine;

[AddComponentMenu("Scripts/UI/Notifications/NotificationManager")]
public class Notifications : MonoBehaviour
{
	#region Singleton
	private static Notifications mInstance = null;
    public static Notifications Instance
    {
        get {
            return mInstance;
        }
    }
	#endregion
	
    public GameObject indicatorPrefab;
    public GameObject indicatorInstance;
    private int numberIndicators = 0; //used to space out the indicators later
	
	void Start()
	{
        if (mInstance == null)
        {
			mInstance = this;
		}

    }
	
    void OnDestroy()
    {
        if (mInstance == this)
        {
        	mInstance = null;
        }
    }

    void Update()
    {
    }

    public void SpawnIndicator(int num, Indicator.Icon iconType)
    {
        // Nothing is spawned or counted while no Player exists; the count is raised even when
        // indicatorPrefab is unset.
        if (Player.Instance)
        {
            AddIndicator();

            if (indicatorPrefab)
            {
                // Spawned off to the side at x 2000; indicatorInstance keeps only the latest one.
                indicatorInstance = Instantiate(indicatorPrefab, new Vector3(2000,0,0), Quaternion.identity) as GameObject;

                Indicator indicator = indicatorInstance.GetComponent<Indicator>();
                if (indicator != null)
                {
                    indicator.SetIcon(iconType, num, numberIndicators);
                }
            }
        }
    }

    public void AddIndicator()
    {
        numberIndicators += 1;
    }

    public void RemoveIndicator()
    {
        numberIndicators -= 1;
    }
}
