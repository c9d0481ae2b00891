// Stand-in for the UI kit: draggable panels (no dragging or layout is done).
using UnityEngine;

public class UIDraggablePanel : MonoBehaviour
{
	public void RestrictWithinBounds(bool instant)
	{
	}

	public void ResetPosition()
	{
	}
}
