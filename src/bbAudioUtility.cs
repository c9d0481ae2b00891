using UnityEngine;

public class bbAudioUtility
{
	public static AudioSource PlayAudioClip(AudioClip argClip, Vector3 argPosition, float argVolume, float argPitch)
	{
		GameObject go = new GameObject("One shot audio");
		go.transform.position = argPosition;
		
		AudioSource source = go.AddComponent<AudioSource>();
		source.clip = argClip;
		source.volume = argVolume;
		source.pitch = argPitch;
		
		source.Play();
		
		return source;
	}
	
	public static void PlayOnceAudioClip(AudioClip argClip, Vector3 argPosition, float argVolume, float argPitch)
	{
		AudioSource source = PlayAudioClip(argClip, argPosition, argVolume, argPitch);
		
		// Destroyed after the clip length plus a short margin so playback is not cut off. Pitch is
		// ignored, so a pitch below 1 still gets cut short.
		GameObject.Destroy(source.gameObject, argClip.length + 0.15f);
	}
}
