/*
 * Eases the camera's field of view toward a zoomed or a default target, driven by a button that is
 * either held or toggled. The zoom property is the only thing that moves the target, and it does
 * so only when its value changes. Update polls the button, then closes part of the gap each frame
 * and snaps once within 0.1 degree. Start must run first to fetch the camera.
 */
using UnityEngine;

/// <summary>
/// Animates horizontal and vertical field of view based on user input. 
/// </summary>
[RequireComponent(typeof(Camera))]
[AddComponentMenu("DorreFen Toolkit/Camera/FovZoom")]
public class FovZoom : MonoBehaviour
{
	public float fovZoom			= 20;
	public float fovDefault;
	public float smoothing 			= 10;
	public string zoomButton		= "Fire2";
	public bool zoomButtonToggle;

	private Camera _camera;
	private float _fovTarget;
	private bool _zoom = false;
	
	public bool zoom
	{
		get { return _zoom; }
		set
		{
			if(_zoom == value)
			{
				return;
			}
			
			_zoom = value;
						
			_fovTarget = _zoom ? fovZoom : fovDefault;
		}
	}

	#region Unity Messages

	void Start()
	{
		_camera = GetComponent<Camera>();
		_fovTarget = _camera.fieldOfView;
		// A value of zero or below means the camera's field of view at start is used as the
		// default.
		if(fovDefault <= 0)
		{
			fovDefault = _camera.fieldOfView;
		}
	}
	
	void Update()
	{
		// An empty button name turns off input handling, leaving zoom to be set from code.
		if(zoomButton.Length > 0)
		{
	        if(zoomButtonToggle)
		    {
                if (Input.GetButtonDown(zoomButton))
			    {
				    zoom = !_zoom;
			    }
    		}
            else
            {
                zoom = Input.GetButton(zoomButton);
            }
		}
				
		if(_fovTarget == _camera.fieldOfView)
		{
			return;
		}
		
		// E.g. current 60, target 20, deltaTime 0.02, smoothing 10: Lerp with 0.2 gives 52 this
		// frame.
		if(Mathf.Abs(_fovTarget - _camera.fieldOfView) > 0.1f)
		{
			_camera.fieldOfView = Mathf.Lerp(_camera.fieldOfView, _fovTarget, Time.deltaTime * smoothing);
		}
		else
		{
			_camera.fieldOfView = _fovTarget;
		}
	}
	
	#endregion
}
