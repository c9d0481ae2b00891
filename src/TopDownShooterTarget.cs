/*
 * While the cursor is locked, smoothed mouse deltas move a screen position, and this object is
 * placed where a camera ray through that position meets a horizontal plane derived from the
 * origionator's height. OnGUI draws a crosshair at that position. Clicking locks the cursor and
 * Escape releases it; each lock change can be sent to the origionator.
 */
using UnityEngine;

[AddComponentMenu("DorreFen Toolkit/Controllers/TopDownShooterTarget")]
public class TopDownShooterTarget : MonoBehaviour
{
	public Camera reticuleCamera;
	public Transform origionator;
	public float origionatorPlaneOffset;
	public Vector2 reticuleSensitivity = new Vector2(30f, 30);
	public int reticuleSmoothing = 5;
	public bool sendOnLockedCursor;

	private bool cursorWasLocked;
	private Ray reticuleCameraRay;
	private Vector3 reticuleDiff;
	private Vector3[] reticuleDiffValues;
	private Vector3 reticuleScreenPosition;
	private Texture2D reticuleTexture;
	private Plane reticulePlane = new Plane(Vector3.up, 0);

	void OnGUI()
	{
		if (Event.current.type == EventType.Repaint && Screen.lockCursor)
		{
			if (!reticuleTexture)
			{
				// Created lazily, once: a 2x2 white texture that GUI.color tints red or yellow on
				// each draw.
				reticuleTexture = new Texture2D(2, 2, TextureFormat.ARGB32, false);
				reticuleTexture.SetPixel(0, 0, Color.white);
				reticuleTexture.SetPixel(0, 1, Color.white);
				reticuleTexture.SetPixel(1, 0, Color.white);
				reticuleTexture.SetPixel(1, 1, Color.white);
				reticuleTexture.Apply();
				reticuleTexture.filterMode = FilterMode.Point;
			}

			GUI.color = Color.red;
			Rect r = new Rect();
			r.x = reticuleScreenPosition.x - 1;
			// GUI y runs down from the top while screen y runs up, hence Screen.height minus y;
			// with height 600 and reticule y 50 the dot sits at GUI y 549, the upper bar spans 537
			// to 547 and the lower one 553 to 563.
			r.y = Screen.height - reticuleScreenPosition.y - 1;
			r.width = 1;
			r.height = 1;
			GUI.DrawTexture(r, reticuleTexture);

			GUI.color = Color.yellow;
			r.x = reticuleScreenPosition.x - 1;
			r.y = Screen.height - reticuleScreenPosition.y - 13;
			r.width = 1;
			r.height = 10;
			GUI.DrawTexture(r, reticuleTexture);
			r.y = Screen.height - reticuleScreenPosition.y + 3;
			GUI.DrawTexture(r, reticuleTexture);

			r.x = reticuleScreenPosition.x - 13;
			r.y = Screen.height - reticuleScreenPosition.y - 1;
			r.width = 10;
			r.height = 1;
			GUI.DrawTexture(r, reticuleTexture);
			r.x = reticuleScreenPosition.x + 2;
			GUI.DrawTexture(r, reticuleTexture);
		}
	}

	void Shoot()
	{}

	//************************************************************************************
	// MonoBehaviour
	//************************************************************************************

	void Start()
	{
		if (reticuleCamera == null)
			reticuleCamera = Camera.main;
	}

	void Update()
	{
		if (Screen.lockCursor)
			UpdateMouse();

		if (Input.GetButtonDown("Fire1"))
		{
			if (!Screen.lockCursor)
			{
				Screen.lockCursor = true;
				// Starts the reticule at the real mouse position; UpdateMouse already ran this
				// frame, so movement begins on the next frame.
				reticuleScreenPosition = Input.mousePosition;
			}
			else
				Shoot();

		}

		if (Input.GetKeyDown(KeyCode.Escape))
			Screen.lockCursor = false;

		if (Screen.lockCursor != cursorWasLocked)
		{
			// Toggling keeps cursorWasLocked equal to the lock state, so OnLockCursor is sent once
			// per change, carrying the new state.
			cursorWasLocked = !cursorWasLocked;
			if (origionator && sendOnLockedCursor)
				origionator.gameObject.SendMessage("OnLockCursor", cursorWasLocked);
		}

	}

	//************************************************************************************
	// Private interface
	//************************************************************************************

	private void UpdateMouse()
	{
		Vector3 diff = new Vector3(
			Input.GetAxis("Mouse X") * reticuleSensitivity.x,
			Input.GetAxis("Mouse Y") * reticuleSensitivity.y,
			0);

		reticuleDiffValues = bbStatsUtility.AppendedAverage(out reticuleDiff, reticuleDiffValues, diff, reticuleSmoothing);

		// Clamping keeps the reticule inside the screen rectangle.
		reticuleScreenPosition.x = Mathf.Clamp(reticuleScreenPosition.x + reticuleDiff.x, 0, Screen.width);
		reticuleScreenPosition.y = Mathf.Clamp(reticuleScreenPosition.y + reticuleDiff.y, 0, Screen.height);
		reticuleScreenPosition.z = reticuleCamera.nearClipPlane;

		reticuleCameraRay = reticuleCamera.ScreenPointToRay(reticuleScreenPosition);

		// A plane with an upward normal holds the points where y equals minus distance, so it sits
		// at origionator y minus origionatorPlaneOffset: origin y 2 with offset 0.5 gives distance
		// -1.5 and a plane at y 1.5.
		reticulePlane.distance = origionatorPlaneOffset - (origionator == null ? 0 : origionator.transform.position.y);

		float dist = 0;
		// A ray that misses the plane leaves the position unchanged.
		if (reticulePlane.Raycast(reticuleCameraRay, out dist))
			transform.position = reticuleCameraRay.GetPoint(dist);
	}
}
