/*
 * Component holding nothing but a public, serialized array of Vector3 points.
 */
using UnityEngine;

[AddComponentMenu("DorreFen Toolkit/Data/PointList")]
public class PointList : MonoBehaviour
{
	public Vector3[] points;
}
