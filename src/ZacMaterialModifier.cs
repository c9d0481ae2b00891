using UnityEngine;

public class ZacMaterialModifier : MonoBehaviour {
	public Renderer    targetRenderer;
	public Material    disabledMaterial;
	public Material    enabledMaterial;
	public int         materialIndex;

	void OnEnable() {
		// Renderer.materials returns a copy, so the changed array must be assigned back. Reading it
		// makes the renderer's own material copies, so the one replaced is destroyed. An index
		// outside the array is ignored.
		Material[] materials = targetRenderer.materials;

		if ( materialIndex < materials.Length && materialIndex >= 0 ) {
			Destroy(materials[materialIndex]);
			materials[materialIndex] = enabledMaterial;
			targetRenderer.materials = materials;
		}
	}

	void OnDisable() {
		Material[] materials = targetRenderer.materials;

		if ( materialIndex < materials.Length && materialIndex >= 0 ) {
			Destroy(materials[materialIndex]);
			materials[materialIndex] = disabledMaterial;
			targetRenderer.materials = materials;
		}
	}
}
