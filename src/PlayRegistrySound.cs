/*
 * Starts a sound registry entry from this GameObject through SoundRegistry and keeps the
 * RegistrySound it returns, so isPlaying can report on it later. Start plays once when playOnAwake
 * is set, and OnSpawn repeats that for reused objects. The type field chooses a one-shot or a
 * loop, placed at the current position, parented to this transform, or attached to the listener,
 * always at the configured volume.
 */
using UnityEngine;

public class PlayRegistrySound : MonoBehaviour {
	public 		SoundRegistryEntry		soundName;
	public 		PlaySoundType 			type;

	public		bool					playOnAwake;
	
	[Range( 0, 1 )]
	public		float					volume		= 1;

	RegistrySound _registrySound;
	public RegistrySound registrySound
	{
		get { return _registrySound; }
		private set { _registrySound = value; }
	}

	public bool isPlaying
	{
		get { return registrySound != null && registrySound.isPlaying; }
	}

	void Awake()
	{
		// Picks up a RegistrySound already on this object, so isPlaying can report on it before
		// Play has run.
		registrySound = GetComponent<RegistrySound>();
	}

	void Start() 
	{
		if( playOnAwake && enabled && soundName.IsValid )
		{
			Play();
		}
	}

	/// <summary>
	/// A reused object gets no second Start, so this replays unless the sound found at Awake, or the
	/// last one played, is still playing.
	/// </summary>
	void OnSpawn()
	{
		if( playOnAwake && soundName.IsValid )
		{
			if( registrySound == null || !registrySound.isPlaying )
				Play();
		}
	}

	public void Play()
	{
		switch( type )
		{
		case PlaySoundType.OneShot:
			registrySound = SoundRegistry.PlayOneShot( soundName.entry ).AtPoint( transform.position ).WithVolume( volume );
			break;
		case PlaySoundType.OneShotOnTransform:
			registrySound = SoundRegistry.PlayOneShot( soundName.entry ).OnTransform( transform ).WithVolume( volume );
			break;
		case PlaySoundType.LoopOnTransform:
			registrySound = SoundRegistry.PlayLoop(	soundName.entry ).OnTransform( transform ).WithVolume( volume );
			break;
		case PlaySoundType.Loop:
			registrySound = SoundRegistry.PlayLoop( soundName.entry ).OnListener().WithVolume( volume );
			break;
		}
	}
}
