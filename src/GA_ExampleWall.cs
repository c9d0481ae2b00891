using UnityEngine;

// This script is just to assign the wall with a color and nothing more
public class GA_ExampleWall : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
        // renderer.material makes a per-object copy, so the shared asset keeps its color.
        renderer.material.color = Color.gray;
    }
}
