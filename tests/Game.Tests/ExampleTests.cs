/*
 * Plays the example's recorded sessions through Program.Start and Program.Command with the console
 * redirected into a string, then checks both the printed text and the game's own statics and saved
 * profile. Each test calls Play. Play clears the captured screen, puts the game's statics back to
 * their starting values, starts the program against this instance's temp prefs file, and feeds
 * session lines until the marker comment of a later job. The constructor and Dispose bracket every
 * test: the console is swapped in and restored, and the engine, statics and prefs file are reset
 * so the next test starts as a new process would.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// The game's jobs (G1-G8) as a player runs them: the example's sessions (example/*.txt) played
	/// through Program.Start and Program.Command, checked on what the screen printed and on the
	/// game's own state.
	/// </summary>
	public class ExampleTests : IDisposable
	{
		/// <summary>
		/// A per-instance file, and xUnit builds a new instance for each test, so one test's saved
		/// profiles are never read by another; the Guid in N format is 32 hex digits with no
		/// dashes.
		/// </summary>
		private readonly string prefs = Path.Combine(Path.GetTempPath(), "example-tests-" + Guid.NewGuid().ToString("N") + ".prefs");
		private readonly StringWriter screen = new StringWriter();
		/// <summary>
		/// Field initializers run before the constructor body, so this is the real console, kept
		/// for Dispose to restore.
		/// </summary>
		private readonly TextWriter console = System.Console.Out;

		public ExampleTests()
		{
			// From here on, everything the game prints lands in screen, which Play reads back as
			// the test's view of the display.
			System.Console.SetOut(screen);
		}

		/// <summary>Leaves the engine as a new process finds it, for the tests that follow.</summary>
		public void Dispose()
		{
			System.Console.SetOut(console);
			NewProcess();
			Engine.Reset();
			// File.Delete does nothing when the file was never written, so tests that never save
			// still dispose without error.
			File.Delete(prefs);
		}

		private static string Session(string name, [CallerFilePath] string here = "")
		{
			// CallerFilePath is filled in at compile time with this source file's path, so
			// sessions resolve to tests/Game.Tests/../../example/name whatever the working
			// directory is.
			return Path.Combine(Path.GetDirectoryName(here), "..", "..", "example", name);
		}

		/// <summary>Starts the example and plays a session up to the comment line "# stop".</summary>
		private string Play(string session, string stop = null)
		{
			// Only earlier captures are cleared, so a second Play in one test (as in G8) returns
			// just that run's output.
			screen.GetStringBuilder().Clear();
			NewProcess();
			Program.Start(prefs);
			foreach(string line in File.ReadLines(Session(session)))
			{
				// A marker such as "# G4" ends playback before that line, so the returned text
				// covers the jobs before it; with stop null the whole file plays.
				if(stop != null && line.StartsWith("# " + stop))
				{
					break;
				}
				// Every other line goes to Command, other comment lines included, and the screen
				// is printed after each one so each step's widget states appear in the captured
				// text.
				Program.Command(line);
				Program.PrintScreen();
			}
			// The test fails if the engine caught any exception during the session, even when the
			// printed output looks right.
			Assert.Empty(Engine.exceptions);
			return screen.ToString();
		}

		/// <summary>
		/// A second start in the same process (tests) begins as a new process would: no objects left
		/// over, and the game's statics that earlier runs change back at their starting values.
		/// </summary>
		private static void NewProcess()
		{
			// Flat triples of type, field name and starting value; the loop reads them three at a
			// time.
			object[] statics =
			{
				typeof(Messenger), "appClosing", false, typeof(BBJuice), "appClosing", false, typeof(ObjectFactory), "appClosing", false,
				typeof(ObjectFactory), "proxies", null, typeof(GameController), "paused", false, typeof(VersionInfo), "_instance", null,
				typeof(ZBAProfileController), "profiles", null, typeof(BowlEvent), "current", null, typeof(CricketBall), "currentBall", null,
				typeof(TutorialInfo), "current", null,
			};
			for(int i = 0; i < statics.Length; i += 3)
			{
				FieldInfo field = null;
				// The loop walks up base types because GetField with Static never returns private
				// statics declared on a base class; the search stops at the first type that
				// declares the name.
				for(Type type = (Type)statics[i]; field == null && type != null; type = type.BaseType)
				{
					field = type.GetField((string)statics[i + 1], BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
				}
				field.SetValue(null, statics[i + 2]);
			}
		}

		private static int Count(string text, string part)
		{
			// Splitting on the substring yields one more piece than there are matches: "a|b|c"
			// split on "|" gives three pieces, so 2.
			return text.Split(part).Length - 1;
		}

		[Fact]
		public void G1_AProfileIsCreatedSelectedAndDeleted()
		{
			// Playback stops before G2, so only profile creation, selection and deletion have run;
			// profile 1 must have been loaded and be gone again, leaving slot 00 selected.
			string shown = Play("first-run.txt", "G2");
			Assert.Contains("Loading profile 1", shown);
			Assert.False(PlayerPrefs.HasKey("Profile01"));
			Assert.True(PlayerPrefs.HasKey("Profile00"));
			Assert.Equal(0, ZBAProfileController.CurrentProfileIndex);
			Assert.Contains("[mainMenu.numCards] 0", shown);
		}

		[Fact]
		public void G2_EveryMainMenuScreenOpensAndItsBackButtonReturns()
		{
			string shown = Play("first-run.txt", "G4");
			foreach(string page in new[] { "upgradeScreen", "achievementsMenu", "playerCardListMenu", "optionsMenu", "helpScreen" })
			{
				Assert.Contains("[" + page + "] shown", shown);
				Assert.Contains("[" + page + "] hidden", shown);
			}
			// Exactly eight main-menu showings are required, so adding or removing a menu visit in
			// the session changes this count.
			Assert.Equal(8, Count(shown, "[mainMenu] shown"));
			Assert.Contains("[requiredBails] 1", shown);
			Assert.Contains("[upgradeName] Spin Mk 2", shown);
			Assert.Contains("[title] Thousand club", shown);
			Assert.Contains("[games.label] Games", shown);
			Assert.Contains("Unlocked 0 of 12 player cards", shown);
			Assert.Contains("[optionsMenu.version] 1.0.4", shown);
		}

		[Fact]
		public void G4_PlayFadesFillsTheLoadersBarAndStartsTheGame()
		{
			string shown = Play("first-run.txt", "G5");
			Assert.Contains("[UICamera] fading", shown);
			Assert.Contains("[loadingBar] fill 0.45", shown);
			Assert.Contains("[loadingBar] fill 0.93", shown);
			Assert.Contains("[LoaderCamera] faded in", shown);
			// loadedLevelName is a static on the engine's Application, so it holds the last scene
			// the session loaded.
			Assert.Equal("GameScene", Application.loadedLevelName);
			Assert.NotNull(GameController.Instance);
		}

		[Fact]
		public void G5_AMatchIsPlayed()
		{
			string shown = Play("first-run.txt", "G6");
			Assert.Contains("[play.score] 6", shown);
			Assert.Contains("[play.score] 4", shown);
			Assert.Contains("[bowledOut.hint] Too Early!", shown);
			Assert.Contains("[play.hint] Too Late!", shown);
			Assert.Contains("[play.hint] Wrong Shot!", shown);
			Assert.Contains("[bowledOut.message] YOU'RE OUT!", shown);
			Assert.Contains("Shot:Score6", shown);
			Assert.True(GameController.Instance.GameOver);
			Assert.Equal(3, GameController.Wickets);
			Assert.Equal(2, GameController.Overs);
			Assert.Equal(64, GameController.Runs);
		}

		[Fact]
		public void G6_TheHudShowsTheGameAndPauseGameOverRetryAndQuitWork()
		{
			string shown = Play("first-run.txt", "G7");
			foreach(string label in new[] { "inPlay.runs] 6", "inPlay.overs] 1", "inPlay.overBalls] 3", "inPlay.wickets] 2", "inPlay.rate] 28.0", "ball04] W", "inPlay.power] fill 1.00", "play.score] 6", "achievement.achievementName] Off the mark", "gameOver.totalText] 64", "gameOver.wicketsText] 3", "gameOver.oversText] 2", "gameOver.rateText] 22.6", "gameOver.remainingText] 3" })
			{
				Assert.Contains("[" + label, shown);
			}
			Assert.Contains("[pause.help] shown", shown);
			Assert.Contains("[pause.help] hidden", shown);
			Assert.Contains("[gameOver] hidden", shown);
			// Count demands exactly two RESET lines, so any extra reset played before G7 fails
			// this check.
			Assert.Equal(2, Count(shown, "RESET"));
			Assert.Equal("MainMenu", Application.loadedLevelName);
			// Positions in the captured text are compared: the last main-menu showing must come
			// after the last pause hide, so leaving from pause ends on the menu.
			Assert.True(shown.LastIndexOf("[mainMenu] shown") > shown.LastIndexOf("[pause] hidden"));
		}

		[Fact]
		public void G7_ABountyIsOfferedAndPaidAndAnAchievementAnnounced()
		{
			// In the session, G3's marker follows G7's, so stopping at G3 plays everything through
			// the bounty, the unlock and the achievement.
			string shown = Play("first-run.txt", "G3");
			Assert.Contains("[bounty.bountyMessage] Score 3 runs in ones and twos", shown);
			Assert.Contains("BOUNTY: Score 3 runs in ones and twos", shown);
			Assert.Contains("[play.bails] 1", shown);
			Assert.Contains("UNLOCK: Gloves for a wider sweet spot", shown);
			Assert.Contains("ACHIEVEMENT: Gloves unlocked!", shown);
			Assert.Contains("[pickACard.playerName] ZAC", shown);
			ZBAProfileData profile = ZBAProfileController.CurrentProfile;
			Assert.Equal(1, profile.bails);
			// The cast passes the enum's integer value as the modifier index the profile checks.
			Assert.True(profile.IsModifierUnlocked((int)ModifierSubType.Gloves) && profile.IsCardUnlocked(0));
			// MetricGet returns the given default of 0 for a metric never set, so 1 shows the
			// gloves achievement was recorded.
			Assert.Equal(1f, profile.achievements.MetricGet("[unlockgloves]", 0f));
		}

		[Fact]
		public void G3_AnEquippedUpgradeIsWornInTheNextGame()
		{
			// No stop marker, so the whole session plays and ends in the next game, where the
			// equipped gloves are checked.
			Play("first-run.txt");
			// The Hands slot's active modifier is stored as the enum value in float form.
			Assert.Equal((float)ModifierSubType.Gloves, ZBAProfileController.CurrentProfile.activeModifiers.MetricGet("Hands", 0f));
			ZacModifier[] worn = UnityEngine.Object.FindObjectsOfType<ZacModifier>();
			Assert.Contains(worn, m => m.subType == ModifierSubType.Gloves);
			Assert.DoesNotContain(worn, m => m.type == ModifierType.Hands && m.subType == ModifierSubType.Base);
			// Four modifiers must be in the scene in all, with gloves in place of the base hands.
			Assert.Equal(4, worn.Length);
		}

		[Fact]
		public void G8_ASecondRunFindsTheProfileAndAnEditedOneIsRefused()
		{
			// The first run stops at G2; second-run.txt then plays against the same prefs file, as
			// a relaunch would.
			Play("first-run.txt", "G2");
			Engine.Quit();
			string shown = Play("second-run.txt");
			Assert.Equal(1, Count(shown, "[bails] 0"));
			Assert.Contains("[mainMenu.numCards] 0", shown);
			Engine.Quit();

			// The saved JSON text is edited directly, changing bails from 0 to 9 outside the game,
			// so the next start must detect the edit.
			File.WriteAllText(prefs, File.ReadAllText(prefs).Replace("\"bails\":0", "\"bails\":9"));
			screen.GetStringBuilder().Clear();
			NewProcess();
			// Start is called by hand rather than through Play, so no session commands follow and
			// the checks read only what Start printed.
			Program.Start(prefs);
			Assert.Contains("Profile [Profile00] has been tampered with", screen.ToString());
			Assert.DoesNotContain("[bails]", screen.ToString());
		}
	}
}
