using UnityEngine;

public class HUDActivator : MonoBehaviour
{
	void Start()
	{
		// Reading Instance here touches QuestUIController at start-up; the value itself is never
		// used.
		QuestUIController controller = QuestUIController.Instance;
	}
}
