using UnityEngine;

public class GA_ExampleFloor : MonoBehaviour {

	// Use this for initialization
	void Start ()
    {
        renderer.material.color = Color.red;
	}

    /// <summary>
    /// Only an object named exactly "Ball" ends the game; its position goes to GameOver before the
    /// Destroy call.
    /// </summary>
    void OnCollisionEnter(Collision collision)
    {
        // When something hits our floor we check to see if whatever object has hit us is the ball, we do this by checking its name, this could also be done by checking the objects tag or possible by checking if we hit something with a rigidbody
        if (collision.gameObject.name.Equals("Ball"))
        {
            // Register a gameover with the high score pool
            GA_ExampleHighScore.GameOver(collision.transform.position);

            // Destroy the ball as we no longer need it
            Destroy(collision.gameObject);
        }
    }
}
