/*
 * World positions pass through InverseTransformPoint before storage, every edit sets dirty, and
 * Refresh rebuilds the spline and clears the flag.
 */
using UnityEngine;

public partial class RailController : MonoBehaviour
{
	//************************************************************************************
	// Editor functions
	//************************************************************************************

	public void AddKnot(Vector3 argPosition) { knots = bbArrayUtility<Vector3>.Appended(knots, transform.InverseTransformPoint(argPosition)); dirty = true; }
	/// <summary>
	/// Places the knot where the ray meets the world plane y = 0; a ray parallel to it or pointing
	/// away adds no knot.
	/// </summary>
	public void AddKnot(Ray argRay) { var plane = new Plane(Vector3.up, 0); float dist = 0; if (plane.Raycast(argRay, out dist)) AddKnot(argRay.GetPoint(dist)); }

	/// <summary>
	/// Negative indices are ignored; other ranges are left to Deleted.
	/// </summary>
	public void DeleteKnot(int argIndex) { if (argIndex >= 0) { knots = bbArrayUtility<Vector3>.Deleted(knots, argIndex, 1); dirty = true; } }

	public void InsertKnot(int argIndex, Vector3 argPosition) { knots = bbArrayUtility<Vector3>.Inserted(knots, argIndex, transform.InverseTransformPoint(argPosition)); dirty = true; }
	public void InsertKnot(int argIndex, Ray argRay) { var plane = new Plane(Vector3.up, 0); float dist = 0; if (plane.Raycast(argRay, out dist)) InsertKnot(argIndex, argRay.GetPoint(dist)); }

	/// <summary>
	/// Converts the stored local knot back to world space; the index must lie within KnotCount.
	/// </summary>
	public Vector3 Knot(int argIndex) { return transform.TransformPoint(knots[argIndex]); }
	public void Refresh() { spline = bbPolyLineUtility.CatmullRomSpline(knots, stepCount, closed); dirty = false; }

	public void SetKnot(int argIndex, Vector3 argPosition) { knots[argIndex] = transform.InverseTransformPoint(argPosition); dirty = true; }
	public void SetKnotCount(int argCount) { knots = bbArrayUtility<Vector3>.Resized(knots, argCount); dirty = true; }
}
