/*
 * Builds the game's three scenes in code and registers each builder with the engine by name. Each
 * builder creates objects with Make and links them through their fields. Fill gives every empty
 * public widget field a placeholder object, found by reflection. Nest then moves those
 * placeholders under other objects by field name. Order matters inside the builders: code that
 * reads a placeholder, such as setting a label's text or nesting a pause button, has to come after
 * the Fill call that creates it.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// The three scenes the game loads by name, each built with the objects it needs and the field
/// values its code looks up; widgets the code only writes to are blank placeholders (Fill).
/// </summary>
public static class Scenes
{
	public static void Register()
	{
		// Assets must be registered first, because MainMenu reads Assets.roster when the scene is
		// built.
		Assets.Register();
		Engine.RegisterScene("MainMenu", MainMenu);
		Engine.RegisterScene("LevelLoader", LevelLoader);
		Engine.RegisterScene("GameScene", GameScene);
	}

	private static void MainMenu()
	{
		Camera camera = UICamera("UICamera");
		SwipeGesture swipe = Swipe(camera, "Fullscreen");
		UIController ui = Make<UIController>("UI");
		ui.gameCamera = camera;
		ui.swipeGesture = swipe;
		ui.playerRoster = Assets.roster;
		// The setup adds the "used" child before Fill runs. Since the profile has no field named
		// "used", "bails:used" finds that child by name and puts the bails placeholder under it.
		ui.uiProfileScreen.profileObject = Prefab<ProfileButton>("profile", b =>
		{
			b.usedContainers.Add(Make<Transform>("used", b).gameObject);
			b.slotUsed = new Color(1f, 0.8f, 0.4f);
			b.slotEmpty = Color.gray;
		}, "bails:used");
		ui.uiUpgradeScreen.upgradeButtonPrototype = Prefab<UpgradeButton>("upgrade", null, "requiredBails:locked");
		ui.uiUpgradeScreen.machineButtonPrototype = Prefab<MachineButton>("machine", null, "requiredBails:locked");
		ui.uiAchievementsMenu.widgetPrototype = Prefab<AchievementWidget>("achievement", null);
		ui.uiPlayerCardListMenu.cardListObject = Prefab<CardListButton>("card", null, "playerName:unlocked", "portrait:unlocked");
		// With a null holder, the placeholders for the controller's own fields are top-level
		// objects. Each page field instead gets a root named after the page.
		Fill(ui, null);
		// This comes after Fill because the pips are parented to the page roots that Fill creates.
		ui.uiAchievementsMenu.pagePips = Pips(ui.uiAchievementsMenu.root, "achievementPip", 5);
		ui.uiPlayerCardListMenu.pagePips = Pips(ui.uiPlayerCardListMenu.root, "cardPip", 3);
		// Each entry is "label:statistic" with an optional "/over" part. Splitting on both ':' and
		// '/' turns "Runs per ball:Runs/balls" into three parts: the over statistic "balls" with
		// the "0.00" layout. Two-part entries get a null over statistic and "0".
		string[] stats = { "Games:games", "Runs:Runs", "High score:highscore", "Balls faced:balls", "Boundaries:Boundaries", "Overs:overs", "Runs per ball:Runs/balls" };
		foreach(string stat in stats)
		{
			string[] parts = stat.Split(':', '/');
			StatisticWidget widget = Make<StatisticWidget>("stat." + parts[1], ui.uiAchievementsMenu.gridStats);
			widget.niceName = parts[0];
			widget.statistic = parts[1];
			widget.overStatistic = parts.Length > 2 ? parts[2] : null;
			widget.layout = parts.Length > 2 ? "0.00" : "0";
			// The widget's own placeholders go under it, prefixed with the statistic, such as
			// "Runs.".
			Fill(widget, widget.transform, parts[1] + ".");
		}
		// These labels exist only because the Fill call above created them.
		ui.uiMainMenu.newCard.text = "NEW!";
		ui.uiMainMenu.newUnlock.text = "NEW!";
		ui.uiUpgradeScreen.newItem.text = "NEW!";
		ui.uiUpgradeScreen.upgradeButtonPrototype.newItem.text = "NEW";
		ui.uiUpgradeScreen.machineButtonPrototype.newItem.text = "NEW";
		ui.uiPlayerCardListMenu.cardListObject.newItem.text = "NEW";
		UIToggle toggle = ui.uiOptionsMenu.tutorialToggle;
		// The toggle is a Fill placeholder, and the TutorialToggle on the same object is hooked
		// into its onChange list.
		TutorialToggle tutorial = toggle.gameObject.AddComponent<TutorialToggle>();
		tutorial.toggle = toggle;
		toggle.onChange.Add(tutorial.OnChange);
	}

	private static void LevelLoader()
	{
		LevelLoader loader = Make<LevelLoader>("LevelLoader");
		loader.uiCamera = UICamera("LoaderCamera");
		Fill(loader, loader.transform);
	}

	private static void GameScene()
	{
		Camera uiCamera = UICamera("UICamera");
		Camera gameCamera = Make<Camera>("GameCamera");
		// The camera sits 24 units along z and 1.5 up, turned 180 degrees to face back along the
		// pitch and tilted down by 10 degrees.
		gameCamera.transform.position = new Vector3(0f, 1.5f, 24f);
		gameCamera.transform.rotation = Quaternion.Euler(10f, 180f, 0f);
		SwipeGesture swipe = Swipe(uiCamera, "Fullscreen", "BatZone", "MoveZone");

		ObjectFactory factory = Make<ObjectFactory>("ObjectFactory");
		// GamePrefabs assigns categories by index into this list: 0 is "Scene", 1 is "World" and 2
		// is "Effects".
		factory.categories = new List<string> { "Scene", "World", "Effects" };
		Assets.GamePrefabs(factory, uiCamera);

		Pitch pitch = Make<Pitch>("Pitch");
		pitch.bounceAxes = new List<float> { 0.45f, 0.6f, 0.75f };
		pitch.contactPlanes = new List<float> { 0.25f, 0.5f, 0.8f };
		// Nine zero entries.
		pitch.contactDepths = new List<float>(new float[9]);
		pitch.normalizedContactDepth = 0.95f;

		List<BowlingMachine> machines = new List<BowlingMachine>();
		foreach(MachineType type in Enum.GetValues(typeof(MachineType)))
		{
			// One machine object is made per MachineType, named after the type.
			machines.Add(Assets.Machine(Make<BowlingMachine>(type.ToString()), type));
		}

		SwipeTrailController trails = Make<SwipeTrailController>("SwipeTrails");
		trails.swipe = swipe;
		trails.gameObject.SetActive(false);

		ZacController batter = Make<ZacController>("Batter");
		// ContactDepth is read after the pitch fields above are set.
		batter.transform.position = new Vector3(0f, 0f, pitch.ContactDepth);
		batter.swipe = swipe;
		batter.mecanimStates = batter.gameObject.AddComponent<MecanimStates>();
		batter.mecanimStates.enabled = false;
		batter.inputLookup = Assets.Strokes();

		GameController game = Make<GameController>("GameController");
		game.swipe = swipe;
		game.swipeTrail = trails;
		game.uiCamera = uiCamera;
		game.machines = machines;
		game.gameTutorial = new TutorialInfo { identifier = "game", title = "How to bat", description = "Swipe when the ball reaches you: the direction picks the stroke.", center = batter.gameObject };
		game.announcements = Make<Announcements>("Announcements");
		Fill(game.announcements, game.announcements.transform);

		HudController hud = Make<HudController>("Hud");
		hud.uiCamera = uiCamera;
		hud.gameCamera = gameCamera;
		hud.swipe = swipe;
		// The indicator is a plain scene object, not an asset. It is moved under the inPlay page's
		// root once Fill has created that root.
		GameObject ballIndicator = new GameObject("ballIndicator");
		Make<UILabel>("label", ballIndicator.transform);
		hud.inPlay.ballIndicatorPrototype = ballIndicator;
		// The callbacks are assigned before Fill, so Fill skips them (it fills only null fields).
		// They are re-parented under the pickACard root further down.
		hud.pickACard.callbacks = new UIButtonCallback[] { Make<UIButtonCallback>("card1"), Make<UIButtonCallback>("card2"), Make<UIButtonCallback>("card3") };
		Fill(hud, null);
		// Each pair names a field and its new holder. For example, "main:pauseContent" moves the
		// main panel under the pauseContent object.
		Nest(hud.pause, "main:pauseContent", "options:pauseContent", "achievements:pauseContent", "help:pauseContent", "continueGame:pauseContent", "resetGame:pauseContent", "quitGame:pauseContent",
			"showOptions:main", "showAchievements:main", "showHelp:main", "optionsBack:options", "achievementsBack:achievements", "helpBack:help",
			"tutorialPanel:tutorialContent", "tutorialOverlay:tutorialContent", "tutorialTitle:tutorialContent", "tutorialDescription:tutorialContent");
		Nest(hud.bounty, "bountyMessage:bounty");
		Nest(hud.play, "bountyTitle:bounty", "bountyMessage:bounty");
		Nest(hud.pickACard, "playerName:card", "playerPortrait:card");
		ballIndicator.transform.parent = hud.inPlay.root.transform;
		foreach(UIButtonCallback card in hud.pickACard.callbacks)
		{
			card.transform.parent = hud.pickACard.root.transform;
		}
		// Adds a level to the hierarchy. A new "inPlay.powerMeter" object is made under the power
		// widget's current parent, and then the widget is moved under it.
		hud.inPlay.power.transform.parent = Make<Transform>("inPlay.powerMeter", hud.inPlay.power.transform.parent);
		hud.bowledOut.tapToContinue.text = "Tap to continue";
	}

	private static Camera UICamera(string name)
	{
		Camera camera = Make<Camera>(name);
		// Each scene's UI camera also carries the scene's AudioListener.
		camera.gameObject.AddComponent<AudioListener>();
		camera.orthographic = true;
		return camera;
	}

	/// <summary>A swipe reader whose named zones each cover the whole screen.</summary>
	private static SwipeGesture Swipe(Camera camera, params string[] zones)
	{
		SwipeGesture swipe = Make<SwipeGesture>("SwipeGesture");
		swipe.camera = camera;
		foreach(string zone in zones)
		{
			// Rect(0, 0, 1, 1) makes every zone span the full screen.
			swipe.zones.Add(new SwipeGesture.SwipeZone { name = zone, activeArea = new Rect(0f, 0f, 1f, 1f) });
		}
		return swipe;
	}

	private static List<PagePip> Pips(GameObject parent, string name, int count)
	{
		List<PagePip> pips = new List<PagePip>();
		for(int i = 0; i < count; i++)
		{
			// The pips are numbered from 1, such as "achievementPip1" to "achievementPip5", and
			// each gets a "pip" child.
			PagePip pip = Make<PagePip>(name + (i + 1), parent.transform);
			pip.pip = Make<Transform>("pip", pip).gameObject;
			pips.Add(pip);
		}
		return pips;
	}

	public static T Make<T>(string name, Component parent = null) where T : Component
	{
		GameObject go = new GameObject(name);
		if(parent != null)
		{
			go.transform.parent = parent.transform;
		}
		return go.AddComponent<T>();
	}

	/// <summary>
	/// A prefab (an asset, cloned by the game) whose widgets are placeholders; "field:holder"
	/// puts a field's placeholder under another field's object or under a child of that name.
	/// </summary>
	public static T Prefab<T>(string name, Action<T> setup, params string[] nested) where T : Component
	{
		// Setup runs before Fill, so the fields it sets are kept. Nest runs after Fill, so the
		// placeholders it moves already exist.
		T prefab = Engine.MakeAsset(new GameObject(name)).AddComponent<T>();
		if(setup != null)
		{
			setup(prefab);
		}
		Fill(prefab, prefab.transform);
		Nest(prefab, nested);
		return prefab;
	}

	/// <summary>
	/// "field:holder" puts a field's object under another field's object, or under the child of
	/// that name.
	/// </summary>
	public static void Nest(object target, params string[] pairs)
	{
		foreach(string pair in pairs)
		{
			string[] parts = pair.Split(':');
			// If a field named after the holder exists, its value is used. Otherwise the holder is
			// the target's child of that name, which requires the target to be a Component. An
			// unknown holder leaves null, and Of then throws.
			FieldInfo field = target.GetType().GetField(parts[1]);
			object child = target.GetType().GetField(parts[0]).GetValue(target);
			object holder = field != null ? field.GetValue(target) : ((Component)target).transform.Find(parts[1]);
			Of(child).parent = Of(holder);
		}
	}

	private static Transform Of(object o)
	{
		// Accepts either a GameObject or a Component and returns its Transform.
		return o is GameObject go ? go.transform : ((Component)o).transform;
	}

	/// <summary>
	/// Gives each empty widget field (the UI kit's types, button callbacks, transforms, game objects)
	/// of an object a blank object carrying it, named prefix + field and put under holder; a page of
	/// a controller gets a top-level root named after it, and its widgets go under the root with
	/// the page's name as prefix ("mainMenu.playButton").
	/// </summary>
	public static void Fill(object target, Transform holder, string prefix = "")
	{
		// Only public instance fields are considered, so private widgets are left null.
		foreach(FieldInfo field in target.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
		{
			object value = field.GetValue(target);
			Type type = field.FieldType;
			if(value is InterfacePage page)
			{
				// A leading "ui" is dropped and the next letter lowercased, so "uiMainMenu"
				// becomes "mainMenu". An existing root is kept, and a new one is created at the
				// top level.
				string name = field.Name.StartsWith("ui") ? char.ToLower(field.Name[2]) + field.Name.Substring(3) : field.Name;
				if(page.root == null)
				{
					page.root = new GameObject(name);
				}
				Fill(page, page.root.transform, name + ".");
			}
			else if(value == null && !field.IsDefined(typeof(NonSerializedAttribute)) && (type == typeof(GameObject) || type == typeof(Transform) || type == typeof(UIButtonCallback) || (typeof(MonoBehaviour).IsAssignableFrom(type) && type.Assembly == typeof(UILabel).Assembly && type.Namespace == null)))
			{
				GameObject go = new GameObject(prefix + field.Name);
				go.transform.parent = holder;
				// The field receives the new object itself, its Transform, or a new component of
				// the field's type, according to the field's declared type.
				field.SetValue(target, type == typeof(GameObject) ? go : type == typeof(Transform) ? (object)go.transform : go.AddComponent(type));
			}
		}
	}
}
