using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
	/// <summary>
	/// L6 object pooling (ObjectFactory and its spawn handlers) and L7 named spawning (ObjectRegistry,
	/// RegisterObjectSpawner, SpawnOnce), on prefab assets in a scene's factory.
	/// </summary>
	public class PoolingTests : IDisposable
	{
		private static readonly List<string> events = new List<string>();
		private ObjectRegistry registry;

		public PoolingTests()
		{
			// The factory's static lists outlive a reset; destroyed, their objects leave them.
			for(GameObject[] live = Object.FindObjectsOfType<GameObject>(); live.Length > 0; live = Object.FindObjectsOfType<GameObject>())
			{
				foreach(GameObject go in live)
				{
					Object.DestroyImmediate(go.transform.root.gameObject);
				}
			}
			Engine.Reset();
			Engine.printLog = false;
			UnityEngine.Random.seed = 7;
			events.Clear();
		}

		/// <summary>The first registry enabled stays the registry until it is destroyed.</summary>
		public void Dispose()
		{
			Object.DestroyImmediate(registry);
		}

		/// <summary>A pooled object's script: notes its spawns, recycles and variant messages.</summary>
		private class Probe : MonoBehaviour, ISpawnable
		{
			public void OnSpawn() { events.Add("spawn " + name); }
			public void OnRecycle() { events.Add("recycle " + name); }
			void Start() { events.Add("start " + name); }
			void SetVariant(int variant) { events.Add(name + " variant " + variant); }
		}

		/// <summary>A scene with a factory whose categories are "World" and "Effects"; fill adds its prototypes.</summary>
		private static ObjectFactory Scene(Action<ObjectFactory> fill)
		{
			ObjectFactory factory = null;
			Engine.Build(() =>
			{
				factory = new GameObject("Factory").AddComponent<ObjectFactory>();
				factory.categories = new List<string> { "World", "Effects" };
				fill(factory);
			});
			return factory;
		}

		/// <summary>A prefab asset carrying a Probe, made a prototype of the factory.</summary>
		private static ObjectFactory.ObjectFactoryPrototype Prefab(ObjectFactory factory, string name, int category = 0)
		{
			GameObject prefab = Engine.MakeAsset(new GameObject(name));
			prefab.AddComponent<Probe>();
			ObjectFactory.ObjectFactoryPrototype prototype = new ObjectFactory.ObjectFactoryPrototype(prefab, category);
			factory.factoryPrototypes.Add(prototype);
			return prototype;
		}

		private static GameObject Spawn(string name, int variant = -1)
		{
			return ObjectFactory.Prefetch(name, variant).Spawn();
		}

		private ObjectRegistry Registry(params ObjectRegistry.ObjectRegister[] registers)
		{
			registry = ScriptableObject.CreateInstance<ObjectRegistry>();
			registry.registers = registers;
			return registry;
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
			Assert.Same(ball.container, first.transform.parent);
			Assert.Same(first, Spawn("Ball"));
			Assert.NotSame(first, Spawn("Ball"));
			Assert.Null((GameObject)ObjectFactory.Prefetch("Nothing").Spawn());
			Assert.Equal(new[] { "spawn Ball(Clone)", "recycle Ball(Clone)", "spawn Ball(Clone)", "spawn Ball(Clone)" }, events);
		}

		[Fact]
		public void L6_ATimedRecycleWaitsItsTimeAndCancelKeepsTheObject()
		{
			Scene(f => Prefab(f, "Spark"));
			GameObject kept = Spawn("Spark");
			GameObject timed = Spawn("Spark");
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
			Assert.Equal(2, ObjectFactory.RecycleAllInCategory("Effects"));
			Assert.False(spark.activeSelf || puff.activeSelf);
			Assert.True(crates[0].activeSelf && crates[1].activeSelf);
			Assert.Equal(2, ObjectFactory.RecycleAll("Crate"));
			Assert.False(crates[0].activeSelf || crates[1].activeSelf);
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
				ObjectFactory.Recycle(ball);
			}
			Assert.InRange(red, 270, 330);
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
			Assert.Equal(2, pooled.container.childCount);
		}

		[Fact]
		public void L6_AtMaxCountEachBehaviourRecyclesTheOldestOrYoungestStopsOrIgnoresIt()
		{
			string[] names = { "Oldest", "Youngest", "Stop", "Ignore" };
			ObjectFactory.MaxCountBehaviour[] behaviours = { ObjectFactory.MaxCountBehaviour.RecycleOldest, ObjectFactory.MaxCountBehaviour.RecycleYoungest, ObjectFactory.MaxCountBehaviour.StopSpawning, ObjectFactory.MaxCountBehaviour.IgnoreMaxCount };
			Scene(f =>
			{
				for(int i = 0; i < names.Length; i++)
				{
					ObjectFactory.ObjectFactoryPrototype prototype = Prefab(f, names[i]);
					prototype.maxCount = 2;
					prototype.maxCountBehaviour = behaviours[i];
				}
			});
			Dictionary<string, GameObject[]> spawned = new Dictionary<string, GameObject[]>();
			foreach(string name in names)
			{
				GameObject older = Spawn(name);
				Engine.Step();
				GameObject younger = Spawn(name);
				Engine.Step();
				spawned[name] = new[] { older, younger, Spawn(name) };
			}
			Assert.Same(spawned["Oldest"][0], spawned["Oldest"][2]);
			Assert.Same(spawned["Youngest"][1], spawned["Youngest"][2]);
			Assert.Null(spawned["Stop"][2]);
			Assert.NotNull(spawned["Ignore"][2]);
			Assert.Equal(3, new HashSet<GameObject>(spawned["Ignore"]).Count);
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
				system.duration = 0.5f;
				system.loop = false;
				system.startLifetime = 0.2f;
				prefab.AddComponent<ParticleHandler>().mainSystem = system;
			});
			GameObject burst = Spawn("Burst");
			ParticleSystem main = burst.GetComponent<ParticleHandler>().mainSystem;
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
			Assert.Equal(0f, moving.GetComponent<TrailRenderer>().time);
			for(int i = 0; i < 5; i++)
			{
				moving.transform.position += Vector3.forward;
				Engine.Step();
			}
			Assert.Equal(0.5f, moving.GetComponent<TrailRenderer>().time);
			Assert.True(moving.activeSelf);
			Engine.Step();
			Assert.False(moving.activeSelf);

			GameObject flag = Spawn("Flag");
			InteractiveCloth cloth = flag.GetComponent<InteractiveCloth>();
			cloth.tearFactor = 0.2f;
			Engine.Step();
			Assert.False(flag.activeSelf);
			Assert.False(cloth.enabled || flag.GetComponent<Renderer>().enabled);
			Assert.Equal(0f, cloth.tearFactor);
			Engine.Step();
			Assert.True(flag.activeSelf && cloth.enabled && flag.GetComponent<Renderer>().enabled);
			Assert.Equal(0.7f, cloth.tearFactor);
		}

		private static ObjectRegistry.ObjectVariant Variant(ObjectFactory.ObjectFactoryPrototype prototype, int id = -1)
		{
			return new ObjectRegistry.ObjectVariant(prototype.gameObject) { variantId = id };
		}

		[Fact]
		public void L7_TheRegistrySpawnsANameOrItsVariantAndSendsTheVariantMessage()
		{
			ObjectFactory.ObjectFactoryPrototype oak = null, pine = null;
			Scene(f => { oak = Prefab(f, "Oak"); pine = Prefab(f, "Pine"); });
			Registry(new ObjectRegistry.ObjectRegister("Tree") { variants = new[] { Variant(oak), Variant(pine, 7) }, variantMessage = "SetVariant" });
			Assert.Equal(new List<string> { "Oak", "Pine" }, ObjectRegistry.GetVariantNames("Tree"));
			events.Clear();
			Assert.Equal("Oak(Clone)", ObjectRegistry.Spawn("Tree", 0).name);
			Assert.Equal("Pine(Clone)", ObjectRegistry.Spawn("Tree", 5).name);
			GameObject placed = ObjectRegistry.Spawn("Tree", new Vector3(4f, 0f, 2f));
			Assert.True(placed.activeSelf);
			Assert.Equal(new Vector3(4f, 0f, 2f), placed.transform.position);
			Assert.Null(ObjectRegistry.Spawn("Bush"));
			Assert.Equal(new[] { "spawn Oak(Clone)", "Oak(Clone) variant 0", "spawn Pine(Clone)", "Pine(Clone) variant 7", "spawn " + placed.name }, events);
		}

		[Fact]
		public void L7_RegistersAddedAfterTheRegistryIsEnabledAreFound()
		{
			ObjectFactory.ObjectFactoryPrototype oak = null, rock = null;
			Scene(f => { oak = Prefab(f, "Oak"); rock = Prefab(f, "Rock"); });
			Registry(new ObjectRegistry.ObjectRegister("Tree") { variants = new[] { Variant(oak) } });
			Assert.Equal(1, ObjectRegistry.GetVariantCount("Tree"));
			registry.registers = new[] { registry.registers[0], new ObjectRegistry.ObjectRegister("Stone") { variants = new[] { Variant(rock) } } };
			Assert.Equal("Rock(Clone)", ObjectRegistry.Spawn("Stone").name);
		}

		[Fact]
		public void L7_ARegisterObjectSpawnerPutsTheSpawnedObjectInItsPlace()
		{
			ObjectFactory.ObjectFactoryPrototype oak = null;
			Scene(f => oak = Prefab(f, "Oak"));
			Registry(new ObjectRegistry.ObjectRegister("Tree") { variants = new[] { Variant(oak) } });
			GameObject grove = null;
			RegisterObjectSpawner spawner = null;
			Engine.Build(() =>
			{
				grove = new GameObject("Grove");
				spawner = new GameObject("Spawner").AddComponent<RegisterObjectSpawner>();
				spawner.transform.parent = grove.transform;
				spawner.transform.position = new Vector3(3f, 0f, 4f);
				spawner.gameObject.layer = 8;
				spawner.objectName = "Tree";
				spawner.action = RegisterObjectSpawner.Action.AddAsSibling;
				spawner.postAction = RegisterObjectSpawner.PostAction.RemoveObject;
				spawner.propigateLayers = true;
			});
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
			SpawnOnce later = null, now = null, disabled = null;
			Engine.Build(() =>
			{
				later = new GameObject("Later").AddComponent<SpawnOnce>();
				now = new GameObject("Now").AddComponent<SpawnOnce>();
				disabled = new GameObject("Disabled").AddComponent<SpawnOnce>();
				foreach(SpawnOnce once in new[] { later, now, disabled })
				{
					once.origional = rock;
					once.delay = once == now ? 0f : 0.5f;
				}
				now.destructMode = bbDestructMode.DestroyBehaviour;
				disabled.destructMode = bbDestructMode.DisableBehaviour;
				later.transform.position = new Vector3(1f, 0f, 0f);
			});
			foreach(SpawnOnce once in new[] { later, now, disabled })
			{
				once.Spawn();
			}
			GameObject laterObject = later.gameObject, nowObject = now.gameObject;
			later.transform.position = Vector3.zero;
			later.Spawn();
			Engine.Run(0.4f);
			Assert.Single(Rocks());
			Assert.True(now == null && nowObject != null);
			Engine.Run(0.2f);
			Assert.Equal(3, Rocks().Count);
			Assert.Contains(new Vector3(1f, 0f, 0f), Rocks().ConvertAll(r => r.transform.position));
			Assert.True(laterObject == null);
			Assert.False(disabled.enabled);
		}

		private static List<GameObject> Rocks()
		{
			return new List<GameObject>(Object.FindObjectsOfType<GameObject>()).FindAll(go => go.name == "Rock(Clone)");
		}
	}
}
