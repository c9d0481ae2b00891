/*
 * Builds a whole match scene in code and plays it with simulated touches, counting game events
 * through Messenger listeners to check scoring, outs, overs and bounties. Scene resets the engine,
 * seeds Random, overrides GameControlPanel.values and builds the camera, profiles, factory
 * prefabs, pitch, machines, swipe input, batter, game and HUD inside Engine.Build. After that it
 * selects profile 0 and registers the listeners that fill posted and aimTimes. Tests steer the
 * balls with Aim, advance time with Until and Await, and send input with Swipe and Play.
 * GameControlPanel.values is a static dictionary, so a copy is taken when the instance is made and
 * Dispose puts it back.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
	/// <summary>
	/// The match rules, played in a whole game scene: the player's swipes go in as touches.
	/// </summary>
	public class GameRulesTests : IDisposable
	{
		/// <summary>
		/// The copy is taken before Scene writes overs, wickets and bounty chance into the shared
		/// static dictionary.
		/// </summary>
		private readonly Dictionary<string, float> settings = new Dictionary<string, float>(GameControlPanel.values);
		private GameController game;
		private readonly List<BowlingMachine> machines = new List<BowlingMachine>();
		/// <summary>
		/// Per-signal post counts filled by Scene's listeners; a signal never posted has no entry,
		/// and Posted reports 0 for it.
		/// </summary>
		private readonly Dictionary<int, int> posted = new Dictionary<int, int>();
		/// <summary>
		/// GameController.AimTime is read at each MessageBowl, in bowling order, so a test sees the
		/// aim time each ball was given.
		/// </summary>
		private readonly List<float> aimTimes = new List<float>();

		/// <summary>The game's settings as it ships them, for the tests that follow.</summary>
		public void Dispose()
		{
			GameControlPanel.values = settings;
		}

		/// <summary>
		/// A fresh engine with the game scene: machines of types 0.., all unlocked; every hit within
		/// half the early window and the late window is a six.
		/// </summary>
		private void Scene(int overs, int overBalls, int wickets = 3, int machineCount = 1, BallType ballType = BallType.Standard)
		{
			Engine.Reset();
			Engine.printLog = false;
			// A fixed seed makes the random draws repeat from run to run, including the lineup's
			// ordering.
			UnityEngine.Random.seed = 7;
			// Loaded profiles are dropped so that profiles from an earlier test in the process are
			// not reused.
			ZBAProfileController.profiles = null;
			GameControlPanel.values["overs"] = overs;
			GameControlPanel.values["wickets"] = wickets;
			// Zero chance keeps over bounties out of play unless a test raises it, as the bounty
			// test does.
			GameControlPanel.values["overBountyChance"] = 0f;
			Engine.Build(() =>
			{
				Camera camera = Make<Camera>("Camera");
				Make<ZBAProfileController>("Profiles");
				BountyRegister bounties = Make<BountyRegister>("Bounties");
				ObjectFactory factory = Make<ObjectFactory>("Factory");
				factory.categories = new List<string> { "World", "Effects" };
				// Every ball prefab name gets the same type, hit sound and Rigidbody, so whichever
				// variant the game spawns behaves alike.
				foreach(string name in new[] { "CricketBall", "CricketBallHigh", "CricketBallBeginner", "CricketBallHighBeginner" })
				{
					CricketBall prefab = Prefab<CricketBall>(factory, name);
					prefab.type = ballType;
					prefab.hitSound = "hitBall";
					prefab.gameObject.AddComponent<Rigidbody>();
				}
				BallIndicator indicator = Prefab<BallIndicator>(factory, "BowlingIndicator");
				indicator.graphic = indicator.transform;
				// The batter leaves idle to wait (shot -2), to be out (out 1) or for a stroke (shot 0 and
				// up), and comes back to it; the machine's layer 1 plays "Shot" while shot is set.
				Prefab<Animator>(factory, "Zac").runtimeAnimatorController = new AnimatorController("Zac", new AnimatorLayer("Base Layer",
					new AnimatorState("idle", 1f, true, Go("waiting", "shot", -2f), Go("out", "out", 1f), new AnimatorTransition("stroke", new AnimatorCondition("shot", AnimatorConditionMode.Greater, -0.5f))),
					new AnimatorState("waiting", 1f, true, Go("idle", "shot", -1f)),
					new AnimatorState("stroke", 0.3f, false, new AnimatorTransition("idle", 1f)),
					new AnimatorState("out", 1f, true, Go("idle", "out", 0f))));
				SwipeTrail trail = Prefab<SwipeTrail>(factory, "SwipeTrail");
				trail.line = trail.gameObject.AddComponent<LineRenderer>();
				trail.uiCamera = camera;
				// The object is registered under the name SoundFactory, so code that loads that
				// resource by name finds it.
				Engine.RegisterResource("SoundFactory", new GameObject("SoundFactory").AddComponent<SoundFactory>().gameObject);

				Pitch pitch = Make<Pitch>("Pitch");
				pitch.normalizedContactDepth = 0.9f;
				pitch.bounceAxes = new List<float> { 0.5f, 0.6f, 0.7f };
				pitch.contactPlanes = new List<float> { 0.2f, 0.5f, 0.8f };
				pitch.contactDepths = new List<float>(new float[9]);
				AnimatorState still = new AnimatorState("idle", 1f, true);
				for(int i = 0; i < machineCount; i++)
				{
					// Each machine type gets an unlock bounty whose reward is that machine.
					bounties.unlockBounties.Add(new BountyRegister.BountyItem { reward = BountyReward.Machine, machineType = (MachineType)i });
					BowlingMachine machine = Make<BowlingMachine>("Machine" + i);
					machine.type = (MachineType)i;
					machine.animator = machine.gameObject.AddComponent<Animator>();
					// Layer 1 (Shoot) goes from empty to Shot while the shot condition holds and
					// back after the 0.5 clip; the other layers only hold a still state, giving
					// the controller five layers.
					machine.animator.runtimeAnimatorController = new AnimatorController("Machine", new AnimatorLayer("Base Layer", still),
						new AnimatorLayer("Shoot", new AnimatorState("empty", 1f, true, new AnimatorTransition("Shot", new AnimatorCondition("shot", AnimatorConditionMode.If))),
							new AnimatorState("Shot", 0.5f, false, new AnimatorTransition("empty", 1f))),
						new AnimatorLayer("Two", still), new AnimatorLayer("Three", still), new AnimatorLayer("Nozzle", still));
					machine.mecanimStates = machine.gameObject.AddComponent<MecanimStates>();
					machine.mecanimStates.animator = machine.animator;
					machine.ballOrigin = Make<Transform>("Origin", machine);
					machine.ballOrigin.localPosition = Vector3.up;
					machine.hitZone = new HitZone(1f) { earlyRange = -0.5f };
					machines.Add(machine);
				}
				// Default aim until a test calls Aim: lane 0, low axis, no bounce. It must run
				// after the machines are added to the list.
				Aim(0, 0, 0);

				SwipeGesture swipe = Make<SwipeGesture>("Swipe");
				swipe.camera = camera;
				// All three zones cover the whole normalized screen, so a swipe from the centre
				// lands in every zone.
				foreach(string zone in new[] { "Fullscreen", "BatZone", "MoveZone" })
				{
					swipe.zones.Add(new SwipeGesture.SwipeZone { name = zone, activeArea = new Rect(0f, 0f, 1f, 1f) });
				}
				SwipeTrailController trails = Make<SwipeTrailController>("Trails");
				trails.swipe = swipe;
				trails.gameObject.SetActive(false);

				ZacController batter = Make<ZacController>("Batter");
				batter.swipe = swipe;
				batter.mecanimStates = batter.gameObject.AddComponent<MecanimStates>();
				batter.mecanimStates.enabled = false;
				// There is one area per Area value up to and including Invalid. Each area has a
				// valid Block stroke for every direction below Invalid, so any swipe from any area
				// is a legal shot.
				for(int a = 0; a <= (int)Area.Invalid; a++)
				{
					batter.inputLookup.areas.Add(new InputMatrix.AreaDefinition { area = (Area)a, strokes = new List<InputMatrix.StrokeDefinition>() });
					for(int s = 0; s < (int)Area.Invalid; s++)
					{
						batter.inputLookup.areas[a].strokes.Add(new InputMatrix.StrokeDefinition { inputDirection = (Area)s, posture = ZacBattingPosture.Block, isValidShot = true });
					}
				}

				game = Make<GameController>("Game");
				game.swipe = swipe;
				game.swipeTrail = trails;
				game.uiCamera = camera;
				game.announcements = Make<Announcements>("Announcements", game);
				game.machines = new List<BowlingMachine>(machines);
				// Balls per over are set on the instance, while overs and wickets go through
				// GameControlPanel.values.
				game.numOverBalls = overBalls;

				HudController hud = Make<HudController>("Hud");
				hud.uiCamera = camera;
				hud.swipe = swipe;
				hud.inPlay.ballIndicatorPrototype = Make<UILabel>("Ball").gameObject;
				// Unset widgets across the HUD and its pages get blank objects, so the HUD has a
				// target on every screen.
				Fill(hud, hud.transform);
			});
			// This runs after Build so the profile controller exists; machines from index 1 up are
			// then unlocked on profile 0.
			ZBAProfileController.CurrentProfileIndex = 0;
			for(int i = 1; i < machineCount; i++)
			{
				ZBAProfileController.CurrentProfile.UnlockMachine(i);
			}
			foreach(int signal in new[] { GameEvents.WaitForInput, GameEvents.Bowled, GameEvents.BowlCompleted, GameEvents.LBW, GameEvents.Stumped, GameEvents.ContinueOut, GameEvents.Shotgun, GameEvents.ResetGame })
			{
				int counted = signal;
				// Each listener adds one to its own signal's count.
				Messenger.Listen(counted, m => posted[counted] = Posted(counted) + 1);
			}
			Messenger.Listen<MessageBowl>(m => aimTimes.Add(GameController.AimTime));
		}

		private static T Make<T>(string name, Component parent = null) where T : Component
		{
			GameObject go = new GameObject(name);
			if(parent != null)
			{
				go.transform.parent = parent.transform;
			}
			return go.AddComponent<T>();
		}

		private static T Prefab<T>(ObjectFactory factory, string name) where T : Component
		{
			// The component is added to the asset after registration, so factory copies carry it
			// along with whatever settings the caller makes on the returned component.
			GameObject prefab = Engine.MakeAsset(new GameObject(name));
			factory.factoryPrototypes.Add(new ObjectFactory.ObjectFactoryPrototype(prefab));
			return prefab.AddComponent<T>();
		}

		private static AnimatorTransition Go(string state, string parameter, float value)
		{
			// Builds a transition taken when a float parameter equals the value, e.g. idle to out
			// when out is 1.
			return new AnimatorTransition(state, new AnimatorCondition(parameter, AnimatorConditionMode.Equals, value));
		}

		/// <summary>
		/// Gives every empty widget field of the HUD and its pages a blank object carrying it.
		/// </summary>
		private static void Fill(object target, Transform holder)
		{
			foreach(FieldInfo field in target.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
			{
				object value = field.GetValue(target);
				// Only public instance fields that are null, not NonSerialized, and typed
				// GameObject or a Component type get filled. A GameObject field takes the object
				// itself; a component field takes a new component of its exact type on it.
				if(value == null && !field.IsDefined(typeof(NonSerializedAttribute)) && (field.FieldType == typeof(GameObject) || typeof(Component).IsAssignableFrom(field.FieldType)))
				{
					GameObject go = new GameObject(field.Name);
					go.transform.parent = holder;
					field.SetValue(target, field.FieldType == typeof(GameObject) ? (object)go : go.AddComponent(field.FieldType));
				}
				else if(value is InterfacePage)
				{
					// Nested pages are filled recursively, with their blanks parented under the
					// same holder.
					Fill(value, holder);
				}
			}
		}

		/// <summary>
		/// The next balls' lane (0..2), axis (0 low .. 2 high) and bounce (-1..1; none on axis 0).
		/// </summary>
		private void Aim(int lane, int axis, int bounce)
		{
			foreach(BowlingMachine machine in machines)
			{
				// Each list puts all its weight on one entry, e.g. lane 2 gives {0, 0, 1}; bounce
				// maps only its sign, so any negative value means the first entry.
				machine.laneProbabilities = new List<float> { lane == 0 ? 1f : 0f, lane == 1 ? 1f : 0f, lane == 2 ? 1f : 0f };
				machine.axisProbabilities = new List<float> { axis == 0 ? 1f : 0f, axis == 1 ? 1f : 0f, axis == 2 ? 1f : 0f };
				machine.bounceProbabilities = new List<float> { bounce < 0 ? 1f : 0f, bounce == 0 ? 1f : 0f, bounce > 0 ? 1f : 0f };
			}
		}

		private int Posted(int signal)
		{
			int count;
			// TryGetValue leaves count at 0 when the signal has never been posted.
			posted.TryGetValue(signal, out count);
			return count;
		}

		private static void Until(Func<bool> done, float seconds = 30f)
		{
			// Steps one frame at a time, adding frameStep to simulated time, and steps none if
			// done is already true. It fails after 30 simulated seconds rather than hanging, and
			// fails on the first exception the engine caught, showing it.
			for(float t = 0f; !done(); t += Engine.frameStep)
			{
				Assert.True(t < seconds, "timed out");
				Engine.Step();
				Assert.True(Engine.exceptions.Count == 0, Engine.exceptions.Count > 0 ? Engine.exceptions[0].ToString() : "");
			}
		}

		/// <summary>
		/// Runs until the signal has been posted that many times in all.
		/// </summary>
		private void Await(int signal, int times)
		{
			// Counts are totals since Scene, so callers pass running counts: waiting for
			// BowlCompleted with 2 waits for the second ball overall.
			Until(() => Posted(signal) >= times);
		}

		/// <summary>
		/// A swipe from the screen's centre, over two frames.
		/// </summary>
		private static void Swipe(Vector2 direction)
		{
			// The touch begins at the centre, moves 200 pixels along the direction with that
			// delta, ends there, then is followed by a frame with no touches; each phase gets its
			// own frame.
			Vector2 centre = new Vector2(Screen.width, Screen.height) * 0.5f;
			Engine.SetTouches(new Touch(0, centre, Vector2.zero, TouchPhase.Began));
			Engine.Step();
			Engine.SetTouches(new Touch(0, centre + direction * 200f, direction * 200f, TouchPhase.Moved));
			Engine.Step();
			Engine.SetTouches(new Touch(0, centre + direction * 200f, Vector2.zero, TouchPhase.Ended));
			Engine.Step();
			Engine.SetTouches();
			Engine.Step();
		}

		/// <summary>
		/// Swipes to start play once the game has waited for it that many times in all.
		/// </summary>
		private void Play(int wait)
		{
			Await(GameEvents.WaitForInput, wait);
			// A downward swipe starts play.
			Swipe(Vector2.down);
		}

		[Fact]
		public void BallResultsAndOutsReachTheGame()
		{
			Scene(5, 6);
			// With autoBat on, the batter swings by itself, and the first ball, in the default
			// aim, must go for six.
			ZacController.Instance.autoBat = true;
			Play(1);
			Await(GameEvents.BowlCompleted, 1);
			Assert.Equal(6, GameController.Runs);
			Assert.Equal(1, GameController.OverBalls);
			Assert.Equal(HitResult.SixRuns, GameController.OverResults[0]);
			Assert.False(GameController.OverWickets[0]);

			// A swing far too early is stored on the ball and outlives the NoShot at the end of its
			// flight.
			ZacController.Instance.autoBat = false;
			Aim(2, 0, 0);
			// The up swipe comes as soon as the second ball is bowled, well before it reaches the
			// batter.
			Await(GameEvents.Bowled, 2);
			Swipe(Vector2.up);
			Await(GameEvents.BowlCompleted, 2);
			Assert.Equal(HitResult.Early, GameController.OverResults[1]);
			Assert.False(GameController.OverWickets[1]);

			// Unhit in the stumps' lane with the batter in it: out LBW, counted once the player goes on.
			Aim(1, 0, 0);
			// The wicket is marked on the over as soon as LBW is posted, while the Wickets total
			// still reads 0.
			Await(GameEvents.LBW, 1);
			Assert.Equal(3, GameController.OverBalls);
			Assert.Equal(HitResult.NoShot, GameController.OverResults[2]);
			Assert.True(GameController.OverWickets[2]);
			Assert.Equal(0, GameController.Wickets);
			Await(GameEvents.ContinueOut, 1);
			Swipe(Vector2.down);
			Assert.Equal(1, GameController.Wickets);
			Assert.Equal(6, GameController.Runs);
		}

		[Fact]
		public void OnlyAMissInTheStumpsLaneBelowTheHighAxisIsOut()
		{
			Scene(5, 6);
			Aim(2, 0, 0);
			Play(1);
			// The batter steps a lane to the side before the ball.
			Swipe(Vector2.left);
			Await(GameEvents.BowlCompleted, 1);
			// The second ball comes down the stumps' lane on the high axis; neither miss may post
			// an LBW or a stumping.
			Aim(1, 2, 0);
			Await(GameEvents.BowlCompleted, 2);
			Assert.Equal(0, Posted(GameEvents.Stumped) + Posted(GameEvents.LBW));
			Assert.False(GameController.OverWickets[0] || GameController.OverWickets[1]);

			// Bowled in lane 0, it bounces into the stumps' lane; the batter is not there: stumped.
			Aim(0, 1, 1);
			Await(GameEvents.BowlCompleted, 3);
			Assert.Equal(1, Posted(GameEvents.Stumped));
			Assert.Equal(0, Posted(GameEvents.LBW));
			Assert.True(GameController.OverWickets[2]);
		}

		[Fact]
		public void AHitPieIsCountedOnce()
		{
			// A pie is removed with its result, then recycled at once through RemoveImmediate.
			Scene(5, 6, ballType: BallType.Pie);
			ZacController.Instance.autoBat = true;
			Play(1);
			Await(GameEvents.BowlCompleted, 1);
			// Two more seconds after the result give any second count of the recycled pie time to
			// appear before BowlCompleted is checked to be still one.
			Engine.Run(2f);
			Assert.Equal(1, Posted(GameEvents.BowlCompleted));
			Assert.Equal(HitResult.SixRuns, GameController.OverResults[0]);
			Assert.False(GameController.OverWickets[0]);
			Assert.Equal(0, Posted(GameEvents.Stumped));
			Assert.Equal(6, GameController.Runs);
		}

		[Fact]
		public void AtFullPowerTheLastOverIsAShotgunOverThatEndsTheGame()
		{
			Scene(1, 1);
			Await(GameEvents.WaitForInput, 1);
			// Power is raised only after the first wait for input, once the game is running.
			GameController.PowerLevel = 1f;
			Play(1);
			Until(() => game.GameOver);
			Assert.Equal(1, Posted(GameEvents.BowlCompleted));
			Assert.True(Posted(GameEvents.Shotgun) > 0);
		}

		[Fact]
		public void TheLastOverEndsTheGame()
		{
			Scene(1, 1);
			Play(1);
			Until(() => game.GameOver);
			Assert.Equal(1, Posted(GameEvents.BowlCompleted));
			Assert.Equal(0, Posted(GameEvents.Shotgun));
		}

		[Fact]
		public void TheLastWicketEndsTheGame()
		{
			// A one-wicket game with the ball in the stumps' lane and no swing: the batter is out,
			// but the game may end only after ContinueOut and the swipe that confirms it.
			Scene(5, 6, 1);
			Aim(1, 0, 0);
			Play(1);
			Await(GameEvents.ContinueOut, 1);
			Assert.False(game.GameOver);
			Swipe(Vector2.down);
			Assert.True(game.GameOver);
			Assert.Equal(1, GameController.Wickets);
		}

		[Fact]
		public void EachBallIsAimedWithItsOwnAimTime()
		{
			// A plain over, a shotgun over, a plain over.
			Scene(3, 1);
			Play(1);
			Await(GameEvents.WaitForInput, 2);
			GameController.PowerLevel = 1f;
			Play(2);
			Play(3);
			Await(GameEvents.Bowled, 3);
			// Plain balls take an aim time of 1 and the shotgun ball 0.1; the third, plain again,
			// must be back at 1.
			Assert.Equal(new[] { 1f, 0.1f, 1f }, aimTimes);
		}

		[Fact]
		public void ARetriedGameStartsAtItsFirstMachine()
		{
			// Two one-ball overs on two machines: the second over runs on machine index 1, and a
			// retry must return to 0.
			Scene(2, 1, machineCount: 2);
			Play(1);
			Await(GameEvents.WaitForInput, 2);
			Assert.Equal(1, game.currentMachineIndex);
			GameController.ResetGame();
			// Like every Await count, 2 is a running total since Scene.
			Await(GameEvents.ResetGame, 2);
			Assert.Equal(0, game.currentMachineIndex);
		}

		[Fact]
		public void AnOverBountyIsOfferedOnlyOnceTheProfileHasItsBails()
		{
			Scene(5, 1);
			BountyRegister.BountyItem bounty = new BountyRegister.BountyItem { name = "Singles", description = "Score {0} single{1}", requirement = BountyRequirement.Singles, reward = BountyReward.Bails };
			// minBails is private, so reflection sets it: the bounty needs the profile to hold at
			// least one bail.
			typeof(BountyRegister.BountyItem).GetField("minBails", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(bounty, 1);
			GlobalObject<BountyRegister>.Instance.overBounties = new List<BountyRegister.BountyItem> { bounty };
			GameControlPanel.values["overBountyChance"] = 1f;
			ZBAProfileController.CurrentProfile.TutorialsEnabled = false;
			Play(1);
			// With the profile holding 0 bails, no bounty is offered even at a chance of 1.
			Assert.Null(GlobalObject<BountyRegister>.Instance.currentOverBounty);

			ZBAProfileController.CurrentProfile.bails = 1;
			// Once the profile holds one bail, the same bounty must be offered within Until's time
			// limit.
			Until(() => GlobalObject<BountyRegister>.Instance.currentOverBounty == bounty);
		}

		[Fact]
		public void WithoutDiffusionTheLineupKeepsTheRatingOrder()
		{
			// Each slot's diffusion is -1, 0 or 1, so some lineups keep the sorted order.
			Scene(2, 6, machineCount: 2);
			int sorted = 0;
			for(int i = 0; i < 20; i++)
			{
				// Each ResetGame post rebuilds the lineup, and a lineup counts as sorted when
				// machine 0's rating is below machine 1's.
				Messenger.Post(GameEvents.ResetGame);
				sorted += game.machineLineup[0].rating < game.machineLineup[1].rating ? 1 : 0;
			}
			// The range 1 to 19 means both the sorted and the unsorted order must occur over the
			// twenty resets.
			Assert.InRange(sorted, 1, 19);
		}
	}
}
