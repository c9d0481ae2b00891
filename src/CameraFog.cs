/*
 * Swaps the scene's global fog for this component's own fog settings only while the attached
 * camera renders. OnPreRender saves the six global RenderSettings fog values into the private
 * fields and then writes the public ones. OnPostRender writes the saved values back, so other
 * cameras and the rest of the frame still see the scene fog. The two callbacks work as a pair, and
 * the private fields hold state only between them.
 */
using UnityEngine;

/// <summary>
/// Generates a uniform depth fog for the attached camera. Opaque geometry has fog applied but not transparent effects that are rendered on top.
/// </summary>
[AddComponentMenu("DorreFen Toolkit/Camera/Camera Fog")]
[ExecuteInEditMode]
public class CameraFog : MonoBehaviour
{
    public bool fog;
    public float fogDensity;
    public float fogStartDistance;
    public float fogEndDistance;
    public Color fogColour;
    public FogMode fogMode;

    private bool _fog;
    private float _fogDensity;
    private float _oldFogStartDistance;
    private float _oldFogEndDistance;
    private Color _fogColour;
    private FogMode _fogMode;
    
    /// <summary>
    /// Editor reset callback: seeds the public fields from the current scene fog, so adding the
    /// component starts with no visible change.
    /// </summary>
    void Reset()
    {
        fog = RenderSettings.fog;
        fogColour = RenderSettings.fogColor;
        fogDensity = RenderSettings.fogDensity;
        fogStartDistance = RenderSettings.fogStartDistance;        
        fogMode = RenderSettings.fogMode;
        fogEndDistance = RenderSettings.fogEndDistance;
    }
    
    void OnPreRender()
    {
        // The save happens every frame before the overwrite, so changes made to the scene fog
        // between frames are kept and later restored.
        _fog = RenderSettings.fog;
        _fogColour = RenderSettings.fogColor;
        _fogDensity = RenderSettings.fogDensity;
        _oldFogStartDistance = RenderSettings.fogStartDistance;        
        _fogMode = RenderSettings.fogMode;
        _oldFogEndDistance = RenderSettings.fogEndDistance;

        RenderSettings.fog = fog;
        RenderSettings.fogColor = fogColour;
        RenderSettings.fogDensity = fogDensity;        
        RenderSettings.fogMode = fogMode;
        RenderSettings.fogStartDistance = fogStartDistance;        
        RenderSettings.fogEndDistance = fogEndDistance;   
        
    }
    
    void OnPostRender()
    {
        // Restores exactly the six values saved in OnPreRender; a value changed only in
        // OnPreRender would leak into later rendering.
        RenderSettings.fog = _fog;
        RenderSettings.fogColor = _fogColour;
        RenderSettings.fogDensity = _fogDensity;        
        RenderSettings.fogMode = _fogMode;
        RenderSettings.fogStartDistance = _oldFogStartDistance;        
        RenderSettings.fogEndDistance = _oldFogEndDistance;           
        
    }
}
