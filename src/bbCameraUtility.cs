/*
 * Camera placement and screen-to-world helpers. FrameWorldPoints rotates the points into camera
 * space, boxes them, pads the box and backs the camera off until the box fills the field of view.
 * ScreenPointOnPlane casts a camera ray onto a plane, and the MouseOnPlane overloads feed it the
 * mouse position.
 */
using UnityEngine;

public class bbCameraUtility
{
	public static bool FrameWorldPoints(out Vector3 argPosition, Quaternion argRotation, float argFov, float argAspect, float argPadding, params Vector3[] argPoints)
	{
		if (argPoints == null || argPoints.Length < 1)
		{
			argPosition = Vector3.zero;
			return false;
		}
		
		// The inverse rotation lines the box up with the camera axes; z stays unpadded, and the
		// centre keeps the nearest depth, min.z.
		Quaternion rotInv = Quaternion.Inverse(argRotation);
		
		Vector3 pos;
		Vector3 min = rotInv * argPoints[0];
		Vector3 max = rotInv * argPoints[0];
		
		for (int i=1; i<argPoints.Length; i++)
		{
			pos = rotInv * argPoints[i];
			min = Vector3.Min(min, pos);
			max = Vector3.Max(max, pos);
		}
		
		min.x -= argPadding;
		min.y -= argPadding;
		
		max.x += argPadding;
		max.y += argPadding;
		
		float halfWidth 	= (max.x - min.x) * 0.5f;
		float halfHeight 	= (max.y - min.y) * 0.5f;
		
		Vector3 center = min;
		center.x += halfWidth;
		center.y += halfHeight;
		
		float distance;
		
		// The wider dimension, judged against the aspect, decides the distance; argFov is vertical
		// in degrees. HalfWidth 4, halfHeight 1 and aspect 1.78 make width the limit, so distance
		// = 4/(tan(fov/2)*aspect).
		if (halfWidth/halfHeight > argAspect)
			distance = halfWidth/(Mathf.Tan(argFov*0.5f*Mathf.Deg2Rad) * argAspect);
		else
			distance = halfHeight/Mathf.Tan(argFov*0.5f*Mathf.Deg2Rad);
			
		center = argRotation * center;
			
		// The camera sits distance units behind the centre along its own forward axis.
		argPosition = center - argRotation * Vector3.forward * distance;
		
		return true;
	}
	
	/// <summary>
	/// A null camera falls back to Camera.main, and z is raised to the near clip plane. On a miss
	/// it returns false with the ray origin.
	/// </summary>
	public static bool ScreenPointOnPlane (out Vector3 argWorldPoint, Camera argCamera, Vector3 argScreenPoint, Plane argPlane)
	{
		if (argCamera == null)
			argCamera = Camera.main;
		
		if (argScreenPoint.z < argCamera.nearClipPlane)
			argScreenPoint.z = argCamera.nearClipPlane;
		
		Ray ray = argCamera.ScreenPointToRay(argScreenPoint);
		float enter;
		
		if (argPlane.Raycast(ray, out enter))
		{
			argWorldPoint = ray.GetPoint(enter);
			return true;
		}
		
		argWorldPoint = ray.origin;
		return false;
	}
	
	public static bool MouseOnPlane (out Vector3 argWorldPoint, Camera argCamera, Plane argPlane)
	{
		return ScreenPointOnPlane(out argWorldPoint, argCamera, Input.mousePosition, argPlane);
	}
	
	public static bool MouseOnPlane (out Vector3 argWorldPoint, Plane argPlane)
	{
		return ScreenPointOnPlane(out argWorldPoint, null, Input.mousePosition, argPlane);
	}
	
	public static bool MouseOnPlane (out Vector3 argWorldPoint, Vector3 argPlaneNormal, float argPlaneDistance)
	{
		return ScreenPointOnPlane(out argWorldPoint, null, Input.mousePosition, new Plane(argPlaneNormal, argPlaneDistance));
	}
}
