/*
 * Copies a reference camera's rotation and field of view each frame, and moves by that camera's
 * displacement since start times positionScale. Start records both starting positions, falling
 * back to Camera.main.
 */
using UnityEngine;

/// <summary>
/// Releative Camera offset. Use for applying skybox reflective qualities in 3D.
/// </summary>
public class SkyboxCamera : MonoBehaviour {
		
	public Camera 		referenceCamera;	
	public Vector3 		initialPosition;
	public float 		positionScale 		= 1;
	
	#region Unity Messages
	
	private Vector3 	_refInitialPosition;
	
	void Start()
	{
		if(referenceCamera == null)
		{
			referenceCamera = Camera.main;
		}				
		
		initialPosition = transform.position;
		_refInitialPosition = referenceCamera.transform.position;
	}
	
	void LateUpdate () 
	{		
		// E.g. positionScale 0.01: the reference moving 100 units moves this camera 1 unit.
		transform.position = initialPosition + (referenceCamera.transform.position - _refInitialPosition) * positionScale;
        transform.rotation = referenceCamera.transform.rotation;			
		camera.fieldOfView = referenceCamera.fieldOfView;
	}
	
	#endregion
}
