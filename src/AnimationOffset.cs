/*
 * On each enable, jumps the GlowStrobe animation to a random normalized time.
 */
using UnityEngine;

public class AnimationOffset : MonoBehaviour
{
    private void OnEnable()
    {
        animation["GlowStrobe"].normalizedTime = Random.value;
    }
}
