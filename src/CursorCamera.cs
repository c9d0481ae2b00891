/*
 * A free-fly mouse-look camera that moves with the keyboard axes and the scroll wheel and slides
 * along colliders instead of passing through them. Update acts only while the cursor is locked.
 * UpdateTransform turns mouse input into pitch and yaw, eases the rotation toward them, builds a
 * world move from ground-flattened axes plus a drained share of the scrolled height, and passes it
 * to Move. Move sphere-casts along the step; on a hit it removes the part of the step that points
 * into the surface and casts again, and stays put if that path is blocked too.
 */
using UnityEngine;

/// <summary>
/// Collision controller for a camera injected into a scene mesh. Derived from equations defined in 3D Arena.
/// </summary>
[AddComponentMenu("DorreFen Toolkit/Camera/CursorCamera")]
[RequireComponent(typeof(Camera))]
public class CursorCamera : MonoBehaviour {
	
	/// <summary>
	/// Pitch limits in degrees; both the cursorDirection setter and UpdateTransform clamp
	/// _cursorAngleX into this range.
	/// </summary>
	public float			lookMaxAngleX			= 90;
	public float			lookMinAngleX			= -90;
	public float			mouseSensitivityX 		= 4;
	public float			mouseSensitivityY 		= 4;
	public float 			heightStep				= 40;
	public LayerMask		layerMask		 		= -1;
	public float 			radius 					= 0.35f;
	/// <summary>
	/// Rate factor multiplied by Time.deltaTime, used both for easing the rotation and for draining
	/// the scrolled height.
	/// </summary>
	public float 			smoothing 				= 8;
	public float 			speed					= 8;
			
	private float 			_cursorAngleX;
	private float 			_cursorAngleY;
	/// <summary>
	/// Height still to be risen. Each frame moves a deltaTime*smoothing share of it, e.g. 40
	/// stored, deltaTime 0.02, smoothing 8 gives move.y 6.4 and leaves 33.6.
	/// </summary>
	private float 			_heightAccum;
	private Vector3 		_cursorDirection		= Vector3.forward;
	private Quaternion 		_cursorRotation			= Quaternion.identity;
	
	public Vector3 cursorDirection
	{
		get { return _cursorDirection; }
		set
		{
			_cursorDirection = value;
			// The pitch is taken from the look rotation's euler x, which the engine reports in
			// 0..360, and brought into -180..180, so looking upward (near 360) is a small negative
			// pitch before the clamp to the look limits.
			_cursorRotation = Quaternion.LookRotation(_cursorDirection);
			Vector3 v = _cursorRotation.eulerAngles;
			_cursorAngleX = Mathf.Clamp(Mathf.DeltaAngle(0, v.x), lookMinAngleX, lookMaxAngleX);
			_cursorAngleY = v.y;
		}
	}
	
	public Ray cursorRay
	{
		get { return new Ray(transform.position, _cursorDirection); }
	}
	
	#region Unity Messages		
		
	void Start ()
    {				
		cursorDirection = transform.forward;
    }			
	
	void Move (Vector3 argMove)
    {
        float d = argMove.magnitude;
        RaycastHit h;
        if (Physics.SphereCast(transform.position, radius, argMove.normalized, out h, d, layerMask))
        {
            Debug.DrawRay(h.point, h.normal, Color.blue);
            Debug.DrawRay(h.point, argMove, Color.red);

            // Projects the step onto the hit surface by subtracting its component along the
            // normal; e.g. step (1,0,1) against normal (0,0,-1): dot is -1, adding (0,0,-1) leaves
            // (1,0,0).
            argMove = h.normal * -Vector3.Dot(argMove, h.normal) + argMove;

            Debug.DrawRay(h.point, argMove, Color.green);

            // The retry casts the original length d, not the shorter slid length.
            if (Physics.SphereCast(transform.position, radius, argMove.normalized, out h, d, layerMask))
            {
                return;
            }
        }
        transform.Translate(argMove, Space.World);
    }    
	
	void OnDrawGizmos()
    {
        Gizmos.DrawWireSphere(transform.position, radius);
    }
	
	void Update()
    {                				            
		if (Screen.lockCursor)
		{	
			UpdateTransform();
		}
    }

    #endregion
	
	#region Private Methods
		
	void UpdateTransform ()
    {    					
        float rotationInputY    = Input.GetAxis("Mouse Y");
        float rotationInputX    = Input.GetAxis("Mouse X");
		float translateInputZ   = Input.GetAxis("Vertical");
        float translateInputX   = Input.GetAxis("Horizontal");
				
		_heightAccum += heightStep * Input.GetAxis("Mouse ScrollWheel");
		
        // Mouse Y is subtracted because a negative euler x pitches the view upward.
        if (Mathf.Abs(rotationInputY) > float.Epsilon)
        {
			_cursorAngleX -= rotationInputY * mouseSensitivityX;
            if (_cursorAngleX > lookMaxAngleX)
            {
                _cursorAngleX = lookMaxAngleX;
            }
            if (_cursorAngleX < lookMinAngleX)
            {
                _cursorAngleX = lookMinAngleX;
            }
        }

        if (Mathf.Abs(rotationInputX) > float.Epsilon)
        {
			_cursorAngleY += rotationInputX * mouseSensitivityY;
            // Keeps yaw within 0..360 after each change.
            if (_cursorAngleY > 360)
            {
                _cursorAngleY -= 360;
            }
            if (_cursorAngleY < 0)
            {
				_cursorAngleY += 360;
            }
        }

        _cursorRotation = Quaternion.Euler(_cursorAngleX, _cursorAngleY, 0);
        _cursorDirection = _cursorRotation * Vector3.forward;
		// The interpolation fraction is deltaTime*smoothing; once it reaches 1, the camera snaps
		// to the target rotation.
		transform.rotation = Quaternion.Lerp(transform.rotation, _cursorRotation, Time.deltaTime * smoothing);
				
		Vector3 dir;			
		Vector3 move = Vector3.zero;
		
		if (Mathf.Abs(translateInputZ) > float.Epsilon)
		{
			// The y part is dropped before normalizing, so forward input does not change altitude
			// when the camera is pitched.
			dir     = transform.forward;         
	        dir.y   = 0;
	        dir.Normalize();
	        move    += dir * translateInputZ;
		}
		
		if (Mathf.Abs(translateInputX) > float.Epsilon)
		{
			dir     = transform.right;         
	        dir.y   = 0;
	        dir.Normalize();
	        move    += dir * translateInputX;			
		}

		if(Mathf.Abs(_heightAccum) > 0.001f)
		{
			move.y = _heightAccum * Time.deltaTime * smoothing;
			_heightAccum -= move.y;			
		}
		
		// Only the keys' movement is scaled by speed and frame time; the rise is the drained part.
		Move(Vector3.Scale(move, new Vector3(speed * Time.deltaTime, 1, speed * Time.deltaTime)));					
	}			

    #endregion
}
