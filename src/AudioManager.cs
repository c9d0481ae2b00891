using UnityEngine;

/// <summary>
/// Convenient wrapper for playing sound effects.
/// </summary>
[AddComponentMenu("DorreFen Toolkit/App/AudioManager")]
public class AudioManager : MonoBehaviour {
    public GameObject defaultPrefab; // assign this if you need an alternative default prefab
    public string prefabPath = "prefabs/audioSources/";
    public string audioPath = "audio/";

    public AudioSource Play(string argName, Vector3 argPosition) {
        // float.NegativeInfinity means "keep the pitch from the prefab", and a negative volume
        // likewise keeps the prefab's volume.
        return Play(argName, null, argPosition, -1, float.NegativeInfinity);
    }
    public AudioSource Play(string argName, Vector3 argPosition, float argVolume) {
        return Play(argName, null, argPosition, argVolume, float.NegativeInfinity);
    }
    public AudioSource Play(string argName, Vector3 argPosition, float argVolume, float argPitch) {
        return Play(argName, null, argPosition, argVolume, argPitch);
    }
    public AudioSource Play(string argName, Transform argEmitter) {
        return Play(argName, argEmitter, Vector3.zero, -1, float.NegativeInfinity);
    }
    public AudioSource Play(string argName, Transform argEmitter, float argVolume) {
        return Play(argName, argEmitter, Vector3.zero, argVolume, float.NegativeInfinity);
    }
    public AudioSource Play(string argName, Transform argEmitter, float argVolume, float argPitch) {
        return Play(argName, argEmitter, Vector3.zero, argVolume, argPitch);
    }
    public AudioSource Play(string argName, Transform argEmitter, Vector3 argLocalPosition) {
        return Play(argName, argEmitter, argLocalPosition, -1, float.NegativeInfinity);
    }
    public AudioSource Play(string argName, Transform argEmitter, Vector3 argLocalPosition, float argVolume) {
        return Play(argName, argEmitter, argLocalPosition, argVolume, float.NegativeInfinity);
    }
    public AudioSource Play(string argName, Transform argEmitter, Vector3 argLocalPosition, float argVolume, float argPitch) {
        string prefabName;
        string clipName;

        // The name takes the form "prefab:clip". Without a colon the whole name is treated as the
        // clip, and prefabName is used as set by Split.
        if(!bbStringUtility.Split(out prefabName, out clipName, argName, ':')) {
            clipName = argName;
        }

        GameObject audioSource = null;
        AudioSource actual = null;

        if(prefabName.Length > 0) {
            // Resources paths are joined directly, so prefabPath and audioPath must already
            // contain any separator they need.
            Object prefab = Resources.Load(prefabPath + prefabName);
            if(prefab != null) {
                audioSource = (GameObject) Instantiate(prefab);
            }
        }

        if(audioSource == null) {
            // failed to create prefab
            if(defaultPrefab != null) {
                audioSource = (GameObject) Instantiate(defaultPrefab);
            }

            if(audioSource == null) {
                audioSource = new GameObject("", typeof(AudioSource));
            }

            if(audioSource == null) {
                return null;
            }
        }

        actual = audioSource.GetComponent<AudioSource>();

        if(clipName.Length > 0) {
            AudioClip newClip = (AudioClip) Resources.Load(audioPath + clipName, typeof(AudioClip));
            if(newClip != null) {
                actual.clip = newClip;
            }
        }

        // Without a clip from Resources or from the prefab, the created object is destroyed and
        // null is returned.
        if(actual.clip == null) {
            DestroyImmediate(audioSource);
            return null;
        }

        audioSource.name = "wav_" + clipName;
        audioSource.transform.parent = argEmitter;
        audioSource.transform.localPosition = argLocalPosition;
        if(argVolume >= 0) {
            actual.volume = argVolume;
        }
        if(argPitch != float.NegativeInfinity) {
            actual.pitch = argPitch;
        }
        actual.Play();

        // The object is destroyed after the clip's playing time at its pitch.
        Destroy(audioSource, actual.clip.length / Mathf.Abs(actual.pitch));

        return actual;
    }
}
