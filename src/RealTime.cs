using UnityEngine;

/// <summary>
/// Convenience class for real time values. Real time don't rely on timeScale,
/// but also the timestamps might have a different base value.
/// Check out RealTime.deltaTime and RealTime.smoothDeltaTime. SmoothDeltaTime
/// is valid even in on the first frame.
/// </summary>
public class RealTime : MonoBehaviour {
    static RealTime instance;

    int lastFrame;
    float lastTime;
    float _deltaTime;
    float _smoothDeltaTime;

    /// <summary>
    /// Created lazily as a persistent singleton the first time it is used.
    /// </summary>
    public static float time { get {
        return Time.realtimeSinceStartup;
    }}
    public static float deltaTime { get {
        Validate();
        return instance._deltaTime;
    }}
    
    public static float smoothDeltaTime { get {
        Validate();
        return instance._smoothDeltaTime;
    }}

    public static void Validate() {
        if(instance == null) {
            DontDestroyOnLoad(new GameObject("RealTime", typeof(RealTime)));
        }
    }

    void OnEnable() {
        instance = this;
        lastTime = Time.realtimeSinceStartup;
        lastFrame = Time.frameCount;
    }

    void Update() {
        if(lastFrame != Time.frameCount) {
            // Divides by the number of frames elapsed, so missed updates are averaged across them.
            _deltaTime = (Time.realtimeSinceStartup - lastTime) / (Time.frameCount - lastFrame);
            lastFrame = Time.frameCount;
            lastTime = Time.realtimeSinceStartup;
        }

        // using realTime / frameCount is quite close to an equilibrium after hundreds of frames,
        // and a VALID & reliable value on the first frame too. 
        _smoothDeltaTime = Time.realtimeSinceStartup / Time.frameCount;
    }
}
