using UnityEngine;
using System.Collections.Generic;

public class UserInput : MonoBehaviour
{
	private static UserInput instance;	
	/// <summary>
	/// Created on first access when no instance exists, so callers never have to place a UserInput
	/// object in the scene themselves.
	/// </summary>
	public static UserInput Instance
	{
		get
		{
			if(instance==null)
			{
				GameObject go = new GameObject("UserInput", typeof(UserInput));
				instance = go.GetComponent<UserInput>();
			}
			
			return instance;
		}
	}
		
	private Vector3 lastPosition;
	[System.NonSerialized] public Vector3 deltaPosition;

	/// <summary>
	/// These shortcuts all read touch slot 0, the first touch in Input.touches, not a fixed finger.
	/// </summary>
	public static int Touches() {return Input.touchCount;}
	public static bool Down() {return Down(0);}
	public static bool Stay() {return Stay(0);}
	public static bool Up() {return Up(0);}
	public static Vector3 Position() {return Position(0);}
	public static Vector3 Delta() {return Delta(0);}
	
	public static bool Down(int index)
	{
		// Each query returns false or zero when the slot is past the current touch count, so
		// asking about a finger that is not down is harmless.
		if (Input.touchCount > index)
		{			
			return Input.touches[index].phase == TouchPhase.Began;
		}

		return false;
	}
	
	public static bool Stay(int index)
	{		
		if (Input.touchCount > index)
		{			
			return Input.touches[index].phase == TouchPhase.Stationary || 
				   Input.touches[index].phase == TouchPhase.Moved;
		}

		return false;
	}
	
	public static bool Up(int index)
	{
		if (Input.touchCount > index)
		{			
			return Input.touches[index].phase == TouchPhase.Ended;
		}

		return false;
	}

	public static Vector3 Position(int index)
	{
		// The index >= 0 check lets the -1 from GetTouchById fall through to Vector3.zero.
		if (Input.touchCount > index && index >= 0)
		{
			return Input.touches[index].position;
		}
		return Vector3.zero;
	}
	
	//the per frame delta position of a specific touch index
	public static Vector3 Delta(int index)
	{
		if (Input.touchCount > index && index >= 0)
		{
			return Input.touches[index].deltaPosition;
		}
		return Vector3.zero;
	}
	
	//return the slot index values based on fingerId
	private static int GetTouchById(int touchId)
	{
		// fingerId stays the same for a finger across frames while its slot index can change as
		// other touches start or end, so lookups by id scan the slots each call.
		for(int i=0; i<Input.touchCount; i++)
		{
			if(Input.touches[i].fingerId == touchId)
			{
				return i;
			}
		}
		
		return -1;
	}
	
	//current list of new touches (pressed)
	public static List<int> GetDownIds()
	{
		List<int> ids = new List<int>();
		foreach(Touch t in Input.touches)
		{
			if(t.phase == TouchPhase.Began)
			{
				ids.Add(t.fingerId);
			}
		}
		return ids;
	}
	
	//did any of the touches end this frame?
	public static List<int> GetUpIds()
	{
		List<int> ids = new List<int>();
		foreach(Touch t in Input.touches)
		{
			if(t.phase == TouchPhase.Ended)
			{
				ids.Add(t.fingerId);
			}
		}
		return ids;
	}
	
	//the delta of this frame for a particular touch (by id)
	public static Vector3 DeltaByID(int touchId)
	{
		// An unknown id gives -1 here, which Delta turns into Vector3.zero.
		int idx = GetTouchById(touchId);		
		return Delta(idx);
	}
	//the position of a touch (in this frame) by id
	public static Vector3 PositionByID(int touchId)
	{
		int idx = GetTouchById(touchId);
		if(idx < 0) 
		{
			return Vector3.zero;
		}
		return Input.touches[idx].position;
	}
	//is the id valid/known
	public static bool HasTouch(int touchId)
	{
		return (GetTouchById(touchId) != -1);
	}
	#region Built-In Functions
	void OnDisable()
	{
		// Only the registered instance clears the static, so disabling a duplicate does not orphan
		// the live one; the next Instance access then builds a fresh object.
		if(instance == this)
		{
			instance = null;
		}
	}
	void OnEnable()
	{
		// Seeding from the current mouse position makes the first Update after enabling report
		// zero delta instead of a jump.
		lastPosition = Input.mousePosition;
		deltaPosition = Vector3.zero;
		
		if(instance == null)
		{
			instance = this;
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
		//only track mouse delta, because touch is already tracked.
		deltaPosition = Input.mousePosition - lastPosition;
		
		lastPosition = Input.mousePosition;
	}
	
	#endregion
	
}
