/*
 * Holds references to two UI widgets; its Update is empty.
 */
using UnityEngine;

public class UIStretchBetween : MonoBehaviour {

	public UIWidget leftWidget;
	public UIWidget rightWidget;

	void Update() {

	}
}
