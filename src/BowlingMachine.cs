/*
 * Runs a ball-firing machine through a hierarchical state machine built in Awake. The states move
 * it on and off screen, wait, idle and bowl. Game messages subscribed in OnEnable are turned into
 * state-machine signals, and the state enter and exit callbacks do the work. To bowl, it draws a
 * lane, axis and bounce by weighted random (or takes them from a tutorial section), sends a
 * BowlEvent, tweens animator parameters through a chained aim, then fires. A bat contact or shot
 * message arriving while a ball exists scores the input timing through hitZone, and HitBall or
 * ShotBall then launches the ball with a velocity picked by the result.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using bbHsmFramework;

public class BowlingMachine : MonoBehaviour
{
	/// <summary>
	/// Filled from Pitch.Instance in OnEnable when left unassigned.
	/// </summary>
	public Pitch pitch;
	public MachineType type;

	public Transform ballOrigin;
	public List<Transform> ballAlternateOrigins;

	/// <summary>
	/// Weights for WeightedRandomNumber in Bowl; the drawn index is the lane, axis or bounce.
	/// Bounce weights are copied per ball, and their first or last entry is zeroed depending on the
	/// lane.
	/// </summary>
	public List<float> laneProbabilities;
	public List<float> axisProbabilities;
	public List<float> bounceProbabilities;

	/// <summary>
	/// Scales only the Direction target in Aim, so it widens or narrows the lane sweep.
	/// </summary>
	public float laneMultiplier = 1.0f;

	/// <summary>
	/// aimTime is the length of each aim tween when the parameter must move. preAimDelay delays the
	/// first aim step. preBowlDelay is the Energy ramp before firing, scaled by the speed
	/// multiplier.
	/// </summary>
	public float aimTime = 0.4f;
	public float preAimDelay = 0.2f;
	public float preBowlDelay = 1.0f;

	/// <summary>
	/// Read once in OnEnable to set the weight of animator layer 4 to 1 or 0.
	/// </summary>
	public bool applyNozzleOffset;
	[ObjectFactoryPrototypeReference] public string fireEffect;

	public Animator animator;

	public TutorialInfo tutorial;
	/// <summary>
	/// Fixed lane, bounce and axis that replace the random draw while tutorials are enabled. over
	/// holds the over in which the section was first used; -1 means not yet used.
	/// </summary>
	[System.Serializable] public class TutorialBowlingInfo : TutorialInfo
	{
		public int lane;
		public int bounce;
		public int axis;
		public int over = -1;
	}
	public List<TutorialBowlingInfo> tutorialSections;

	public MecanimStates mecanimStates;

	public HitZone hitZone;

	/// <summary>
	/// Lerps from maxTravelTime to minTravelTime by difficulty, so harder play means a shorter
	/// flight: with 1.2 and 0.6 at difficulty 0.5 it gives 0.9.
	/// </summary>
	public static float timeToTarget
	{
		get { return BBMath.Lerp(GameControlPanel.GetFloat("maxTravelTime"), GameControlPanel.GetFloat("minTravelTime"), GameController.Difficulty); }
	}
	/// <summary>
	/// Cache for rating; -1 means the lookup has not found a value yet.
	/// </summary>
	private int _rating = -1;

	/// <summary>
	/// Each Listen here is paired with a RemoveListener in OnDisable, so adding or dropping one
	/// means editing both methods.
	/// </summary>
	private void OnEnable()
	{
		if (pitch == null) pitch = Pitch.Instance;

		// Sections shown earlier get a huge over number, so the check in Bowl skips them for every
		// real over.
		foreach (TutorialBowlingInfo section in tutorialSections) if (section.Shown()) section.over = 1000000;

		animator.SetLayerWeight(4, applyNozzleOffset ? 1 : 0);

		// LBW and Stumped each reach two handlers: one stops the pending aim tweens and the other
		// posts BowledOut.
		Messenger.Listen(GameEvents.Bowl, HandleBowl);
		Messenger.Listen(GameEvents.LBW, HandleCancelBowl);
		Messenger.Listen(GameEvents.Stumped, HandleCancelBowl);
		Messenger.Listen<MessageBatContact>(HandleBatContact);
		Messenger.Listen<MessageShoot>(HandleShoot);
		Messenger.Listen(GameEvents.GameOver, HandleGameOver);

		Messenger.Listen(GameEvents.Bowl, HandleBowl);
		Messenger.Listen(GameEvents.Play, HandlePlay);
		Messenger.Listen(GameEvents.Wait, HandleWait);
		Messenger.Listen(GameEvents.Stumped, HandleBowledOut);
		Messenger.Listen(GameEvents.LBW, HandleBowledOut);
		Messenger.Listen(GameEvents.WaitForMachine, HandleWaitForMachine);
	}

	private void OnDisable()
	{
		Messenger.RemoveListener(GameEvents.Bowl, HandleBowl);
		Messenger.RemoveListener(GameEvents.LBW, HandleCancelBowl);
		Messenger.RemoveListener(GameEvents.Stumped, HandleCancelBowl);
		Messenger.RemoveListener<MessageBatContact>(HandleBatContact);
		Messenger.RemoveListener<MessageShoot>(HandleShoot);
		Messenger.RemoveListener(GameEvents.GameOver, HandleGameOver);

		Messenger.RemoveListener(GameEvents.Bowl, HandleBowl);
		Messenger.RemoveListener(GameEvents.Play, HandlePlay);
		Messenger.RemoveListener(GameEvents.Wait, HandleWait);
		Messenger.RemoveListener(GameEvents.Stumped, HandleBowledOut);
		Messenger.RemoveListener(GameEvents.LBW, HandleBowledOut);
		Messenger.RemoveListener(GameEvents.WaitForMachine, HandleWaitForMachine);
	}
	/// <summary>
	/// Built in Awake. Every message handler and tween callback drives the machine by posting
	/// signals to it.
	/// </summary>
	public bbHsmFramework.Hsm bowlHsm;
	/// <summary>
	/// Set one frame after Start. HoldingEnter checks it so that it writes animator floats only
	/// once that frame has passed.
	/// </summary>
	bool animatorInitialized = false;

	/// <summary>
	/// Adds AnimationEvents to the animator object, then builds the states and transitions before
	/// starting the machine.
	/// </summary>
	private void Awake()
	{
		animator.gameObject.AddComponent<AnimationEvents>();

		bowlHsm = new bbHsmFramework.Hsm("BowlingHSM");
		IState root = bowlHsm.Root;
		// Root children are holding, movingIn, movingOut, wait, active and gameOver. Active
		// contains idle, bowling, bowledOut and overFinished.
		IState holding = root.CreateState("holding", HoldingEnter, null);
		IState movingIn = root.CreateState("movingIn", MovingInEnter, MovingInExit);
		IState movingOut = root.CreateState("movingOut", MovingOutEnter, MovingInExit);
		// Kept in a field so Ready can ask whether this state is active.
		wait = root.CreateState("wait", WaitEnter, null);
		IState active = root.CreateState("active");
		IState gameOver = root.CreateState("gameOver", GameOverEnter, null);

		IState idle = active.CreateState("idle", IdleEnter, IdleExit);
		IState bowling = active.CreateState("bowling", BowlingEnter, BowlingExit);
		IState bowledOut = active.CreateState("bowledOut", OutEnter, OutExit);
		IState overFinished = active.CreateState("overFinished", OverFinishedEnter, OverFinishedExit);

		holding.CreateTransition(BowlingSignals.Call, movingIn);
		movingIn.CreateTransition(BowlingSignals.InPlace, wait);
		movingOut.CreateTransition(BowlingSignals.InPlace, holding);
		// Dismiss and GameOver are defined on the root, so they apply from whatever state is
		// current.
		root.CreateTransition(BowlingSignals.Dismiss, movingOut);
		root.CreateTransition(BowlingSignals.GameOver, gameOver);

		wait.CreateTransition(BowlingSignals.Active, active);

		idle.CreateTransition(BowlingSignals.Wait, wait);
		idle.CreateTransition(BowlingSignals.Bowl, bowling);
		idle.CreateTransition(BowlingSignals.OverFinished, overFinished);
		idle.CreateTransition(BowlingSignals.BowledOut, bowledOut);

		bowling.CreateTransition(BowlingSignals.Wait, wait);
		bowling.CreateTransition(BowlingSignals.Idle, idle);
		bowling.CreateTransition(BowlingSignals.BowledOut, bowledOut);
		bowling.CreateTransition(BowlingSignals.OverFinished, overFinished);

		bowledOut.CreateTransition(BowlingSignals.Wait, wait);
		bowledOut.CreateTransition(BowlingSignals.Idle, idle);
		// Active from bowledOut returns straight to idle.
		bowledOut.CreateTransition(BowlingSignals.Active, idle);

		overFinished.CreateTransition(BowlingSignals.Wait, wait);
		overFinished.CreateTransition(BowlingSignals.Idle, idle);

		// Started only after every state and transition exists.
		bowlHsm.Start();

		// Registered in Awake rather than OnEnable and never removed in OnDisable. A reset
		// therefore still reaches the machine after HoldingEnter has deactivated its object.
		Messenger.Listen(GameEvents.ResetGame, HandleResetGame);
	}

	/// <summary>
	/// Waits one frame before marking the animator usable.
	/// </summary>
	private IEnumerator Start()
	{
		yield return null;
		animatorInitialized = true;
	}

	/// <summary>
	/// Restarts the state machine, recycles all World objects and stops every tween on both the
	/// component and its object, so no aim or launch callback survives the reset.
	/// </summary>
	private void HandleResetGame(MessageSignal message)
	{
		bowlHsm.Stop();
		bowlHsm.Start();
		ObjectFactory.RecycleAllInCategory("World");

		BBJuice.StopAll(this);
		BBJuice.StopAll(gameObject);
	}

	private void HandleBowl(MessageSignal message)
	{
		this.bowlHsm.Post(BowlingSignals.Bowl);
	}

	private void HandleBowledOut(MessageSignal message)
	{
		this.bowlHsm.Post(BowlingSignals.BowledOut);
		BallIndicator.HideIndicators();
	}

	/// <summary>
	/// Answers at once with Ready, whatever state the machine is in.
	/// </summary>
	private void HandleWaitForMachine(MessageSignal message)
	{
		this.MachineReady();
	}

	private void HandlePlay(MessageSignal message)
	{
		this.bowlHsm.Post(BowlingSignals.Active);
	}

	private void HandleWait(MessageSignal message)
	{
		this.bowlHsm.Post(BowlingSignals.Wait);
	}

	private void HandleGameOver(MessageSignal message)
	{
		this.bowlHsm.Post(BowlingSignals.GameOver);
	}

	/// <summary>
	/// Draws lane and axis from their weights. Lane 0 removes the first bounce option and lane 2 or
	/// higher removes the last. Axis 0 forces bounce 1, so for example lane 0 with bounce weights
	/// [1,2,1] draws from [0,2,1].
	/// </summary>
	public BowlEvent Bowl(float aimSpeedMultiplier)
	{
		int lane = bbMath.WeightedRandomNumber(laneProbabilities.ToArray());
		int axis = bbMath.WeightedRandomNumber(axisProbabilities.ToArray());
		if (lane < 0) print("Invalid Lane Selection");
		if (axis < 0) print("Invalid Axis Selection");

		// A local copy, so zeroing entries never changes the serialized field.
		List<float> bounceProbabilities = new List<float>(this.bounceProbabilities.ToArray());
		if (lane < 1) bounceProbabilities[0] = 0;
		if (lane > 1) bounceProbabilities[bounceProbabilities.Count - 1] = 0;
		int bounce = axis == 0 ? 1 : bbMath.WeightedRandomNumber(bounceProbabilities.ToArray());

		string tutorialName = string.Empty;
		TutorialBowlingInfo currentInfo = null;
		if (ZBAProfileController.CurrentProfile.TutorialsEnabled)
		{
			foreach (TutorialBowlingInfo section in tutorialSections)
			{
				// A section is used when it has never been shown, or when it was first used in the
				// current over. Otherwise the loop moves to the next section, so at most one
				// section is applied per ball.
				if (section.Shown() && section.over >= 0 && section.over != GameController.Overs) continue;
				lane = section.lane;
				bounce = section.bounce;
				axis = section.axis;
				if (section.over < 0) section.over = GameController.Overs;

				tutorialName = "CricketBallTutorial";
				if (!section.Shown()) currentInfo = section;
				break;
			}
		}

		// The bounce index is sent shifted down by one, so a drawn bounce of 1 becomes 0 in the
		// BowlEvent.
		BowlEvent bowlEvent = new BowlEvent(lane, axis, bounce - 1, timeToTarget, this, tutorialName);
		MessageBowl.Send(bowlEvent);

		// Three chained aims: height, then direction, then lane change, each starting in the end
		// callback of the previous one. The first delay is scaled by aimSpeedMultiplier only after
		// the over's first ball. Aim maps targets as (value - 1) times the multiplier, so lane 0,
		// 1 and 2 give Direction 1, 0 and -1 (times laneMultiplier).
		Aim(BowlingHash.Height, axis, 1.0f, preAimDelay * (GameController.OverBalls > 0 ? aimSpeedMultiplier : 1.0f), "machineAxis", () =>
			Aim(BowlingHash.Direction, 2.0f - lane, laneMultiplier, 0.5f * aimSpeedMultiplier, "machineLane", () =>
				Aim(BowlingHash.LaneChange, 2.0f - bounce, 1.0f, 0.5f * aimSpeedMultiplier, "machineBounce", () =>
				{
					// The tutorial popup appears only for a section not shown before, just ahead
					// of firing.
					if(currentInfo != null) currentInfo.Show(0);
					PerformBowl(bowlEvent, aimSpeedMultiplier);
				})));

		return bowlEvent;
	}

	/// <summary>
	/// Tweens one animator float from its current value to (targetValue - 1) * targetMultiplier.
	/// For example, a start of 0 with targetValue 2 and multiplier 1 tweens to 1 over aimTime.
	/// </summary>
	private void Aim(int parameter, float targetValue, float targetMultiplier, float delay, string sound, System.Action action)
	{
		float start = animator.GetFloat(parameter);
		float target = (targetValue - 1.0f) * targetMultiplier;

		// A zero duration when the parameter is already at target; the delay callback then skips
		// the aim sound.
		float time = Mathf.Abs(start - target) > 0 ? aimTime : 0;
		// Tagged "bowl", which is the tag HandleCancelBowl stops, so LBW or Stumped halts the aim
		// chain before the fire step.
		BBJuice.Juice(this,
			t => animator.SetFloat(parameter, BBMath.Lerp(start, target, t)), 
			time, 
			BBJuice.Options.TweenElasticOut().Delay(delay).CallbackDelay(o => { if (time > 0) SoundFactory.PlayOneShot(sound).SetTransform(transform).Play(); })
				.CallbackEnd(o => { if (action != null) action(); }).Single("bowl"));
	}

	/// <summary>
	/// Ramps Energy from 0 to 1 over preBowlDelay times speedMultiplier. When the ramp ends it
	/// executes the BowlEvent, resets hit modifiers and plays the shot on animator layer 1.
	/// </summary>
	private void PerformBowl(BowlEvent bowlEvent, float speedMultiplier)
	{
		BBJuice.Juice(this, 
			t => animator.SetFloat(BowlingHash.Energy, BBMath.Lerp(0,1,t)), 
			preBowlDelay * speedMultiplier, 
			BBJuice.Options.CallbackEnd(o =>
			{
				bowlEvent.Execute();

				SoundFactory.PlayOneShot("machineFirePneumatic").SetPosition(ballOrigin.position).Play();

				// Builds a fresh modifier list from the current hit modifiers for each ball. The
				// posture modifier HandleBatContact appends is therefore dropped before the next
				// ball.
				List<HitZoneDefinition> zoneModifiers = new List<HitZoneDefinition>();
				ZacController.Instance.HitModifiers.ForEach(delegate(IHitModifiable m)
				{
					zoneModifiers.Add(m.HitZoneModifier);
				});

				hitZone.HitZonesModifiers = zoneModifiers;

				animator.SetBool(BowlingHash.Shot, true);
				animator.SetLayerWeight(1, 1);

				BBJuice.Juice(this, 
					t => animator.SetFloat(BowlingHash.Energy, BBMath.Lerp(1, 0, t)), 
					0.1f, 
					BBJuice.Options.Single("energy"));

				BBJuice.Juice(this, 
					t => animator.SetLayerWeight(1, BBMath.Lerp(1, 0, t)),
					0.3f, 
					BBJuice.Options.Delay(0.1f).Single("shot"));

				// Clears Shot when layer 1 enters the shot state, then posts Idle once it exits.
				// That exit is what returns the machine from bowling to idle.
				mecanimStates.Listen(BowlingHash.ShotState, 1, false, MecanimStateEvent.Enter, anim =>
				{
					animator.SetBool(BowlingHash.Shot, false);
					mecanimStates.Listen(BowlingHash.ShotState, 1, false, MecanimStateEvent.Exit, ani => bowlHsm.Post(BowlingSignals.Idle));
				});
			}));
	}

	/// <summary>
	/// With no current ball, the swing counts as late. Otherwise a valid shot's timing is scored
	/// through hitZone, and an invalid posture is recorded as Wrong on the ball.
	/// </summary>
	private void HandleBatContact(MessageBatContact message)
	{
		if (CricketBall.currentBall == null)
		{
			ZacController.PlayHit(message.table, true);
			ZBAProfileController.CurrentProfile.metrics.MetricAdd(string.Format("Late : {0}", message.table.posture), 1f);
			return;
		}
		if (message.table.isValidShot)
		{
			// Normalizes the error from the ideal time: late input divides by lateInputTime and
			// early input by idealInputTime. For example, with ideal 0.5 and late 0.2, input at
			// 0.6s gives 0.5 and input at 0.25s gives -0.5.
			float timeDifference = (BowlEvent.current.InputTime - BowlEvent.current.bowlTime - Pitch.idealInputTime);
			if (timeDifference > 0)
				timeDifference /= Pitch.lateInputTime;
			else 
				timeDifference /= Pitch.idealInputTime;
			hitZone.HitZonesModifiers.Add(message.table.hitZoneModifier);
			hitZone.HitZonesModifiers = hitZone.HitZonesModifiers;
			HitResult result = hitZone.Evaluate(timeDifference, false);

			// A positive result or Zero counts as contact. The Bomb override runs first and the
			// override for types past Pie runs second, so when both match the result is Zero.
			if ((int)result > 0 || result == HitResult.Zero)
			{
				if (CricketBall.currentBall.type == BallType.Bomb)
					result = HitResult.Bomb;
				if (CricketBall.currentBall.type > BallType.Pie)
					result = HitResult.Zero;
				StartCoroutine(HitBall(result, message, timeDifference));
			}
			else
			{
				ZacController.PlayHit(message.table, true);
				ZBAProfileController.CurrentProfile.metrics.MetricAdd(string.Format("Miss : {0}", message.table.posture), 1f);
				CricketBall.currentBall.result = result;
			}
		}
		else
		{
			ZacController.PlayHit(message.table, true);
			ZBAProfileController.CurrentProfile.metrics.MetricAdd(string.Format("Wrong : {0}", message.table.posture), 1f);
			CricketBall.currentBall.result = HitResult.Wrong;
		}
	}

	/// <summary>
	/// Same flow as HandleBatContact, but it is timed against idealShotgunInputTime and adds no
	/// posture modifier.
	/// </summary>
	private void HandleShoot(MessageShoot message)
	{
		if (CricketBall.currentBall == null)
		{
			ZacController.PlayShot(Random.Range(-1f,1f));
			ZBAProfileController.CurrentProfile.metrics.MetricAdd(string.Format("LateShot"), 1f);
			return;
		}
		float timeDifference = (BowlEvent.current.InputTime - BowlEvent.current.bowlTime - Pitch.idealShotgunInputTime);
		if (timeDifference > 0)
			timeDifference /= Pitch.idealShotgunInputTime;
		else
			timeDifference /= Pitch.idealShotgunInputTime;
		hitZone.HitZonesModifiers = hitZone.HitZonesModifiers;

		var result = hitZone.Evaluate(timeDifference, false);

		// Results at or above CrazyRuns collapse to SixRuns, and those at or above NoRuns become
		// Zero, before the contact check below.
		if (result >= HitResult.CrazyRuns)
		{
			result = HitResult.SixRuns;
		}
		else if (result >= HitResult.NoRuns)
		{
			result = HitResult.Zero;
		}

		if ((int)result > 0 || result == HitResult.Zero)
		{
			if (CricketBall.currentBall.type == BallType.Bomb)
				result = HitResult.Bomb;
			if (CricketBall.currentBall.type > BallType.Pie)
				result = HitResult.Zero;
			StartCoroutine(ShotBall(result, message));
		}
		else
		{
			ZacController.PlayShot(Random.Range(-1f, 1f));
			ZBAProfileController.CurrentProfile.metrics.MetricAdd(string.Format("MissShot"), 1f);
			CricketBall.currentBall.result = result;
		}
	}

	/// <summary>
	/// Stops only tweens tagged "bowl", which are the aim steps started by Aim.
	/// </summary>
	private void HandleCancelBowl(MessageSignal message)
	{
		BBJuice.StopAll(this, "bowl");
	}

	/// <summary>
	/// Keeps the ball locally so the code after each yield acts on the ball that was hit.
	/// </summary>
	private IEnumerator HitBall(HitResult result, MessageBatContact message, float timeDifference)
	{
		Rigidbody body = CricketBall.currentBall.rigidbody;

		CricketBall ball = CricketBall.currentBall;

		float reactionTime = BowlEvent.current.timeToTarget - ZacController.contactTime;
		float timeSinceBowl = Time.time - ball.bowlEvent.bowlTime;

		ZacController.PlayHit(message.table, false);
		ZBAProfileController.CurrentProfile.metrics.MetricAdd(string.Format("Hit : {0}", message.table.posture), 1f);

		// Waits until contactTime before arrival, swings, then waits contactTime. For example,
		// timeToTarget 1.0 and contactTime 0.2 with 0.3s elapsed waits 0.5, swings, then waits
		// 0.2, so the launch lands 1.0s after the bowl.
		yield return new WaitForSeconds(reactionTime - timeSinceBowl);
		ZacController.PlayHit(true);

		yield return new WaitForSeconds(ZacController.contactTime);

		if (ball.type == BallType.Bomb)
		{
			MessageBomb.Send(ball);
			SoundFactory.PlayOneShot(ball.hitSound).SetPosition(ball.transform.position).Play();
			yield break;
		}
		SoundFactory.PlayOneShot("batSwingHit").SetPosition(ball.transform.position).Play();

		BBJuice.StopAll(ball.gameObject);
		
		if (result > 0)
			MessageScore.Send(result, GameController.OverBalls);
		ball.Remove(result);

		// Starts from the swing input, mirrored on x, with any downward y flipped up and halved.
		Vector3 vec = message.inputVector;
		vec.x *= -1;
		if (vec.y < 0)
			vec.y = -vec.y * 0.5f;

		// Each result sets a launch direction and magnitude (60, 40, 20, 10 or 2.5). speed is used
		// only as the pitch for the "hitBall" sound.
		float speed = 1;
		switch (result)
		{
			case HitResult.SixRuns:
				GA.API.Design.NewEvent("Hit:Score6");
				vec.x *= Random.Range(1f, 2f);
				vec.y = Mathf.Max(vec.y, 0.5f + Random.Range(0f,0.5f));
				vec.z = -(Mathf.Abs(vec.z) + Random.Range(0.5f, 1f));
				vec.Normalize();
				vec *= 60;
				speed = 1;
				break;
			case HitResult.FourRuns:
				GA.API.Design.NewEvent("Hit:Score4");
				vec.y = Mathf.Max(vec.y, 0.25f + Random.Range(0f, 0.25f));
				vec.z = -(Mathf.Abs(vec.z) + Random.Range(0f, 0.5f));
				vec.Normalize();
				vec *= 40;
				speed = 0.9f;
				break;
			case HitResult.TwoRuns:
				GA.API.Design.NewEvent("Hit:Score2");
				vec.y = Random.Range(0f, 0.2f);
				vec.z = Random.Range(0f, -1f);
				vec.Normalize();
				vec *= 20;
				speed = 0.7f;
				break;
			case HitResult.OneRun:
				GA.API.Design.NewEvent("Hit:Score1");
				vec.y = Random.Range(0f, 0.1f);
				vec.z = -Random.Range(0.1f, 0.5f);
				vec.Normalize();
				vec *= 10;
				speed = 0.6f;
				break;
			default:
				GA.API.Design.NewEvent("Hit:Score0");
				if (vec.x == 0) vec.x = Random.Range(-2f, 2f);
				else vec.x *= 2;
				vec.y = Random.Range(0f, 0.1f);
				vec.z = -Random.Range(0f, 0.2f);
				vec.Normalize();
				vec *= 2.5f;
				speed = 0.5f;
				break;
		}
		// Forces the launch toward negative z whatever the case produced.
		vec.z = -Mathf.Abs(vec.z);

		var handle = SoundFactory.PlayOneShot(ball.hitSound).SetPosition(ball.transform.position);

		if(ball.hitSound == "hitBall")
			handle.SetPitch(speed);

		handle.Play();

		ObjectFactory.Prefetch(ball.hitEffect).Position(ball.transform.position).Rotation(Quaternion.LookRotation(vec)).Spawn();
		// Pie and Tomato balls are removed on the spot rather than launched.
		if (ball.type == BallType.Pie || ball.type == BallType.Tomato)
		{
			GA.API.Design.NewEvent(string.Format("Hit:{0}",ball.type));
			ball.RemoveImmediate();
		}
		else
		{
			Debug.DrawRay(body.transform.position, vec);
			// Hands the ball to physics with the computed velocity and a random spin.
			body.isKinematic = false;
			body.velocity = vec;
			body.angularVelocity = Random.insideUnitSphere * 360f;
		}
	}

	/// <summary>
	/// Launches like HitBall, but from a random direction after one frame. The shooter aims by the
	/// x offset between the machine and the ball.
	/// </summary>
	private IEnumerator ShotBall(HitResult result, MessageShoot message)
	{
		Rigidbody body = CricketBall.currentBall.rigidbody;

		CricketBall ball = CricketBall.currentBall;

		ZacController.PlayShot((this.transform.position.x - ball.transform.position.x) * 1f);
		ZBAProfileController.CurrentProfile.metrics.MetricAdd(string.Format("HitShot"), 1f);
		yield return null;
		if (ball.type == BallType.Bomb)
		{
			MessageBomb.Send(ball);
			SoundFactory.PlayOneShot(ball.hitSound).SetPosition(ball.transform.position).Play();
			yield break;
		}
		SoundFactory.PlayOneShot("shotgunFire").SetPosition(ball.transform.position).Play();
		BBJuice.StopAll(ball.gameObject);

		if (result > 0)
			MessageScore.Send(result, GameController.OverBalls);
		ball.Remove(result);

		Vector3 vec = Random.onUnitSphere;
		if (vec.y < 0)
			vec.y = -vec.y * 0.5f;

		float speed = 1;
		switch (result)
		{
			case HitResult.SixRuns:
				GA.API.Design.NewEvent("Shot:Score6");
				vec.x *= Random.Range(1f, 2f);
				vec.y = Mathf.Max(vec.y, 0.5f + Random.Range(0f, 0.5f));
				vec.z = -(Mathf.Abs(vec.z) + Random.Range(0.5f, 1f));
				vec.Normalize();
				vec *= 60;
				speed = 1;
				break;
			case HitResult.FourRuns:
				GA.API.Design.NewEvent("Shot:Score4");
				vec.y = Mathf.Max(vec.y, 0.25f + Random.Range(0f, 0.25f));
				vec.z = -(Mathf.Abs(vec.z) + Random.Range(0f, 0.5f));
				vec.Normalize();
				vec *= 40;
				speed = 0.9f;
				break;
			case HitResult.TwoRuns:
				GA.API.Design.NewEvent("Shot:Score2");
				vec.y = Random.Range(0f, 0.2f);
				vec.z = Random.Range(0f, -1f);
				vec.Normalize();
				vec *= 20;
				speed = 0.7f;
				break;
			case HitResult.OneRun:
				GA.API.Design.NewEvent("Shot:Score1");
				vec.y = Random.Range(0f, 0.1f);
				vec.z = -Random.Range(0.1f, 0.5f);
				vec.Normalize();
				vec *= 10;
				speed = 0.6f;
				break;
			default:
				GA.API.Design.NewEvent("Shot:Score0");
				if (vec.x == 0) vec.x = Random.Range(-2f, 2f);
				else vec.x *= 2;
				vec.y = Random.Range(0f, 0.1f);
				vec.z = -Random.Range(0f, 0.2f);
				vec.Normalize();
				vec *= 2.5f;
				speed = 0.5f;
				break;
		}
		vec.z = -Mathf.Abs(vec.z);

		var handle = SoundFactory.PlayOneShot(ball.hitSound).SetPosition(ball.transform.position);

		if(ball.hitSound == "hitBall")
			handle.SetPitch(speed);

		handle.Play();

		// Unlike HitBall, the effect spawns without a rotation toward the launch direction.
		ObjectFactory.Prefetch(ball.hitEffect).Position(ball.transform.position).Spawn();
		if (ball.type == BallType.Pie || ball.type == BallType.Tomato)
		{
			GA.API.Design.NewEvent(string.Format("Hit:{0}", ball.type));
			ball.RemoveImmediate();
		}
		else
		{
			Debug.DrawRay(body.transform.position, vec);
			body.isKinematic = false;
			body.velocity = vec;
			body.angularVelocity = Random.insideUnitSphere * 360f;
		}
	}

	/// <summary>
	/// Eases Power, LaneChange, Direction and Height to 0 over 2s, using the same "power" tag as
	/// WaitEnter and IdleEnter.
	/// </summary>
	private void GameOverEnter()
	{
		float power = animator.GetFloat(BowlingHash.Power);
		float laneChange = animator.GetFloat(BowlingHash.LaneChange);
		float direction = animator.GetFloat(BowlingHash.Direction);
		float height = animator.GetFloat(BowlingHash.Height);

		BBJuice.Juice(this,
			t =>
			{
				animator.SetFloat(BowlingHash.Power, BBMath.Lerp(power, 0.0f, t));
				animator.SetFloat(BowlingHash.LaneChange, BBMath.Lerp(laneChange, 0, t));
				animator.SetFloat(BowlingHash.Direction, BBMath.Lerp(direction, 0, t));
				animator.SetFloat(BowlingHash.Height, BBMath.Lerp(height, 0, t));
			},
			2.0f,
			BBJuice.Options.Single("power").TweenCubicInOut());
	}

	/// <summary>
	/// Parks the machine 15 units left of its origin and deactivates it. Call activates it again
	/// before posting the signal that leaves this state.
	/// </summary>
	private void HoldingEnter()
	{
		this.transform.localPosition = Vector3.left * 15;
		if (animatorInitialized)
		{
			animator.SetFloat(BowlingHash.MovementStyle, 0);
			animator.SetFloat(BowlingHash.MovementSpeed, 0);
		}
		this.gameObject.SetActive(false);
	}

	/// <summary>
	/// Drives in to the origin over 2s. Arrival posts InPlace, which moves the machine to wait.
	/// </summary>
	private void MovingInEnter()
	{
		this.gameObject.SetActive(true);
		animator.SetFloat(BowlingHash.MovementStyle, 1);
		animator.SetFloat(BowlingHash.MovementSpeed, 1);
		BBJuice.MoveTo(this.gameObject, Vector3.zero, 2.0f, BBJuice.Options.CallbackEnd(o => this.bowlHsm.Post(BowlingSignals.InPlace)));

		this.movingSoundHandle = SoundFactory.PlayLoop("machineMoving").SetTransform(this.transform).SetPitchByLength(0.583f).SetVolume(0.5f).Play();
	}
	/// <summary>
	/// Shared by both moving states and faded out on exit.
	/// </summary>
	SoundFactoryHandle movingSoundHandle;

	private void MovingInExit()
	{
		if (this.movingSoundHandle != null) this.movingSoundHandle.Fade(0.0f, 0.2f, true);
	}

	/// <summary>
	/// Drives 15 units right over 6s. InPlace then moves it to holding, which jumps the machine
	/// back to the left.
	/// </summary>
	private void MovingOutEnter()
	{
		this.gameObject.SetActive(true);
		animator.SetFloat(BowlingHash.MovementStyle, -1);
		animator.SetFloat(BowlingHash.MovementSpeed, 1);
		BBJuice.MoveTo(this.gameObject, Vector3.right * 15, 6.0f, BBJuice.Options.CallbackEnd(o => this.bowlHsm.Post(BowlingSignals.InPlace)));

		this.movingSoundHandle = SoundFactory.PlayLoop("machineMoving").SetTransform(this.transform).SetPitchByLength(1.2f).SetVolume(0.25f).Play();
	}

	private void MovingOutExit()
	{
		if (this.movingSoundHandle != null) this.movingSoundHandle.Fade(0.0f, 0.2f, true);
	}

	private void MachineReady()
	{
		Messenger.Post(GameEvents.Ready);
	}

	/// <summary>
	/// Announces Ready, shows the tutorial and eases the aim parameters back to 0 over 2s.
	/// </summary>
	private void WaitEnter()
	{
		MachineReady();

		tutorial.Show(0);

		animator.SetFloat(BowlingHash.MovementStyle, 0);
		animator.SetFloat(BowlingHash.MovementSpeed, 0);

		float power = animator.GetFloat(BowlingHash.Power);
		float laneChange = animator.GetFloat(BowlingHash.LaneChange);
		float direction = animator.GetFloat(BowlingHash.Direction);
		float height = animator.GetFloat(BowlingHash.Height);

		BBJuice.Juice(this,
			t =>
			{
				animator.SetFloat(BowlingHash.Power, BBMath.Lerp(power, 0.0f, t));
				animator.SetFloat(BowlingHash.LaneChange, BBMath.Lerp(laneChange, 0, t));
				animator.SetFloat(BowlingHash.Direction, BBMath.Lerp(direction, 0, t));
				animator.SetFloat(BowlingHash.Height, BBMath.Lerp(height, 0, t));
			},
			2.0f,
			BBJuice.Options.Single("power").TweenCubicInOut());
	}

	private void WaitExit()
	{
	}

	/// <summary>
	/// The wait state, stored in Awake for Ready.
	/// </summary>
	bbHsmFramework.IState wait;

	public bool Ready()
	{
		return wait.Active;
	}

	/// <summary>
	/// Raises Power to 1 over 0.5s and posts MachineReady as soon as the tween starts, not when it
	/// ends.
	/// </summary>
	private void IdleEnter()
	{
		float power = animator.GetFloat(BowlingHash.Power);

		BBJuice.Juice(this,
			t => animator.SetFloat(BowlingHash.Power, BBMath.Lerp(power, 1.0f, t)),
			0.5f,
			BBJuice.Options.Single("power").TweenCubicInOut());
		Messenger.Post(GameEvents.MachineReady);
	}

	private void IdleExit()
	{
	}

	/// <summary>
	/// Entering bowling starts the whole aim-and-fire sequence, with the speed multiplier taken
	/// from GameController.AimTime.
	/// </summary>
	private void BowlingEnter()
	{
		Bowl(GameController.AimTime);
	}

	/// <summary>
	/// Stops every tween on this component, so leaving bowling before the fire step also cancels
	/// the pending shot.
	/// </summary>
	private void BowlingExit()
	{
		BBJuice.StopAll(this);
	}

	private void OutEnter()
	{
	}

	private void OutExit()
	{
	}

	private void OverFinishedEnter()
	{
	}

	private void OverFinishedExit()
	{
	}

	/// <summary>
	/// Reactivates the object that HoldingEnter disabled, then posts Call, which has a transition
	/// only from holding.
	/// </summary>
	public void Call()
	{
		this.gameObject.SetActive(true);
		this.bowlHsm.Post(BowlingSignals.Call);
	}

	public void Dismiss()
	{
		this.bowlHsm.Post(BowlingSignals.Dismiss);
	}

	/// <summary>
	/// Index in unlockBounties of the bounty whose reward is this machine type. FindIndex returns
	/// -1 when none matches, and the value stays below 0, so the lookup repeats on each read until
	/// one is found.
	/// </summary>
	public int rating
	{
		get
		{
			if (_rating < 0)
			{
				_rating = GlobalObject<BountyRegister>.Instance.unlockBounties.FindIndex(b => b.reward == BountyReward.Machine && b.machineType == type);
			}
			return _rating;
		}
	}
}
