/*
 * Plays a one-shot sound by spawning a GameObject with an AudioSource, where the name is either
 * "prefab:clip" or just "clip". Every overload calls the five-argument Play. That method picks a
 * source object (the named prefab, then defaultPrefab, then a bare AudioSource object) and loads
 * the clip from Resources. It then applies position, volume and pitch, and schedules the object's
 * destruction once the clip has finished.
 */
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
        // A volume of -1 and a pitch of negative infinity are sentinels that mean "keep whatever
        // the source object already has".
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

        // When the name has no ':' separator, the whole name is treated as the clip.
        if(!bbStringUtility.Split(out prefabName, out clipName, argName, ':')) {
            clipName = argName;
        }

        GameObject soundObject = null;
        AudioSource source = null;

        if(prefabName.Length > 0) {
            Object prefab = Resources.Load(prefabPath + prefabName);
            if(prefab != null) {
                soundObject = (GameObject) Instantiate(prefab);
            }
        }

        // Falls back to defaultPrefab and then to a new object carrying only an AudioSource, so a
        // missing or misspelled prefab still produces a sound.
        if(soundObject == null) {
            // failed to create prefab
            if(defaultPrefab != null) {
                soundObject = (GameObject) Instantiate(defaultPrefab);
            }

            if(soundObject == null) {
                soundObject = new GameObject("", typeof(AudioSource));
            }

            if(soundObject == null) {
                return null;
            }
        }

        source = soundObject.GetComponent<AudioSource>();

        if(clipName.Length > 0) {
            // If the clip is not found, the source keeps any clip already set on the prefab.
            AudioClip newClip = (AudioClip) Resources.Load(audioPath + clipName, typeof(AudioClip));
            if(newClip != null) {
                source.clip = newClip;
            }
        }

        // With no clip at all, the object is removed at once and the caller gets null, so callers
        // must check the return value.
        if(source.clip == null) {
            DestroyImmediate(soundObject);
            return null;
        }

        soundObject.name = "wav_" + clipName;
        // The position overloads pass a null emitter, so the object sits at the scene root and
        // localPosition becomes its world position.
        soundObject.transform.parent = argEmitter;
        soundObject.transform.localPosition = argLocalPosition;
        if(argVolume >= 0) {
            source.volume = argVolume;
        }
        if(argPitch != float.NegativeInfinity) {
            source.pitch = argPitch;
        }
        // For example, a 3-second clip at pitch 2 has its object destroyed after 1.5 seconds.
        source.Play();

        // The object is destroyed after the clip's playing time at its pitch.
        Destroy(soundObject, source.clip.length / Mathf.Abs(source.pitch));

        return source;
    }
}
