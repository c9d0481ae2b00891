// Stand-in for the UI kit: widget bounds maths.
using UnityEngine;

public static class NGUIMath
{
	public static Bounds CalculateRelativeWidgetBounds(Transform trans)
	{
		return CalculateRelativeWidgetBounds(trans, trans);
	}

	/// <summary>
	/// The box, in relativeTo's space, around the active widgets under root (each a centred
	/// width x height rectangle in its own transform); a zero box at the origin when there are none.
	/// </summary>
	public static Bounds CalculateRelativeWidgetBounds(Transform relativeTo, Transform root)
	{
		UIWidget[] widgets = root.GetComponentsInChildren<UIWidget>(false);
		Bounds b = new Bounds(Vector3.zero, Vector3.zero);
		bool first = true;
		foreach(UIWidget w in widgets)
		{
			if(!w.enabled)
			{
				continue;
			}
			float hx = w.width * 0.5f;
			float hy = w.height * 0.5f;
			Vector3[] corners =
			{
				new Vector3(-hx, -hy, 0f), new Vector3(-hx, hy, 0f),
				new Vector3(hx, hy, 0f), new Vector3(hx, -hy, 0f),
			};
			foreach(Vector3 c in corners)
			{
				Vector3 p = relativeTo.InverseTransformPoint(w.transform.TransformPoint(c));
				if(first)
				{
					b = new Bounds(p, Vector3.zero);
					first = false;
				}
				else
				{
					b.Encapsulate(p);
				}
			}
		}
		return b;
	}
}
