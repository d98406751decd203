/*
 * Holds an inspector-set event, assembles it at Start and on Send registers a copy with the shared
 * tracker.
 */
using UnityEngine;

public class GameEventTrigger : MonoBehaviour {
	[SerializeField]
	private GameEvent mEvent;
	public GameEvent gameEvent {
		get {
			return mEvent;
		}
		set {
			mEvent = value;
		}
	}

	// Use this for initialization
	public void Start () {
		mEvent.Assemble ();
	}

	public void Send() {
		GameEventTracker.Instance.RegisterEvent (mEvent.Copy ());
	}
}
