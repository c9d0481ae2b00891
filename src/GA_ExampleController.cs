/*
 * Drives a rigidbody sideways from the Horizontal axis, each frame applying the x velocity change
 * toward axis times Speed, capped at MaxVelocityChange.
 */
using UnityEngine;

public class GA_ExampleController : MonoBehaviour 
{
    public float Speed = 1;
    public float MaxVelocityChange = 10;

    void Update()
    {
        Vector3 targetVelocity = new Vector3(Input.GetAxis("Horizontal"), 0, 0);
        targetVelocity *= Speed;

        // Apply a force that attempts to reach our target velocity
        Vector3 velocity = rigidbody.velocity;
        Vector3 velocityChange = (targetVelocity - velocity);
        velocityChange.x = Mathf.Clamp(velocityChange.x, -MaxVelocityChange, MaxVelocityChange);
        // Zeroing y and z leaves those velocity components untouched by this force.
        velocityChange.y = 0;
        velocityChange.z = 0;

        rigidbody.AddForce(velocityChange, ForceMode.VelocityChange);
    }
}
