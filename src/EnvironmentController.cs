/*
 * Every frame and on each inspector change, sets the scene's ambient light and colors the sun with
 * the ambient color's complement times a tint.
 */
using UnityEngine;

public class EnvironmentController : MonoBehaviour {

	public Light sun;
	public Color ambientColor;
	public Color sunTintColor = Color.white;
	public float intensity = 1f;

	void Update() {
		UpdateEnvironment();
	}

	void UpdateEnvironment() {
		sun.color = ( Color.white - ambientColor ) * sunTintColor;
		sun.intensity = intensity;
		RenderSettings.ambientLight = ambientColor;
	}

	void OnValidate() {
		UpdateEnvironment();
	}

}
