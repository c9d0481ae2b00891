/*
 * Lights a row of bulbs to show the area a bowled ball is aimed at. On each bowl message, every
 * bulb fades to the active color if its area matches the ball's area and to the inactive color
 * otherwise. Enabling flashes all bulbs with staggered random delays, disabling dims them, and a
 * single tap on the linked swipe gesture toggles the component. Awake must set each bulb's parent
 * before any fade reads the colors.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class SignBoard : MonoBehaviour {

	[Serializable]
	public class SignBoardBulb {
		public Area 		activeArea;
		public Renderer     renderer;

		[NonSerialized]
		public SignBoard 	parent;

		public void Activate() {
			Color startColor = renderer.material.color;
			// Fades from whatever color the material has now over 0.2 s, so an interrupted fade
			// continues from its midpoint.
			BBJuice.Juice( this, t => { 
				renderer.material.color = BBMath.Lerp( startColor, parent.activeColor, t );
			}, 0.2f, BBJuice.Options.Halt( () => renderer == null ).Single("light") );
		}

		public void Deactivate() {
			Color startColor = renderer.material.color;
			BBJuice.Juice( this, t => { 
				renderer.material.color = BBMath.Lerp( startColor, parent.inactiveColor, t );
			}, 0.2f, BBJuice.Options.Halt( () => renderer == null ).Single("light") );
		}

		public void Flash() {
			Color startColor = renderer.material.color;
			// Waits a random 0 to 0.2 s so the bulbs don't flash in unison, then fades back down
			// through Deactivate when it ends.
			BBJuice.Juice( this, t => { 
				renderer.material.color = BBMath.Lerp( startColor, parent.activeColor, t );
			}, 0.2f, BBJuice.Options.Halt( () => renderer == null ).Delay( UnityEngine.Random.value * 0.2f ).Single("light").CallbackEnd( o=>Deactivate() ) );
		}

		public bool Test( Area area ) {
			if ( area == activeArea ) {
				Activate();
				return true;
			} else {
				Deactivate();
				return false;
			}
		}
	}

	public List<SignBoardBulb> bulbs;

	public Color activeColor;
	public Color inactiveColor;

	public SwipeGesture swipe;

	void Awake() {
		bulbs.ForEach( b => b.parent = this );
		swipe.AddCallback( "SignBoard", HandleSignBoard);
	}
	void OnEnable() {
		Messenger.Listen<MessageBowl>( HandleBowl );
		Messenger.Listen<MessageBatContact>( HandleBat );

		bulbs.ForEach( b => b.Flash() );
	}

	void OnDisable() {
		Messenger.RemoveListener<MessageBowl>( HandleBowl );
		Messenger.RemoveListener<MessageBatContact>( HandleBat );

		bulbs.ForEach( b => b.Deactivate() );
	}

	void HandleBowl( MessageBowl message ) {
		// GetBallArea is called once per bulb, inside the lambda.
		bulbs.ForEach( b => b.Test( message.bowlEvent.GetBallArea() ) );

	}

	void HandleBat( MessageBatContact message ) {
	}

	void HandleSignBoard(SwipeGestureType type)
	{
		if (type == SwipeGestureType.SingleTap)
		{
			// Toggling enabled runs OnEnable or OnDisable, which subscribe and flash, or
			// unsubscribe and dim.
			enabled = !enabled;
		}
	}
}
