using UnityEngine;

public class bbGeometryUtility
{
	/// <summary>
	/// A new array of the points through the transform (local to world), or back (world to local)
	/// when inverse; null for null.
	/// </summary>
	public static Vector3[] TransformedPoint(Vector3[] argPoints, Transform argTransform, bool argInverse = false)
	{
		if (argPoints == null)
		{
			return null;
		}
		
		Vector3[] points = new Vector3[argPoints.Length];
		
		for (int i = 0; i < points.Length; i++)
		{
			points[i] = argInverse ? argTransform.InverseTransformPoint(argPoints[i]) : argTransform.TransformPoint(argPoints[i]);
		}
		
		return points;
	}
}
