/*
 * Covers the saved profile and the game UI that reads it. The saved profile includes its
 * PlayerPrefs round trip, refusal of edited text, profile switching and deletion, achievements,
 * bounties paid in bails and the unlocks those bails buy. On the UI side it covers upgrade
 * buttons, page show and hide counting, the game-over fade and fading "new" badges. Setup must run
 * first in each test: it registers a profile controller and a bounty register as Resources, makes
 * profile 0 current and caches both objects. Setting ZBAProfileController.profiles to null drops
 * loaded profiles, so the next GetProfile reads saved data. The save-and-load test confirms this
 * with NotSame. Make, Set and Bounty are scene and data helpers.
 */
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
	public class ProfileAndUiTests
	{
		private ZBAProfileData profile;
		private BountyRegister register;

		/// <summary>
		/// A fresh engine with the profile controller and bounty register as Resources, as the game
		/// loads them, and profile 0 current.
		/// </summary>
		private void Setup(params BountyRegister.BountyItem[] unlocks)
		{
			// Clearing the static profile cache keeps profiles from an earlier test from being
			// served from memory.
			Engine.Reset();
			ZBAProfileController.profiles = null;
			Engine.Build(() =>
			{
				ZBAProfileController controller = new GameObject("ZBAProfileController").AddComponent<ZBAProfileController>();
				controller.salt = "pepper";
				controller.upgradeItems = new List<UpgradeItem>
				{
					new UpgradeItem { name = "Gloves", type = ModifierType.Hands, subType = ModifierSubType.Gloves },
					new UpgradeItem { name = "Helmet", type = ModifierType.Head, subType = ModifierSubType.Helmet },
				};
				controller.machineUnlock = new List<MachineUnlock> { new MachineUnlock { name = "Spin", machineType = MachineType.SpinV2 } };
				Engine.RegisterResource("ZBAProfileController", controller.gameObject);

				BountyRegister bounties = new GameObject("BountyRegister").AddComponent<BountyRegister>();
				bounties.achievementBounties = new List<BountyRegister.AchievementItem>
				{
					new BountyRegister.AchievementItem("[four]", "Four", "Hit four", "Hit four!", 10),
					new BountyRegister.AchievementItem("[bossunlock]", "Boss", "Meet the boss", "Met the boss!", 20),
				};
				// The bail-threshold unlocks passed by a test. Each one pays out when the
				// profile's bails reach its count.
				bounties.unlockBounties = new List<BountyRegister.BountyItem>(unlocks);
				bounties.playerCardRoster = ScriptableObject.CreateInstance<PlayerCardRoster>();
				bounties.playerCardRoster.playerCards = new List<PlayerCardRoster.PlayerCard>
				{
					new PlayerCardRoster.PlayerCard { playerName = "ZAC" },
					new PlayerCardRoster.PlayerCard { playerName = "Ann", playerSurname = "Lee" },
				};
				Engine.RegisterResource("BountyRegister", bounties.gameObject);
			});
			// Selecting index 0 makes its profile current. profile and register are cached for the
			// test's assertions.
			ZBAProfileController.CurrentProfileIndex = 0;
			profile = ZBAProfileController.CurrentProfile;
			register = GlobalObject<BountyRegister>.Instance;
		}

		/// <summary>
		/// Creates a named object with the component, under parent when one is given, so widget
		/// parts sit inside their widget.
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

		private static void Set(object target, string field, object value)
		{
			// GetField returns null for an unknown name, so a misspelt field throws
			// NullReferenceException here rather than being skipped.
			target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
		}

		/// <summary>
		/// count is not public, so it is written through Set. Equipment and machine default to Base
		/// and SpinV1 when a test does not need them.
		/// </summary>
		private static BountyRegister.BountyItem Bounty(BountyRequirement requirement, int count, BountyReward reward, ModifierSubType equipment = ModifierSubType.Base, MachineType machine = MachineType.SpinV1)
		{
			BountyRegister.BountyItem item = new BountyRegister.BountyItem { name = "bounty", description = "Get {0} thing{1}", requirement = requirement, reward = reward, equipmentType = equipment, machineType = machine };
			Set(item, "count", count);
			return item;
		}

		[Fact]
		public void G8_ProfileSurvivesSaveAndLoadAndATamperedOneIsRefused()
		{
			Setup();
			profile.metrics.MetricAdd("Late : X", 3.25f);
			profile.achievements.MetricSet("[first50]", 0.5f);
			profile.activeModifiers.MetricSet("Hands", 4f);
			profile.UnlockCard(1);
			profile.UnlockModifier((int)ModifierSubType.Gloves);
			profile.HideNewModifier((int)ModifierSubType.Gloves);
			profile.UnlockMachine((int)MachineType.SpinV2);
			profile.AddBail();
			profile.AddBail();
			profile.TutorialShown("swipe");
			profile.TutorialsEnabled = false;

			// Dropping the cache makes GetProfile(0) rebuild the profile from what was saved.
			ZBAProfileController.profiles = null;
			ZBAProfileData loaded = ZBAProfileController.GetProfile(0);

			Assert.NotSame(profile, loaded);
			Assert.Equal(3.25f, loaded.metrics.MetricGet("Late : X", 0f));
			Assert.Equal(0.5f, loaded.achievements.MetricGet("[first50]", 0f));
			Assert.Equal(4f, loaded.activeModifiers.MetricGet("Hands", 0f));
			Assert.Equal(new[] { 1 }, loaded.UnlockedCards);
			// 0 is listed though only Gloves was unlocked, so modifier 0 and machine 0 count as
			// unlocked from the start. Cards have no such entry.
			Assert.Equal(new[] { 0, (int)ModifierSubType.Gloves }, loaded.UnlockedModifiers);
			Assert.Equal(new[] { 0, (int)MachineType.SpinV2 }, loaded.UnlockedMachines);
			Assert.True(loaded.ShowingNewCard(1) && loaded.ShowingNewMachine((int)MachineType.SpinV2));
			// Card and machine keep their new flags through the reload, while Gloves had its flag
			// hidden before saving.
			Assert.False(loaded.ShowingNewModifier((int)ModifierSubType.Gloves));
			Assert.Equal(2, loaded.bails);
			Assert.True(loaded.WasTutorialShown("swipe"));
			Assert.False(loaded.TutorialsEnabled);

			// The key is "Profile" plus the index in two digits. The text holds "bails":2, so the
			// edit turns it into 9 bails.
			string saved = PlayerPrefs.GetString("Profile00");
			string tampered = saved.Replace("\"bails\":2", "\"bails\":9");
			// Guards that the replacement really changed the text, so the null result below comes
			// from the edit.
			Assert.NotEqual(saved, tampered);
			PlayerPrefs.SetString("Profile00", tampered);
			ZBAProfileController.profiles = null;
			Assert.Null(ZBAProfileController.GetProfile(0));
		}

		[Fact]
		public void G1_ASwitchSavesTheOutgoingProfileAndADeletedCurrentOneStaysDeleted()
		{
			Setup();
			ZBAProfileController.CurrentProfileIndex = 1;
			ZBAProfileController.CurrentProfileIndex = 0;
			// Metrics are stored with the profile's next save; profile 1 is already loaded.
			profile.metrics.MetricAdd("games", 1f);
			// Switching away saves the outgoing profile 0, which is why its reload has games at 1.
			ZBAProfileController.CurrentProfileIndex = 1;
			ZBAProfileController.profiles = null;
			Assert.Equal(1f, ZBAProfileController.GetProfile(0).metrics.MetricGet("games", 0f));

			// Profile 1 is current when deleted. Switching to 0 afterwards would save the outgoing
			// profile, yet "Profile01" stays absent.
			ZBAProfileController.DeleteProfile(ZBAProfileController.CurrentProfile);
			ZBAProfileController.CurrentProfileIndex = 0;
			Assert.False(PlayerPrefs.HasKey("Profile01"));
		}

		[Fact]
		public void G7_AchievementUnlocksOnceAtItsTotalAndItsWidgetShowsIt()
		{
			Setup();
			List<string> unlocked = new List<string>();
			// Collects titles from unlock messages, to show that each achievement unlocks exactly
			// once.
			Messenger.Listen<MessageAchievementUnlocked>(m => unlocked.Add(m.achievement.title));
			AchievementWidget widget = null;
			Engine.Build(() =>
			{
				widget = Make<AchievementWidget>("Widget");
				widget.title = Make<UILabel>("Title", widget);
				widget.description = Make<UILabel>("Description", widget);
				widget.score = Make<UILabel>("Score", widget);
				widget.image = Make<UITexture>("Image", widget);
				widget.progress = Make<UISprite>("Progress", widget);
			});

			// 3 of a total of 4 stores 3 / 4 = 0.75 as progress and sends no unlock.
			ZBAProfileController.TestAchievement("[four]", 4f, 3f);
			// Setting the number shows the first achievement bounty, "[four]", with its unfinished
			// description and 0.75 fill.
			widget.achievementNumber = 0;
			Assert.Empty(unlocked);
			Assert.Equal(0.75f, profile.achievements.MetricGet("[four]", 0f));
			Assert.Equal("Hit four", widget.description.text);
			Assert.Equal(0.75f, widget.progress.fillAmount);

			// Reaching 4 of 4 unlocks "Four". The later value 1 neither unlocks it again nor
			// lowers the fill, which reads 1 after Validate.
			ZBAProfileController.TestAchievement("[four]", 4f, 4f);
			ZBAProfileController.TestAchievement("[four]", 4f, 1f);
			// Called without a current value, it unlocks "[bossunlock]" at once, and the value 1
			// is saved with the profile.
			ZBAProfileController.TestAchievement("[bossunlock]", 1f);
			widget.Validate();
			Assert.Equal(new[] { "Four", "Boss" }, unlocked);
			Assert.Equal("Hit four!", widget.description.text);
			Assert.Equal(1f, widget.progress.fillAmount);

			ZBAProfileController.profiles = null;
			Assert.Equal(1f, ZBAProfileController.GetProfile(0).achievements.MetricGet("[bossunlock]", 0f));

			// Only two achievement bounties exist, so number 2 deactivates the widget.
			widget.achievementNumber = 2;
			Assert.False(widget.gameObject.activeSelf);
		}

		[Fact]
		public void G7_OverBountyProgressesOnItsMetricAndPaysOneBail()
		{
			Setup();
			register.currentOverBounty = Bounty(BountyRequirement.Boundaries, 2, BountyReward.Bails);
			// The target the over's start reads from the bounty.
			Set(register, "_targetCount", 2);

			// A "singles" metric does not move a Boundaries bounty, so after one Boundaries add
			// the count is 1 and no bail is paid.
			profile.metrics.MetricAdd("singles", 1f);
			profile.metrics.MetricAdd("Boundaries", 1f);
			Assert.Equal(1, register.currentOverCount);
			Assert.Equal(0, profile.bails);

			profile.metrics.MetricAdd("Boundaries", 1f);
			// The second Boundaries add reaches 2, pays one bail and clears the bounty. The third
			// add finds no bounty, so bails stay at 1.
			profile.metrics.MetricAdd("Boundaries", 1f);
			Assert.Equal(1, profile.bails);
			Assert.True(register.bountyComplete);
			Assert.Null(register.currentOverBounty);
		}

		[Fact]
		public void G7_UnlocksArePaidAtTheirBailThresholds()
		{
			Setup(
				Bounty(BountyRequirement.Bails, 2, BountyReward.Equipment, equipment: ModifierSubType.Gloves),
				Bounty(BountyRequirement.Bails, 3, BountyReward.Machine, machine: MachineType.SpinV2));
			BountyRegister.BountyItem over = Bounty(BountyRequirement.Singles, 1, BountyReward.Bails);

			// Each EarnedBail adds a bail. After one bail, neither threshold (2 for Gloves, 3 for
			// SpinV2) is met.
			profile.EarnedBail(over);
			Assert.False(profile.IsModifierUnlocked((int)ModifierSubType.Gloves));

			profile.EarnedBail(over);
			Assert.True(profile.IsModifierUnlocked((int)ModifierSubType.Gloves));
			Assert.True(profile.ShowingNewModifier((int)ModifierSubType.Gloves));
			// The Gloves unlock also sets the "[unlockgloves]" achievement to 1 and marks the
			// modifier as new.
			Assert.Equal(1f, profile.achievements.MetricGet("[unlockgloves]", 0f));
			Assert.False(profile.IsMachineUnlocked(MachineType.SpinV2));

			profile.EarnedBail(over);
			Assert.True(profile.IsMachineUnlocked(MachineType.SpinV2));
			Assert.Equal(3, profile.bails);
		}

		private static UpgradeButton UpgradeButtonFor(ModifierType type, ModifierSubType subType)
		{
			UpgradeButton button = null;
			Engine.Build(() =>
			{
				button = Make<UpgradeButton>(subType.ToString());
				button.modifierType = type;
				button.modifierSubType = subType;
				button.upgradeName = Make<UILabel>("Name", button);
				button.requiredBails = Make<UILabel>("Bails", button);
				button.texture = Make<UITexture>("Image", button);
				button.newItem = Make<UILabel>("New", button);
				// locked is a plain child object. The button shows it while its modifier is not
				// unlocked.
				button.locked = new GameObject("Locked");
				button.locked.transform.parent = button.transform;
			});
			return button;
		}

		[Fact]
		public void G3_AClickOnAnUnlockedUpgradeEquipsItAndOnALockedOneDoesNot()
		{
			Setup(Bounty(BountyRequirement.Bails, 5, BountyReward.Equipment, equipment: ModifierSubType.Helmet));
			profile.UnlockModifier((int)ModifierSubType.Gloves);
			UpgradeButton gloves = UpgradeButtonFor(ModifierType.Hands, ModifierSubType.Gloves);
			UpgradeButton helmet = UpgradeButtonFor(ModifierType.Head, ModifierSubType.Helmet);
			Assert.False(gloves.locked.activeSelf);
			Assert.True(helmet.locked.activeSelf);
			// Helmet's only unlock bounty needs 5 bails, and the button shows that number.
			Assert.Equal("5", helmet.requiredBails.text);

			// Clicking the locked helmet changes nothing. Clicking the unlocked gloves equips
			// them.
			Engine.Click(helmet.gameObject);
			Engine.Click(gloves.gameObject);

			Assert.Equal((float)ModifierSubType.Gloves, profile.activeModifiers.MetricGet("Hands", 0f));
			// Head is never set, so MetricGet returns the -1 default.
			Assert.Equal(-1f, profile.activeModifiers.MetricGet("Head", -1f));
			ZBAProfileController.profiles = null;
			// The equip is saved: a reload still holds the Gloves value under Hands.
			Assert.Equal((float)ModifierSubType.Gloves, ZBAProfileController.GetProfile(0).activeModifiers.MetricGet("Hands", 0f));
		}

		private class CountingPage : InterfacePage
		{
			/// <summary>
			/// Count calls to each page hook. Counts adds whether the page root is active.
			/// </summary>
			public int initialized, shown, connected, hidden;

			public override void InitializePage() { initialized++; }
			public override void ShowPage() { shown++; }
			public override void ConnectButtons() { connected++; }
			public override void HidePage() { hidden++; }

			public string Counts
			{
				get { return string.Format("{0} {1} {2} {3} {4}", initialized, shown, connected, hidden, root.activeSelf); }
			}
		}

		private class Screens
		{
			public CountingPage first = new CountingPage { root = new GameObject("First") };
			public CountingPage second = new CountingPage { root = new GameObject("Second") };
			public List<InterfacePage> pages = new List<InterfacePage>();
		}

		[Fact]
		public void G6_PagesStartHiddenAndShowOrHideOnlyOnce()
		{
			Setup();
			Screens screens = new Screens();

			// Initialize runs once on each page, and both roots start hidden.
			InterfacePage.InitializeController<Screens, CountingPage>(screens, p => p.Initialize());
			Assert.Equal("1 0 0 0 False", screens.first.Counts);
			Assert.Equal("1 0 0 0 False", screens.second.Counts);

			screens.first.Show();
			// A second Show on a shown page runs no hook again.
			screens.first.Show();
			Assert.Equal("1 1 1 0 True", screens.first.Counts);

			InterfacePage.ProcessPages(screens, (CountingPage p) => p.Hide());
			// Hide on a hidden page runs nothing, so first counts one hide and the never-shown
			// second counts none.
			InterfacePage.ProcessPages(screens, (CountingPage p) => p.Hide());
			Assert.Equal("1 1 1 1 False", screens.first.Counts);
			Assert.Equal("1 0 0 0 False", screens.second.Counts);

			screens.first.Show();
			// ConnectButtons runs on every show, not just the first.
			Assert.Equal("1 2 2 1 True", screens.first.Counts);
		}

		[Fact]
		public void GameOverHideFadesTheBackgroundBackToTransparent()
		{
			Setup();
			GameObject hud = new GameObject("Hud");
			hud.SetActive(false);
			HudController.GameOverScreen page = new HudController.GameOverScreen();
			page.controller = hud.AddComponent<HudController>();
			page.gotoMenuButton = Make<UIButtonCallback>("Menu");
			page.retryButton = Make<UIButtonCallback>("Retry");
			page.background = Make<UITexture>("Background");
			// As the game-over page's fade-in leaves it.
			page.background.color = Color.white;

			page.HidePage();
			// The fade is complete within 1.1 s of HidePage.
			Engine.Run(1.1f);

			Assert.Equal(0f, page.background.color.a);
		}

		[Fact]
		public void NewBadgesOfCardsAndMachinesFadeOutOnce()
		{
			Setup();
			// Unlocking a card and a machine marks both as new, so their buttons start with badges
			// showing.
			profile.UnlockCard(0);
			profile.UnlockMachine((int)MachineType.SpinV2);
			CardListButton card = null;
			MachineButton machine = null;
			Engine.Build(() =>
			{
				card = Make<CardListButton>("Card00");
				card.portrait = Make<UITexture>("Portrait", card);
				card.newItem = Make<UILabel>("New", card);
				card.button = Make<UIButtonCallback>("Button", card);

				machine = Make<MachineButton>("Machine");
				machine.machineType = MachineType.SpinV2;
				machine.upgradeName = Make<UILabel>("Name", machine);
				machine.requiredBails = Make<UILabel>("Bails", machine);
				machine.texture = Make<UITexture>("Image", machine);
				machine.shadow = Make<UITexture>("Shadow", machine);
				machine.newItem = Make<UILabel>("New", machine);
				machine.locked = new GameObject("Locked");
			});

			// Within 3.5 s both badges fade to zero alpha and the profile stops flagging them as
			// new.
			Engine.Run(3.5f);

			Assert.False(profile.ShowingNewCard(0));
			Assert.False(profile.ShowingNewMachine((int)MachineType.SpinV2));
			Assert.Equal(0f, card.newItem.color.a);
			Assert.Equal(0f, machine.newItem.color.a);
		}
	}
}
