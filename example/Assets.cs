/*
 * Builds the game's data assets in code and hands them to the engine. Register creates the sound
 * factory, the profile controller and the bounty register as engine assets and registers each
 * under a resource name. Bounties also fills the static roster, which the main menu scene reads.
 * GamePrefabs, Machine and Strokes are called while the game scene is built: they add prefabs to
 * an ObjectFactory, set up each bowling machine and build the stroke table. Most tables are
 * colon-separated strings, split at build time and parsed into enum values by name.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// The project's data assets, as plain values: the Resources the game loads by name, the game
/// scene's prefabs, the animator controllers, the machines' settings and the stroke table. Art and
/// sound are blank.
/// </summary>
public static class Assets
{
	/// <summary>The one card roster, shared by the bounty register and the main menu.</summary>
	public static PlayerCardRoster roster;

	/// <summary>
	/// Scenes.Register calls this before any scene is registered, so the resources and the roster
	/// exist before MainMenu reads Assets.roster.
	/// </summary>
	public static void Register()
	{
		Engine.RegisterResource("SoundFactory", Sounds());
		Engine.RegisterResource("ZBAProfileController", Profiles());
		Engine.RegisterResource("BountyRegister", Bounties());
		VersionInfo version = ScriptableObject.CreateInstance<VersionInfo>();
		version.bundleVersion = "1.0.4";
		version.buildDate = "2014-03-01";
		Engine.RegisterResource("versionInfo", version);
	}

	/// <summary>
	/// Shared by Sounds, Profiles and Bounties. It passes a new object named after its resource
	/// through Engine.MakeAsset and adds one component of type T. It returns the object and hands
	/// the component back through the out parameter, so the caller can fill the component and
	/// register the object.
	/// </summary>
	private static GameObject Asset<T>(string name, out T component) where T : Component
	{
		GameObject go = Engine.MakeAsset(new GameObject(name));
		component = go.AddComponent<T>();
		return go;
	}

	/// <summary>Each sound the game plays, by name, with a blank clip of a set length.</summary>
	private static GameObject Sounds()
	{
		SoundFactory factory;
		GameObject go = Asset("SoundFactory", out factory);
		factory.channels = new List<SoundFactoryChannel> { new SoundFactoryChannel("SoundFX", "soundfx", 1f), new SoundFactoryChannel("Music", "music", 1f) };
		// Each entry is "name:seconds" or "name:seconds:channel". When the channel part is
		// missing, the sound goes to the "SoundFX" channel.
		string[] sounds = { "zacMusicGameLoop:60:Music", "ambience:20", "machineMoving:2", "machineAxis:0.3", "machineLane:0.3", "machineBounce:0.3", "machineFirePneumatic:0.5", "ballHit:0.2", "hitBall:0.5", "batSwingHit:0.3", "batSwingAndMiss:0.4", "shotgunFire:0.6", "crowd4:2", "crowd6:3", "crowdAhh:2", "cardPageSwipe:0.3", "cardRattle:0.4" };
		foreach(string sound in sounds)
		{
			string[] parts = sound.Split(':');
			// InvariantCulture makes "0.3" parse with a dot as the decimal separator, whatever the
			// machine's locale.
			float seconds = float.Parse(parts[1], System.Globalization.CultureInfo.InvariantCulture);
			SoundFactoryPrototype prototype = new SoundFactoryPrototype { name = parts[0], channel = parts.Length > 2 ? parts[2] : "SoundFX" };
			// The length in samples is seconds times 22050, for a mono clip at 22050 Hz. For
			// example, "ballHit:0.2" gives 4410 samples and the 60-second music loop gives
			// 1,323,000. The cast to int truncates any fraction.
			prototype.clips.Add(AudioClip.Create(parts[0], (int)(seconds * 22050), 1, 22050, false));
			factory.factoryPrototypes.Add(prototype);
		}
		return go;
	}

	private static GameObject Profiles()
	{
		ZBAProfileController profiles;
		GameObject go = Asset("ZBAProfileController", out profiles);
		// Each entry is "name:slot:subtype". The slot is parsed as a ModifierType and the subtype
		// as a ModifierSubType, so both must match enum member names exactly, or Parse throws.
		string[] items = { "Heavy Bat:Bat:BatHeavy", "Paddle Bat:Bat:BatPaddle", "Swift Bat:Bat:BatSwift", "Gloves:Hands:Gloves", "Helmet:Head:Helmet", "Pads:Legs:Pads" };
		foreach(string item in items)
		{
			string[] parts = item.Split(':');
			profiles.upgradeItems.Add(new UpgradeItem { name = parts[0], type = Parse<ModifierType>(parts[1]), subType = Parse<ModifierSubType>(parts[2]) });
		}
		// One unlock entry is added per MachineType value, in the order Enum.GetValues returns
		// them.
		foreach(MachineType type in Enum.GetValues(typeof(MachineType)))
		{
			// Every "V" in the enum name becomes " Mk ", so SpinV2 is shown as "Spin Mk 2", while
			// Boss has no V and keeps its name.
			profiles.machineUnlock.Add(new MachineUnlock { name = type.ToString().Replace("V", " Mk "), machineType = type });
		}
		return go;
	}

	private static GameObject Bounties()
	{
		BountyRegister register;
		GameObject go = Asset("BountyRegister", out register);
		// For over bounties, maxCount is larger than count, so Bounty marks each one random. For
		// example, "Run spree" has a count of 6 and a maxCount of 10.
		register.overBounties.Add(Bounty("Run spree", "Score {0} run{1} this over", BountyRequirement.Runs, BountyReward.Bails, 6, 10));
		register.overBounties.Add(Bounty("Boundary", "Reach the boundary {0} time{1} this over", BountyRequirement.Boundaries, BountyReward.Bails, 1, 2));
		register.overBounties.Add(Bounty("Quick singles", "Score {0} run{1} in ones and twos", BountyRequirement.Singles, BountyReward.Bails, 2, 3));
		// Each entry is "bails:reward:subtype:text". The subtype is empty for the ZacCard and
		// CardRandom rewards, and the text serves as both the name and the description.
		string[] unlocks = { "1:Equipment:Gloves:Gloves for a wider sweet spot", "1:ZacCard::Zac's own player card", "2:Machine:SpinV2:The Spin Mk 2 machine", "3:CardRandom::A new player card", "4:Equipment:Helmet:A helmet", "5:Machine:SwingV1:The Swing Mk 1 machine", "6:Equipment:BatPaddle:The paddle bat", "7:CardRandom::A new player card", "8:Machine:SwingV2:The Swing Mk 2 machine", "9:Equipment:Pads:Leg pads", "10:Machine:FastV1:The Fast Mk 1 machine", "11:CardRandom::A new player card", "12:Equipment:BatSwift:The swift bat", "14:Machine:SpinV3:The Spin Mk 3 machine", "16:Machine:SwingV3:The Swing Mk 3 machine", "18:Machine:FastV2:The Fast Mk 2 machine", "20:Equipment:BatHeavy:The heavy bat", "22:Machine:FastV3:The Fast Mk 3 machine", "25:Machine:Boss:The boss machine" };
		foreach(string unlock in unlocks)
		{
			string[] parts = unlock.Split(':');
			// Unlock bounties require bails: the first field becomes count and maxCount is 0, so
			// random is false. For example, "25:Machine:Boss:..." needs a count of 25.
			BountyRegister.BountyItem item = Bounty(parts[3], parts[3], BountyRequirement.Bails, Parse<BountyReward>(parts[1]), int.Parse(parts[0]), 0);
			// The subtype is parsed only for Equipment and Machine rewards. The card rewards carry
			// an empty subtype, and Enum.Parse would throw on an empty string.
			if(item.reward == BountyReward.Equipment)
			{
				item.equipmentType = Parse<ModifierSubType>(parts[2]);
			}
			if(item.reward == BountyReward.Machine)
			{
				item.machineType = Parse<MachineType>(parts[2]);
			}
			register.unlockBounties.Add(item);
		}
		// Each entry is "id:title:description:message". Splitting on ':' assumes no part contains
		// a colon of its own.
		string[] achievements =
		{
			"firstruns:Off the mark:Score your first runs:You scored your first runs!", "first50:Half century:Score 50 runs in a game:50 runs in a game!",
			"first100:Century:Score 100 runs in a game:A century!", "first200:Double century:Score 200 runs in a game:A double century!",
			"t20360:Big hitter:Score 360 runs in a game:360 runs in a game!", "career1000:Thousand club:Score 1000 career runs:1000 career runs!",
			"career5000:Veteran:Score 5000 career runs:5000 career runs!", "career10000:Legend:Score 10000 career runs:10000 career runs!",
			"upgradebat1:Paddle power:Unlock the paddle bat:Paddle bat unlocked!", "upgradebat2:Swift strokes:Unlock the swift bat:Swift bat unlocked!",
			"upgradebat3:Heavy hitter:Unlock the heavy bat:Heavy bat unlocked!", "unlockgloves:Safe hands:Unlock the gloves:Gloves unlocked!",
			"unlockhelmet:Head first:Unlock the helmet:Helmet unlocked!", "unlockpads:Padded up:Unlock the pads:Pads unlocked!",
			"unlockall:Fully kitted:Unlock all equipment:All equipment unlocked!", "level2unlock:Second level:Unlock every Mk 2 machine:Every Mk 2 machine unlocked!",
			"level3unlock:Third level:Unlock every Mk 3 machine:Every Mk 3 machine unlocked!", "bossunlock:Boss fight:Unlock the boss machine:Boss machine unlocked!",
			"allcards:Collector:Unlock every player card:Every player card unlocked!", "scoreallballs:No dots:Score off every ball of an over:Scored off every ball of an over!",
			"boundaryeveryball:Boundary over:Hit a boundary off every ball of an over:A boundary off every ball!", "sixeveryball:Six sixes:Hit a six off every ball of an over:Six sixes!",
			"noloss:Not out:Finish a game without losing a wicket:A game without losing a wicket!", "firstover:Over and out:Complete your first over:First over complete!",
			"nelson:Nelson:Have 111 runs at the end of an over:111 at the end of an over!"
		};
		foreach(string achievement in achievements)
		{
			string[] parts = achievement.Split(':');
			// The id is stored in square brackets, so "first50" becomes "[first50]". Every
			// achievement gets the same final argument, 10.
			register.achievementBounties.Add(new BountyRegister.AchievementItem("[" + parts[0] + "]", parts[1], parts[2], parts[3], 10));
		}
		// The roster is created here, not in Register, and kept in the static field. The register
		// and the main menu therefore share the same instance.
		roster = ScriptableObject.CreateInstance<PlayerCardRoster>();
		roster.playerCards = new List<PlayerCardRoster.PlayerCard>();
		// Each entry is "name:surname:nickname:role". The first card's surname is empty.
		string[] cards = { "ZAC::Zac:Batsman", "Alf:Barrow:Barrel:Bowler", "Cyril:Dunn:Doc:All-rounder", "Edna:Finch:Birdie:Wicket keeper", "Gus:Hale:Gusty:Bowler", "Ida:Jones:Jonesy:Batsman", "Ken:Lamb:Lamby:Batsman", "Mae:Nash:Flash:Bowler", "Otto:Penn:Nib:All-rounder", "Quinn:Rowe:Oars:Batsman", "Sid:Tate:Tater:Bowler", "Una:Vale:Veil:Wicket keeper" };
		for(int i = 0; i < cards.Length; i++)
		{
			string[] parts = cards[i].Split(':');
			// The birth date and playing styles come from the index i. For example, i = 3 gives
			// day 7, month 4, year 1963, "Left hand" batting (i is odd) and "Spin" bowling (3 % 3
			// == 0). With twelve cards, the months run from 1 to 12 and the days from 1 to 23.
			roster.playerCards.Add(new PlayerCardRoster.PlayerCard { playerName = parts[0], playerSurname = parts[1], playerNickName = parts[2], playerRole = parts[3], birthDay = 1 + i * 2, birthMonth = 1 + i, birthYear = 1960 + i, battingStyle = i % 2 == 0 ? "Right hand" : "Left hand", bowlingStyle = i % 3 == 0 ? "Spin" : "Pace", anecdote = "Once hit a ball clean out of the ground.", probability = 1f });
		}
		register.playerCardRoster = roster;
		return go;
	}

	/// <summary>
	/// Sets name, description, requirement and reward directly. It writes count and maxCount by
	/// reflection, through non-public instance fields with those exact names. If either field is
	/// renamed, GetField returns null and the SetValue call throws. random is true only when
	/// maxCount exceeds count.
	/// </summary>
	private static BountyRegister.BountyItem Bounty(string name, string description, BountyRequirement requirement, BountyReward reward, int count, int maxCount)
	{
		BountyRegister.BountyItem item = new BountyRegister.BountyItem { name = name, description = description, requirement = requirement, reward = reward, random = maxCount > count };
		foreach(KeyValuePair<string, int> field in new Dictionary<string, int> { { "count", count }, { "maxCount", maxCount } })
		{
			typeof(BountyRegister.BountyItem).GetField(field.Key, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(item, field.Value);
		}
		return item;
	}

	/// <summary>
	/// Enum.Parse is case-sensitive here and throws on an unknown or empty name.
	/// </summary>
	private static T Parse<T>(string name)
	{
		return (T)Enum.Parse(typeof(T), name);
	}

	/// <summary>
	/// The game scene's prefabs, by the names the code spawns: the batter (animator, one piece of
	/// equipment per slot and subtype, the bat's attachment point), the balls, the markers and the
	/// effects.
	/// </summary>
	public static void GamePrefabs(ObjectFactory factory, Camera uiCamera)
	{
		// The batter prefab is registered under the name "Zac" and carries the Animator that the
		// controller below drives.
		Animator zac = Prefab<Animator>(factory, "Zac");
		// From idle, the batter goes to waiting when "shot" equals -2, to out when "out" equals 1,
		// to stroke when "playShot" is set and to shoot on the "shotgun" trigger. Waiting returns
		// to idle once "shot" is above -1.5, and out returns when "out" equals 0. Stroke and shoot
		// are non-looping and each carries an unconditioned transition back to idle with the value
		// 1.
		zac.runtimeAnimatorController = new AnimatorController("Zac", new AnimatorLayer("Base Layer",
			new AnimatorState("idle", 2f, true, When("waiting", "shot", AnimatorConditionMode.Equals, -2f), When("out", "out", AnimatorConditionMode.Equals, 1f), When("stroke", "playShot", AnimatorConditionMode.If, 0f), When("shoot", "shotgun", AnimatorConditionMode.Trigger, 0f)),
			new AnimatorState("waiting", 2f, true, When("idle", "shot", AnimatorConditionMode.Greater, -1.5f)),
			new AnimatorState("stroke", 0.4f, false, new AnimatorTransition("idle", 1f)),
			new AnimatorState("shoot", 0.3f, false, new AnimatorTransition("idle", 1f)),
			new AnimatorState("out", 2f, true, When("idle", "out", AnimatorConditionMode.Equals, 0f))));
		// Each entry is "slot:subtype:scale". It makes a child such as "Bat.BatHeavy" under the
		// batter. Each slot has a "Base" piece with a scale of 1.
		string[] equipment = { "Bat:Base:1", "Bat:BatHeavy:1.1", "Bat:BatPaddle:1.2", "Bat:BatSwift:1.15", "Hands:Base:1", "Hands:Gloves:1.25", "Head:Base:1", "Head:Helmet:1.1", "Legs:Base:1", "Legs:Pads:1.1" };
		foreach(string piece in equipment)
		{
			string[] parts = piece.Split(':');
			ZacModifier modifier = Scenes.Make<ZacModifier>(parts[0] + "." + parts[1], zac);
			modifier.type = Parse<ModifierType>(parts[0]);
			modifier.subType = Parse<ModifierSubType>(parts[1]);
			float wider = float.Parse(parts[2], System.Globalization.CultureInfo.InvariantCulture);
			// All four early and all four late entries get the same scale. For example, the gloves
			// widen every tier by 1.25 and the heavy bat by 1.1.
			for(int i = 0; i < 4; i++)
			{
				modifier.hitZoneModifier.early[i] = wider;
				modifier.hitZoneModifier.late[i] = wider;
			}
		}
		Scenes.Make<AttachmentPoint>("bat", zac);

		// All five ball variants are the same apart from their names. The hit sound "hitBall" is
		// one of the clips registered in Sounds, and the "ballHitEffect" prefab is registered a
		// few lines below.
		foreach(string name in new[] { "CricketBall", "CricketBallHigh", "CricketBallBeginner", "CricketBallHighBeginner", "CricketBallTutorial" })
		{
			CricketBall ball = Prefab<CricketBall>(factory, name);
			ball.gameObject.AddComponent<Rigidbody>();
			ball.hitSound = "hitBall";
			ball.hitEffect = "ballHitEffect";
		}
		BallIndicator indicator = Prefab<BallIndicator>(factory, "BowlingIndicator");
		indicator.graphic = Scenes.Make<Transform>("graphic", indicator);
		indicator.scale = 1f;
		indicator.scaleVariance = 0.2f;
		indicator.scaleRate = 6f;
		indicator.rotationRate = 180f;
		Explosion bomb = Prefab<Explosion>(factory, "bombHit");
		bomb.shockwave = Scenes.Make<Transform>("shockwave", bomb);
		bomb.shockwaveRenderer = bomb.shockwave.gameObject.AddComponent<MeshRenderer>();
		bomb.shockwaveRenderer.sharedMaterial = new Material("Shockwave");
		SwipeTrail trail = Prefab<SwipeTrail>(factory, "SwipeTrail");
		trail.line = trail.gameObject.AddComponent<LineRenderer>();
		trail.uiCamera = uiCamera;
		// These prefabs carry nothing but their Transform, so only their names matter.
		foreach(string name in new[] { "Wickets", "ballBounceOnPitch", "pneumaticPuff", "machineFire", "ballHitEffect" })
		{
			Prefab<Transform>(factory, name);
		}
		// Categories: the batter, the wickets and the swipe trail stay (0); balls and their markers
		// go at a reset (1, "World"); effects go at a new game (2, "Effects").
		foreach(ObjectFactory.ObjectFactoryPrototype prototype in factory.factoryPrototypes)
		{
			// The test runs over every prototype in the factory, including any added before this
			// call. A name not listed here falls to category 2. StartsWith also catches
			// "CricketBallTutorial" and the other ball variants.
			prototype.category = prototype.name.StartsWith("CricketBall") || prototype.name == "BowlingIndicator" || prototype.name == "ballBounceOnPitch" ? 1 : prototype.name == "Zac" || prototype.name == "Wickets" || prototype.name == "SwipeTrail" ? 0 : 2;
		}
	}

	/// <summary>
	/// The object is made an engine asset and registered as a prefab prototype before the component
	/// is added. The caller gets the component back to configure it.
	/// </summary>
	private static T Prefab<T>(ObjectFactory factory, string name) where T : Component
	{
		GameObject prefab = Engine.MakeAsset(new GameObject(name));
		factory.factoryPrototypes.Add(new ObjectFactory.ObjectFactoryPrototype(prefab) { isPrefab = true });
		return prefab.AddComponent<T>();
	}

	/// <summary>
	/// Builds a transition to the named state, guarded by a single condition on one parameter.
	/// </summary>
	private static AnimatorTransition When(string state, string parameter, AnimatorConditionMode mode, float value)
	{
		return new AnimatorTransition(state, new AnimatorCondition(parameter, mode, value));
	}

	/// <summary>
	/// Built lazily on the first call to Machine, then shared by every machine's Animator.
	/// </summary>
	private static AnimatorController machineController;

	/// <summary>
	/// A machine of the given type: animator (layer 1 "Shoot" plays "Shot" when "shot" is set),
	/// aims at once, where its balls go, and its timing windows, narrower at the higher levels.
	/// </summary>
	public static BowlingMachine Machine(BowlingMachine machine, MachineType type)
	{
		// The same "still" state object is reused for four of the five layers. Layer 1 is "Shoot",
		// whose empty state moves to "Shot" when the "shot" parameter is set and returns to empty
		// afterwards.
		if(machineController == null)
		{
			AnimatorState still = new AnimatorState("idle", 1f, true);
			machineController = new AnimatorController("Machine", new AnimatorLayer("Base Layer", still),
				new AnimatorLayer("Shoot", new AnimatorState("empty", 1f, true, When("Shot", "shot", AnimatorConditionMode.If, 0f)), new AnimatorState("Shot", 0.5f, false, new AnimatorTransition("empty", 1f))),
				new AnimatorLayer("Aim", still), new AnimatorLayer("Move", still), new AnimatorLayer("Nozzle", still));
		}
		machine.type = type;
		machine.animator = machine.gameObject.AddComponent<Animator>();
		machine.animator.runtimeAnimatorController = machineController;
		machine.mecanimStates = machine.gameObject.AddComponent<MecanimStates>();
		machine.mecanimStates.animator = machine.animator;
		machine.ballOrigin = Scenes.Make<Transform>("ballOrigin", machine);
		machine.ballOrigin.localPosition = new Vector3(0f, 1f, 0.5f);
		machine.fireEffect = "machineFire";
		machine.aimTime = 0f;
		// Each of the three lists has three entries that sum to 1 (0.3 + 0.4 + 0.3, 0.3 + 0.5 +
		// 0.2, 0.25 + 0.5 + 0.25).
		machine.laneProbabilities = new List<float> { 0.3f, 0.4f, 0.3f };
		machine.axisProbabilities = new List<float> { 0.3f, 0.5f, 0.2f };
		machine.bounceProbabilities = new List<float> { 0.25f, 0.5f, 0.25f };
		// The scale depends on the enum's underlying value modulo 3. For a value where that
		// remainder is 2, the scale is 1 - 0.3 = 0.7, and the tiers become 0.63, 0.455, 0.28 and
		// 0.14. Boss always gets 0.5.
		float windowScale = type == MachineType.Boss ? 0.5f : 1f - 0.15f * ((int)type % 3);
		machine.hitZone = new HitZone(1f) { earlyRange = -0.7f, lateRange = 0.9f };
		float[] tiers = { 0.9f, 0.65f, 0.4f, 0.2f };
		// Indexes 0 to 3 are written in both arrays, so each must hold at least four entries.
		// Early and late get the same width for each tier.
		for(int i = 0; i < 4; i++)
		{
			machine.hitZone.early[i] = tiers[i] * windowScale;
			machine.hitZone.late[i] = tiers[i] * windowScale;
		}
		return machine;
	}

	/// <summary>
	/// The stroke table: a swipe toward the ball's area or a neighbouring one is a valid shot; a
	/// ball out of reach has none.
	/// </summary>
	public static InputMatrix Strokes()
	{
		// The list is indexed by swipe area, from 0 to 8. Block appears at both index 4 and index
		// 7.
		ZacBattingPosture[] postures = { ZacBattingPosture.Hook, ZacBattingPosture.LoftDrive, ZacBattingPosture.Pull, ZacBattingPosture.SquareCut, ZacBattingPosture.Block, ZacBattingPosture.CoverDrive, ZacBattingPosture.Sweep, ZacBattingPosture.Block, ZacBattingPosture.RunDown };
		InputMatrix matrix = new InputMatrix { areas = new List<InputMatrix.AreaDefinition>() };
		// The ball loop includes Area.Invalid, but the swipe loop stops before it. So there is one
		// more area definition than swipe directions, and Area.Invalid must not exceed the
		// postures' length of nine.
		for(int ball = 0; ball <= (int)Area.Invalid; ball++)
		{
			InputMatrix.AreaDefinition area = new InputMatrix.AreaDefinition { area = (Area)ball, strokes = new List<InputMatrix.StrokeDefinition>() };
			for(int swipe = 0; swipe < (int)Area.Invalid; swipe++)
			{
				// A swipe is valid when its row (index / 3) and its column (index % 3) each lie
				// within one of the ball's. Ball 4 accepts all nine swipes, ball 0 accepts swipes
				// 0, 1, 3 and 4, and the Invalid area accepts none.
				bool near = ball < (int)Area.Invalid && Math.Abs(ball / 3 - swipe / 3) <= 1 && Math.Abs(ball % 3 - swipe % 3) <= 1;
				// The angle comes from the swipe's column: column 0 gives -30, column 1 gives 0
				// and column 2 gives 30. For example, swipe 5 turns the batter 30 degrees.
				area.strokes.Add(new InputMatrix.StrokeDefinition { inputDirection = (Area)swipe, posture = postures[swipe], isValidShot = near, zacAngle = (swipe % 3 - 1) * 30f });
			}
			matrix.areas.Add(area);
		}
		return matrix;
	}
}
