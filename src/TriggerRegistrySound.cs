using UnityEngine;

/// <summary>
/// WithWhom: Play Registry Sound
/// Description: An example of a custom PlayRegistrySound component which waits for a specific trigger method (such as OnTriggerEnter), then  triggers sound.
///</summary>
[RequireComponent(typeof(Collider))]
[RequireComponent(typeof(Rigidbody))]
[RequireComponent(typeof(PlayRegistrySound))]
public class TriggerRegistrySound : MonoBehaviour
{		
	public bool triggerEnter, triggerExit, triggerStay;
	
	private PlayRegistrySound _playRegistrySound;
	
	/// <summary>
	/// Cached lazily because the trigger callbacks may run before any explicit initialisation.
	/// </summary>
	public PlayRegistrySound playRegistrySound
	{
		get
		{
			if(_playRegistrySound == null)
			{
				_playRegistrySound = GetComponent<PlayRegistrySound>();
			}
			return _playRegistrySound;
		}
		
	}
		
	#region Unity Messages	
	void OnTriggerEnter(Collider other)
	{
		if(triggerEnter)
		{			
			playRegistrySound.Play();
		}
	}
	
	void OnTriggerExit(Collider other)
	{
		if(triggerExit)
		{
			playRegistrySound.Play();
		}
		
	}
	
	void OnTriggerStay(Collider other)
	{
		if(triggerStay)
		{
			// Stay fires every physics step while overlapping, so playback restarts only once the
			// previous one has finished.
			if(!playRegistrySound.isPlaying)
			{
				playRegistrySound.Play();
			}
			
		}
	}
	#endregion	
}
