/*
 * Drives the batter character through a hierarchical state machine that Awake builds and that
 * Messenger game events feed, each handler posting one signal, while Update posts an update signal
 * every frame. State enter and exit methods add and remove swipe callbacks per zone, so a swipe
 * acts only in the state that registered it: moves in idle, bat swipes after a bowl, taps in
 * shotgun. Batting and shooting run as coroutines that send a message and then wait for the
 * animator's idle state to post Idle back. A reset spawns the model once, reselects modifier
 * objects from the profile and restarts the machine.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using bbHsmFramework;

public class ZacController : MonoBehaviour {

	/// <summary>
	/// Starts at a value that Time.renderedFrameCount does not reach early on, so the first read of
	/// HitModifiers always rescans.
	/// </summary>
	int hitModifierValidity = -1000;
	List<IHitModifiable> hitModifiers;

	public List<IHitModifiable> HitModifiers {
		get {
			// The list is rebuilt at most once per rendered frame, but also on every read while it
			// is empty, so a character with no modifiers rescans on each access.
			if (hitModifierValidity != Time.renderedFrameCount || hitModifiers == null || hitModifiers.Count == 0) {
				// Inactive children are skipped, and the search includes this object's own
				// components.
				MonoBehaviour[] allMods = GetComponentsInChildren<MonoBehaviour>(false);
				
				if (hitModifiers == null) {
					hitModifiers = new List<IHitModifiable>();
				}
				// The same list instance is cleared and refilled, so callers holding an earlier
				// reference see the new contents.
				hitModifiers.Clear();

				for (int i = 0; i < allMods.Length; i++) {
					IHitModifiable test = allMods[i] as IHitModifiable;
					if (test != null) hitModifiers.Add(test);
				}

				hitModifierValidity = Time.renderedFrameCount;
			}

			return hitModifiers;
		}
	}

	public SwipeGesture swipe;

	public MecanimStates mecanimStates;
	public Animator animator;

	public List<ZacModifier> modifiers;

	public float ct = 1f;
	public float nt = 1f;

	public float l = 1f;

	public static ZacController Instance { get; private set;}

	public bool autoBat = false;
	public float autoBatOffset = 0f;

	public bool freezeOnStrike = false;

	/// <summary>
	/// Read from the control panel on every access, then used as the duration for rotations and
	/// animator damping.
	/// </summary>
	static public float contactTime { get { return GameControlPanel.GetFloat("strikeAnticipationTime"); } }

	public InputMatrix inputLookup;

	public bbHsmFramework.Hsm zacHsm;
	GameObject zac;

	/// <summary>
	/// Lane offset kept within -1..1 by MoveSwipe and reset to 0 by OutEnter.
	/// </summary>
	int _direction = 0;
	public int direction { get { return _direction; } }

	Transform shotgunAttachment;

	IState idle;

	void OnDestroy() {
		if (Instance == this) {
			Instance = null;
		}
	}

	/// <summary>
	/// Spawns the model only the first time, and the animator must exist before WaitEnter or any
	/// state method runs. The modifier list is rebuilt on every call and includes inactive objects.
	/// </summary>
	void ValidateZac() {
		if (zac == null) {
			zac = ObjectFactory.Prefetch("Zac")
				.Parent(transform)
					.LocalPosition(Vector3.zero)
					.LocalRotation(Quaternion.Euler(0,-90,0))
				.Spawn();

			animator = zac.GetComponent<Animator>();
			mecanimStates.animator = animator;
			mecanimStates.enabled = true;

			// Searched on this controller's object, not on the spawned model.
			shotgunAttachment = AttachmentPoint.Find(this.gameObject, "bat");
		}

		modifiers = new List<ZacModifier>(zac.GetComponentsInChildren<ZacModifier>(true));
		SetModifiers();
	}

	void Awake () {
		// The first instance keeps the static reference; OnDestroy clears it only when the
		// destroyed object is that instance.
		if (Instance == null) Instance = this;

		_direction = 0;

		//	HSM
		{
			zacHsm = new Hsm("ZacHSM");

			IState root = zacHsm.Root;

			IState wait = root.CreateState("wait", WaitEnter);
			IState gameOver = root.CreateState("gameOver", GameOverEnter);
			IState play = root.CreateState("play");

			idle = play.CreateState("idle", IdleEnter, IdleExit);
			IState ballBowled = play.CreateState("ballBowled", BallBowledEnter, BallBowledExit);
			IState batting = play.CreateState("batting", BattingEnter, BattingExit);
			IState shotgun = play.CreateState("shotgun", ShotgunEnter, ShotgunExit);
			IState moving = play.CreateState("moving", MovingEnter, MovingExit);
			IState bowledOut = play.CreateState("bowledOut", OutEnter, OutExit);

			root.CreateTransition(ZacSignals.GameOver, gameOver);

			wait.CreateTransition(ZacSignals.Play, play);

			idle.CreateTransition(ZacSignals.BallBowled, ballBowled);
			idle.CreateTransition(ZacSignals.Move, moving);
			idle.CreateTransition(ZacSignals.Wait, wait);
			idle.CreateTransition(ZacSignals.BowledOut, bowledOut);

			batting.CreateTransition(ZacSignals.Idle, idle);
			batting.CreateTransition(ZacSignals.Wait, wait);
			batting.CreateTransition(ZacSignals.BowledOut, bowledOut);

			play.CreateTransition(ZacSignals.Shotgun, shotgun);

			shotgun.CreateTransition(ZacSignals.Idle, idle);
			shotgun.CreateTransition(ZacSignals.Wait, wait);
			shotgun.CreateTransition(ZacSignals.BowledOut, bowledOut);

			ballBowled.CreateTransition(ZacSignals.Bat, batting);
			ballBowled.CreateTransition(ZacSignals.Idle, idle);
			ballBowled.CreateTransition(ZacSignals.Wait, wait);
			ballBowled.CreateTransition(ZacSignals.BowledOut, bowledOut);

			moving.CreateTransition(ZacSignals.Idle, idle);
			moving.CreateTransition(ZacSignals.Wait, wait);
			moving.CreateTransition(ZacSignals.BowledOut, bowledOut);

			bowledOut.CreateTransition(ZacSignals.Wait, wait);
			// After an out, Play returns straight to idle without going through wait.
			bowledOut.CreateTransition(ZacSignals.Play, idle);
		}

		// register common listeners
		Messenger.Listen<MessageBallIndicate>(HandleBowlIndicator);
		Messenger.Listen(GameEvents.ResetGame, HandleResetGame);
		Messenger.Listen(GameEvents.PreResetGame, HandlePreResetGame);
		Messenger.Listen(GameEvents.Bowled, HandleBowled);
		Messenger.Listen(GameEvents.Play, HandlePlay);
		Messenger.Listen(GameEvents.Wait, HandleWait);
		Messenger.Listen(GameEvents.Stumped, HandleBowledOut);
		Messenger.Listen(GameEvents.LBW, HandleBowledOut);

		Messenger.Listen(GameEvents.GameOver, HandleGameOver);

		Messenger.Listen(GameEvents.Shotgun, HandleShotgun);
	}

	void Start () {
	
	}

	void Update () {
		zacHsm.Post(Hsm.Signal.Update);
	}

	IEnumerator AutoBat() {
		bool debug = false;

		// Bomb balls are never auto-batted.
		if (BowlEvent.current.ball.type == BallType.Bomb) yield break;

		Area bowledArea = BowlEvent.current.ballArea;
		// The stroke table is indexed here by the area's integer value, whereas Bat looks it up by
		// matching the area field.
		List<Area> validAreas = inputLookup.areas[(int)bowledArea].strokes.FindAll(s => s.isValidShot).ConvertAll(s => s.inputDirection);
		if (debug) Debug.Log(string.Format("Auto-Bat Response: {0}", bowledArea, Pitch.idealInputTime));
		// Swipes at the ideal timing plus a tunable offset.
		yield return new WaitForSeconds(Pitch.idealInputTime + autoBatOffset);

		// Picks a random valid direction. If there is none, it bats toward the bowled area itself,
		// so it still swings, with a shot that is not valid.
		if (validAreas.Count > 0) {
			bowledArea = validAreas[Random.Range(0, validAreas.Count)];
			if (debug) Debug.Log(string.Format("Auto-Bat Input: {0} {1} ({2} valid shots)", bowledArea, Pitch.idealInputTime, validAreas.Count));
		}
		else if (debug) {
			Debug.LogError(string.Format("Auto-Bat Error: {0} has no valid batting areas", bowledArea));
		}

		yield return StartCoroutine(Bat(bowledArea, AreaToVector(bowledArea)));
	}

	public static void PlayHit(InputMatrix.StrokeDefinition stroke, bool immediate) {
		Instance.animator.SetInteger(ZacHash.Shot, (int)stroke.posture);
		Instance.animator.SetBool(ZacHash.PlayShot, immediate);
		// Turns the batter to the stroke angle over contactTime, and the "zacAngle" option key is
		// shared with the other rotations.
		BBJuice.RotateTo(Instance.gameObject, new Vector3(0, stroke.zacAngle, 0), contactTime, BBJuice.Options.Single("zacAngle"));
		if (immediate) {
			SoundFactory.PlayOneShot("batSwingAndMiss")
				.SetPosition(Instance.transform.position)
				.Play(0.2f);
		}
	}

	public static void PlayHit(bool immediate) {
		Instance.animator.SetBool(ZacHash.PlayShot, immediate);
	}

	public static void PlayShot(float position) {

		Instance.animator.SetTrigger(ZacHash.Shotgun);
	}

	void HandleBowlIndicator(MessageBallIndicate message) {
		BBJuice.Juice(Instance.gameObject, delegate(float t) {
			// Runs on each tick of the juice over contactTime and damps the animator float toward
			// the negated horizontal offset of the ball, e.g. ball x=2 and batter x=0 gives a
			// target of -2.
			Instance.animator.SetFloat(ZacHash.ShotgunDirection, -(message.position.x - transform.position.x), contactTime, Time.deltaTime);
		}, contactTime, BBJuice.Options.Single("zacShot"));
	}

	void HandlePreResetGame(MessageSignal message) {
		animator.CrossFade("waiting.idle", 0.1f);
	}

	void HandleResetGame(MessageSignal message) {
		Debug.Log("RESET");
		// The model and animator are made sure to exist before WaitEnter sets animator values, and
		// the machine is restarted only after that.
		ValidateZac();
		WaitEnter();
		zacHsm.Stop();
		zacHsm.Start();
	}

	void HandleBowled(MessageSignal message) {
		// The signal is posted before the optional auto-bat coroutine starts.
		zacHsm.Post(ZacSignals.BallBowled);
		if (autoBat) StartCoroutine(AutoBat());
	}

	void HandleBowledOut(MessageSignal message) {
		zacHsm.Post(ZacSignals.BowledOut);
	}

	void HandlePlay(MessageSignal message) {
		zacHsm.Post(ZacSignals.Play);
	}

	void HandleWait(MessageSignal message) {
		zacHsm.Post(ZacSignals.Wait);
	}

	void HandleShotgun(MessageSignal message) {
		zacHsm.Post(ZacSignals.Shotgun);
	}

	void HandleGameOver(MessageSignal message) {
		zacHsm.Post(ZacSignals.GameOver);
	}

	IEnumerator Bat (Area userArea, Vector3 inputVector) {
		if (BowlEvent.current == null) {
			// With no current bowl, the swipe only returns the machine to idle.
			zacHsm.Post(ZacSignals.Idle);
			Debug.Log("**** No bowling event for this batting-swipe");
			yield break;
		}

		Area expectedArea = BowlEvent.current.GetBallArea();

		var table = inputLookup.areas.Find(p => p.area == expectedArea);

		BowlEvent.current.UserInputApplied();
		
		zacHsm.Post(ZacSignals.Bat);

		// The stroke is taken from the expected area's table at the index of the swiped area.
		MessageBatContact.Send(this, table.strokes[(int)userArea], inputVector);
		
		yield return null;

		// The listener is registered only after one frame has passed since the contact message;
		// when the animator enters idle, it posts Idle.
		mecanimStates.Listen(ZacHash.Idle, 0, false, MecanimStateEvent.Enter, delegate(Animator anim) {
			zacHsm.Post(ZacSignals.Idle);
		});
	}

	IEnumerator Shoot () {
		if (BowlEvent.current == null) {
			Debug.Log("**** No bowling event for this shotgun-swipe");
			yield break;
		}

		BowlEvent.current.UserInputApplied();

		// The puff spawns 1.4 units forward of the bat attachment point.
		ObjectFactory.Prefetch("pneumaticPuff").Parent(shotgunAttachment)
			.LocalPosition(Vector3.forward * 1.4f).LocalRotation(Quaternion.identity).Spawn();

		zacHsm.Post(ZacSignals.Bat);

		MessageShoot.Send(this);
		
		yield return null;

		mecanimStates.Listen(ZacHash.Idle, 0, false, MecanimStateEvent.Enter, delegate(Animator anim) {
			zacHsm.Post(ZacSignals.Idle);
		});
	}

	void MoveSwipe(SwipeGestureType gesture) {
		if (GameController.Paused) {
			Debug.Log("**** Move during pause for this swipe");
			return;
		}

		// A left swipe is accepted only from 0 or 1, and a right swipe only from 0 or -1, so the
		// direction stays within -1..1. For example, 0 goes to -1 and a second left swipe is
		// ignored.
		if (gesture == SwipeGestureType.SwipeLeft && _direction >= 0) {
			_direction--;
			zacHsm.Post(ZacSignals.Move);
		}

		if (gesture == SwipeGestureType.SwipeRight && _direction <= 0) {
			_direction++;
			zacHsm.Post(ZacSignals.Move);
		}
	}

	void WaitEnter() {
		animator.SetInteger(ZacHash.Out, 0);
		// -2 is the default shot value, and idle variance eases to 0 over 0.5 seconds.
		animator.SetInteger(ZacHash.Shot, -2); // default
		BBJuice.RotateTo(this.gameObject, Vector3.zero, contactTime, BBJuice.Options.Single("zacAngle"));

		float start = animator.GetFloat(ZacHash.IdleVariance);
		BBJuice.Juice(this, delegate(float t) {
			animator.SetFloat(ZacHash.IdleVariance, BBMath.Lerp(start, 0, t));
		}, 0.5f);
	}

	void GameOverEnter() {
		animator.SetInteger(ZacHash.Out, 0);
		animator.SetInteger(ZacHash.Shot, -2); // default
		BBJuice.RotateTo(this.gameObject, Vector3.zero, contactTime, BBJuice.Options.Single("zacAngle"));

		float start = animator.GetFloat(ZacHash.IdleVariance);
		BBJuice.Juice(this, delegate(float t) {
			animator.SetFloat(ZacHash.IdleVariance, BBMath.Lerp(start, 0, t));
		}, 0.5f);
	}

	void BattingEnter() {

	}

	void BattingExit() {

	}

	void ShotgunEnter() {
		// 10 selects the shotgun shot, and taps in BatZone then fire through ShotgunSwipe until
		// exit.
		animator.SetInteger(ZacHash.Shot, 10);

		swipe.AddCallback("BatZone", ShotgunSwipe);
	}

	void ShotgunExit() {
		swipe.RemoveCallback("BatZone", ShotgunSwipe);
	}

	void BallBowledEnter () {
		// Bat swipes are heard only between the bowl and leaving this state.
		swipe.AddCallback("BatZone", BallBowledSwipe);

		animator.SetInteger(ZacHash.Shot, -1);// none / batting
		animator.SetInteger(ZacHash.Out, 0);
	}

	void BallBowledExit () {
		swipe.RemoveCallback("BatZone", BallBowledSwipe);
	}

	void IdleEnter () {
		// Move swipes are accepted only while idle.
		swipe.AddCallback("MoveZone", MoveSwipe);
		BBJuice.RotateTo(this.gameObject, Vector3.zero, contactTime, BBJuice.Options.Single("zacAngle"));

		animator.SetInteger(ZacHash.Shot, -1);// none / batting
		animator.SetBool(ZacHash.PlayShot, false);// none / batting
		animator.SetInteger(ZacHash.Out, 0);

		// GameEvents.Ready is posted once the animator enters its idle state, not on entering this
		// machine state.
		mecanimStates.Listen(ZacHash.Idle, 0, false, MecanimStateEvent.Enter, delegate(Animator anim) {
			Messenger.Post(GameEvents.Ready);
		});

		float start = animator.GetFloat(ZacHash.IdleVariance);
		BBJuice.Juice(this, delegate(float t) {
			animator.SetFloat(ZacHash.IdleVariance, BBMath.Lerp(start, 1, t));
		}, 0.5f);
	}

	void IdleExit () {
		swipe.RemoveCallback("MoveZone", MoveSwipe);
	}

	/// <summary>
	/// True only while the machine's idle state is active.
	/// </summary>
	public bool Ready() {
		print("Zac" + (idle.Active ? " " : " not ") + "Ready");
		return idle.Active;
	}
	
	public static Area VectorToArea (Vector3 vector) {
		// Depth is dropped, and a vector shorter than 0.1 counts as the centre.
		vector.z = 0;
		if (vector.sqrMagnitude < 0.01f) {
			return Area.MiddleCenter;
		}

		// Vector3.Angle gives 0..180 from up. Mirroring negative x makes it a clockwise 0..360
		// angle, e.g. (-1,0) goes from 90 to 270.
		float angle = Vector3.Angle(vector, Vector3.up);
		if (vector.x < 0) angle = 360-angle;

		// Adding 22.5 centres each 45-degree sector on its direction, e.g. (1,1) gives
		// 45+22.5=67.5, which is sector 1 (UpperRight), and 270 gives 292.5, which is sector 6
		// (MiddleLeft).
		int sector = (Mathf.FloorToInt(Mathf.Repeat(angle+45f/2f, 360f) / 45f));
		switch (sector) {
			case 0: return Area.UpperCenter;
			case 1: return Area.UpperRight;
			case 2: return Area.MiddleRight;
			case 3: return Area.LowerRight;
			case 4: return Area.LowerCenter;
			case 5: return Area.LowerLeft;
			case 6: return Area.MiddleLeft;
			case 7: return Area.UpperLeft;
		}

		return Area.MiddleCenter;
	}

	/// <summary>
	/// Only the sign of direction matters. Negative moves one column right and positive one column
	/// left, and moving off the grid gives Area.None, e.g. UpperCenter with -1 gives UpperRight and
	/// UpperRight with -1 gives None.
	/// </summary>
	public static Area ShiftArea(Area area, int direction) {
		if (direction == 0) { return area; }
		bool negative = (direction < 0);
		switch (area) {
		case Area.UpperCenter:
			return (negative ? Area.UpperRight : Area.UpperLeft);
			
		case Area.UpperRight:
			return (negative ? Area.None : Area.UpperCenter);
			
		case Area.MiddleRight:
			return (negative ? Area.None : Area.MiddleCenter);
			
		case Area.LowerRight:
			return (negative ? Area.None : Area.LowerCenter);
			
		case Area.LowerCenter:
			return (negative ? Area.LowerRight : Area.LowerLeft);
			
		case Area.LowerLeft:
			return (negative ? Area.LowerCenter : Area.None);
			
		case Area.MiddleLeft:
			return (negative ? Area.MiddleCenter : Area.None);
			
		case Area.UpperLeft:
			return (negative ? Area.UpperCenter : Area.None);

		case Area.MiddleCenter:
			return (negative ? Area.MiddleRight : Area.MiddleLeft);
			
		default:
			return area;
		} 
	}

	/// <summary>
	/// Diagonals are not normalized (length about 1.41), unlike the normalized swipe vectors that
	/// BallBowledSwipe passes. MiddleCenter, None and any other area give Vector3.forward.
	/// </summary>
	public static Vector3 AreaToVector(Area area) {
		switch (area) {
		case Area.UpperCenter:
			return new Vector3( 0, 1, 0);
			
		case Area.UpperRight:
			return new Vector3( 1,	1, 0);
			
		case Area.MiddleRight:
			return new Vector3( 1,	0, 0);
			
		case Area.LowerRight:
			return new Vector3( 1, -1,	 0);
			
		case Area.LowerCenter:
			return new Vector3( 0, -1, 0);
			
		case Area.LowerLeft:
			return new Vector3(-1, -1, 0);
			
		case Area.MiddleLeft:
			return new Vector3(-1, 0, 0);
			
		case Area.UpperLeft:
			return new Vector3(-1, 1, 0);
			
		default:
			return Vector3.forward;
		} 
	}

	void BallBowledSwipe (SwipeGestureType gesture, Vector3 inPosition, Vector3 outPosition) {
		// Ignored while time is stopped or the game is paused, and for gestures at or below
		// TouchDown in enum order. Only the later gestures are logged.
		if (Time.timeScale <= 0.0f || GameController.Paused || gesture <= SwipeGestureType.TouchDown) {
			if (gesture > SwipeGestureType.TouchDown) {
				Debug.Log("**** Bat during pause for this swipe: " + gesture + " gesture type");
			}
			return;
		}
		
		Vector3 inputVector = outPosition - inPosition;
		inputVector.Normalize();
		StartCoroutine(Bat(VectorToArea(inputVector), inputVector));
	}

	void ShotgunSwipe (SwipeGestureType gesture, Vector3 inPosition, Vector3 outPosition) {
		// Only a TouchDown with time running and the game unpaused fires.
		if (Time.timeScale <= 0.0f || GameController.Paused || gesture != SwipeGestureType.TouchDown) {
			Debug.Log("**** Shotgun during pause for this swipe: " + gesture + " gesture type");
			return;
		}
		
		StartCoroutine(Shoot());
	}

	void MoveCenter() {
		// The target local x is direction times lane width times -0.5, e.g. direction 1 with width
		// 2 gives -1. Idle is posted when the tween ends, which is how moving leaves its state.
		BBJuice.MoveTo(zac, Vector3.right * _direction * Pitch.Instance.LaneWidth * -0.5f, 0.5f, BBJuice.Options.TweenCubicInOut().UseLocalSpace().CallbackEnd(delegate(object o) {
			zacHsm.Post(ZacSignals.Idle);
		}));
	}
	void MovingEnter () {
		MoveCenter();
	}

	void MovingExit () {

	}

	void OutEnter () {
		// Reset before MoveCenter, so an out always slides back to the centre lane.
		_direction = 0;
		MoveCenter();
		animator.SetInteger(ZacHash.Out, 1);
		animator.SetInteger(ZacHash.Shot, -1);
	}

	void OutExit () {

	}

	void SetModifiers () {
		// Everything is deactivated first, so only the selected modifiers stay on.
		modifiers.ForEach(mod => mod.gameObject.SetActive(false));

		// Covers modifier types 0..3. Each subtype is read from the profile metric named after the
		// type, with a default of 0, and then truncated to an int.
		for (int i = 0; i < 4; i++) {
			ActivateModifier	(
									(ModifierType)i,
									(ModifierSubType)(int)ProfileController<ZBAProfileController, ZBAProfileData>.CurrentProfile.activeModifiers.MetricGet(((ModifierType)i).ToString(), 0.0f)
								);
		}
	}

	void ActivateModifier (ModifierType modifier, ModifierSubType subType) {
		// Takes the first type and subtype match, and nothing is activated when there is none.
		ZacModifier match = modifiers.Find(m => m.type == modifier && m.subType == subType);
		if (match != null) {
			match.gameObject.SetActive(true);
		}
	}
}
