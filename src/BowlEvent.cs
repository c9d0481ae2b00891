/*
 * Drives one delivery from setup to removal. The constructor picks the ball prefab and lane hint,
 * works out where the ball bounces and meets the batter, shows the bounce marker and finds the
 * target area. Execute spawns the ball, makes this the current delivery and tweens the ball to the
 * bounce point. Bounce then tweens the ball on to the contact point, and RemoveBall ends it with
 * no shot. While the ball is in flight, Update turns the elapsed time into a HitResult.
 * UserInputApplied records the press time, which InputTime averages with the latest update time.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// Shared by the ball it spawns, through handle.bowlEvent and the static current field, which
/// Execute sets.
/// </summary>
public class BowlEvent {
	public static BowlEvent current;
	
	public float bowlTime;
	public float lastTime;
	public float inputTime;
	
	public int lane;
	public int axis;
	public int bounceDirection;
	
	public Vector3 bouncePosition;
	public Vector3 contactPosition;
	
	public float timeToTarget;
	
	public BowlingMachine machine;
	public Area ballArea;
	private CricketBall handle;
	
	private float normalizedBounceTime;
	private float invNormalizedBounceTime;
	
	public float laneHint;
	
	private BallIndicator indicator;
	
	public HitResult currentHitResult;
	
	public string ballPrototype;
	
	/// <summary>
	/// Prefabs: "CricketBall" for axis 0 or 1, "CricketBallHigh" for higher axes. The "Beginner"
	/// suffix is added when the profile has under 5 bails, when the current over bounty asks for
	/// boundaries, singles or survival, or when PowerLevel is at least 1. A non-empty ballPrototype
	/// argument is used exactly as given.
	/// </summary>
	public BowlEvent(int lane, int axis, int bounceDirection, float timeToTarget, BowlingMachine machine, string ballPrototype="") {
		
		this.lane = lane;
		this.axis = axis;
		this.bounceDirection = bounceDirection;
		this.machine = machine;
		this.timeToTarget = timeToTarget;
		if(string.IsNullOrEmpty(ballPrototype)) {
			if(axis <= 1) {
				this.ballPrototype = "CricketBall";
			} else {
				this.ballPrototype = "CricketBallHigh";
			}
			if(ProfileController<ZBAProfileController, ZBAProfileData>.CurrentProfile.bails < 5 ||
				(GlobalObject<BountyRegister>.Instance.currentOverBounty != null 
				&&  (GlobalObject<BountyRegister>.Instance.currentOverBounty.requirement == BountyRequirement.Boundaries ||
					GlobalObject<BountyRegister>.Instance.currentOverBounty.requirement == BountyRequirement.Singles ||
					GlobalObject<BountyRegister>.Instance.currentOverBounty.requirement == BountyRequirement.Survive)
				
				|| GameController.PowerLevel >= 1f)) {
				this.ballPrototype += "Beginner";
			}
		} else {
			this.ballPrototype = ballPrototype;
		}
		// Boss machines get a random hint one time in three; the int Range excludes its maximum,
		// so laneHint becomes -1 or 0. Otherwise swing machines get -1 and all others get 1.
		if(machine.type == MachineType.Boss && UnityEngine.Random.Range(0, 3) == 2) {
			laneHint = UnityEngine.Random.Range(-1, 1);
		} else if(machine.type == MachineType.SwingV1 
				|| machine.type == MachineType.SwingV2 
				|| machine.type == MachineType.SwingV3) {
			laneHint = -1.0f;
		} else {
			laneHint = 1.0f;
		}
		
		machine.laneMultiplier = laneHint;
		
		bouncePosition = machine.pitch.BounceLocation(lane, axis);
		contactPosition = machine.pitch.ContactLocation(lane + bounceDirection, axis);
		
		// Gives the share of the origin-to-contact z distance that lies before the bounce, which
		// splits timeToTarget into two legs. For example, origin z 0, bounce z 6 and contact z 10
		// give 0.6, so a 1 s delivery bounces at 0.6 s and reaches contact 0.4 s later.
		normalizedBounceTime = (bouncePosition.z - machine.ballOrigin.position.z)/(contactPosition.z - machine.ballOrigin.position.z);
		invNormalizedBounceTime = 1.0f - normalizedBounceTime;
		
		// Other markers are hidden first, so only this delivery's bounce point shows.
		BallIndicator.HideIndicators();
		
		indicator = ObjectFactory.Prefetch("BowlingIndicator", -1).Position(bouncePosition).Spawn().GetComponent<BallIndicator>();
		indicator.bounce = bounceDirection;
		MessageBallIndicate.Send(bouncePosition);
		
		ballArea = GetBallArea();
	}
	
	public float InputTime { get { return (inputTime + lastTime) * 0.5f; } }
	
	public CricketBall ball {
		get {
			return this.handle;
		}
	}
	
	public void Execute() {
		// Boss machines can fire from alternate origins. Axis 0 uses origin 0, a positive bounce
		// uses 1 and a negative bounce uses 2. A straight ball uses 3 if laneHint is non-zero,
		// else 0. The list must therefore hold an entry for every index that can be chosen.
		if(machine.ballAlternateOrigins != null && machine.ballAlternateOrigins.Count > 0 && 
			machine.type == MachineType.Boss) 
		{
			int originIndex = 0;
			if(axis == 0) {
				originIndex = 0;
			} else {
				if(bounceDirection != 0) {
					originIndex = (bounceDirection > 0) ? 1 : 2;
				} else {
					if(laneHint != 0) {
						originIndex = 3;
					} else {
						originIndex = 0;
					}
				}
			}
			machine.ballOrigin.position = machine.ballAlternateOrigins[originIndex].position;
		}
		handle = ObjectFactory.Prefetch(ballPrototype, -1).Position(machine.ballOrigin.position).Spawn().GetComponent<CricketBall>();
		
		if(!string.IsNullOrEmpty(machine.fireEffect)) {
			ObjectFactory.Prefetch(machine.fireEffect, -1).Parent(machine.ballOrigin)
				.Position(machine.ballOrigin.position).Rotation(Quaternion.LookRotation(machine.ballOrigin.forward)).Spawn();
		}
		
		handle.bowlEvent = this;
		current = this;
		bowlTime = Time.time;
		
		Messenger.Post(GameEvents.Bowled);
		
		// The first leg takes the pre-bounce share of timeToTarget, and Bounce runs when it ends.
		BBJuice.MoveTo(handle.gameObject, bouncePosition, timeToTarget * normalizedBounceTime, 
			BBJuice.Options.CallbackEnd(Bounce));
		
		ProfileController<ZBAProfileController, ZBAProfileData>.CurrentProfile.metrics.MetricAdd("balls", 1);
	}
	
	public void Bounce(object obj) {
		indicator.Hide();
		
		// The second leg runs only if the ball is still short of the contact point in z. Otherwise
		// the ball is removed at once with no shot.
		if(contactPosition.z > handle.transform.position.z) {
			handle.bouncePosition = bouncePosition;
			handle.transform.position = bouncePosition;
			
			// Velocity is the second-leg distance over the remaining time, so it matches the tween
			// that follows.
			handle.velocity = (contactPosition - bouncePosition) / (timeToTarget * invNormalizedBounceTime);
			ObjectFactory.Prefetch("ballBounceOnPitch", -1).Position(handle.transform.position)
				.Rotation(Quaternion.LookRotation(Vector3.up)).Spawn();
			SoundFactory.PlayOneShot("ballHit").SetPosition(handle.transform.position, false).SetPitch(0.5f).SetVolume(0.5f).Play();
			BBJuice.MoveTo(handle.gameObject, contactPosition, 
				timeToTarget * invNormalizedBounceTime, BBJuice.Options.CallbackEnd(RemoveBall));
			
		} else {
			handle.bouncePosition = machine.ballOrigin.position;
			RemoveBall(handle);
		}
	}
	
	public Area GetBallArea() {
		// For example, lane 1 with bounce 0 and axis 1 gives the vector (0, 0). That area is then
		// shifted by the controller's current direction.
		Area a = ZacController.VectorToArea(new Vector3(2-lane-this.bounceDirection-1, axis-1));
		return ZacController.ShiftArea(a, ZacController.Instance.direction);
	}
	
	public void Update() {
		lastTime = Time.time;
		
		// The time is measured against the ideal input moment, so 0 means perfect timing. Negative
		// values are early and positive values are late, after the indicator offset is added.
		float t = lastTime - bowlTime - Pitch.idealInputTime;
		currentHitResult = machine.hitZone.Evaluate(t + GameController.BallIndicatorOffset);
	}
	
	public void UserInputApplied() {
		inputTime = Time.time;
	}
	
	public void RemoveBall(object obj) {
		handle.Remove(HitResult.NoShot);
	}
	
	public void Remove() {
		if(indicator != null) indicator.Hide();
	}
}
