/*
 * Forwards a click to a named method on one script and to Send on another, then ignores further
 * clicks for inputlockingTime seconds until the scheduled UnlockInput clears the lock.
 */
using UnityEngine;

public class BtnDelay : MonoBehaviour {
    public MonoBehaviour scriptWithMethodToInvoke;
    public string methodToInvoke;
    public MonoBehaviour eventToSend;
    private bool _inputLocked = false;
    public float inputlockingTime = 0.5f;


    void UnlockInput() {
        _inputLocked = false;
    }

    void LockInput() {
        _inputLocked = true;
        Invoke("UnlockInput", inputlockingTime);
    }

    public bool isInputLocked() {
        return _inputLocked;
    }

    void OnClick() {
        if (isInputLocked() == true)
        {
            Debug.LogWarning("Input locked");
        }
        else
        { 
            // Unlike eventToSend, the target method is invoked only while this component is
            // enabled; the lock starts either way.
            if (scriptWithMethodToInvoke != null && enabled)
            {
                scriptWithMethodToInvoke.Invoke(methodToInvoke, 0f);
            }
            if (eventToSend != null)
            {
                eventToSend.Invoke("Send", 0f);
            }
            LockInput();
        }
    }
}
