// Stand-in for the UI kit: anchors (the offset is stored, nothing is placed).
using UnityEngine;

public class UIAnchor : MonoBehaviour
{
	public Vector2 relativeOffset = Vector2.zero;
}
