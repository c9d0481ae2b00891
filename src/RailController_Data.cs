/*
 * Converts between the stored local-space knots and world space through this object's transform.
 */
using UnityEngine;

public partial class RailController : MonoBehaviour
{
	//************************************************************************************
	// Properties
	//************************************************************************************

	public bool Dirty { get { return dirty; } }

	public int KnotCount { get { return knots == null ? 0 : knots.Length; } }
	public Vector3[] Knots
	{
		get { return bbGeometryUtility.TransformedPoint(knots, transform); }
		set
		{
			knots = bbGeometryUtility.TransformedPoint(value, transform, true);
			dirty = true;
		}
	}
	/// <summary>
	/// Stores the given array as is, with no conversion or copy, and marks the spline for rebuild.
	/// </summary>
	public Vector3[] LocalKnots { get { return knots; } set { knots = value; dirty = true; } }

	/// <summary>
	/// Transforms whatever spline Refresh last built, so it lags behind knot edits while Dirty is
	/// true.
	/// </summary>
	public Vector3[] Spline { get { return bbGeometryUtility.TransformedPoint(spline, transform); } }
}
