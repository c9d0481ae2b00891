/*
 * Orbits the camera around a pivot, orbitPosition, at a bearing, a declination and a distance.
 * LateUpdate turns mouse drags into angle changes, keyboard or screen-edge input into pivot
 * panning, and scroll or two-finger pinch into distance changes, all stored in shared fields. It
 * then moves the pivot along the ground plane by bearing, snaps it to terrain height, and
 * TranslateCamera places the camera behind the pivot, kept at least minHeight above the terrain.
 * Recenter restores the default angles and distance; RelocateOrbit moves the pivot to a point in
 * front of the camera.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// This camera component enables translation, rotation, and zooming relative to a pivot. Based on Digital Earth with MultiTouch improvements. 
/// </summary>
[AddComponentMenu("DorreFen Toolkit/Camera/OrbitCamera")]
public class OrbitCamera : MonoBehaviour
{  
	/// <summary>
	/// Zero or below snaps; a positive value is a fixed per-frame interpolation fraction in
	/// TranslateCamera, not scaled by frame time.
	/// </summary>
	public float 		rotateSpeed 				= 0;
	public float		translateSpeed				= 0;
	public float		bearingAngle				= 0;
	public float		bearingDefault				= 0;
	public bool			bearingLimit				= false;
	public float		bearingMin					= 0;
	public float 		bearingMax					= 0;	
	public bool			panOffScreen				= false;
				
	public float		declinationAngle			= 60;
	public float		declinationDefault			= 60; 
	public bool 		declinationEnable			= true;
	public float		declinationMax				= 80;
	public float		declinationMin				= 20;	
	public float 		declinationSpeed 			= 20;
	public bool			bearingEnable				= true;
	public float		bearingSpeed				= 10;
	public float 		minHeight					= 1;	
	public float		orbitDistanceDefault		= 20;
	/// <summary>
	/// Target distance from the pivot, clamped each frame between orbitDistanceMin and
	/// orbitDistanceMax while orbitDistanceEnable is set.
	/// </summary>
	public float 		orbitDistance				= 20;	
	public float        orbitDistanceMax			= 30;	
	public float		orbitDistanceMin			= 10;	
	public float		orbitDistanceStep			= 5;
	public bool			orbitDistanceEnable			= true;
	public Vector3 		orbitPosition				= new Vector3();
	public bool			panEnable					= true;
	/// <summary>
	/// Width in pixels of the screen-edge band that triggers panning; 0 turns edge panning off.
	/// </summary>
	public float		panBorderWidth				= 10;
	public float		panBorderGravity			= 3;
	public bool 		panSmoothing				= true;
	public float 		panSpeed 					= 50;
	public string		resetKey					= string.Empty;	
	public string		activateKey					= "Fire3";
	/// <summary>
	/// Pixels the pointer must travel with the button held before dragging rotates the view.
	/// </summary>
	public float		activateDistance			= 10;
	public int			activateButton				= 1;
	/// <summary>
	/// A zero width or height turns off the rectangle restriction.
	/// </summary>
	public Rect			activeInputRectangle;
	
	private Vector3		panBorder 					= new Vector3();
	private Vector3 	panAxis						= new Vector3();
	private float 		orbitVelocity;	
	private Vector3 	downPosition;
	private bool		orbitCameraActive;
	/// <summary>
	/// Touch ids tracked for the pinch, with -1 meaning the slot is free.
	/// </summary>
	private int			down1;
	private int			down2;
	private Vector3 	downPosition1;
	private Vector3 	downPosition2;
	/// <summary>
	/// Finger separation and orbit distance when the pinch began, with -1 until it is captured.
	/// </summary>
	private float 		downDistance;
	private float 		downOrbitDistance;
			
	
	#region Unity Messages
		
	void Start()
    {        				
		PlaceOnTerrain();
        // Marks both touch slots free and makes the first pinch frame capture its starting
        // separation.
        down1                 		= -1;
        down2                 		= -1;							
        downDistance          		= -1;        
    }        			

    void LateUpdate()
    {        				
		#region Rotate
		
		// Returning here exits LateUpdate entirely, so with the pointer outside the rectangle
		// there is no panning, zooming or camera placement that frame.
		if(UserInput.Touches() == 1) // Disable Rotate and Translate if more than one touch has been detected.
		{
			if(!activeInputRectangle.Contains(UserInput.Position()) && activeInputRectangle.width > 0 && activeInputRectangle.height > 0)
			{
				return;
			}
			if (UserInput.Down(activateButton)) 
			{	
				if(activateDistance > 0)
				{
					orbitCameraActive = false;
				}
				downPosition 			= Input.mousePosition;
			}
			
	        if (UserInput.Up(activateButton)) 
			{	
				orbitCameraActive 		= false;								
			}

	        if (UserInput.Stay(activateButton)) 
			{				
				// Compared squared: activateDistance 10 means the pointer must move more than 10
				// pixels, i.e. squared distance over 100.
				if(!orbitCameraActive && Vector3.SqrMagnitude(downPosition - UserInput.Position()) > activateDistance * activateDistance)
				{
					orbitCameraActive   = true;
				}					
				
				if(orbitCameraActive)
				{										                
					if (declinationEnable) // Vertical View (X Axis)
					{
						declinationAngle += Input.GetAxis("Mouse Y") * declinationSpeed;                        
						
						// Wraps, then clamps to the declination limits; with the defaults of
						// 20..80, the clamp decides.
						if(declinationAngle < -360) 
	                    {
	                        declinationAngle += 360;
	                    }
	                    if(declinationAngle > 360) 
	                    {
	                        declinationAngle -= 360;
	                    }
	                    declinationAngle = Mathf.Clamp(declinationAngle, declinationMin, declinationMax);							
					}
					
					if (bearingEnable) // Horizontal View (Y Axis))
					{
						bearingAngle -= Input.GetAxis("Mouse X") * bearingSpeed;                        
						
						// With bearingLimit set, the clamp comes before the wrap.
						if(bearingLimit)
						{
							bearingAngle = Mathf.Clamp(bearingAngle, bearingMin, bearingMax);
						}
						
						if(bearingAngle < -360) 
	                    {
	                        bearingAngle += 360;
	                    }
	                    if(bearingAngle > 360) 
	                    {
	                        bearingAngle -= 360;
	                    }
					}															
				}							
			}					
		}

        #endregion

        #region Translate
        
		if (panEnable) // Translate on Terrain
		{
			panAxis.x = Input.GetAxis("Horizontal");// "Strafe"
			panAxis.z = Input.GetAxis("Vertical");// "Slide"
		}
		        
        if(panEnable && panBorderWidth > 0) // Translate on Terrain (Screen Border)
        {     					
			Vector3 v = Input.mousePosition;
			
			// Edge panning applies only when there is no keyboard pan input this frame.
			if(panAxis.x == 0 && panAxis.z == 0)
			{											
				if(panOffScreen || v.x >= 0 && v.x <= Screen.width && v.y >= 0 && v.y <= Screen.height)
				{
					// E.g. the mouse at (5,5) with a border of 10 gives (-1,0,-1), normalized to
					// about (-0.707,0,-0.707), so diagonal panning is no faster.
					if(v.x <= panBorderWidth)
					{
						panBorder.x = -1;
					}
					else if(v.x >= Screen.width - panBorderWidth)
					{
						panBorder.x = 1;
					}
					else if(panBorder.x != 0)
					{
						panBorder.x = 0;
					}
					
					if(v.y <= panBorderWidth)
					{
						panBorder.z = -1;
					}
					else if(v.y >= Screen.height - panBorderWidth)
					{
						panBorder.z = 1;
					}
					else if(panBorder.z != 0)
					{
						panBorder.z = 0;
					}
					
					panBorder.Normalize();
					
					panAxis = panBorder;					
				}
			}						
        }						

        #endregion

		#region Zoom

        if (orbitDistanceEnable)
        {
			if(Input.multiTouchEnabled)
			{
	            List<int> downIds = UserInput.GetDownIds();		
							
				// Fills the first free slot, then the second; further touches are ignored while
				// both are held.
				for (int c = 0; c < downIds.Count; c++)
	            {
	                if (down1 < 0)
	                {
	                    down1 = downIds[c];
	                    downPosition1 = UserInput.PositionByID(down1);
	                }
	                else if (down2 < 0)
	                {
	                    down2 = downIds[c];
	                    downPosition2 = UserInput.PositionByID(down2);
	                }
	            }

	            // Remove From Down ID Caches If Player Release Touch
	            if (down1 >= 0)
	            {
	                // Releasing either finger clears the baseline, so the next pinch starts from
	                // the current orbitDistance.
	                if (UserInput.Up(down1) || !UserInput.HasTouch(down1))
	                {
	                    down1 			= -1;
	                    downDistance 	= -1;
	                    downOrbitDistance = -1;
	                }
	            }

	            if (down2 >= 0)
	            {
	                if (UserInput.Up(down2) || !UserInput.HasTouch(down2))
	                {
	                    down2 			= -1;
	                    downDistance 	= -1;
	                    downOrbitDistance = -1;
	                }
	            }
				
				// We should interpret pinching gesture
	            if (down1 >= 0 && down2 >= 0)
	            {
					// Calculate the starting distance of the pinching gesture
	                if (downDistance < 0)
	                {						
	                    downDistance = (downPosition2 - downPosition1).magnitude;
	                }
					
					// Calculate the orbit distance at the start
	                if (downOrbitDistance < 0)
	                {
	                    downOrbitDistance = orbitDistance;
	                }
								
					// Calculate the distance difference
	                Vector3 u = UserInput.PositionByID(down1);
	                Vector3 v = UserInput.PositionByID(down2);
	                float pinchDistance = (v - u).magnitude;					
					// E.g. fingers start 200 px apart at distance 20 and close to 100 px: 20 +
					// 100/20 = 25, so pinching in moves the camera out; the result is still
					// clamped below.
					orbitDistance = downOrbitDistance + (downDistance - pinchDistance) / 20;
				}
			}

			// Smoothing
            float currentDistance = (transform.position - orbitPosition).magnitude;      

			// E.g. a scroll axis of 0.1 with step 5 subtracts 5 before the clamp.
			orbitDistance -= Input.GetAxis("Mouse ScrollWheel") * orbitDistanceStep * 10;
			orbitDistance = Mathf.Clamp(orbitDistance, orbitDistanceMin, orbitDistanceMax);

            if (Mathf.Abs(orbitDistance - currentDistance) > 0.001f)
            {
                currentDistance = Mathf.SmoothDamp(currentDistance, orbitDistance, ref orbitVelocity, 0.3f);                    
            }
            else
            {
                currentDistance = orbitDistance;                
            }                           
        }    

        #endregion
        									
		// The pan direction follows the view's heading but ignores declination; panSpeed is in
		// units per second.
		if(panAxis.magnitude > 0)
		{
	        Quaternion r 	= Quaternion.Euler(0, bearingAngle, 0);    
	        Vector3 v 		= r *  panAxis;
	        orbitPosition   += v * (panSpeed * Time.deltaTime);
	        PlaceOnTerrain();															
		}
		
        TranslateCamera();
				
		// An empty resetKey turns off the reset button.
		if (resetKey != string.Empty && Input.GetButtonUp(resetKey))
        {
            Recenter();
        }        
    }       

    void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.yellow;
        Gizmos.DrawSphere(orbitPosition, 0.25f);
    }

    #endregion
	
    #region Public Methods
			
    public void PlaceOnTerrain()
    {    		
		if(Terrain.activeTerrain)
		{
        	// Without an active terrain, the pivot keeps its current height.
        	orbitPosition.y = Terrain.activeTerrain.SampleHeight(orbitPosition);
		}
    }

    public void Recenter()
    {            		
		bearingAngle 		= bearingDefault;
		declinationAngle  	= declinationDefault;
		orbitDistance 		= orbitDistanceDefault;		
        TranslateCamera();
    }
    
    public void RelocateOrbit()
    {				
    	// The point is built from the stored angles, not from transform.rotation, so it is exact
    	// only once the camera has caught up.
    	Quaternion r 		= Quaternion.Euler(declinationAngle, bearingAngle, 0);
        Vector3 v 			= r * Vector3.forward;
        orbitPosition 		= transform.position + v * orbitDistance;                
        PlaceOnTerrain();
    }

    #endregion

    #region Private Methods
        
    private void TranslateCamera()
    {
        // E.g. declination 90 and bearing 0 give a back vector of (0,1,0), which places the camera
        // straight above the pivot.
        Quaternion r = Quaternion.Euler(declinationAngle, bearingAngle, 0);
        
		if(rotateSpeed <= 0)
		{
			transform.rotation = r;
		}
		else
		{
        	transform.rotation = Quaternion.Slerp(transform.rotation, r, rotateSpeed);				
		}
						
        Vector3 v = r * -Vector3.forward;
		Vector3 t = orbitPosition + v * orbitDistance;
        
		// A negative minHeight turns off the terrain clearance.
		if (Terrain.activeTerrain && minHeight >= 0)
        {        
            float terrainHeight = Terrain.activeTerrain.SampleHeight(t) + minHeight;            
            if (t.y < terrainHeight)
            {
                t.y = terrainHeight;
            }
        }
                
        if(translateSpeed <= 0)
		{
			transform.position = t;
		}
		else
		{
			transform.position = Vector3.Slerp(transform.position, t, translateSpeed);
		}
    }

    #endregion	   
}
