using UnityEngine;

public class GA_ExampleBall : MonoBehaviour {
    public float Speed = 1;

	// Use this for initialization
	void Start ()
    {
        // Sideways part is in [-0.1, 0.1), so the launch is not straight down.
        rigidbody.velocity = new Vector3(Random.value * 0.2f - 0.1f, -1, 0) * Speed;
	}
	
	// Update is called once per frame
	void Update ()
    {
        rigidbody.AddForce(Vector3.down * 0.0001f);
        // Rescales every frame so the ball always moves at Speed after bounces.
        rigidbody.velocity = rigidbody.velocity.normalized * Speed;
	}
}
