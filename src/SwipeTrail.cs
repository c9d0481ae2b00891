/*
 * Draws a swipe as a smoothed line between two points, then fades it and returns it to the pool.
 * StartTrail sets both points and UpdateTrail moves the second to the current input. The points
 * pass through a Catmull-Rom spline into the LineRenderer.
 */
using System.Collections.Generic;
using UnityEngine;

public class SwipeTrail : MonoBehaviour, ISpawnable
{
	public LineRenderer line;
	public Color startColor = Color.white;
	public Color endColor = Color.black;
	
	public Camera uiCamera;

	public float maxMagnitudeSquared = 25f;
	
	private List<Vector3> _points;

	private void Awake()
	{
		_points = new List<Vector3>();
	}
	
	public void StartTrail(Vector3 start, Vector3 end)
	{
		line.SetColors(startColor, startColor);
		
		// Cancels a pending fade so a reused trail stays fully coloured.
		BBJuice.StopAll(this, "fade");

		_points.Clear();
		
		start = GetInput(start);
		end = GetInput(end);
		
		_points.Add(start);
		_points.Add(end);
		
		UpdatePoints();
	}
	
	public void UpdateTrail(Vector3 start, Vector3 end)
	{
		end = GetInput(UserInput.Position());
		
		// Needs StartTrail to have run first, since that is what fills index 1.
		_points[1] = end;
		
		UpdatePoints();

		EndTrail();
	}
	
	public void EndTrail()
	{
		Color temp;
		Color initial = startColor;
		
		BBJuice.Juice(this, t => {

			temp = BBMath.Lerp(initial, endColor, t);
			line.SetColors(temp, temp);
		}, 0.5f, BBJuice.Options.CallbackEnd(o => { ObjectFactory.Recycle(gameObject); }).Delay(0.2f).Single("fade"));
		
	}
	
	#region ISpawnable implementation

	public void OnSpawn()
	{
		_points.Clear();
	}
	
	public void OnRecycle()
	{
	}

	#endregion

	private void Start()
	{
	}
	
	private void UpdatePoints()
	{
		Vector3[] points = bbPolyLineUtility.CatmullRomSpline(_points.ToArray(), 2, false);
		
		line.SetVertexCount(points.Length);
		
		for(int i = 0; i < points.Length; ++i)
		{
			line.SetPosition(i, points[i]);
		}
	}
	
	private Vector3 GetInput(Vector3 position)
	{
		// Converts from screen to world through the UI camera, then moves one unit along world z.
		return uiCamera.ScreenToWorldPoint(position) + Vector3.forward;
	}
}
