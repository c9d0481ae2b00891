/*
 * Drives BBJuice tweens on a test GameObject by stepping the engine loop with Engine.Run and
 * Engine.Step. Each test then reads the transform or a captured value and the order of logged
 * callbacks. xUnit creates a new instance per test, so the constructor resets the engine and
 * builds ball each time. The tests cover move, scale and rumble tweens, raw float juices, delays,
 * loops, ping-pong, real time, replacement by identifier, skipping and stopping, timed events,
 * zero duration, null delegates, destroyed objects, named curves, every tween shape and BBMath's
 * line projection.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
	/// <summary>L3 Tweens: juices stepped frame by frame on the stand-in engine (1/60 s frames).</summary>
	public class JuiceTests
	{
		private readonly List<string> log = new List<string>();
		private GameObject ball;

		public JuiceTests()
		{
			// A reset destroys the last test's singletons; they are made afresh on first use.
			Engine.Reset();
			Engine.Build(() => ball = new GameObject("ball"));
		}

		/// <summary>
		/// The callback's argument is ignored, and a fixed line is logged.
		/// </summary>
		private BBJuice.JuiceCallback Note(string text) => o => log.Add(text);

		[Fact]
		public void L3_MoveToReachesItsTargetAtItsDurationThenCallsEnd()
		{
			// The start callback runs inside MoveTo, before any frame. The end callback gets the
			// juiced object and logs its x, which is 2 once it lands on the target.
			BBJuice.MoveTo(ball, new Vector3(2f, 0f, 0f), 0.5f, BBJuice.Options.CallbackStart(Note("start")).CallbackEnd(o => log.Add("end " + ((GameObject)o).transform.position.x)));
			Assert.Equal(new[] { "start" }, log);
			Engine.Run(0.25f);
			// Halfway through the 0.5 s the ball is near x = 1, and the range allows for frame
			// rounding.
			Assert.InRange(ball.transform.position.x, 0.9f, 1.1f);
			Assert.True(BBJuice.IsJuicing(ball, "position"));
			Engine.Run(0.25f);
			Assert.Equal(new Vector3(2f, 0f, 0f), ball.transform.position);
			Assert.Equal(new[] { "start", "end 2" }, log);
			// Without a property name, IsJuicing reports any juice on the object.
			Assert.False(BBJuice.IsJuicing(ball));
		}

		[Fact]
		public void L3_DelayHoldsTheStartAndCallbacksRunInTheirOrder()
		{
			// Timeline: a 0.5 s delay, two 0.5 s loops ending at 1.5 s, then a 0.25 s trailing
			// delay ending at 1.75 s.
			BBJuiceOptions options = BBJuice.Options.Delay(0.5f).Loop(2).DelayEnd(0.25f).CallbackStart(Note("start")).CallbackDelay(Note("delay"))
				.CallbackLoop(Note("loop")).CallbackDelayEnd(Note("delayEnd")).CallbackEnd(Note("end"));
			BBJuice.MoveTo(ball, Vector3.right, 0.5f, options);
			Engine.Run(0.4f);
			// At 0.4 s the delay still holds x at 0, yet the start callback has already run.
			Assert.Equal(0f, ball.transform.position.x);
			Assert.Equal(new[] { "start" }, log);
			Engine.Run(0.35f);
			// At 0.75 s, 0.25 s into the first loop, x is near the middle, and "delay" has fired
			// as the delay ended.
			Assert.InRange(ball.transform.position.x, 0.3f, 0.7f);
			Engine.Run(0.5f);
			// At 1.25 s the second loop is at its middle. "loop" has fired once, between the two
			// loops.
			Assert.InRange(ball.transform.position.x, 0.3f, 0.7f);
			Assert.Equal(new[] { "start", "delay", "loop" }, log);
			Engine.Run(0.35f);
			// At 1.6 s the loops are done and x sits at 1. delayEnd has already fired, while end
			// waits for the trailing delay to pass at 1.75 s.
			Assert.Equal(1f, ball.transform.position.x);
			Assert.Equal(new[] { "start", "delay", "loop", "delayEnd" }, log);
			Engine.Run(0.25f);
			Assert.Equal(new[] { "start", "delay", "loop", "delayEnd", "end" }, log);
		}

		[Fact]
		public void L3_PingPongGoesThereAndBack()
		{
			float value = -1f;
			// The 0.5 s duration applies to each leg, out and back, so the two legs take 1 s. The
			// value is set to 0 at once.
			BBJuice.Juice(ball, s => value = s, 0.5f, BBJuice.Options.PingPong(2).CallbackEnd(Note("end")));
			Assert.Equal(0f, value);
			Engine.Run(0.5f);
			Assert.InRange(value, 0.95f, 1f);
			Engine.Run(0.25f);
			// At 0.75 s the value is halfway back.
			Assert.InRange(value, 0.4f, 0.6f);
			Engine.Run(0.3f);
			// At 1.05 s both legs are done, and end fires once.
			Assert.Equal(0f, value);
			Assert.Equal(new[] { "end" }, log);
		}

		[Fact]
		public void L3_RealTimeTweenRunsWhileTimeIsStopped()
		{
			float scaled = -1f;
			// With the time scale at 0, only the real-time tween advances. The scaled juice stays
			// at the 0 it was given at its start.
			Time.timeScale = 0f;
			BBJuice.MoveTo(ball, Vector3.right, 0.5f, BBJuice.Options.UseRealTimeUpdate());
			BBJuice.Juice(ball, s => scaled = s, 0.5f);
			Engine.Run(0.6f);
			Assert.Equal(Vector3.right, ball.transform.position);
			Assert.Equal(0f, scaled);
		}

		[Fact]
		public void L3_SingleReplacesARunningTweenOfTheSameIdentifierOnly()
		{
			BBJuice.MoveTo(ball, new Vector3(4f, 0f, 0f), 1f, BBJuice.Options.Single("hint").CallbackEnd(Note("first end")));
			BBJuice.ScaleTo(ball, new Vector3(2f, 2f, 2f), 1f, BBJuice.Options.CallbackEnd(Note("scale end")));
			Engine.Run(0.5f);
			// Halfway through, a new "hint" tween replaces the first, whose end callback never
			// fires. The scale tween has no identifier and keeps running.
			BBJuice.MoveTo(ball, new Vector3(0f, 4f, 0f), 0.25f, BBJuice.Options.Single("hint").CallbackEnd(Note("second end")));
			Engine.Run(0.6f);
			Assert.Equal(new Vector3(0f, 4f, 0f), ball.transform.position);
			Assert.Equal(new Vector3(2f, 2f, 2f), ball.transform.localScale);
			// "second end" at about 0.75 s comes before "scale end" at 1 s.
			Assert.Equal(new[] { "second end", "scale end" }, log);
		}

		[Fact]
		public void L3_SkipEndsAnEndlessPingPongOnItsTarget()
		{
			// PingPong without a count runs without end, so only a skip finishes it.
			BBJuice.MoveTo(ball, new Vector3(0f, 3f, 0f), 0.5f, BBJuice.Options.PingPong().CallbackEnd(Note("end")));
			Engine.Run(2.75f);
			// SkipAll returns how many juices it skipped. One step later the ball sits on the
			// target, not the start, and end has fired once.
			Assert.Equal(1, BBJuice.SkipAll(ball));
			Engine.Step();
			Assert.Equal(new Vector3(0f, 3f, 0f), ball.transform.position);
			Assert.Equal(new[] { "end" }, log);
			Assert.False(BBJuice.IsJuicing(ball));
		}

		[Fact]
		public void L3_EventsFireInTimeOrderWhetherSecondsOrFractionsAndASkipFiresTheRest()
		{
			// EventRelative takes a fraction of the 2 s duration, so 0.4 means 0.8 s, while
			// EventAbsolute takes seconds. By 0.6 s only the 0.5 s event has fired, and the skip
			// fires the 0.8 s event before end.
			BBJuice.Juice(ball, s => { }, 2f, BBJuice.Options.EventRelative(0.4f, Note("0.8 s")).EventAbsolute(0.5f, Note("0.5 s")).CallbackEnd(Note("end")));
			Engine.Run(0.6f);
			Assert.Equal(new[] { "0.5 s" }, log);
			BBJuice.SkipAll(ball);
			Engine.Step();
			Assert.Equal(new[] { "0.5 s", "0.8 s", "end" }, log);
		}

		[Fact]
		public void L3_AnEmptyEventListRunsTheJuiceToItsEnd()
		{
			BBJuiceOptions options = BBJuice.Options.CallbackEnd(Note("end"));
			// An empty event list set directly on the options does not stop the juice from running
			// to its end.
			options.events = new List<BBJuiceEvent>();
			BBJuice.MoveTo(ball, Vector3.right, 0.5f, options);
			Engine.Run(0.6f);
			Assert.Equal(Vector3.right, ball.transform.position);
			Assert.Equal(new[] { "end" }, log);
			Assert.False(BBJuice.IsJuicing(ball));
		}

		[Fact]
		public void L3_ZeroDurationAndMissingDelegateAndDestroyedObject()
		{
			float value = -1f;
			// Zero duration sets the value to 1 and runs both start and end inside the call.
			BBJuice.Juice(ball, s => value = s, 0f, BBJuice.Options.CallbackStart(Note("start")).CallbackEnd(Note("end")));
			Assert.Equal(1f, value);
			Assert.Equal(new[] { "start", "end" }, log);
			Assert.False(BBJuice.IsJuicing(ball));
			// With no delegate nothing starts, and the start callback is not run.
			BBJuice.Juice(ball, null, 1f, BBJuice.Options.CallbackStart(Note("never")));
			Assert.False(BBJuice.IsJuicing(ball));
			// An object destroyed mid-tween ends its juice without the end callback.
			BBJuice.MoveTo(ball, Vector3.up, 1f, BBJuice.Options.CallbackEnd(Note("moved")));
			Engine.Run(0.25f);
			Object.Destroy(ball);
			Engine.Run(0.25f);
			// The destroyed ball's juice has ended without logging "moved", and the engine loop
			// caught no exception.
			Assert.False(BBJuice.IsJuicing(ball));
			Assert.Equal(new[] { "start", "end" }, log);
			Assert.Empty(Engine.exceptions);
		}

		[Fact]
		public void L3_RumbleShakesThenReturnsToTheStartEvenWhenStopped()
		{
			Vector3 start = new Vector3(1f, 2f, 3f);
			ball.transform.position = start;
			ball.transform.eulerAngles = new Vector3(0f, 90f, 0f);
			Quaternion rotation = ball.transform.rotation;
			BBJuice.RumblePosition(ball, Vector3.one, 1f);
			BBJuice.RumbleRotation(ball, new Vector3(10f, 10f, 10f), 1f);
			Engine.Run(0.1f);
			Assert.NotEqual(start, ball.transform.position);
			Assert.True(Quaternion.Angle(rotation, ball.transform.rotation) > 0.01f);
			// StopAll returns 2, one for each rumble.
			Assert.Equal(2, BBJuice.StopAll(ball));
			Engine.Run(0.1f);
			// One frame after the stop, both position and rotation are back where they began.
			// Rotation is checked by angle within a tolerance rather than by exact quaternion
			// equality.
			Assert.Equal(start, ball.transform.position);
			Assert.True(Quaternion.Angle(rotation, ball.transform.rotation) < 0.01f);
			Assert.False(BBJuice.IsJuicing(ball));
		}

		[Fact]
		public void L3_NamedCurvesShapeTheValueAndUnknownNamesAreLinear()
		{
			// The added curve maps 0 to 0 and 1 to 2, so a juice shaped by it ends at 2 instead of
			// 1.
			BBJuice.Instance.curves.Add(new BBCurve { name = "double", curve = AnimationCurve.Linear(0f, 0f, 1f, 2f) });
			float shaped = -1f;
			float plain = -1f;
			BBJuice.Juice(ball, s => shaped = s, 0.5f, BBJuice.Options.TweenAnimationCurve("double"));
			BBJuice.Juice(ball, s => plain = s, 0.5f, BBJuice.Options.TweenAnimationCurve("missing"));
			Engine.Run(0.25f);
			Assert.InRange(shaped, 0.9f, 1.1f);
			Engine.Run(0.3f);
			Assert.Equal(2f, shaped);
			// An unknown curve name falls back to linear and ends at 1.
			Assert.Equal(1f, plain);
		}

		[Fact]
		public void L3_EveryTweenTypeRunsFromZeroToOneAndLinesProjectSafely()
		{
			foreach(BBTweenType type in Enum.GetValues(typeof(BBTweenType)))
			{
				// Each tween function takes its input by ref. 0 must map to 0 and 1 to 1 within
				// 1e-3, whatever the shape does in between.
				BBJuice.JuiceTween tween = BBJuice.GetTween(type);
				float zero = 0f;
				float one = 1f;
				Assert.True(Mathf.Abs(tween(ref zero)) < 1e-3f && Mathf.Abs(tween(ref one) - 1f) < 1e-3f, type.ToString());
			}
			// BBMath's projection onto a line: unclamped, clamped to the segment, and safe on coincident points.
			Vector3 p2 = new Vector3(2f, 0f, 0f);
			Vector3 beyond = new Vector3(3f, 5f, 0f);
			// The foot of the perpendicular from (3,5,0) is at x = 3, beyond the segment end at x
			// = 2, so the clamped call returns p2.
			Assert.Equal(new Vector3(3f, 0f, 0f), BBMath.LinePointIntersection(Vector3.zero, p2, beyond));
			Assert.Equal(p2, BBMath.LinePointIntersectionClamped(Vector3.zero, p2, beyond));
			Assert.Equal(Vector3.one, BBMath.LinePointIntersection(Vector3.one, Vector3.one, p2));
		}
	}
}
