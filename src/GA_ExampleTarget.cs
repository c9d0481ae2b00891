using UnityEngine;
using System.Collections;

public class GA_ExampleTarget : MonoBehaviour {
    public float SpinSpeed = 0.5f;

    private bool _hit = false;

	// Use this for initialization
	void Start ()
    {
        renderer.material.color = Color.yellow;
	}
	
	// Update is called once per frame
	void Update ()
    {
        // No spin is added while the target is flashing after a hit.
        if(!_hit) rigidbody.AddTorque(Vector3.forward * SpinSpeed);
	}

    /// <summary>
    /// While _hit is true further balls are ignored, so a target scores at most once per flash.
    /// </summary>
    void OnCollisionEnter(Collision collision)
    {
        // We check if we get hit by a ball and we wasn't hit by a previous ball too.
        // We does this by looking at the game objects name and check if it is called "Ball"
        // This can also be done by checking its tag or by checking if it has a rigidbody
        if (collision.gameObject.name.Equals("Ball") && !_hit)
        {
            // Add a 10 point HighScore for this target
            GA_ExampleHighScore.AddScore(10, gameObject.name, collision.transform.position);

            // Color flash
            StartCoroutine(FlashColor(0.5f));
        }
    }

    IEnumerator FlashColor(float duration)
    {
        // Set before waiting so hits during the 0.5 s flash are ignored; afterwards the target can
        // score and spin again.
        _hit = true;
        renderer.material.color = Color.green;

        yield return new WaitForSeconds(duration);

        _hit = false;
        renderer.material.color = Color.yellow;
    }
}
