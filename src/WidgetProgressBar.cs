/*
 * A Widget that draws the nine-slice mesh with its width shrunk in proportion to progress within
 * minValue..maxValue.
 */
using UnityEngine;

[ExecuteInEditMode]
[AddComponentMenu("DorreFen Toolkit/UI/Widget Progress Bar")]
[RequireComponent(typeof(MeshRenderer))]
[RequireComponent(typeof(MeshFilter))]
public class WidgetProgressBar : Widget
{
	public float minValue = 0f;
	public float maxValue = 100f;

	[SerializeField] private float _progress = 50f;
	
	public float progress
	{
		get { return _progress; }
		set
		{
			_progress = value;
			Validate();
		}
	}
	
	/// <summary>
	/// Clamps progress and gives up without a texture. Min 0, max 100, progress 25 and size.x 200
	/// give width 50, never below twice border.x.
	/// </summary>
	public override bool Validate ()
	{
		_progress = Mathf.Clamp(_progress, minValue, maxValue);
		
		if (_texture == null)
			return false;
		
		float p = (_progress - minValue) / (maxValue - minValue);
		
		Vector2 progressSize = new Vector2(_size.x * p, _size.y);
		progressSize.x = Mathf.Max(_border.x * 2, progressSize.x);
		
		GenerateMesh(progressSize);
		GetComponent<MeshFilter>().sharedMesh = _mesh;
		SetTexture(_texture);
		
		return (_mesh != null);
	}
}
