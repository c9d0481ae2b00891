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
		
		// Destroyed after the clip's playing time at this pitch plus a short margin so playback is
		// not cut off.
		GameObject.Destroy(source.gameObject, argClip.length / Mathf.Abs(argPitch) + 0.15f);
	}
}
