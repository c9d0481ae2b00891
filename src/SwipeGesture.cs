using System;
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class SwipeGesture : MonoBehaviour
{
	public delegate void GestureCallback(SwipeGestureType gestureType);
	public delegate void GestureFullCallback(SwipeGestureType gestureType, Vector3 inPosition, Vector3 outPosition);
	public delegate void GestureUpdateCallback(Vector3 downPosition, Vector3 currentPosition);

	[Serializable]
	public class SwipeZone
	{
		public string name;
		public Rect activeArea;
		public GestureCallback onGesture;
		public GestureFullCallback onGestureFull;
		
		public bool Contains(Vector3 point)
		{
			return activeArea.Contains(point);
		}
		
		public void Execute(Vector3 testPoint, SwipeGestureType type, Vector3 down, Vector3 up)
		{
			if(Contains(testPoint))
			{
				if(onGesture!=null)
				{
					onGesture(type);
				}
				
				if(onGestureFull!=null)
				{
					onGestureFull(type, down, up);
				}
			}
		}
	}
	
	#region Fields
	public float maxSwipeTime=0.5f;

	public float swipeThreshold=100.0f;
	public float tapThreshold=10.0f;

	public GameObject target;

	public string upMessage;
	public string downMessage;
	public string leftMessage;
	public string rightMessage;
	
	public string touchDownMessage;
	public string touchUpMessage;

	public string tapMessage;

	public bool includeTouchCount=false;

	public bool useKeyboard=false;

	public bool useFullScreen=true;
	public Rect activeRect;
	
	public List<SwipeZone> zones;
	
	public Camera camera;

	//touch data
	private Vector2 down;
	private Vector2 up;
	private float downTime;
	private float upTime;
	private int touchCount;
	
	private bool gestureComplete;

	public GestureCallback onGesture;
	public GestureFullCallback onGestureFull;
	public GestureUpdateCallback onGestureUpdate;

	private static Material regionMaterial;
	
	#endregion

	#region Internal Functions
	static void CreateRegionMaterial () {
		if (regionMaterial == null) {
			regionMaterial = new Material (
				@"Shader ""Hidden/Region/Colored Blended"" {" +
				"SubShader { Pass {" +
				"     Blend SrcAlpha OneMinusSrcAlpha" +
				"     ZWrite Off Cull Off Fog { Mode Off }" +
				"     BindChannels {" +
				@"      Bind ""vertex"", vertex Bind ""color"", color }} } }");
			regionMaterial.hideFlags = HideFlags.HideAndDontSave;
			regionMaterial.shader.hideFlags = HideFlags.HideAndDontSave;
		}
	}
	#endregion
	#region Built-in Functions
	void OnEnable()
	{
		if(target==null)
		{
			//the object the swipe was assigned to is the default target rather than self
			target = this.gameObject;
		}

		gestureComplete = false;
	}
	void Awake()
	{
		gestureComplete = false;
	}

	#endregion
	#region Public Functions
	string GetMessage(SwipeGestureType type)
	{
		switch(type)
		{
			case SwipeGestureType.Tap: 		return this.tapMessage;
			case SwipeGestureType.SwipeUp: 		return this.upMessage;
			case SwipeGestureType.SwipeDown: 	return this.downMessage;
			case SwipeGestureType.SwipeLeft: 	return this.leftMessage;
			case SwipeGestureType.SwipeRight: return this.rightMessage;
			case SwipeGestureType.TouchUp: 		return this.touchUpMessage;
			case SwipeGestureType.TouchDown: 	return this.touchDownMessage;
			default: return string.Empty;
		}
	}
	void Send(SwipeGestureType type, int touches)
	{
		if(useFullScreen || activeRect.Contains(camera.ScreenToViewportPoint(down)))
		{
			string message = GetMessage(type);

			if(onGesture!=null)
			{
				onGesture(type);
			}

			if(onGestureFull!=null)
			{
				onGestureFull(type, down, up);
			}
			
			if(!string.IsNullOrEmpty(message))
			{				
				if(includeTouchCount)
				{
					target.SendMessage(message, touches);				
				}
				else
				{
					target.SendMessage(message);
				}
			}
		}
		
		if(zones!=null)
		{
			zones.ForEach( (z) => { z.Execute(camera.ScreenToViewportPoint(down), type, down, up); } );
		}
		
		gestureComplete = true;
	}

	void Send(SwipeGestureType type)
	{
		if(useFullScreen || activeRect.Contains(camera.ScreenToViewportPoint(down)))
		{
			if(onGesture!=null)
			{
				onGesture(type);
			}

			if(onGestureFull!=null)
			{
				onGestureFull(type, down, up);
			}
			
			string message = GetMessage(type);
			
			if(!string.IsNullOrEmpty(message))
			{
			  target.SendMessage(message);
			}
		}
		
		if(zones!=null)
		{
			zones.ForEach( (z) => { z.Execute(camera.ScreenToViewportPoint(down), type, down, up); } );
		}
		
		gestureComplete = true;
	}

	void SendTouch(SwipeGestureType type)
	{
		if(onGesture!=null)
		{
			onGesture(type);
		}

		if(onGestureFull!=null)
		{
			onGestureFull(type, down, up);
		}

		if(zones!=null)
		{
			zones.ForEach( (z) => { z.Execute(camera.ScreenToViewportPoint(down), type, down, up); } );
		}

		string message = GetMessage(type);
		
		if(!string.IsNullOrEmpty(message))
		{
			  target.SendMessage(message);
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
		if(UserInput.Down())
		{
			down = UserInput.Position();
			SendTouch(SwipeGestureType.TouchDown);
		}
		
		if(UserInput.Up ())
		{
			//must use non-touch input here just to get the up position
			Vector3 old = up;
			up = UserInput.Position();
			
			SendTouch(SwipeGestureType.TouchUp);
			
			up = old;
		}
		
		//input to set the start position once we get an input
		if(!gestureComplete)
		{
			if(UserInput.Touches() > 0)
			{
				if(UserInput.Down())
				{
					down = UserInput.Position();
					downTime = Time.realtimeSinceStartup;
				}

				touchCount = Mathf.Max(touchCount, UserInput.Touches());

				Vector2 diff = (Vector2)UserInput.Position() - down;
				float dist = diff.magnitude;

				float threshold = Mathf.Max(swipeThreshold, tapThreshold);

				if(dist > threshold && 
				   (UserInput.Stay() || UserInput.Up()) )
				{
					up = UserInput.Position();
					upTime = Time.realtimeSinceStartup;

					if(maxSwipeTime <= 0 || upTime - downTime < maxSwipeTime)
					{
						if( Mathf.Abs(diff.x) > Mathf.Abs(diff.y))
						{
							if(diff.x > 0) 
							{
								Send(SwipeGestureType.SwipeRight, this.touchCount);
							}
							else 
							{
								Send(SwipeGestureType.SwipeLeft, this.touchCount);
							}
						}
						else
						{
							if(diff.y > 0)
							{
								Send(SwipeGestureType.SwipeUp, this.touchCount);
							}
							else 
							{
								Send(SwipeGestureType.SwipeDown, this.touchCount);
							}
						}
					}
					else 
					{
						this.gestureComplete = true;
					}
					
					touchCount = 0;
				}
				//if the touch ended, but never moved beyond the tap zone
				else if(UserInput.Up())
				{
					up = UserInput.Position();
					
					if(dist < tapThreshold) 
					{
						Send(SwipeGestureType.Tap);
					}

					//reset for tap-tap, tap-hold, etc.
					touchCount = 0;
				}
				else if(onGestureUpdate!=null)
				{
					onGestureUpdate(down, UserInput.Position());
				}
			}
		}
		
		if(UserInput.Up())
		{
			gestureComplete = false;
		}
		
		#if UNITY_EDITOR
		if(this.useKeyboard)
		{
			if(Input.GetKeyDown(KeyCode.UpArrow))
			{
				Send (SwipeGestureType.SwipeUp);
			}
			else if(Input.GetKeyDown(KeyCode.DownArrow))
			{
				Send (SwipeGestureType.SwipeDown);
			}
			else if(Input.GetKeyDown(KeyCode.LeftArrow))
			{
				Send (SwipeGestureType.SwipeLeft);
			}
			else if(Input.GetKeyDown(KeyCode.RightArrow))
			{
				Send (SwipeGestureType.SwipeRight);
			}
		}
		#endif
	}
	
	public void AddCallback(string name, GestureCallback callback) 
	{
		bool found = false;
		
		for(int i=0; i<zones.Count; i++)
		{
			if(zones[i].name.Equals(name))
			{
				zones[i].onGesture+= callback;				
				found = true;
			}
		}
		
		if(!found)
		{
			Debug.LogWarning(string.Format("ADD CALLBACK: Zone '{0}' not found, check your spelling.", name));
		}
	}
	
	public void RemoveCallback(string name, GestureCallback callback)
	{
		bool found = false;
		
		for(int i=0; i<zones.Count; i++)
		{
			if(zones[i].name.Equals(name))
			{
				zones[i].onGesture-= callback;				
				found = true;
			}
		}
		if(!found)
		{
			Debug.LogWarning(string.Format("REMOVE CALLBACK: Zone '{0}' not found, check your spelling.", name));
		}
	}
	
	public void AddCallback(string name, GestureFullCallback callback) 
	{
		bool found = false;
		
		for(int i=0; i<zones.Count; i++)
		{
			if(zones[i].name.Equals(name))
			{
				zones[i].onGestureFull+= callback;				
				found = true;
			}
		}
		
		if(!found)
		{
			Debug.LogWarning(string.Format("ADD CALLBACK: Zone '{0}' not found, check your spelling.", name));
		}
	}
	
	public void RemoveCallback(string name, GestureFullCallback callback)
	{
		bool found = false;
		
		for(int i=0; i<zones.Count; i++)
		{
			if(zones[i].name.Equals(name))
			{
				zones[i].onGestureFull-= callback;				
				found = true;
			}
		}
		if(!found)
		{
			Debug.LogWarning(string.Format("REMOVE CALLBACK: Zone '{0}' not found, check your spelling.", name));
		}
	}

	public void AddCallback(GestureCallback callback) 
	{
		this.onGesture+= callback;				
	}
	
	public void RemoveCallback(GestureCallback callback)
	{
		this.onGesture-= callback;				
	}
	
	public void AddCallback(GestureFullCallback callback) 
	{
		this.onGestureFull+= callback;				
	}
	
	public void RemoveCallback(GestureFullCallback callback)
	{
		this.onGestureFull-= callback;				
	}
	
	public void ResetInput()
	{
		gestureComplete = false;
	}
	#endregion
}
