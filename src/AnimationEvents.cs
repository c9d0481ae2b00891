using UnityEngine;

/// <summary>
/// Receiver for the animation clips' events on a machine's animator object.
/// </summary>
public class AnimationEvents : MonoBehaviour
{
}
