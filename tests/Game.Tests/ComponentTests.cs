/*
 * Drives game components through small scenes built on the Engine test host and checks what they
 * record. Each test gets a fresh instance: the constructor resets Engine and clears the static
 * logs. A test then builds objects inside Engine.Build, feeds touches, keys, axes or raised
 * messages, and steps or runs simulated time. Results gather in two places: Receiver.got holds
 * messages sent to scene objects, and the instance list log holds gesture callbacks that
 * SwipeScene registers. Listener serves HTTP on loopback, so analytics requests can be read back
 * as raw paths.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
	/// <summary>L15-L19, L23: touch input, scene helpers, console, analytics and data assets in small scenes.</summary>
	public class ComponentTests
	{
		/// <summary>Notes the messages scene objects send it.</summary>
		public class Receiver : MonoBehaviour
		{
			/// <summary>
			/// Static, so every Receiver in every scene writes into this one list, and only the
			/// test constructor empties it. Each entry is the object's name, the message and any
			/// argument, joined with spaces.
			/// </summary>
			public static readonly List<string> got = new List<string>();

			private void Ping() { got.Add(name + " Ping"); }
			/// <summary>
			/// The argument is appended after a space, so a Ping sent with 1 to an object named
			/// Batter logs "Batter Ping 1". The parameterless overload covers messages sent without
			/// one.
			/// </summary>
			private void Ping(object argument) { got.Add(name + " Ping " + argument); }
			/// <summary>
			/// Logs the other collider's name, giving entries such as "Door Enter Ball" in the
			/// trigger test.
			/// </summary>
			private void OnDecendantTriggerEnter(Collider other) { got.Add(name + " Enter " + other.name); }
		}

		/// <summary>A scene singleton.</summary>
		public class Keeper : GlobalObject<Keeper> { }

		/// <summary>An HTTP server on a free loopback port.</summary>
		private sealed class Listener : IDisposable
		{
			/// <summary>
			/// Answers every request made under url.
			/// </summary>
			private readonly HttpListener http = new HttpListener();
			public readonly string url;

			public Listener()
			{
				// Port 0 makes the OS choose an unused port. The socket is opened only to learn
				// that number and is stopped before HttpListener claims the same port.
				TcpListener free = new TcpListener(IPAddress.Loopback, 0);
				free.Start();
				url = "http://127.0.0.1:" + ((IPEndPoint)free.LocalEndpoint).Port;
				free.Stop();
				// HttpListener prefixes must end with a slash.
				http.Prefixes.Add(url + "/");
				http.Start();
			}

			/// <summary>The next request's path and query, answered "ok".</summary>
			public string Next()
			{
				// Blocks for at most five seconds, so a request that never comes fails the
				// assertion instead of hanging the run.
				Task<HttpListenerContext> next = http.GetContextAsync();
				Assert.True(next.Wait(5000));
				next.Result.Response.Close(Encoding.ASCII.GetBytes("ok"), false);
				return next.Result.Request.RawUrl;
			}

			public void Dispose()
			{
				http.Close();
			}
		}

		/// <summary>
		/// Because xUnit makes a new class instance for every test, this list starts empty in each
		/// test without being cleared.
		/// </summary>
		private readonly List<string> log = new List<string>();

		public ComponentTests()
		{
			// Runs before every test, so no scene objects, touches or timers carry over from an
			// earlier one.
			Engine.Reset();
			Engine.printLog = false;
			// A fixed seed makes any use of UnityEngine.Random repeat from run to run.
			UnityEngine.Random.seed = 5;
			Receiver.got.Clear();
			// This list is static, so it is emptied here so that the analytics example sees only
			// its own events.
			GA.API.Design.events.Clear();
		}

		/// <summary>
		/// Gives each component its own new GameObject, named as given and parented under parent's
		/// object when one is passed, and returns the added component.
		/// </summary>
		private static T Make<T>(string name, Component parent = null) where T : Component
		{
			GameObject go = new GameObject(name);
			if(parent != null)
			{
				go.transform.parent = parent.transform;
			}
			return go.AddComponent<T>();
		}

		private static Material Mat(string name)
		{
			// Only the name is used: the assertions read it back through renderers, where it can
			// appear as "wood (Instance)".
			return new Material("") { name = name };
		}

		/// <summary>Finger 0 on the screen for one frame.</summary>
		private static void Touch(TouchPhase phase, float x, float y)
		{
			// Replaces all current touches with finger 0 alone, with zero delta, and advances
			// exactly one frame.
			Engine.SetTouches(new Touch(0, new Vector2(x, y), Vector2.zero, phase));
			Engine.Step();
		}

		/// <summary>Down, held still for a while, moved, up and lifted.</summary>
		private static void Swipe(float x0, float y0, float x1, float y1, float hold = 0f)
		{
			// A full stroke takes at least four frames: Began, Moved, Ended, and a final frame
			// with no touches. The last frame lets a later stroke start clean.
			Touch(TouchPhase.Began, x0, y0);
			// The Stationary touch set before Run keeps finger 0 down throughout the hold. A hold
			// longer than the gesture's swipe time is how the slow-stroke case below is made.
			Engine.SetTouches(new Touch(0, new Vector2(x0, y0), Vector2.zero, TouchPhase.Stationary));
			Engine.Run(hold);
			Touch(TouchPhase.Moved, x1, y1);
			Touch(TouchPhase.Ended, x1, y1);
			Engine.SetTouches();
			Engine.Step();
		}

		/// <summary>A swipe with the game's bat zone on the left half and move zone on the right, every gesture logged.</summary>
		private SwipeGesture SwipeScene(Camera camera = null)
		{
			SwipeGesture swipe = null;
			// The zone Rects are normalised screen fractions, so BatZone is x from 0 to 0.5 and
			// MoveZone x from 0.5 to 1.
			Engine.Build(() =>
			{
				swipe = Make<SwipeGesture>("Swipe");
				swipe.camera = camera ?? Make<Camera>("UICamera");
				swipe.zones.Add(new SwipeGesture.SwipeZone { name = "BatZone", activeArea = new Rect(0f, 0f, 0.5f, 1f) });
				swipe.zones.Add(new SwipeGesture.SwipeZone { name = "MoveZone", activeArea = new Rect(0.5f, 0f, 0.5f, 1f) });
			});
			// The callbacks are added after Build returns, so they are in place before the first
			// touch frame. The MoveZone callback logs the touch-down x, so a touch begun at x 800
			// logs "move TouchDown 800".
			swipe.AddCallback(t => log.Add("all " + t));
			swipe.AddCallback("BatZone", t => log.Add("bat " + t));
			swipe.AddCallback("MoveZone", (t, down, up) => log.Add("move " + t + " " + down.x));
			return swipe;
		}

		[Fact]
		public void L15_ASwipeIsRecognisedInTheZoneItStartsInAndATrailFollowsIt()
		{
			Camera camera = null;
			Engine.Build(() =>
			{
				camera = Make<Camera>("UICamera");
				// An orthographic camera makes ScreenToWorldPoint map each screen point without
				// depending on distance, which the trail comparisons below rely on.
				camera.orthographic = true;
				// The prefab is registered with the factory before its SwipeTrail and LineRenderer
				// are added. The trail instances are found later through FindObjectOfType.
				GameObject prefab = Engine.MakeAsset(new GameObject("SwipeTrail"));
				Make<ObjectFactory>("Factory").factoryPrototypes.Add(new ObjectFactory.ObjectFactoryPrototype(prefab));
				SwipeTrail proto = prefab.AddComponent<SwipeTrail>();
				proto.line = prefab.AddComponent<LineRenderer>();
				proto.uiCamera = camera;
			});
			SwipeGesture swipe = SwipeScene(camera);
			Engine.Build(() => Make<SwipeTrailController>("Trails").swipe = swipe);
			swipe.target = Make<Receiver>("Batter").gameObject;
			swipe.rightMessage = "Ping";
			swipe.includeTouchCount = true;
			Touch(TouchPhase.Began, 100f, 300f);
			Touch(TouchPhase.Moved, 160f, 310f);
			SwipeTrail trail = Object.FindObjectOfType<SwipeTrail>();
			// The engine's LineRenderer keeps its points in a private field, so the test reads it
			// by reflection.
			Vector3[] line = (Vector3[])typeof(LineRenderer).GetField("_positions", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(trail.line);
			// Each trail point is the touch's world position moved one unit along forward, matched
			// within 1e-4.
			Assert.True(Vector3.Distance(camera.ScreenToWorldPoint(new Vector3(100f, 300f, 0f)) + Vector3.forward, line[0]) < 1e-4f);
			Assert.True(Vector3.Distance(camera.ScreenToWorldPoint(new Vector3(160f, 310f, 0f)) + Vector3.forward, line[line.Length - 1]) < 1e-4f);
			// The stroke ends at x 700, inside MoveZone, but it began at x 100. Only BatZone
			// callbacks appear, so a swipe belongs to the zone it starts in.
			Touch(TouchPhase.Moved, 700f, 320f);
			Touch(TouchPhase.Ended, 700f, 320f);
			Engine.SetTouches();
			Engine.Step();
			Assert.Equal(new[] { "all TouchDown", "bat TouchDown", "all SwipeRight", "bat SwipeRight", "all TouchUp", "bat TouchUp" }, log);
			// With includeTouchCount set, the right-swipe message carries the touch count, here 1.
			Assert.Equal(new[] { "Batter Ping 1" }, Receiver.got);
			Assert.True(trail.gameObject.activeSelf);
			// The trail is still active right after touch up and inactive once 0.8 seconds have
			// passed.
			Engine.Run(0.8f);
			Assert.False(trail.gameObject.activeSelf);
		}

		[Fact]
		public void L15_UserInputReadsTouchesBySlotAndById()
		{
			// Slot order follows the order given: slot 0 is id 3 (Began) and slot 1 is id 5
			// (Ended).
			Engine.SetTouches(new Touch(3, new Vector2(10f, 20f), new Vector2(1f, 2f), TouchPhase.Began), new Touch(5, new Vector2(30f, 40f), new Vector2(3f, 4f), TouchPhase.Ended));
			Engine.Step();
			// Calls without an index read slot 0. Slot 2 is past the two touches and reports
			// false, and its Position reports zero.
			Assert.True(UserInput.Touches() == 2 && UserInput.Down() && !UserInput.Stay() && UserInput.Up(1) && !UserInput.Down(2));
			Assert.Equal(new[] { new Vector3(30f, 40f, 0f), Vector3.zero }, new[] { UserInput.Position(1), UserInput.Position(2) });
			Assert.Equal(new[] { new Vector3(3f, 4f, 0f), new Vector3(10f, 20f, 0f) }, new[] { UserInput.DeltaByID(5), UserInput.PositionByID(3) });
			// An id with no touch gives zero vectors rather than failing, and HasTouch is false
			// for it.
			Assert.Equal(new[] { Vector3.zero, Vector3.zero }, new[] { UserInput.DeltaByID(9), UserInput.PositionByID(9) });
			Assert.False(UserInput.HasTouch(9));
			Assert.Equal(new[] { 3, 5 }, new[] { UserInput.GetDownIds()[0], UserInput.GetUpIds()[0] });
		}

		[Fact]
		public void L15_EachSwipeAndTheTapAreToldApartAndSlowOrMiddlingStrokesAreNot()
		{
			SwipeGesture swipe = SwipeScene();
			// With no zones left, only the catch-all callback logs, and every direction plus tap
			// sends Ping to Batter.
			swipe.zones.Clear();
			swipe.target = Make<Receiver>("Batter").gameObject;
			swipe.upMessage = swipe.downMessage = swipe.leftMessage = swipe.rightMessage = swipe.tapMessage = "Ping";
			// Each stroke starts at (500,400) and moves 200 pixels: right, left, up with y rising,
			// then down. The fifth moves 5 pixels and counts as a tap, so Receiver gets five
			// Pings.
			Swipe(500f, 400f, 700f, 420f);
			Swipe(500f, 400f, 300f, 380f);
			Swipe(500f, 400f, 520f, 600f);
			Swipe(500f, 400f, 480f, 200f);
			Swipe(500f, 400f, 505f, 400f);
			Assert.Equal(new[] { "all SwipeRight", "all SwipeLeft", "all SwipeUp", "all SwipeDown", "all Tap" }, log.FindAll(s => !s.StartsWith("all Touch")));
			Assert.Equal(5, Receiver.got.Count);
			// Past maxSwipeTime a long stroke is no swipe; between the tap and swipe thresholds, neither.
			log.Clear();
			Swipe(500f, 400f, 800f, 400f, 0.6f);
			Swipe(500f, 400f, 550f, 400f);
			Assert.DoesNotContain(log, s => !s.StartsWith("all Touch"));
			// A stroke begun outside activeRect is no gesture; touches still are.
			swipe.useFullScreen = false;
			swipe.activeRect = new Rect(0.5f, 0f, 0.5f, 1f);
			log.Clear();
			// x 100 lies outside the right-half activeRect, so that stroke yields only TouchDown
			// and TouchUp.
			Swipe(100f, 400f, 300f, 400f);
			Swipe(600f, 400f, 800f, 400f);
			Assert.Equal(new[] { "all TouchDown", "all TouchUp", "all TouchDown", "all SwipeRight", "all TouchUp" }, log);
		}

		[Fact]
		public void L15_ATouchDownGoesToTheZoneWhereThisTouchStarts()
		{
			SwipeScene();
			// A first tap in BatZone at x 100 comes before the touch at 800. The zone is therefore
			// chosen from each touch's own start, not from an earlier touch.
			Swipe(100f, 300f, 100f, 300f);
			log.Clear();
			Touch(TouchPhase.Began, 800f, 300f);
			Assert.Equal(new[] { "all TouchDown", "move TouchDown 800" }, log);
		}

		[Fact]
		public void L16_MessagesOnInitialisationAndTriggerReachTheirReceiversAreForwardedAndDestructPerMode()
		{
			Receiver door = null;
			Collider sensor = null, ball = null;
			TriggerAncestors lone = null;
			List<TriggerMessage> gates = new List<TriggerMessage>();
			Engine.Build(() =>
			{
				// Door receives everything. Sensor is its child with TriggerAncestors, so trigger
				// events on Sensor should reach Door.
				door = Make<Receiver>("Door");
				(sensor = Make<Collider>("Sensor", door)).gameObject.AddComponent<TriggerAncestors>();
				// One InitializationMessage per event, each passing its event name as the
				// parameter. After Build only Awake and OnEnable have been delivered, and Start
				// arrives on the first Step.
				foreach(bbInitializationEvent when in new[] { bbInitializationEvent.Start, bbInitializationEvent.Awake, bbInitializationEvent.OnEnable, bbInitializationEvent.None })
				{
					InitializationMessage m = Make<InitializationMessage>("Lamp", door);
					m.initialization = when;
					m.delivery = bbMessageDelivery.SendMessageUpwards;
					m.message = "Ping";
					m.messageParameter = when.ToString();
				}
				// One gate per destruct mode, all sending Ping to Door, so the aftermath of firing
				// shows what each mode did.
				foreach(bbDestructMode mode in new[] { bbDestructMode.DestroyGameObject, bbDestructMode.DestroyBehaviour, bbDestructMode.DisableBehaviour, bbDestructMode.None })
				{
					TriggerMessage gate = Make<TriggerMessage>(mode.ToString());
					gate.destructMode = mode;
					gate.triggers = new[] { new TriggerMessage.TriggerInfo { delivery = bbMessageDelivery.SendMessage, receiver = door.gameObject, message = "Ping" } };
					gates.Add(gate);
				}
				ball = Make<Collider>("Ball");
				// Self sits under Ball with sendThis set and Door as parent, so the entry names
				// Self rather than the collider that entered.
				TriggerAncestors self = Make<TriggerAncestors>("Self", ball);
				self.sendThis = true;
				self.parent = door.gameObject;
				self.gameObject.AddComponent<Collider>();
				// Lone has no collider, and the final assertion expects it to have disabled
				// itself.
				lone = Make<TriggerAncestors>("Lone");
			});
			Assert.Equal(new[] { "Door Ping Awake", "Door Ping OnEnable" }, Receiver.got);
			Engine.Step();
			// Toggling Door must not post OnEnable again, which the five-entry check below
			// confirms. Only one InitializationMessage remains under Door afterwards.
			door.gameObject.SetActive(false);
			door.gameObject.SetActive(true);
			Assert.Single(door.GetComponentsInChildren<InitializationMessage>());
			Engine.Raise(sensor.gameObject, "OnTriggerEnter", ball);
			Engine.Raise(ball.transform.GetChild(0).gameObject, "OnTriggerEnter", sensor);
			// The object is taken before firing because DestroyBehaviour should leave it in place
			// while gates[1] itself reads as null.
			GameObject kept = gates[1].gameObject;
			// gates[3] is raised twice since mode None keeps firing. Along with the others it adds
			// five entries beyond the first five.
			foreach(TriggerMessage gate in new[] { gates[0], gates[1], gates[2], gates[3], gates[3] })
			{
				Engine.Raise(gate.gameObject, "OnCollisionEnter", new Collision(ball.gameObject));
				Engine.Raise(gate.gameObject, "OnTriggerEnter", ball);
			}
			// The step lets deferred destruction land before the null checks. Those checks use
			// Unity's overloaded == for destroyed objects.
			Engine.Step();
			Assert.Equal(new[] { "Door Ping Awake", "Door Ping OnEnable", "Door Ping Start", "Door Enter Ball", "Door Enter Self" }, Receiver.got.GetRange(0, 5));
			Assert.Equal(10, Receiver.got.Count);
			Assert.True(gates[0] == null && gates[1] == null && kept.activeSelf && !gates[2].enabled && gates[3].enabled);
			Assert.False(lone.enabled);
		}

		[Fact]
		public void L16_AnInitializationMessageAddedByCodePostsForAwakeAndOnEnable()
		{
			Receiver door = null, off = null;
			Engine.Build(() => { door = Make<Receiver>("Door"); off = Make<Receiver>("Off"); });
			off.gameObject.SetActive(false);
			// Added on an active object, the Awake and OnEnable messages post at once. On the
			// inactive object Off, the OnEnable message waits until SetActive(true).
			InitializationMessage.Add(door.gameObject, bbInitializationEvent.Awake, bbMessageDelivery.SendMessage, "Ping");
			InitializationMessage.Add(door.gameObject, bbInitializationEvent.OnEnable, bbMessageDelivery.SendMessage, "Ping", "enable");
			InitializationMessage.Add(off.gameObject, bbInitializationEvent.OnEnable, bbMessageDelivery.SendMessage, "Ping", "later");
			off.gameObject.SetActive(true);
			Engine.Step();
			Assert.Equal(new[] { "Door Ping", "Door Ping enable", "Off Ping later" }, Receiver.got);
			// The added components are gone from Door once they have posted.
			Assert.Empty(door.GetComponents<InitializationMessage>());
		}

		[Fact]
		public void L16_DisableGameObjectModesDeactivateTheObjectAndRecursivelyItsChildren()
		{
			TriggerMessage one = Make<TriggerMessage>("One"), all = Make<TriggerMessage>("All");
			Transform oneChild = Make<Transform>("Child", one), allChild = Make<Transform>("Child", all);
			one.destructMode = bbDestructMode.DisableGameObject;
			all.destructMode = bbDestructMode.DisableGameObjectRecursive;
			// Empty triggers make Trigger do nothing but apply the destruct mode. The child checks
			// read activeSelf, so the plain mode leaves the child's own flag true while the
			// recursive mode clears it.
			one.triggers = all.triggers = new TriggerMessage.TriggerInfo[0];
			one.Trigger();
			all.Trigger();
			Assert.Equal(new[] { false, true, false, false }, new[] { one.gameObject.activeSelf, oneChild.gameObject.activeSelf, all.gameObject.activeSelf, allChild.gameObject.activeSelf });
		}

		[Fact]
		public void L16_SignBoardLightsTheBulbOfTheBowledAreaAndATapTurnsItOff()
		{
			SignBoard board = null;
			SwipeGesture swipe = SwipeScene();
			// This zone covers the whole screen, so the later tap reaches the board wherever it
			// lands.
			swipe.zones.Add(new SwipeGesture.SwipeZone { name = "SignBoard", activeArea = new Rect(0f, 0f, 1f, 1f) });
			Engine.Build(() =>
			{
				Make<ZacController>("Batter").enabled = false;
				board = Make<SignBoard>("Board");
				board.swipe = swipe;
				board.activeColor = Color.yellow;
				board.inactiveColor = Color.black;
				foreach(Area area in new[] { Area.MiddleLeft, Area.MiddleCenter, Area.MiddleRight })
				{
					MeshRenderer bulb = Make<MeshRenderer>(area.ToString(), board);
					bulb.material = Mat("bulb");
					board.bulbs.Add(new SignBoard.SignBoardBulb { activeArea = area, renderer = bulb });
				}
			});
			Engine.Run(0.7f);
			// The ball's area comes from its lane, bounce and axis alone.
			BowlEvent bowl = (BowlEvent)RuntimeHelpers.GetUninitializedObject(typeof(BowlEvent));
			bowl.axis = 1;
			MessageBowl.Send(bowl);
			Engine.Run(0.3f);
			Assert.Equal(new[] { Color.black, Color.black, Color.yellow }, board.bulbs.ConvertAll(b => b.renderer.material.color));
			// A stroke that doesn't move is a tap. It disables the board, and a later bowl lights
			// no bulb.
			Swipe(500f, 400f, 500f, 400f);
			Assert.False(board.enabled);
			bowl.lane = 2;
			MessageBowl.Send(bowl);
			Engine.Run(0.3f);
			Assert.Equal(new[] { Color.black, Color.black, Color.black }, board.bulbs.ConvertAll(b => b.renderer.material.color));
		}

		[Fact]
		public void L16_SpinAnimationOffsetLockedPositionMaterialSwapAndAttachmentPoints()
		{
			SpinMotion fan = null, sign = null;
			Animation[] glows = new Animation[2];
			LockAnimatedPosition locked = null;
			MeshRenderer bat = null;
			ZacMaterialModifier modifier = null;
			Engine.Build(() =>
			{
				(fan = Make<SpinMotion>("Fan")).speed = 90f;
				(sign = Make<SpinMotion>("Sign")).speed = 45f;
				// Absolute spin ties rotation to total Time.time, not to when spinning began,
				// which the rotation check below compares against.
				sign.spinType = SpinType.Absolute;
				for(int i = 0; i < 2; i++)
				{
					(glows[i] = Make<Animation>("Glow")).gameObject.AddComponent<AnimationOffset>();
				}
				(locked = Make<LockAnimatedPosition>("Board")).localPosition = Vector3.up;
				bat = Make<MeshRenderer>("Bat");
				bat.materials = new[] { Mat("wood"), Mat("grip") };
				// Indexes 1 and 2 are used while bat has two materials. The result shows only
				// index 1 changed, and modifier keeps the first one made.
				for(int i = 1; i < 3; i++)
				{
					ZacMaterialModifier m = Make<ZacMaterialModifier>("Glove", bat);
					m.targetRenderer = bat;
					m.materialIndex = i;
					m.enabledMaterial = Mat("gold");
					m.disabledMaterial = Mat("plain");
					modifier = modifier ?? m;
				}
				// The attachment object is inactive, yet Find still returns it.
				Make<AttachmentPoint>("bat", Make<Transform>("Hand", bat)).gameObject.SetActive(false);
			});
			Engine.Step();
			float start = fan.transform.eulerAngles.y;
			// MoveTo tries to move the locked board five units right. Its localPosition must stay
			// at up.
			BBJuice.MoveTo(locked.gameObject, Vector3.right * 5f, 1f);
			Engine.Run(0.5f);
			// Speed 90 for 0.5 seconds turns the fan 45 degrees.
			Assert.InRange(fan.transform.eulerAngles.y - start, 44.9f, 45.1f);
			Assert.True(Quaternion.Angle(Quaternion.AngleAxis(Time.time * 45f, Vector3.up), sign.transform.rotation) < 0.01f);
			fan.Stop();
			Engine.Step();
			Assert.Equal(Quaternion.identity, fan.transform.rotation);
			float a = glows[0]["GlowStrobe"].normalizedTime, b = glows[1]["GlowStrobe"].normalizedTime;
			// The two AnimationOffset objects must start GlowStrobe at different points in [0,1].
			Assert.True(a >= 0f && a <= 1f && b >= 0f && b <= 1f && a != b);
			Assert.Equal(Vector3.up, locked.transform.localPosition);
			Assert.Equal(new[] { "wood (Instance)", "gold (Instance)" }, Array.ConvertAll(bat.materials, m => m.name));
			modifier.enabled = false;
			Assert.Equal(new[] { "wood (Instance)", "plain (Instance)" }, Array.ConvertAll(bat.materials, m => m.name));
			Assert.Equal("Hand", AttachmentPoint.Find(bat.gameObject, "bat").parent.name);
			// Hand has no AttachmentPoint named Hand, so looking up "Hand" finds nothing.
			Assert.Null(AttachmentPoint.Find(bat.gameObject, "Hand"));
		}

		[Fact]
		public void L16_SpinPlayedAgainKeepsItsSpeedAndStopRestoresTheLocalRotation()
		{
			SpinMotion fan = null, sign = null;
			Engine.Build(() =>
			{
				Transform stand = Make<Transform>("Stand");
				(fan = Make<SpinMotion>("Fan", stand)).speed = 90f;
				// The parent is tilted 90 degrees about x, so only local euler angles show the
				// fan's own spin.
				stand.rotation = Quaternion.AngleAxis(90f, Vector3.right);
				(sign = Make<SpinMotion>("Sign")).speed = 90f;
			});
			Engine.Step();
			// Playing an already spinning fan must not change its speed, and Stop then Play on the
			// sign resumes at 90. Each turns 45 degrees in 0.5 seconds.
			fan.Play();
			sign.Stop();
			sign.Play();
			float fanStart = fan.transform.localEulerAngles.y, signStart = sign.transform.eulerAngles.y;
			Engine.Run(0.5f);
			Assert.InRange(fan.transform.localEulerAngles.y - fanStart, 44.9f, 45.1f);
			Assert.InRange(sign.transform.eulerAngles.y - signStart, 44.9f, 45.1f);
			fan.Stop();
			Engine.Step();
			// Stop resets the local rotation, not the world rotation, which the tilted parent
			// would change.
			Assert.Equal(Quaternion.identity, fan.transform.localRotation);
		}

		// A batter whose animator swings on the "swing" trigger, and its MecanimStates.
		private static MecanimStates Batter(out Animator animator)
		{
			// Idle loops until the "swing" trigger fires. Swing lasts 0.5 and does not loop, then
			// its second transition leads back to idle.
			animator = Make<Animator>("Batter");
			animator.runtimeAnimatorController = new AnimatorController("Bat", new AnimatorLayer("Base Layer",
				new AnimatorState("idle", 1f, true, new AnimatorTransition("swing", new AnimatorCondition("swing", AnimatorConditionMode.Trigger))),
				new AnimatorState("swing", 0.5f, false, new AnimatorTransition("idle", 1f))));
			MecanimStates states = animator.gameObject.AddComponent<MecanimStates>();
			states.animator = animator;
			return states;
		}

		[Fact]
		public void L16_MecanimStatesCallsEnterExitUpdateAndTimedCallbacks()
		{
			Animator animator = null;
			MecanimStates states = null, loose = null;
			Engine.Build(() =>
			{
				states = Batter(out animator);
				loose = Make<MecanimStates>("Loose");
			});
			// A MecanimStates with no animator disables itself.
			Assert.False(loose.enabled);
			int swing = Animator.StringToHash("Base Layer.swing");
			// The string form resolves to the same hash as swing. Listen and the false-flag Update
			// listener fire once, ListenPersistent and the true-flag Exit listener fire every
			// time, and layer 1 does not exist.
			states.Listen("Base Layer.swing", 0, x => log.Add("enter once"));
			states.ListenPersistent(swing, 0, x => log.Add("enter"));
			states.Listen(swing, 0, true, MecanimStateEvent.Exit, x => log.Add("exit"));
			states.Listen(swing, 0, false, MecanimStateEvent.Update, x => log.Add("update"));
			states.Listen(swing, 1, x => log.Add("no such layer"));
			states.AddEvent(swing, 0, 0.25f, () => log.Add("quarter"));
			// Each round triggers a swing and runs 0.7 seconds, longer than the 0.5 swing. The
			// second round therefore shows which listeners are one-shot: only enter and exit
			// repeat.
			for(int round = 0; round < 2; round++)
			{
				Engine.Step();
				animator.SetTrigger("swing");
				Engine.Run(0.7f);
			}
			Assert.Equal(new[] { "enter once", "enter", "update", "quarter", "exit", "enter", "exit" }, log);
		}

		private static void Swung(Animator animator) { Receiver.got.Add("swung"); }

		[Fact]
		public void L16_MecanimStatesInDebugTakesAStaticCallback()
		{
			Animator animator = null;
			MecanimStates states = null;
			Engine.Build(() =>
			{
				states = Batter(out animator);
			});
			// Debug is switched on before a static method is registered as the callback.
			states.debug = true;
			states.Listen("Base Layer.swing", 0, Swung);
			Engine.Step();
			animator.SetTrigger("swing");
			Engine.Run(0.2f);
			Assert.Equal(new[] { "swung" }, Receiver.got);
		}

		[Fact]
		public void L16_ASingletonsDuplicateLoadedAgainIsNotKeptAcrossLoads()
		{
			Engine.RegisterScene("Keep", () => Make<Keeper>("Keeper"));
			// Three loads leave two Keepers: the first, which persists, and the one from the
			// latest load. Duplicates from earlier loads do not outlive the next load.
			for(int i = 0; i < 3; i++)
			{
				Application.LoadLevel("Keep");
				Engine.Step();
			}
			Assert.Equal(2, Array.FindAll(Object.FindObjectsOfType<Transform>(), t => t.name == "Keeper").Length);
			Assert.NotNull(Keeper.Instance);
		}

		[Fact]
		public void L17_ConsoleKeepsTheLastLogLinesAndTogglesItsButtonBar()
		{
			Console console = null;
			Engine.Build(() => (console = Make<Console>("Console")).maxLogs = 3);
			// maxLogs 3 keeps only the newest three lines. "Skipping profile frame." is not kept,
			// so the warning "four" becomes the third line.
			foreach(string line in new[] { "one", "two", "three", "Skipping profile frame." })
			{
				Debug.Log(line);
			}
			Debug.LogWarning("four");
			Assert.Equal(new[] { "two", "three", "four" }, console.logs.ConvertAll(l => l.logString));
			Assert.Equal(LogType.Warning, console.logs[2].type);
			// BackQuote turns the button bar on.
			Engine.SetKey(KeyCode.BackQuote, true);
			Engine.Run(0.1f);
			Assert.True(console.showConsoleButton);
			// Five fingers, one of them new, toggle it; held, or four, do not.
			Touch[] five = Array.ConvertAll(new[] { 0, 1, 2, 3, 4 }, i => new Touch(i, Vector2.zero, Vector2.zero, i == 4 ? TouchPhase.Began : TouchPhase.Stationary));
			Engine.SetTouches(five);
			Engine.Step();
			// The same five held again with no new finger must not toggle back. Four fingers, even
			// with one new, must not toggle either, so the bar stays off.
			five[4].phase = TouchPhase.Stationary;
			Engine.SetTouches(five);
			Engine.Step();
			Engine.SetTouches(five[0], five[1], five[2], new Touch(3, Vector2.zero, Vector2.zero, TouchPhase.Began));
			Engine.Step();
			Assert.False(console.showConsoleButton);
			// A disabled console stops collecting, leaving the count at 3.
			console.enabled = false;
			Debug.Log("five");
			Assert.Equal(3, console.logs.Count);
		}

		[Fact]
		public void L18_AnalyticsManagerAndUtilitySendTheirActionsToTheConfiguredHost()
		{
			using(Listener server = new Listener())
			{
				AnalyticsManager analytics = null;
				Engine.Build(() =>
				{
					analytics = Make<AnalyticsManager>("Analytics");
					analytics.gameId = "zba";
					analytics.host = server.url;
				});
				WWW done = null;
				// The request is a GET to action.php with the game id, action, label and value as
				// g, a, l and v. The space in the label arrives encoded as "+".
				analytics.SendAction(w => done = w, AnalyticsManager.Action.PlayerScored, "six runs", 6);
				Assert.Equal("/action.php?g=zba&a=PlayerScored&l=six+runs&v=6", server.Next());
				// The callback arrives only through Engine steps. The loop waits at most 500 steps
				// of 10 ms each.
				for(int i = 0; i < 500 && done == null; i++)
				{
					Engine.Step();
					Thread.Sleep(10);
				}
				Assert.Equal("ok", done.text);
				Assert.Null(done.error);
				bbAnalyticsUtility.url = server.url;
				bbAnalyticsUtility.gameID = "zba";
				bbAnalyticsUtility.enabled = false;
				// Sent while disabled: the next request read must be Bowl, so the disabled send
				// must not have produced a request.
				bbAnalyticsUtility.Send("Off", "", "0");
				bbAnalyticsUtility.enabled = true;
				bbAnalyticsUtility.Send("Bowl", "over 1", "6");
				Assert.Equal("/action.php?g=zba&a=Bowl&l=over+1&v=6", server.Next());
			}
		}

		[Fact]
		public void L19_TheAnalyticsExampleScoresTargetsAndEndsOnTheFloor()
		{
			GameObject ball = null, paddle = null, target = null, wall = null, floor = null;
			GA_ExampleMoveWithPlayer marker = null;
			// Score and HighScore are static and survive between tests, so they are zeroed first.
			GA_ExampleHighScore.Score = GA_ExampleHighScore.HighScore = 0;
			// With zero gravity, only the ball's own speed moves it: 2 units per second for one
			// second takes y from 5 to about 3.
			Physics.gravity = Vector3.zero;
			Engine.Build(() =>
			{
				ball = Make<Rigidbody>("Ball").gameObject;
				ball.transform.position = new Vector3(0f, 5f, 0f);
				ball.AddComponent<GA_ExampleBall>().Speed = 2f;
				paddle = Make<Rigidbody>("Paddle").gameObject;
				paddle.AddComponent<GA_ExampleController>().Speed = 3f;
				(marker = Make<GA_ExampleMoveWithPlayer>("Marker")).Player = paddle;
				target = Make<Rigidbody>("Target1").gameObject;
				target.AddComponent<GA_ExampleTarget>();
				wall = Make<GA_ExampleWall>("Wall").gameObject;
				floor = Make<GA_ExampleFloor>("Floor").gameObject;
				foreach(GameObject go in new[] { target, wall, floor })
				{
					go.AddComponent<MeshRenderer>().material = Mat("plain");
				}
			});
			Engine.SetAxis("Horizontal", 1f);
			Engine.Run(1f);
			// Start colours are yellow for the target, gray for the wall and red for the floor.
			Assert.Equal(new[] { Color.yellow, Color.gray, Color.red }, Array.ConvertAll(new[] { target, wall, floor }, g => g.renderer.material.color));
			Assert.InRange(ball.transform.position.y, 3f, 3.1f);
			Assert.InRange(paddle.transform.position.x, 1f, 5f);
			Assert.Equal(paddle.transform.position + new Vector3(0f, 0.5f, 0f), marker.transform.position);
			Assert.True(target.rigidbody.angularVelocity.z > 0f);
			// The physics engine reports the ball's contacts; a target scores once per flash.
			Engine.Raise(target, "OnCollisionEnter", new Collision(ball));
			Engine.Raise(target, "OnCollisionEnter", new Collision(ball));
			Assert.Equal(Color.green, target.renderer.material.color);
			Engine.Run(0.6f);
			Engine.Raise(target, "OnCollisionEnter", new Collision(ball));
			// A floor hit by the paddle does not end the game. Only the ball's hit below does.
			Engine.Raise(floor, "OnCollisionEnter", new Collision(paddle));
			Assert.Equal(20, GA_ExampleHighScore.Score);
			// The GameOver event records the ball's position at the moment it reaches the floor.
			Vector3 end = ball.transform.position;
			Engine.Raise(floor, "OnCollisionEnter", new Collision(ball));
			Engine.Step();
			Assert.True(ball == null);
			Assert.Equal(new[] { "Score:Target1", "Score:Target1", "GameOver" }, GA.API.Design.events.ConvertAll(e => e.name));
			// Each score event carries 10, and GameOver carries the final score of 20. Afterwards
			// HighScore holds 20 and Score is back to 0.
			Assert.Equal(new float?[] { 10f, 10f, 20f }, GA.API.Design.events.ConvertAll(e => e.value));
			Assert.Equal(end, GA.API.Design.events[2].position);
			Assert.Equal(new[] { 20, 0 }, new[] { GA_ExampleHighScore.HighScore, GA_ExampleHighScore.Score });
		}

		[Fact]
		public void L21_ALeadingSpaceStillGivesALowerCaseFirstWord()
		{
			Assert.Equal("bigRedBox", " big red box".ToCamelCase());
		}

		[Fact]
		public void L23_RetroBuilderListsAndCopiesItsLevelsAndResourcesLoadTheCollectorAndVersion()
		{
			RetroBuilder build = ScriptableObject.CreateInstance<RetroBuilder>(), copy = ScriptableObject.CreateInstance<RetroBuilder>();
			Assert.Empty(build.LevelNames);
			GameObject menu = Engine.MakeAsset(new GameObject("MainMenu")), game = Engine.MakeAsset(new GameObject("GameScene"));
			// Null entries and LevelObjects without a Level are skipped. MainMenu is listed
			// although its enabled flag is unset.
			build.scenes = new[] { new RetroBuilder.LevelObject { Level = menu }, null, new RetroBuilder.LevelObject(), new RetroBuilder.LevelObject { Level = game, enabled = true } };
			Assert.Equal(new List<string> { "MainMenu", "GameScene" }, build.LevelNames);
			copy.Copy(build);
			// build still lists MainMenu after copy's first entry is cleared, so Copy gave copy
			// its own array. GameScene, once destroyed, drops out of both lists.
			copy.scenes[0] = null;
			Object.DestroyImmediate(game);
			Assert.Equal(new List<string> { "MainMenu" }, build.LevelNames);
			Assert.Empty(copy.LevelNames);
			// Destroying the current assets means the next reads have to load them from registered
			// resources. With none loaded, collector is null and BundleVersion is an empty string.
			Object.DestroyImmediate(ResourceCollector.collector);
			Object.DestroyImmediate(VersionInfo.Instance);
			Assert.Null(ResourceCollector.collector);
			Assert.Equal("", VersionInfo.BundleVersion);
			ResourceCollector collector = ScriptableObject.CreateInstance<ResourceCollector>();
			collector.resources.Add(new ResourceCollector.Resource(new GameObject("MainCamera", typeof(Camera))));
			collector.resources.Add(new ResourceCollector.Resource(Mat("pitch")));
			// After this registration, ResourceCollector.collector returns this same instance.
			Engine.RegisterResource("resourceCollector", collector);
			VersionInfo version = ScriptableObject.CreateInstance<VersionInfo>();
			version.bundleVersion = "1.2.0";
			version.buildDate = "2014-05-01";
			Engine.RegisterResource("versionInfo", version);
			Assert.Same(collector, ResourceCollector.collector);
			ResourceCollector.Resource cameraResource = collector.resources[0];
			Assert.Equal(new[] { "MainCamera", "GameObject", "Material" }, new[] { cameraResource.name, cameraResource.type, collector.resources[1].type });
			// A GameObject resource lists its components as sub-resources. The Material has none,
			// so its list is null.
			Assert.Equal(new List<string> { "Transform", "Camera" }, cameraResource.subResources.ConvertAll(r => r.type));
			Assert.Null(collector.resources[1].subResources);
			Assert.Equal(new[] { "1.2.0", "2014-05-01" }, new[] { VersionInfo.BundleVersion, VersionInfo.BuildDate });
		}
	}
}
