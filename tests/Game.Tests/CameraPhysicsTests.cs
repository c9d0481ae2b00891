using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>L13 buoyancy, L14 cameras, L20 mesh widgets, L21 projectile aiming, L22 shooter target.</summary>
	public class CameraPhysicsTests
	{
		/// <summary>
		/// xUnit builds a new instance for every test, so this runs before each one; all tests
		/// share the engine's static world, hence the reset.
		/// </summary>
		public CameraPhysicsTests()
		{
			Engine.Reset();
			// Static and shared by every test; all the buoyancy expectations below take the water
			// surface as y = 0.
			Buoyancy.waterLevel = 0f;
			// Mid-screen, so OrbitCamera's edge pan stays still.
			Engine.SetMousePosition(new Vector3(512f, 384f, 0f));
		}

		/// <summary>One scene object carrying T (and what T requires), set up as a scene would.</summary>
		private static T Add<T>(string name, Vector3 position, Action<T> setup = null) where T : Component
		{
			// Build must run the action before it returns, because the component is read back from
			// this local afterwards; the position is set before the component is added.
			T component = null;
			Engine.Build(() =>
			{
				GameObject go = new GameObject(name);
				go.transform.position = position;
				// A new GameObject already has a Transform, so Add<Transform> gets that one back
				// through GetComponent rather than adding a second.
				component = go.GetComponent<T>() ?? go.AddComponent<T>();
				setup?.Invoke(component);
			});
			return component;
		}

		private static void Near(Vector3 expected, Vector3 actual, float tolerance = 0.001f)
		{
			// Passes when the distance between the vectors is at most the tolerance, so the error
			// may be spread over the axes; the message prints both vectors by component.
			Assert.True((expected - actual).magnitude <= tolerance, $"expected ({expected.x}, {expected.y}, {expected.z}), got ({actual.x}, {actual.y}, {actual.z})");
		}

		/// <summary>Holds an axis at a value for some frames, then lets it go.</summary>
		private static void Hold(string axis, float value, int frames)
		{
			// Runs frames times the frame step of time, e.g. 60 frames at 1/60 s is one second;
			// the axis is zeroed afterwards so later steps see no input.
			Engine.SetAxis(axis, value);
			Engine.Run(frames * Engine.frameStep);
			Engine.SetAxis(axis, 0f);
		}

		private static void Press(string button)
		{
			// The button is down for exactly one frame and up again from the next, which is how
			// components see a single click.
			Engine.SetButton(button, true);
			Engine.Step();
			Engine.SetButton(button, false);
		}

		/// <summary>Receives the messages these components send.</summary>
		public class Probe : MonoBehaviour
		{
			/// <summary>
			/// Each handler records the message it received; OnPreRender logs fog as it stands
			/// while the camera on this object renders, which is how the fog test sees settings
			/// that are swapped back afterwards.
			/// </summary>
			public readonly List<string> log = new List<string>();
			void OnCursorLock(bool locked) { log.Add("cursor " + locked); }
			void OnLockCursor(bool locked) { log.Add("lock " + locked); }
			void OnPreRender() { log.Add("fog " + RenderSettings.fog + " " + RenderSettings.fogDensity); }
		}

		// L13 Buoyancy

		[Fact]
		public void L13_FloatingBodiesSettleAtTheirNeutralBuoyancyDepth()
		{
			// Half a unit sphere's volume: the body floats half under, its centre on the water.
			Buoyancy buoy = Add<Buoyancy>("buoy", new Vector3(0f, 2f, 0f), b => b.rigidbody.mass = 2f * Mathf.PI / 3f);
			// Three half-unit spheres on a raft, each half under at rest.
			BuoyancyPoints raft = Add<BuoyancyPoints>("raft", new Vector3(10f, 1f, 0f), p =>
			{
				// Each half-unit sphere holds 4/3·π·0.125 = π/6, half of that under water is π/12,
				// and three of them carry π/4.
				p.rigidbody.mass = Mathf.PI / 4f;
				// The middle point keeps the default pos at the body's centre and the outer two
				// sit at ±2 on x, so the lift is balanced and the raft stays level, as the check
				// on transform.right asserts.
				p.spheres = new[] { new BuoyancyPoints.BuoyantPoint { pos = new Vector3(-2f, 0f, 0f), radius = 0.5f }, new BuoyancyPoints.BuoyantPoint { radius = 0.5f }, new BuoyancyPoints.BuoyantPoint { pos = new Vector3(2f, 0f, 0f), radius = 0.5f } };
			});
			// Fifteen seconds lets the bobbing die down to within 0.01.
			Engine.Run(15f);
			Near(Vector3.zero, buoy.transform.position, 0.01f);
			Assert.True(buoy.rigidbody.velocity.magnitude < 0.01f);
			Near(new Vector3(10f, 0f, 0f), raft.transform.position, 0.01f);
			Near(Vector3.right, raft.transform.right);
		}

		[Fact]
		public void L13_WaterForcesFollowDepthGravityScaleAndWhereTheyPush()
		{
			// A sphere sized for neutral buoyancy hovers fully under; a dry body falls as a plain one does.
			Buoyancy deep = Add<Buoyancy>("deep", new Vector3(0f, -5f, 0f), b => { b.rigidbody.mass = 3f; b.SetNeutralBuoyancyRadius(); });
			Buoyancy dry = Add<Buoyancy>("dry", new Vector3(0f, 50f, 0f));
			// A plain Rigidbody with no buoyancy, the reference for the dry body falling from the
			// same height.
			Rigidbody stone = Add<Rigidbody>("stone", new Vector3(5f, 50f, 0f));
			// The multiplier scales gravity and buoyancy alike; an off-centre sphere turns its body.
			Buoyancy heavy = Add<Buoyancy>("heavy", new Vector3(10f, 2f, 0f), b => { b.rigidbody.mass = 2f * Mathf.PI / 3f; b.rigidbody.useGravity = false; b.gravityMultiplier = 2f; });
			// One sphere with the default radius at +1 on x: an upward push there gives torque
			// (1,0,0) × (0,F,0) = (0,0,F), hence the positive z spin checked below.
			BuoyancyPoints lopsided = Add<BuoyancyPoints>("lopsided", new Vector3(20f, 0f, 0f), p => p.spheres = new[] { new BuoyancyPoints.BuoyantPoint { pos = new Vector3(1f, 0f, 0f) } });
			Engine.Step();
			Engine.Step();
			Assert.True(lopsided.rigidbody.angularVelocity.z > 0f);
			Engine.Run(1f);
			// Exact equality: above the water the component must add nothing to plain gravity.
			Assert.Equal(stone.velocity, dry.rigidbody.velocity);
			Engine.Run(14f);
			Near(new Vector3(0f, -5f, 0f), deep.transform.position);
			Near(new Vector3(10f, 0f, 0f), heavy.transform.position, 0.01f);
		}

		// L14 Cameras

		[Fact]
		public void L14_CursorCameraFliesWithKeysAndMouseWhileCursorLockHoldsTheCursor()
		{
			Probe probe = null;
			CursorCamera fly = Add<CursorCamera>("fly", Vector3.zero, c =>
			{
				// The probe is a child of the camera, so its log shows the cursor messages reach
				// the children of the locking object.
				c.gameObject.AddComponent<CursorLock>();
				probe = new GameObject("hud").AddComponent<Probe>();
				probe.transform.parent = c.transform;
			});
			// CursorLock is left at its defaults here, and the first frame must already show the
			// cursor locked.
			Engine.Step();
			Assert.True(Screen.lockCursor);
			Assert.Equal(new[] { "cursor True" }, probe.log);
			// One second at full Vertical input moves 8 units along +z.
			Hold("Vertical", 1f, 60);
			Near(new Vector3(0f, 0f, 8f), fly.transform.position);
			// Ten frames at Mouse X 1 turn the cursor direction 40 degrees of yaw.
			Hold("Mouse X", 1f, 10);
			Near(Quaternion.Euler(0f, 40f, 0f) * Vector3.forward, fly.cursorDirection);
			Hold("Mouse ScrollWheel", 0.1f, 1);
			Engine.Run(3f);
			// After three seconds the body itself has turned to the cursor direction's yaw.
			Assert.True(Quaternion.Euler(0f, 40f, 0f) == fly.transform.rotation);
			// heightStep 40 x 0.1 eased out to within 0.001.
			Near(new Vector3(0f, 4f, 8f), fly.transform.position, 0.002f);
			Engine.SetKey(KeyCode.Escape, true);
			Engine.Step();
			Assert.False(Screen.lockCursor);
			Assert.Equal(new[] { "cursor True", "cursor False" }, probe.log);
			Vector3 parked = fly.transform.position;
			// With the cursor unlocked the movement keys move nothing.
			Hold("Horizontal", 1f, 60);
			Assert.Equal(parked, fly.transform.position);
		}

		[Fact]
		public void L14_CursorCameraKeepsAnUpwardLookAndRisesAScrollNotchAsHighAtAnyFrameRate()
		{
			// Starting pitched 10 degrees up; the cursor direction must keep that pitch rather
			// than level it.
			CursorCamera fly = Add<CursorCamera>("fly", Vector3.zero, c => c.transform.rotation = Quaternion.Euler(-10f, 0f, 0f));
			// Locked by hand, as there is no CursorLock on this object.
			Screen.lockCursor = true;
			Engine.Step();
			Near(Quaternion.Euler(-10f, 0f, 0f) * Vector3.forward, fly.cursorDirection);
			try
			{
				// The same scroll notch at 60 and at 30 frames a second must give the same 4-unit
				// rise, to 2 decimal places.
				foreach(float frame in new[] { 1f / 60f, 1f / 30f })
				{
					Engine.frameStep = frame;
					float start = fly.transform.position.y;
					Hold("Mouse ScrollWheel", 0.1f, 1);
					Engine.Run(3f);
					Assert.Equal(4f, fly.transform.position.y - start, 2);
				}
			}
			finally
			{
				// frameStep is static; restoring it keeps later tests on 1/60 s frames even when
				// an assert throws.
				Engine.frameStep = 1f / 60f;
			}
		}

		[Fact]
		public void L14_CursorLockFollowsButtonFocusOutsideChangesAndDisableBroadcastingEachChangeOnce()
		{
			// Not locking on start, so the first lock comes from the Fire1 click.
			CursorLock cursorLock = Add<CursorLock>("lock", Vector3.zero, l => l.lockOnStart = false);
			Probe probe = cursorLock.gameObject.AddComponent<Probe>();
			CursorCamera fly = Add<CursorCamera>("fly", Vector3.zero);
			Engine.Step();
			Assert.False(Screen.lockCursor);
			Press("Fire1");
			// Already locked: asking again adds nothing to the log, as the expected entries show.
			cursorLock.LockCursor(true);
			// Unlocked from outside the component; the next frame notices and logs False.
			Screen.lockCursor = false;
			Engine.Step();
			// Regaining focus relocks, giving the third entry.
			cursorLock.SendMessage("OnApplicationFocus", true);
			Engine.Step();
			Assert.True(Screen.lockCursor);
			// Yaw wraps into 0..360 and pitch stops at the look limit.
			Hold("Mouse X", -10f, 1);
			// Mouse X -10 for one frame turns yaw by -40, which wraps to 320.
			Near(Quaternion.Euler(0f, 320f, 0f) * Vector3.forward, fly.cursorDirection);
			// Mouse Y 100 would pitch far past vertical; it stops at straight up.
			Hold("Mouse Y", 100f, 1);
			Near(Vector3.up, fly.cursorDirection);
			cursorLock.enabled = false;
			// Checked with no step in between: disabling unlocks at once.
			Assert.False(Screen.lockCursor);
			Assert.Equal(new[] { "cursor True", "cursor False", "cursor True", "cursor False" }, probe.log);
			// Destroyed, it unlocks while its object is whole.
			cursorLock.enabled = true;
			cursorLock.LockCursor(true);
			UnityEngine.Object.Destroy(cursorLock.gameObject);
			Engine.Step();
			Assert.Equal(new[] { "cursor True", "cursor False", "cursor True", "cursor False", "cursor True", "cursor False" }, probe.log);
		}

		[Fact]
		public void L14_FovZoomEasesTheFieldOfViewInWhileHeldOrToggledAndBack()
		{
			Camera hold = Add<FovZoom>("hold", Vector3.zero).camera;
			Camera toggle = Add<FovZoom>("toggle", Vector3.zero, z => { z.zoomButton = "Zoom"; z.zoomButtonToggle = true; z.fovDefault = 70f; }).camera;
			Engine.Step();
			Engine.SetButton("Fire2", true);
			// Fire2 stays held from here on while Zoom is only clicked, so one zoom lasts by
			// holding and the other by the toggle.
			Press("Zoom");
			Engine.Run(0.1f);
			// Part way through, the field of view is easing rather than having snapped to 20.
			Assert.InRange(hold.fieldOfView, 21f, 59f);
			Engine.Run(1f);
			Assert.Equal(new[] { 20f, 20f }, new[] { hold.fieldOfView, toggle.fieldOfView });
			Engine.SetButton("Fire2", false);
			// Releasing Fire2 ends the held zoom; a second click toggles the other off.
			Press("Zoom");
			Engine.Run(1.1f);
			// Each eases back to its own default, 60 and the configured 70.
			Assert.Equal(new[] { 60f, 70f }, new[] { hold.fieldOfView, toggle.fieldOfView });
		}

		[Fact]
		public void L14_OrbitCameraOrbitsPansAndZoomsAroundItsPivot()
		{
			OrbitCamera orbit = Add<OrbitCamera>("orbit", Vector3.zero, o => o.activateButton = 0);
			Engine.Step();
			// Starts at declination 60 and bearing 0, 20 units back from the pivot at the origin.
			Near(Quaternion.Euler(60f, 0f, 0f) * new Vector3(0f, 0f, -20f), orbit.transform.position);
			// One finger down, dragged past activateDistance: the mouse axes turn the view.
			Engine.SetTouches(new Touch(0, new Vector2(512f, 384f), Vector2.zero, TouchPhase.Began));
			Engine.Step();
			Engine.SetTouches(new Touch(0, new Vector2(560f, 384f), new Vector2(48f, 0f), TouchPhase.Moved));
			Engine.SetAxis("Mouse X", 1f);
			Engine.SetAxis("Mouse Y", -1f);
			Engine.Step();
			Engine.SetAxis("Mouse X", 0f);
			Engine.SetAxis("Mouse Y", 0f);
			Engine.SetTouches(new Touch(0, new Vector2(560f, 384f), Vector2.zero, TouchPhase.Ended));
			Engine.Step();
			Engine.SetTouches();
			// One frame of Mouse X 1 and Mouse Y -1 leaves bearing at -10 and declination down
			// from 60 to 40.
			Assert.Equal(new[] { -10f, 40f }, new[] { orbit.bearingAngle, orbit.declinationAngle });
			Assert.Equal(Quaternion.Euler(40f, -10f, 0f), orbit.transform.rotation);
			// Pan along the bearing.
			Hold("Horizontal", 1f, 60);
			// One second of full Horizontal input moves the pivot 50 units along the bearing's
			// right axis.
			Near(Quaternion.Euler(0f, -10f, 0f) * Vector3.right * 50f, orbit.orbitPosition, 0.01f);
			// A scroll notch, then a pinch spreading two fingers from 100 to 160 pixels apart.
			Hold("Mouse ScrollWheel", 0.1f, 1);
			// One notch of 0.1 brings the camera from 20 to 15 units.
			Assert.Equal(15f, orbit.orbitDistance);
			Engine.SetTouches(new Touch(0, new Vector2(462f, 384f), Vector2.zero, TouchPhase.Began), new Touch(1, new Vector2(562f, 384f), Vector2.zero, TouchPhase.Began));
			Engine.Step();
			Engine.SetTouches(new Touch(0, new Vector2(432f, 384f), Vector2.zero, TouchPhase.Moved), new Touch(1, new Vector2(592f, 384f), Vector2.zero, TouchPhase.Moved));
			Engine.Step();
			// The 60-pixel spread takes the distance from 15 to 12.
			Assert.Equal(12f, orbit.orbitDistance, 4);
			// The camera sits orbitDistance behind the pivot along its rotation.
			Near(orbit.orbitPosition + Quaternion.Euler(40f, -10f, 0f) * new Vector3(0f, 0f, -12f), orbit.transform.position, 0.01f);
		}

		[Fact]
		public void L14_OrbitCameraClampsDeclinationPansAtTheScreenEdgeAndIgnoresTouchesOutsideItsRectangle()
		{
			// activateDistance 0 lets a touch that is already Moved take control at once; the
			// rectangle covers only the 300 by 300 pixels at the screen's origin corner.
			OrbitCamera orbit = Add<OrbitCamera>("orbit", Vector3.zero, o => { o.activateButton = 0; o.activateDistance = 0f; o.activeInputRectangle = new Rect(0f, 0f, 300f, 300f); });
			Engine.Step();
			Engine.SetTouches(new Touch(0, new Vector2(100f, 100f), Vector2.zero, TouchPhase.Moved));
			Engine.SetAxis("Mouse Y", 5f);
			Engine.Step();
			// Mouse Y 5 for a frame would pass the limit; declination stops at 80.
			Assert.Equal(80f, orbit.declinationAngle);
			Engine.SetMousePosition(new Vector3(5f, 384f, 0f));
			// The mouse 5 pixels from the left edge: one frame pans at 50 units a second, -50/60
			// on x at bearing 0.
			Engine.Step();
			Near(new Vector3(-50f / 60f, 0f, 0f), orbit.orbitPosition);
			// The only touch is now outside the rectangle: a full second with the mouse still at
			// the edge moves nothing.
			Engine.SetTouches(new Touch(0, new Vector2(500f, 100f), Vector2.zero, TouchPhase.Moved));
			Engine.Run(1f);
			Near(new Vector3(-50f / 60f, 0f, 0f), orbit.orbitPosition);
			Assert.Equal(80f, orbit.declinationAngle);
		}

		[Fact]
		public void L14_ObliqueProjectionSetsAnOffAxisFrustumBeforeEachRender()
		{
			// left -0.1 and right 0.3: a span of 0.4 centred at 0.1.
			ObliqueProjection oblique = Add<ObliqueProjection>("oblique", Vector3.zero, o => { o.custom = true; o.left = -0.1f; o.right = 0.3f; });
			Camera view = oblique.camera;
			Engine.Step();
			Matrix4x4 m = view.projectionMatrix;
			// With near 0.3, m[0,0] = 2·0.3/0.4 = 1.5 and m[0,2] = (0.3 + -0.1)/0.4 = 0.5; m[1,1]
			// = 1.5 means the vertical span is 0.4 too, centred as m[1,2] = 0 shows.
			Assert.Equal(new[] { 1.5f, 0.5f, 1.5f, 0f, -1f }, Array.ConvertAll(new[] { m[0, 0], m[0, 2], m[1, 1], m[1, 2], m[3, 2] }, v => (float)Math.Round(v, 5)));
			// The depth terms for near 0.3 and far 1000: -(1000 + 0.3)/(1000 - 0.3), then
			// -2·1000·0.3/999.7.
			Assert.Equal(-1000.3f / 999.7f, m[2, 2], 5);
			Assert.Equal(-600f / 999.7f, m[2, 3], 5);
			// From the field of view: offset x 0 puts the view's centre at the left edge.
			oblique.custom = false;
			oblique.offset = new Vector2(0f, 0.5f);
			Engine.Step();
			// A point straight ahead lands at viewport x 0, y 0.5, depth 10.
			Near(new Vector3(0f, 0.5f, 10f), view.WorldToViewportPoint(new Vector3(0f, 0f, 10f)));
			// With a 60-degree field the half-height at depth 10 is 10·tan 30; from a centre on
			// the left edge the right edge is the full width away, 20·tan 30·aspect, which maps to
			// viewport (1, 1).
			Near(new Vector3(1f, 1f, 10f), view.WorldToViewportPoint(new Vector3(20f * Mathf.Tan(30f * Mathf.Deg2Rad) * view.aspect, 10f * Mathf.Tan(30f * Mathf.Deg2Rad), 10f)));
		}

		[Fact]
		public void L14_SkyboxCameraFollowsTheMainCameraScaled()
		{
			Camera main = Add<Camera>("main", Vector3.zero, c => c.gameObject.tag = "MainCamera");
			SkyboxCamera sky = Add<SkyboxCamera>("sky", new Vector3(100f, 0f, 0f), s => { s.gameObject.AddComponent<Camera>(); s.positionScale = 0.01f; });
			Engine.Step();
			main.transform.position = new Vector3(50f, 20f, 0f);
			main.transform.rotation = Quaternion.Euler(10f, 30f, 0f);
			main.fieldOfView = 40f;
			Engine.Step();
			// The sky camera moves from its own start by 0.01 of the main camera's position:
			// (100,0,0) + (0.5,0.2,0).
			Near(new Vector3(100.5f, 0.2f, 0f), sky.transform.position);
			Assert.Equal(main.transform.rotation, sky.transform.rotation);
			Assert.Equal(40f, sky.camera.fieldOfView);
		}

		[Fact]
		public void L14_WeightedFollowCameraFramesTheWeightedMeanOfItsTargetsWithLag()
		{
			Transform a = Add<Transform>("a", Vector3.zero);
			Transform b = Add<Transform>("b", new Vector3(4f, 0f, 0f));
			// Weighted mean on x: (1·0 + 3·4)/4 = 3.
			WeightedFollowCamera follow = Add<WeightedFollowCamera>("follow", Vector3.zero, f => f.targets = new[] { new WeightedFollowCamera.CameraTarget(a, 1f), new WeightedFollowCamera.CameraTarget(b, 3f) });
			// Where the camera sits relative to the point it frames: 10 back at pitch 40.
			Vector3 back = Quaternion.Euler(40f, 0f, 0f) * new Vector3(0f, 0f, -10f);
			Engine.Run(0.2f);
			Near(new Vector3(3f, 0f, 0f) + back, follow.transform.position);
			Assert.Equal(Quaternion.Euler(40f, 0f, 0f), follow.transform.rotation);
			// A target moves: the camera lags over its five smoothing samples, then catches up.
			a.position = new Vector3(0f, 0f, 8f);
			Engine.Step();
			// The new mean is 8·1/4 = 2 on z; one of the five samples holds it, so 2/5 = 0.4.
			Near(new Vector3(3f, 0f, 0.4f) + back, follow.transform.position);
			Engine.Run(0.2f);
			// 0.2 s is 12 frames, more than the five samples, so the camera has caught up.
			Near(new Vector3(3f, 0f, 2f) + back, follow.transform.position);
			// Adding a target twice keeps its first weight; weights that cancel are summed, not averaged.
			follow.TargetAdd(a, 5f);
			// c sits at the origin with weight -4, so the weights sum to 1 + 3 - 4 = 0; the summed
			// weighted positions give 1·(0,0,8) + 3·(4,0,0) = (12,0,8).
			follow.TargetAdd(new GameObject("c").transform, -4f);
			// One sample means no lag, so a single step shows the new framing.
			follow.cameraSmoothing = 1;
			Engine.Step();
			Near(new Vector3(12f, 0f, 8f) + back, follow.transform.position);
			// Without targets the camera stays.
			follow.targets = new WeightedFollowCamera.CameraTarget[0];
			a.position = Vector3.zero;
			// a moves, but with the list empty nothing changes.
			Engine.Step();
			Near(new Vector3(12f, 0f, 8f) + back, follow.transform.position);
		}

		[Fact]
		public void L14_WeightedFollowCameraRecenterFramesTheTargetsWhereTheyAreNow()
		{
			Transform a = Add<Transform>("a", Vector3.zero);
			WeightedFollowCamera follow = Add<WeightedFollowCamera>("follow", Vector3.zero, f => f.targets = new[] { new WeightedFollowCamera.CameraTarget(a, 1f) });
			Engine.Run(0.2f);
			a.position = new Vector3(0f, 0f, 10f);
			follow.bearingAngle = 90f;
			// Recenter jumps to the framing at bearing 90 with no step, and the following step
			// keeps it there, so no smoothing sample still holds the old position.
			follow.Recenter();
			Vector3 framed = a.position + Quaternion.Euler(40f, 90f, 0f) * new Vector3(0f, 0f, -10f);
			Near(framed, follow.transform.position);
			Engine.Step();
			Near(framed, follow.transform.position);
		}

		[Fact]
		public void L14_CameraFogSwapsItsFogInForItsOwnRenderOnly()
		{
			CameraFog foggy = Add<CameraFog>("foggy", Vector3.zero, f => { f.gameObject.AddComponent<Camera>(); f.fog = true; f.fogDensity = 0.5f; f.fogColour = Color.red; f.fogMode = FogMode.Linear; f.fogStartDistance = 2f; f.fogEndDistance = 9f; });
			Probe inFog = foggy.gameObject.AddComponent<Probe>();
			Probe clear = Add<Camera>("clear", Vector3.zero).gameObject.AddComponent<Probe>();
			Engine.Step();
			// During its own render the foggy camera sees its own fog; the other camera sees fog
			// off at density 0.01.
			Assert.Equal(new[] { "fog True 0.5" }, inFog.log);
			Assert.Equal(new[] { "fog False 0.01" }, clear.log);
			// After the frame the global settings are the scene's again, not the foggy camera's
			// red linear fog.
			Assert.Equal(new object[] { false, 0.01f, new Color(0.5f, 0.5f, 0.5f, 1f), FogMode.ExponentialSquared, 0f, 300f },
				new object[] { RenderSettings.fog, RenderSettings.fogDensity, RenderSettings.fogColor, RenderSettings.fogMode, RenderSettings.fogStartDistance, RenderSettings.fogEndDistance });
		}

		[Fact]
		public void L14_EnvironmentControllerLightsTheSunWithTheComplementOfTheAmbient()
		{
			Light sun = Add<Light>("sun", Vector3.zero);
			Add<EnvironmentController>("environment", Vector3.zero, e => { e.sun = sun; e.ambientColor = new Color(0.3f, 0.2f, 0.1f, 1f); e.sunTintColor = new Color(1f, 0.5f, 1f, 1f); e.intensity = 0.8f; });
			Engine.Step();
			// Sun colour is (1 - ambient) times tint per channel: (0.7, 0.8, 0.9, 0) × (1, 0.5, 1,
			// 1) = (0.7, 0.4, 0.9, 0); alpha ends at 0 because the ambient alpha is 1.
			Assert.Equal(new Color(0.7f, 0.4f, 0.9f, 0f), sun.color);
			Assert.Equal(0.8f, sun.intensity);
			Assert.Equal(new Color(0.3f, 0.2f, 0.1f, 1f), RenderSettings.ambientLight);
		}

		[Fact]
		public void L14_CameraUtilityFramesPointsEdgeToEdgeAndFindsTheMouseOnAPlane()
		{
			Camera view = Add<Camera>("view", Vector3.zero, c => c.gameObject.tag = "MainCamera");
			Quaternion tilt = Quaternion.Euler(20f, 30f, 0f);
			view.transform.rotation = tilt;
			// A wide set touches the left and right edges, a tall one the top and bottom.
			foreach(Vector3[] points in new[] { new[] { new Vector3(-6f, 0f, 0f), new Vector3(6f, 1f, 0f) }, new[] { new Vector3(0f, -6f, 0f), new Vector3(1f, 6f, 0f) } })
			{
				Vector3 position;
				// The points are given in the camera's own frame and turned by the same tilt, so
				// wide and tall are measured across the view.
				Assert.True(bbCameraUtility.FrameWorldPoints(out position, tilt, view.fieldOfView, view.aspect, 0f, tilt * points[0], tilt * points[1]));
				view.transform.position = position;
				Vector3 low = view.WorldToViewportPoint(tilt * points[0]);
				Vector3 high = view.WorldToViewportPoint(tilt * points[1]);
				bool wide = points[0].x < 0f;
				// Rounded to 4 places, the low point sits on viewport 0 and the high one on 1, on
				// x for the wide set and on y for the tall one.
				Assert.Equal(new[] { 0f, 1f }, new[] { (float)Math.Round(wide ? low.x : low.y, 4), (float)Math.Round(wide ? high.x : high.y, 4) });
			}
			Vector3 empty;
			// With no points to frame the call returns false.
			Assert.False(bbCameraUtility.FrameWorldPoints(out empty, tilt, 60f, 1f, 0f));
			// Looking down from 10 up, the mouse at the screen's centre is over the origin.
			view.transform.position = new Vector3(0f, 10f, 0f);
			view.transform.rotation = Quaternion.Euler(90f, 0f, 0f);
			Vector3 hit;
			// No camera argument; the view is tagged MainCamera and the mouse is at the screen
			// centre set in the constructor.
			Assert.True(bbCameraUtility.MouseOnPlane(out hit, new Plane(Vector3.up, 0f)));
			Near(Vector3.zero, hit);
			// Plane(up, -20) is y = 20, above the camera and behind its downward ray, so there is
			// no hit and the result is the ray's start on the near plane.
			Assert.False(bbCameraUtility.MouseOnPlane(out hit, view, new Plane(Vector3.up, -20f)));
			Near(new Vector3(0f, 10f - view.nearClipPlane, 0f), hit);
		}

		// L20 Mesh widgets

		[Fact]
		public void L20_WidgetBuildsANineSliceMeshWithFixedBordersAroundItsAnchor()
		{
			// Centred anchor (offset 0.5, 0.5), 1-unit borders, 0.25 UV padding, 10 by 4.
			Widget panel = Add<Widget>("panel", Vector3.zero, w => { w.border = Vector2.one; w.padding = new Vector2(0.25f, 0.25f); w.offset = new Vector2(0.5f, 0.5f); w.size = new Vector2(10f, 4f); w.colour = Color.red; });
			Engine.Step();
			Mesh mesh = panel.GetComponent<MeshFilter>().sharedMesh;
			Vector3[] verts = mesh.vertices;
			// A 4 by 4 grid of the outer edges and inner border lines, numbered row by row from
			// the top left.
			Assert.Equal(16, verts.Length);
			Near(new Vector3(-5f, 2f, 0f), verts[0]);
			Near(new Vector3(-4f, 1f, 0f), verts[5]);
			Near(new Vector3(4f, -1f, 0f), verts[10]);
			Near(new Vector3(5f, -2f, 0f), verts[15]);
			// Vertex 5, the first inner corner, takes the padding in from the top left: (0.25, 1 -
			// 0.25).
			Assert.Equal(new Vector2(0.25f, 0.75f), mesh.uv[5]);
			// Nine quads of two triangles with three indices each: 54.
			Assert.Equal(54, mesh.triangles.Length);
			// The centre quad is the fifth, so its six indices start at 24 and use the inner
			// corners 5, 6, 9 and 10.
			Assert.Equal(new[] { 5, 6, 9, 6, 10, 9 }, mesh.triangles[24..30]);
			Assert.All(mesh.colors, c => Assert.Equal(Color.red, c));
			Assert.Equal(new Bounds(Vector3.zero, new Vector3(10f, 4f, 0f)), panel.GetBounds());
		}

		[Fact]
		public void L20_WidgetKeepsTwoBordersOfSizeAndSwitchesToASimpleQuad()
		{
			Widget panel = Add<Widget>("panel", Vector3.zero, w => { w.border = Vector2.one; w.size = new Vector2(1f, 5f); });
			Engine.Step();
			// Width 1 is raised to two borders, 2; the height 5 already exceeds them.
			Assert.Equal(new Vector2(2f, 5f), panel.size);
			// No step after these settings: the setters rebuild the mesh themselves.
			panel.simple = true;
			panel.colour = Color.blue;
			Mesh mesh = panel.GetComponent<MeshFilter>().sharedMesh;
			Assert.Equal(new[] { 0, 1, 2, 1, 3, 2 }, mesh.triangles);
			// With the default offset the anchor is the top-left corner, so the bottom-right
			// vertex is (2, -5).
			Near(new Vector3(2f, -5f, 0f), mesh.vertices[3]);
			Assert.Equal(new[] { Color.blue, Color.blue, Color.blue, Color.blue }, mesh.colors);
		}

		[Fact]
		public void L20_ProgressBarWidthFollowsItsValueWithinItsRange()
		{
			WidgetProgressBar bar = Add<WidgetProgressBar>("bar", Vector3.zero, p => { p.size = new Vector2(8f, 2f); p.border = new Vector2(0.5f, 0.5f); p.texture = new Texture2D(2, 2); });
			Engine.Step();
			MeshFilter filter = bar.GetComponent<MeshFilter>();
			// The starting value fills half of the 8 units.
			Assert.Equal(4f, filter.sharedMesh.bounds.size.x);
			bar.progress = 25f;
			// 25 out of 100 gives a quarter of 8, so 2.
			Assert.Equal(2f, filter.sharedMesh.bounds.size.x);
			bar.progress = 150f;
			Assert.Equal(100f, bar.progress);
			Assert.Equal(8f, filter.sharedMesh.bounds.size.x);
			bar.progress = 0f;
			// At 0 the width stops at its two 0.5 borders, 1.
			Assert.Equal(1f, filter.sharedMesh.bounds.size.x);
			// Without a texture nothing is built.
			WidgetProgressBar bare = Add<WidgetProgressBar>("bare", Vector3.zero, p => p.size = new Vector2(8f, 2f));
			Engine.Step();
			// Validate fails for want of a texture, and no mesh is assigned.
			Assert.False(bare.Validate());
			Assert.Null(bare.GetComponent<MeshFilter>().sharedMesh);
		}

		// L21 Projectile aiming

		/// <summary>The height a shot along the direction reaches over the horizontal distance (gravity downward, g > 0).</summary>
		private static float HeightAt(Vector3 direction, float distance, float speed, float g)
		{
			// Time to cover the horizontal distance at the horizontal part of the speed; the
			// height then follows from the vertical part less the fall g·t²/2.
			float t = distance / (speed * new Vector2(direction.x, direction.z).magnitude);
			return speed * direction.y * t - 0.5f * g * t * t;
		}

		[Fact]
		public void L21_BothArcsCarryAShotOntoTheTargetAndTheRangesAgree()
		{
			// Horizontal distance sqrt(6² + 8²) = 10 at a height of 2.
			Vector3 target = new Vector3(6f, 2f, 8f);
			float speed = 15f, g = 9.81f;
			Vector3 low, high, lowOnly, highOnly, max;
			// Every function takes gravity as a magnitude.
			Assert.Equal(0, bbPhysicsUtility.ProjectileFiringVectors(out low, out high, target, speed, g));
			Assert.Equal(0, bbPhysicsUtility.ProjectileFiringVectorLow(out lowOnly, target, speed, g));
			Assert.Equal(0, bbPhysicsUtility.ProjectileFiringVectorHigh(out highOnly, target, speed, g));
			Near(low, lowOnly);
			Near(high, highOnly);
			Assert.True(high.y > low.y);
			foreach(Vector3 arc in new[] { low, high })
			{
				Assert.Equal(1f, arc.magnitude, 4);
				// 6/8: aimed straight at the target across the ground.
				Assert.Equal(0.75f, arc.x / arc.z, 4);
				Assert.Equal(2f, HeightAt(arc, 10f, speed, g), 3);
				// The range at that launch angle, for a target 2 up, is the 10-unit distance.
				Assert.Equal(10f, bbPhysicsUtility.ProjectileRange(Mathf.Asin(arc.y), 2f, speed, g), 3);
			}
			Assert.True(bbPhysicsUtility.ProjectileFiringVectorMax(out max, target, speed, g));
			Assert.Equal(0.75f, max.x / max.z, 4);
			float reach = bbPhysicsUtility.ProjectileRangeMax(2f, speed, g);
			Assert.Equal(reach, bbPhysicsUtility.ProjectileRange(Mathf.Asin(max.y), 2f, speed, g), 3);
			// Moving the angle 0.05 rad either way shortens the range, so the max vector sits at
			// the best angle.
			Assert.True(reach > bbPhysicsUtility.ProjectileRange(Mathf.Asin(max.y) + 0.05f, 2f, speed, g));
			Assert.True(reach > bbPhysicsUtility.ProjectileRange(Mathf.Asin(max.y) - 0.05f, 2f, speed, g));
		}

		[Fact]
		public void L21_ProjectileAimingRefusesTargetsOverheadOrOutOfRangeAndKnowsLevelGround()
		{
			Vector3 low, high;
			// A target straight overhead gives -1, as there is no horizontal direction to aim in.
			Assert.Equal(-1, bbPhysicsUtility.ProjectileFiringVectors(out low, out high, new Vector3(0f, 5f, 0f), 10f, 10f));
			Assert.Equal(-1, bbPhysicsUtility.ProjectileFiringVectorHigh(out high, new Vector3(0f, 5f, 0f), 10f, 10f));
			Assert.False(bbPhysicsUtility.ProjectileFiringVectorMax(out high, new Vector3(0f, 5f, 0f), 10f, 10f));
			// At speed 10 and g 10 the level range is at most v²/g = 10, so a target 100 away
			// gives 1, and both vectors come back as the 45-degree best try.
			Assert.Equal(1, bbPhysicsUtility.ProjectileFiringVectors(out low, out high, new Vector3(100f, 0f, 0f), 10f, 10f));
			Assert.Equal(1, bbPhysicsUtility.ProjectileFiringVectorLow(out low, new Vector3(100f, 0f, 0f), 10f, 10f));
			Near(new Vector3(Mathf.Sqrt(0.5f), Mathf.Sqrt(0.5f), 0f), low);
			Near(low, high);
			// Level ground at 45 degrees: 10²·sin 90°/10 = 10.
			Assert.Equal(10f, bbPhysicsUtility.ProjectileRange(45f * Mathf.Deg2Rad, 0f, 10f, 10f), 4);
			Assert.Equal(10f, bbPhysicsUtility.ProjectileRangeMax(0f, 10f, 10f), 4);
			// 3 units is in range, and the max-range direction on level ground is still 45
			// degrees.
			Assert.True(bbPhysicsUtility.ProjectileFiringVectorMax(out high, new Vector3(0f, 0f, 3f), 10f, 10f));
			Near(new Vector3(0f, Mathf.Sqrt(0.5f), Mathf.Sqrt(0.5f)), high);
		}

		// L22 Top-down shooter target

		[Fact]
		public void L22_ReticleTargetSitsWhereTheMouseRayMeetsTheGround()
		{
			// One fixed step per frame for this test.
			Time.fixedDeltaTime = Engine.frameStep;
			Add<Camera>("view", new Vector3(0f, 10f, 0f), c => { c.gameObject.tag = "MainCamera"; c.transform.rotation = Quaternion.Euler(90f, 0f, 0f); });
			TopDownShooterTarget target = Add<TopDownShooterTarget>("target", new Vector3(3f, 3f, 3f));
			Engine.Step();
			// The click locks the cursor; the next frame puts the target under the screen centre,
			// the origin.
			Press("Fire1");
			Assert.True(Screen.lockCursor);
			Engine.Step();
			Near(Vector3.zero, target.transform.position);
			// The reticle runs to the bottom right corner and stays on screen.
			Engine.SetAxis("Mouse X", 1f);
			Engine.SetAxis("Mouse Y", -1f);
			Engine.Run(2f);
			float tan = Mathf.Tan(30f * Mathf.Deg2Rad);
			// Looking straight down from 10 with a 60-degree field, the bottom edge is 10·tan 30
			// toward -z and the right edge that times the 1024/768 aspect along +x.
			Near(new Vector3(10f * tan * 1024f / 768f, 0f, -10f * tan), target.transform.position);
		}

		[Fact]
		public void L22_TheAimPlaneIsTheOriginatorsHeightLessTheOffsetAndEscapeLetsGo()
		{
			Time.fixedDeltaTime = Engine.frameStep;
			Add<Camera>("view", new Vector3(0f, 10f, 0f), c => { c.gameObject.tag = "MainCamera"; c.transform.rotation = Quaternion.Euler(90f, 0f, 0f); });
			Probe shooter = Add<Probe>("shooter", new Vector3(4f, 2f, 0f));
			// The aim plane is the originator's height 2 less the 1-unit offset: y = 1.
			TopDownShooterTarget target = Add<TopDownShooterTarget>("target", Vector3.zero, t => { t.origionator = shooter.transform; t.origionatorPlaneOffset = 1f; t.sendOnLockedCursor = true; });
			Engine.Step();
			Press("Fire1");
			Engine.Step();
			Near(new Vector3(0f, 1f, 0f), target.transform.position);
			Engine.SetKey(KeyCode.Escape, true);
			Engine.Step();
			Engine.SetAxis("Mouse X", 1f);
			Engine.Run(0.5f);
			Assert.False(Screen.lockCursor);
			Near(new Vector3(0f, 1f, 0f), target.transform.position);
			// The originator gets OnLockCursor once on the lock and once on Escape.
			Assert.Equal(new[] { "lock True", "lock False" }, shooter.log);
		}

		[Fact]
		public void L22_ClicksKeysAndMouseMovesCountOnceAFrameWhateverTheFixedStep()
		{
			// Physics at 25 steps a second: most frames run no fixed step.
			Time.fixedDeltaTime = 0.04f;
			Add<Camera>("view", new Vector3(0f, 10f, 0f), c => { c.gameObject.tag = "MainCamera"; c.transform.rotation = Quaternion.Euler(90f, 0f, 0f); });
			TopDownShooterTarget target = Add<TopDownShooterTarget>("target", Vector3.zero);
			Engine.Step();
			Press("Fire1");
			// The click's own frame carries no mouse movement.
			Assert.True(Screen.lockCursor);
			// Six frames of 30 pixels each from the centre.
			Hold("Mouse X", 1f, 6);
			// 180 pixels right of centre; half the screen height, 384 pixels, spans 10·tan 30
			// units on the ground, so the target is 180/384 of that.
			Near(new Vector3(180f / 384f * 10f * Mathf.Tan(30f * Mathf.Deg2Rad), 0f, 0f), target.transform.position);
			Engine.SetKey(KeyCode.Escape, true);
			Engine.Step();
			Assert.False(Screen.lockCursor);
		}
	}
}
