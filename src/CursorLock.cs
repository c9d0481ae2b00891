/*
 * Keeps the cursor lock in step with focus, startup, a lock button or key, and an unlock key.
 * Whenever the lock actually changes, it broadcasts a message with the new state to this object
 * and its children.
 */
using UnityEngine;

/// <summary>
/// Convenient class to remove clutter in game that requires 
/// locking/hiding the cursor.
/// </summary>
[AddComponentMenu("DorreFen Toolkit/App/CursorLock")]
public class CursorLock : MonoBehaviour {

    public string broadcastMessage = "OnCursorLock";
    public bool lockOnFocus = true;
    public bool lockOnStart = true;
    public string lockOnButton = "Fire1";
    public KeyCode lockOnKey;
    public KeyCode unlockOnKey = KeyCode.Escape;
    /// <summary>
    /// The last lock state that was applied and broadcast; Update compares it against
    /// Screen.lockCursor every frame.
    /// </summary>
    bool _cursorWasLocked = false;


    public void LockCursor(bool argLock) {
        // Repeated requests return early, so the broadcast fires only on real changes.
        if(argLock == _cursorWasLocked) {
            return;
        }
        if(Screen.lockCursor != argLock) {
            Screen.lockCursor = argLock;
        }
        _cursorWasLocked = argLock;
        if(broadcastMessage.Length > 0) {
            gameObject.BroadcastMessage(broadcastMessage, _cursorWasLocked);
        }
        
    }

    void OnApplicationFocus(bool argFocus) {
        if(argFocus && lockOnFocus) {
            // Sets the screen flag directly without broadcasting; Update sees the difference on
            // its next run and calls LockCursor to sync and broadcast.
            Screen.lockCursor = true;
        }
    }

    void OnDisable() {
        LockCursor(false);
    }

    void Start() {
        if(lockOnStart) {
            LockCursor(true);
        }
    }

    void Update() {
        if(_cursorWasLocked) {
            if(unlockOnKey != KeyCode.None && Input.GetKeyDown(unlockOnKey)) {
                LockCursor(false);
            }
        }
        else {
            if((lockOnButton.Length > 0 && Input.GetButtonDown(lockOnButton)) ||
                (lockOnKey != KeyCode.None && Input.GetKeyDown(lockOnKey)) ) {
                LockCursor(true);
            }
        }
        // Picks up lock changes made outside LockCursor and adopts them as the current state.
        if(Screen.lockCursor != _cursorWasLocked) {
            LockCursor(Screen.lockCursor);
        }
    }
}
