using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
	/// <summary>
	/// L6 object pooling (ObjectFactory and its spawn handlers) and L7 named spawning (ObjectRegistry,
	/// RegisterObjectSpawner, SpawnOnce), on prefab assets in a scene's factory.
	/// </summary>
	public class PoolingTests
	{
		/// <summary>
		/// Static because Probe copies made by the engine write here. It is cleared in the
		/// constructor.
		/// </summary>
		private static readonly List<string> events = new List<string>();
		/// <summary>
		/// Static so the next test's constructor can destroy this test's registry before the reset.
		/// </summary>
		private static ObjectRegistry registry;

		public PoolingTests()
		{
			// The first registry enabled stays the registry until it is destroyed.
			Object.DestroyImmediate(registry);
			Engine.Reset();
			Engine.printLog = false;
			// A fixed seed keeps the weighted proxy count in the proxy test repeatable.
			UnityEngine.Random.seed = 7;
			events.Clear();
		}

		/// <summary>A pooled object's script: notes its spawns, recycles and variant messages.</summary>
		private class Probe : MonoBehaviour, ISpawnable
		{
			public void OnSpawn() { events.Add("spawn " + name); }
			public void OnRecycle() { events.Add("recycle " + name); }
			void Start() { events.Add("start " + name); }
			/// <summary>
			/// Not called directly. The registry sends it by name through a register's
			/// variantMessage.
			/// </summary>
			void SetVariant(int variant) { events.Add(name + " variant " + variant); }
		}

		/// <summary>A scene with a factory whose categories are "World" and "Effects"; fill adds its prototypes.</summary>
		private static void Scene(Action<ObjectFactory> fill)
		{
			Engine.Build(() =>
			{
				ObjectFactory factory = new GameObject("Factory").AddComponent<ObjectFactory>();
				// Category 0 is "World" and 1 is "Effects"; RecycleAllInCategory matches these
				// names.
				factory.categories = new List<string> { "World", "Effects" };
				fill(factory);
			});
		}

		/// <summary>A prefab asset carrying a Probe, made a prototype of the factory.</summary>
		private static ObjectFactory.ObjectFactoryPrototype Prefab(ObjectFactory factory, string name, int category = 0)
		{
			// Copies Instantiated from this asset are named "Name(Clone)", which the assertions
			// compare against.
			GameObject prefab = Engine.MakeAsset(new GameObject(name));
			prefab.AddComponent<Probe>();
			ObjectFactory.ObjectFactoryPrototype prototype = new ObjectFactory.ObjectFactoryPrototype(prefab, category);
			factory.factoryPrototypes.Add(prototype);
			return prototype;
		}

		private static GameObject Spawn(string name, int variant = -1)
		{
			// Variant -1 lets a proxy choose by weight; a value of 0 or more picks by index.
			return ObjectFactory.Prefetch(name, variant).Spawn();
		}

		/// <summary>An enabled registry asset given one register of the prototypes as variants.</summary>
		private static ObjectRegistry.ObjectRegister Registry(string name, params ObjectFactory.ObjectFactoryPrototype[] prototypes)
		{
			ObjectRegistry.ObjectRegister register = new ObjectRegistry.ObjectRegister(name);
			// Variants keep the order given, so an index is a position in prototypes.
			register.variants = Array.ConvertAll(prototypes, p => new ObjectRegistry.ObjectVariant(p.gameObject));
			// Creating the ScriptableObject enables it. Being the first enabled, it becomes the
			// registry.
			registry = ScriptableObject.CreateInstance<ObjectRegistry>();
			registry.registers = new[] { register };
			return register;
		}

		[Fact]
		public void L6_SpawnTakesFromThePoolAndRecycleReturnsItForReuse()
		{
			ObjectFactory.ObjectFactoryPrototype ball = null;
			Scene(f => ball = Prefab(f, "Ball"));
			GameObject first = ObjectFactory.Prefetch("Ball").Position(new Vector3(1f, 2f, 3f)).Spawn();
			Assert.True(first.activeInHierarchy);
			Assert.Equal(new Vector3(1f, 2f, 3f), first.transform.position);
			Assert.Equal(ObjectFactoryInstanceState.Spawned, first.GetComponent<ObjectFactoryInstance>().state);
			ObjectFactory.Recycle(first);
			Assert.False(first.activeSelf);
			// A recycled copy is parented back under its prototype's container.
			Assert.Same(ball.container, first.transform.parent);
			Assert.Same(first, Spawn("Ball"));
			// The pool is empty again, so this spawn has to make a new copy.
			Assert.NotSame(first, Spawn("Ball"));
			// An unknown name spawns null and never runs the queued Action; no "action" entry
			// appears.
			Assert.Null((GameObject)ObjectFactory.Prefetch("Nothing").Action<Probe>(p => events.Add("action")).Spawn());
			// No frame has run, so no copy logs "start".
			Assert.Equal(new[] { "spawn Ball(Clone)", "recycle Ball(Clone)", "spawn Ball(Clone)", "spawn Ball(Clone)" }, events);
			// A prefab that no factory declares is pooled by the first one.
			GameObject stray = Engine.MakeAsset(new GameObject("Stray"));
			GameObject strayCopy = ObjectFactory.Prefetch(stray).Spawn();
			ObjectFactory.Recycle(strayCopy);
			Assert.Same(strayCopy, (GameObject)ObjectFactory.Prefetch(stray).Spawn());
			// RecycleAll with no name also takes back the undeclared prefab's copy.
			ObjectFactory.RecycleAll();
			Assert.False(strayCopy.activeSelf);
		}

		[Fact]
		public void L6_AFactoryFromResourcesIsListedOnceAndALaterFactoryPrespawns()
		{
			// Named "ObjectFactory" and registered under that resource name, so a spawn with no
			// factory in the scene loads it.
			GameObject asset = Engine.MakeAsset(new GameObject("ObjectFactory"));
			ObjectFactory resource = asset.AddComponent<ObjectFactory>();
			Prefab(resource, "Ball");
			Engine.RegisterResource("ObjectFactory", resource);
			GameObject ball = Spawn("Ball");
			Assert.Equal("Ball(Clone)", ball.name);
			Assert.Single(ObjectFactory.objectFactories);
			// A pooled copy taken again leaves the merged caches built when the next factory wakes.
			ObjectFactory.Recycle(ball);
			Spawn("Ball");
			ObjectFactory.ObjectFactoryPrototype puff = null, live = null;
			Scene(f =>
			{
				puff = Prefab(f, "Puff");
				puff.prespawn = 2;
				live = Prefab(f, "Glow");
				live.prespawn = 1;
				live.prespawnType = ObjectFactoryPrespawnType.Live;
			});
			// prespawn 2 leaves two copies in the container as soon as the scene is built.
			Assert.Equal(2, puff.container.childCount);
			Assert.True(live.container.GetChild(0).gameObject.activeSelf);
			Assert.Empty(Engine.exceptions);
		}

		[Fact]
		public void L6_ATimedRecycleWaitsItsTimeAndCancelKeepsTheObject()
		{
			Scene(f => Prefab(f, "Spark"));
			GameObject kept = Spawn("Spark");
			GameObject timed = Spawn("Spark");
			// Both timers are 0.5 s. After 0.4 s the timed copy is still out; after 0.6 s it is
			// back in the pool.
			ObjectFactory.Recycle(timed, 0.5f);
			ObjectFactory.Recycle(kept, 0.5f);
			ObjectFactory.CancelRecycle(kept);
			Engine.Run(0.4f);
			Assert.True(timed.activeSelf);
			Engine.Run(0.2f);
			Assert.False(timed.activeSelf);
			Assert.True(kept.activeSelf);
		}

		[Fact]
		public void L6_RecycleAllTakesBackAPrototypeACategoryOrEverything()
		{
			Scene(f => { Prefab(f, "Crate", 0); Prefab(f, "Spark", 1); Prefab(f, "Puff", 1); });
			GameObject[] crates = { Spawn("Crate"), Spawn("Crate") };
			GameObject spark = Spawn("Spark");
			GameObject puff = Spawn("Puff");
			// Spark and Puff are category 1, "Effects", so 2 copies come back and the crates stay
			// out.
			Assert.Equal(2, ObjectFactory.RecycleAllInCategory("Effects"));
			Assert.False(spark.activeSelf || puff.activeSelf);
			Assert.True(crates[0].activeSelf && crates[1].activeSelf);
			Assert.Equal(2, ObjectFactory.RecycleAll("Crate"));
			Assert.False(crates[0].activeSelf || crates[1].activeSelf);
			// A copy destroyed elsewhere is dropped from its pool, not counted.
			Object.Destroy(Spawn("Crate"));
			Engine.Step();
			Assert.Equal(1, ObjectFactory.RecycleAll("Crate"));
			Spawn("Crate");
			Spawn("Spark");
			ObjectFactory.RecycleAll();
			Assert.False(crates[0].activeSelf || spark.activeSelf);
		}

		[Fact]
		public void L6_AProxyPicksItsVariantsByWeightOrByIndex()
		{
			Scene(f =>
			{
				Prefab(f, "RedBall");
				Prefab(f, "BlueBall");
				// NoSuchBall matches no prototype and takes no share. Red is 0.75 of the remaining
				// weight of 1.0, which is about 300 of 400 draws; 270 to 330 allows for chance. If
				// it took a share, red would be 0.6, about 240, and the range would fail.
				ObjectFactory.ObjectProxy proxy = new ObjectFactory.ObjectProxy { name = "PoolingTests.Ball", factoryPrototypes = new List<ObjectFactory.ObjectProxy.ObjectProxyItem>() };
				foreach(string name in new[] { "RedBall", "BlueBall", "NoSuchBall" })
				{
					proxy.factoryPrototypes.Add(new ObjectFactory.ObjectProxy.ObjectProxyItem { prototypeName = name, weight = name == "RedBall" ? 0.75f : 0.25f });
				}
				f.objectProxies.Add(proxy);
			});
			int red = 0;
			for(int i = 0; i < 400; i++)
			{
				GameObject ball = Spawn("PoolingTests.Ball");
				red += ball.name == "RedBall(Clone)" ? 1 : 0;
				// Recycling each ball means every spawn draws again instead of keeping one copy.
				ObjectFactory.Recycle(ball);
			}
			Assert.InRange(red, 270, 330);
			// Index 3 is past the listed items. The test pins that case to BlueBall.
			Assert.Equal("BlueBall(Clone)", Spawn("PoolingTests.Ball", 3).name);
		}

		[Fact]
		public void L6_PrespawnedCopiesWaitPooledLiveOrAfterAFirstFrame()
		{
			ObjectFactory.ObjectFactoryPrototype pooled = null, live = null, warm = null;
			Scene(f =>
			{
				pooled = Prefab(f, "Pooled");
				pooled.prespawn = 2;
				live = Prefab(f, "Live");
				live.prespawn = 1;
				live.prespawnType = ObjectFactoryPrespawnType.Live;
				warm = Prefab(f, "Warm");
				warm.prespawn = 1;
				warm.prespawnType = ObjectFactoryPrespawnType.Initialize;
			});
			// Pooled prespawns wait inactive and never run Start. Live ones stay active.
			// Initialize ones are active until their first frames have run, then recycled.
			Assert.Equal(2, pooled.container.childCount);
			Assert.False(pooled.container.GetChild(0).gameObject.activeSelf);
			Assert.True(live.container.GetChild(0).gameObject.activeSelf);
			Assert.True(warm.container.GetChild(0).gameObject.activeSelf);
			Engine.Step();
			Engine.Step();
			Assert.False(warm.container.GetChild(0).gameObject.activeSelf);
			Assert.True(live.container.GetChild(0).gameObject.activeSelf);
			Assert.Equal(new[] { "start Live(Clone)", "start Warm(Clone)", "recycle Warm(Clone)" }, events);
			Assert.Same(pooled.container.GetChild(0).gameObject, Spawn("Pooled"));
			// The spawned copy stays under its container, so the child count is still 2.
			Assert.Equal(2, pooled.container.childCount);
		}

		[Fact]
		public void L6_AtMaxCountEachBehaviourRecyclesTheOldestOrYoungestStopsOrIgnoresIt()
		{
			// One prototype per enum value, named after it, each capped at 2 copies.
			ObjectFactory.MaxCountBehaviour[] behaviours = (ObjectFactory.MaxCountBehaviour[])Enum.GetValues(typeof(ObjectFactory.MaxCountBehaviour));
			Scene(f =>
			{
				foreach(ObjectFactory.MaxCountBehaviour behaviour in behaviours)
				{
					ObjectFactory.ObjectFactoryPrototype prototype = Prefab(f, behaviour.ToString());
					prototype.maxCount = 2;
					prototype.maxCountBehaviour = behaviour;
				}
			});
			Dictionary<string, GameObject[]> spawned = new Dictionary<string, GameObject[]>();
			foreach(ObjectFactory.MaxCountBehaviour behaviour in behaviours)
			{
				GameObject older = Spawn(behaviour.ToString());
				// A frame between spawns gives the two copies distinct ages.
				Engine.Step();
				GameObject younger = Spawn(behaviour.ToString());
				Engine.Step();
				spawned[behaviour.ToString()] = new[] { older, younger, Spawn(behaviour.ToString()) };
			}
			// At the cap, the third spawn reuses the oldest or the youngest copy, returns null, or
			// makes a third copy.
			Assert.Same(spawned["RecycleOldest"][0], spawned["RecycleOldest"][2]);
			Assert.Same(spawned["RecycleYoungest"][1], spawned["RecycleYoungest"][2]);
			Assert.Null(spawned["StopSpawning"][2]);
			Assert.Equal(3, new HashSet<GameObject>(spawned["IgnoreMaxCount"]).Count);
		}

		[Fact]
		public void L6_AParticleHandlerRestartsItsSystemOnSpawnAndRecyclesWhenItDies()
		{
			Scene(f =>
			{
				GameObject prefab = Prefab(f, "Burst").gameObject;
				GameObject sparks = new GameObject("Sparks");
				sparks.transform.parent = prefab.transform;
				ParticleSystem system = sparks.AddComponent<ParticleSystem>();
				// A 0.5 s non-looping burst of 0.2 s particles ends by 0.7 s. At 0.6 s some
				// particles are still alive; at 0.9 s none are, and the copy has gone back to the
				// pool.
				system.duration = 0.5f;
				system.loop = false;
				system.startLifetime = 0.2f;
				prefab.AddComponent<ParticleHandler>().mainSystem = system;
			});
			GameObject burst = Spawn("Burst");
			ParticleSystem main = burst.GetComponent<ParticleHandler>().mainSystem;
			// Instantiate points mainSystem at the copy's own child, not the prefab's.
			Assert.Same(burst.transform, main.transform.parent);
			Assert.True(main.isPlaying);
			Engine.Run(0.6f);
			Assert.True(burst.activeSelf);
			Assert.True(main.particleCount > 0);
			Engine.Run(0.3f);
			Assert.False(burst.activeSelf);
			Assert.Same(burst, Spawn("Burst"));
			Assert.True(main.isPlaying);
		}

		[Fact]
		public void L6_AnExplosionTintsItsOwnMaterialCopyAndDestroysItWhenDone()
		{
			Material shockwave = new Material("Shockwave");
			Scene(f =>
			{
				GameObject prefab = Prefab(f, "Bomb").gameObject;
				Explosion explosion = prefab.AddComponent<Explosion>();
				explosion.shockwave = prefab.transform;
				explosion.shockwaveRenderer = prefab.AddComponent<MeshRenderer>();
				explosion.shockwaveRenderer.sharedMaterial = shockwave;
			});
			Renderer renderer = Spawn("Bomb").GetComponent<Renderer>();
			// Spawning gives the renderer its own material, so tinting leaves the shared one
			// untouched.
			Material tinted = renderer.sharedMaterial;
			Assert.NotSame(shockwave, tinted);
			Engine.Run(1.2f);
			Assert.False(renderer.gameObject.activeSelf);
			Assert.Same(shockwave, renderer.sharedMaterial);
			// Unity's overloaded == reports a destroyed object as null, which Assert.Null would
			// not.
			Assert.True(tinted == null);
		}

		[Fact]
		public void L6_TrailAndClothHandlersResetTheirObjectOnSpawn()
		{
			Scene(f =>
			{
				GameObject comet = Prefab(f, "Comet").gameObject;
				TrailRenderer trail = comet.AddComponent<TrailRenderer>();
				trail.time = 0.5f;
				trail.autodestruct = true;
				comet.AddComponent<TrailHandler>();
				GameObject flag = Prefab(f, "Flag").gameObject;
				flag.AddComponent<MeshRenderer>();
				flag.AddComponent<InteractiveCloth>().tearFactor = 0.7f;
				flag.AddComponent<ClothHandler>();
			});
			GameObject moving = Spawn("Comet");
			// The time is 0 just after spawn, so no trail is drawn from the copy's last place. It
			// is back at the prefab's 0.5 once the copy moves.
			Assert.Equal(0f, moving.GetComponent<TrailRenderer>().time);
			for(int i = 0; i < 5; i++)
			{
				moving.transform.position += Vector3.forward;
				Engine.Step();
			}
			Assert.Equal(0.5f, moving.GetComponent<TrailRenderer>().time);
			Assert.True(moving.activeSelf);
			Engine.Step();
			// The frame after the comet stops moving, it leaves the scene inactive.
			Assert.False(moving.activeSelf);

			GameObject flag = Spawn("Flag");
			InteractiveCloth cloth = flag.GetComponent<InteractiveCloth>();
			cloth.tearFactor = 0.2f;
			Engine.Step();
			// The frame after spawn, the handler holds the flag inactive with cloth and renderer
			// off and tear factor 0. The next frame restores them with the prefab's 0.7, and the
			// 0.2 set here is not kept.
			Assert.False(flag.activeSelf);
			Assert.False(cloth.enabled || flag.GetComponent<Renderer>().enabled);
			Assert.Equal(0f, cloth.tearFactor);
			Engine.Step();
			Assert.True(flag.activeSelf && cloth.enabled && flag.GetComponent<Renderer>().enabled);
			Assert.Equal(0.7f, cloth.tearFactor);
		}

		[Fact]
		public void L7_TheRegistrySpawnsANameOrItsVariantAndSendsTheVariantMessage()
		{
			ObjectFactory.ObjectFactoryPrototype oak = null, pine = null;
			Scene(f => { oak = Prefab(f, "Oak"); pine = Prefab(f, "Pine"); });
			ObjectRegistry.ObjectRegister tree = Registry("Tree", oak, pine);
			// Oak keeps variant id 0 and Pine gets 7; the variant message carries the id, not the
			// index.
			tree.variants[1].variantId = 7;
			tree.variantMessage = "SetVariant";
			Assert.Equal(new List<string> { "Oak", "Pine" }, ObjectRegistry.GetVariantNames("Tree"));
			events.Clear();
			Assert.Equal("Oak(Clone)", ObjectRegistry.Spawn("Tree", 0).name);
			// Index 5 is past the two variants. The test pins it to Pine.
			Assert.Equal("Pine(Clone)", ObjectRegistry.Spawn("Tree", 5).name);
			GameObject placed = ObjectRegistry.Spawn("Tree", new Vector3(4f, 0f, 2f));
			Assert.True(placed.activeSelf);
			Assert.Equal(new Vector3(4f, 0f, 2f), placed.transform.position);
			Assert.Null(ObjectRegistry.Spawn("Bush"));
			// The position overload sends no variant message, only the spawn.
			Assert.Equal(new[] { "spawn Oak(Clone)", "Oak(Clone) variant 0", "spawn Pine(Clone)", "Pine(Clone) variant 7", "spawn " + placed.name }, events);
			// A register with no variants spawns nothing, by any overload.
			registry.registers = new[] { tree, new ObjectRegistry.ObjectRegister("Hedge") { variants = new ObjectRegistry.ObjectVariant[0] } };
			Assert.Null(ObjectRegistry.Spawn("Hedge"));
			Assert.Null(ObjectRegistry.Spawn("Hedge", 1));
			Assert.Null(ObjectRegistry.Spawn("Hedge", Vector3.zero, Quaternion.identity));
		}

		[Fact]
		public void L7_RegistersAddedAfterTheRegistryIsEnabledAreFound()
		{
			ObjectFactory.ObjectFactoryPrototype oak = null, rock = null;
			Scene(f => { oak = Prefab(f, "Oak"); rock = Prefab(f, "Rock"); });
			ObjectRegistry.ObjectRegister tree = Registry("Tree", oak);
			Assert.Equal(1, ObjectRegistry.GetVariantCount("Tree"));
			ObjectRegistry.ObjectRegister stone = new ObjectRegistry.ObjectRegister("Stone") { variants = new[] { new ObjectRegistry.ObjectVariant(rock.gameObject) } };
			registry.registers = new[] { tree, stone };
			Assert.Equal("Rock(Clone)", ObjectRegistry.Spawn("Stone").name);
		}

		[Fact]
		public void L7_ARegisterObjectSpawnerPutsTheSpawnedObjectInItsPlace()
		{
			ObjectFactory.ObjectFactoryPrototype oak = null;
			Scene(f => oak = Prefab(f, "Oak"));
			Registry("Tree", oak);
			GameObject grove = null;
			RegisterObjectSpawner spawner = null;
			Engine.Build(() =>
			{
				grove = new GameObject("Grove");
				spawner = new GameObject("Spawner").AddComponent<RegisterObjectSpawner>();
				spawner.transform.parent = grove.transform;
				spawner.transform.position = new Vector3(3f, 0f, 4f);
				// propigateLayers copies this layer 8 to the spawned tree.
				spawner.gameObject.layer = 8;
				spawner.objectName = "Tree";
				spawner.action = RegisterObjectSpawner.Action.AddAsSibling;
				spawner.postAction = RegisterObjectSpawner.PostAction.RemoveObject;
				spawner.propigateLayers = true;
			});
			// One frame lets the spawner place the tree beside itself in Grove and remove itself.
			Engine.Step();
			Assert.True(spawner == null);
			Assert.Equal(1, grove.transform.childCount);
			GameObject tree = grove.transform.GetChild(0).gameObject;
			Assert.Equal("Oak(Clone)", tree.name);
			Assert.Equal(new Vector3(3f, 0f, 4f), tree.transform.position);
			Assert.Equal(8, tree.layer);
		}

		[Fact]
		public void L7_SpawnOnceInstantiatesAfterItsDelayThenDestructsPerItsMode()
		{
			GameObject rock = Engine.MakeAsset(new GameObject("Rock"));
			bbDestructMode[] modes = { bbDestructMode.DestroyGameObject, bbDestructMode.DestroyBehaviour, bbDestructMode.DisableBehaviour };
			SpawnOnce[] onces = new SpawnOnce[modes.Length];
			Engine.Build(() =>
			{
				for(int i = 0; i < modes.Length; i++)
				{
					onces[i] = new GameObject(modes[i].ToString()).AddComponent<SpawnOnce>();
					onces[i].origional = rock;
					// Delays are 0.5, 0 and 0.5 s, at x positions 0, 1 and 2.
					onces[i].delay = i == 1 ? 0f : 0.5f;
					onces[i].destructMode = modes[i];
					onces[i].transform.position = new Vector3(i, 0f, 0f);
				}
			});
			GameObject[] holders = Array.ConvertAll(onces, once => once.gameObject);
			Array.ForEach(onces, once => once.Spawn());
			onces[0].transform.position = new Vector3(5f, 0f, 0f);
			// A second Spawn while one is pending adds no copy. The rock stands where the holder
			// was at the first call, x 0, not 5.
			onces[0].Spawn();
			Engine.Run(0.4f);
			Assert.Equal(new[] { 1f }, RockPlaces());
			// DestroyBehaviour removes only the SpawnOnce; its object stays.
			Assert.True(onces[1] == null && holders[1] != null);
			Engine.Run(0.2f);
			Assert.Equal(new[] { 0f, 1f, 2f }, RockPlaces());
			Assert.True(holders[0] == null);
			Assert.False(onces[2].enabled);
		}

		/// <summary>Where the live copies of "Rock" stand along x, in order.</summary>
		private static float[] RockPlaces()
		{
			// FindObjectsOfType returns only active scene objects, so pooled or asset objects are
			// not counted.
			return Object.FindObjectsOfType<GameObject>().Where(go => go.name == "Rock(Clone)").Select(go => go.transform.position.x).OrderBy(x => x).ToArray();
		}
	}
}
