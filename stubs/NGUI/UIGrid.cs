// Stand-in for the UI kit: grids (no layout is done).
using UnityEngine;

public class UIGrid : MonoBehaviour
{
	public void Reposition()
	{
	}
}
