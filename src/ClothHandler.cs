/*
 * Restarts a cloth simulation each time its object is spawned: Awake caches the configured tear
 * factor, then OnSpawn runs a two-frame coroutine that deactivates the object, zeroes tearing with
 * cloth and renderer off, and finally restores the saved values and active state.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("DorreFen Toolkit/Object Factory/Handlers/Cloth Handler")]
public class ClothHandler : MonoBehaviour, ISpawnable
{
	InteractiveCloth cloth;
	float tearFactor;

	//************************************************************************************
	// MonoBehaviour
	//************************************************************************************

	void Awake()
	{
		cloth = GetComponent<InteractiveCloth>();

		if (renderer == null || cloth == null)
		{
			Debug.LogError("Cloth Handler requires both ClothRenderer and InteractiveCloth components. Disabling ClothHandler.");
			enabled = false;
			return;
		}

		// Cached once here because InitializeCloth sets the live value to zero and needs the
		// original to put back.
		tearFactor = cloth.tearFactor;
	}

	//************************************************************************************
	// ISpawnable
	//************************************************************************************

	public void OnSpawn()
	{
		// Runs on BBJuice.Instance rather than on this component because the coroutine deactivates
		// this GameObject, and Unity stops coroutines owned by inactive objects.
		BBJuice.Instance.StartCoroutine(InitializeCloth());
	}

	public void OnRecycle()
	{}

	//************************************************************************************
	// Private interface
	//************************************************************************************

	private IEnumerator InitializeCloth()
	{
		// Captured before the first yield, so the restore at the end uses the state from spawn
		// time.
		bool rendererWasEnabled = renderer.enabled;
		bool wasActive = gameObject.activeSelf;
		yield return null;

		gameObject.SetActive(false);

		if (cloth == null)
			yield break;

		cloth.enabled = false;
		cloth.tearFactor = 0;
		renderer.enabled = false;

		yield return null;

		cloth.enabled = true;
		cloth.tearFactor = tearFactor;
		renderer.enabled = rendererWasEnabled;
		gameObject.SetActive(wasActive);
	}
}
