/*
 * Keeps knots in local space and caches a Catmull-Rom spline built from them, drawing both as
 * gizmos and rebuilding the spline only while the dirty flag is set.
 */
using UnityEngine;

[AddComponentMenu("DorreFen Toolkit/Controllers/RailController")]
public partial class RailController : MonoBehaviour
{
	public bool closed;

	[HideInInspector]
	[SerializeField]
	private Vector3[] knots;

	private Vector3[] spline;

	public int stepCount = 4;

	private bool dirty = true;

	//************************************************************************************
	// MonoBehaviour
	//************************************************************************************

	void Start()
	{}

	void Update()
	{}

	void OnDrawGizmos()
	{
		if (knots == null)
			return;

		if (dirty)
			Refresh();

		Gizmos.color = new Color(1, 0.5f, 0.5f, 1);

		Vector3[] spline_trans = Spline;
		// Starting at 1 joins each point to its predecessor; fewer than two points draws nothing.
		for (int i = 1, e = spline_trans.Length;i < e;++i)
			Gizmos.DrawLine(spline_trans[i - 1], spline_trans[i]);
	}

	void OnDrawGizmosSelected()
	{
		if (knots == null)
			return;

		// Set on every selected draw so the next OnDrawGizmos rebuilds the spline, picking up
		// edits to closed or stepCount, which set no flag themselves.
		dirty = true;

		Gizmos.color = Color.white;

		Vector3[] knots_trans = Knots;
		for (int i = 1, e = knots_trans.Length;i < e;++i)
			Gizmos.DrawLine(knots_trans[i - 1], knots_trans[i]);
	}

	void Reset()
	{
		dirty = true;
	}
}
