/*
 * Runs a cricket-style batting game. A hierarchical state machine, built in Awake, moves through
 * intro, waiting, normal and shotgun overs, an out sequence and game over. Signals reach it from
 * Messenger handlers, swipe callbacks and the state entry actions themselves. Runs, wickets,
 * overs, balls in the current over and power level are instance fields exposed through static
 * properties that read Instance, so Awake must run before any of them is read. A reset clears
 * these values, restarts the state machine and rebuilds the machine lineup from the profile's
 * unlocked machines.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Linq;
using System.Collections.Generic;

public class GameController : MonoBehaviour
{
	public const float DEFAULT_SHOTGUN_POWER = 0f;

	public SwipeGesture swipe;
	public SwipeTrailController swipeTrail;
	public Camera uiCamera;

	public Announcements announcements;

	/// <summary>
	/// machineLineup is the per-game order of machines, rebuilt by BuildMachineLineup from
	/// machines, which is indexed by the profile's unlocked machine ids.
	/// </summary>
	public List<BowlingMachine> machineLineup;
	public List<BowlingMachine> machines;

	/// <summary>
	/// Cleared directly in HandleResetGame, bypassing the clamp, because the lineup is rebuilt
	/// right after that.
	/// </summary>
	private int _currentMachineIndex = 0;
    public int currentMachineIndex {
        get {
            return _currentMachineIndex;
        }
        set {
            // Clamped to the lineup's index range; for example, 7 with five machines gives 4.
            _currentMachineIndex = Mathf.Clamp(value, 0, machineLineup.Count - 1);
        }
    }

    public BowlingMachine currentMachine {
        get {
            return machineLineup[currentMachineIndex];
        }
    }

	public TutorialInfo gameTutorial;
	public TutorialInfo shotgunTutorial;
	public TutorialInfo bountyTutorial;

	/// <summary>
	/// Balls bowled in the current over. HandleBowlCompleted increments it, and OverEnter or
	/// ShotgunOverEnter set it back to 0 when they roll over a finished over.
	/// </summary>
	private int overBalls = 0;
	public int numOverBalls = 6;

	private int overs;
	private int runs;
	private int wickets;

	/// <summary>
	/// Set by PlayerReadyEnter or ShotgunReadyEnter just before each ball is bowled.
	/// </summary>
	static float aimTime = 0f;
	public static float AimTime {
		get {
			return aimTime;
		}
		protected set {
			aimTime = value;
		}
	}
	
	[Range(0f, 1f)]
	[SerializeField]
	private float powerLevel;
	public static float PowerLevel {
		get {
			return GameController.Instance.powerLevel;
		}
		set {
			GameController.Instance.powerLevel = Mathf.Clamp01(value);
			// Values just under full snap to 1, so, for example, 0.9 plus a gain of 0.08 gives
			// 0.98, which becomes 1 and passes the PowerLevel >= 1 guard that selects a shotgun
			// over.
			if (GameController.Instance.powerLevel < 1 && GameController.Instance.powerLevel > 0.95f) {
				GameController.Instance.powerLevel = 1f;
			}
			// Every assignment, including the += in HandleBallResult, posts UpdateData.
			Messenger.Post(GameEvents.UpdateData);
		}
	}

	static bool paused = false;
	public static bool Paused {
		get {
			return paused;
		}
	}

	public static void Pause() {
		paused = true;
		float ts = Time.timeScale;
		// Eases timeScale from its current value to 0 over 0.1 s, under the same "pause" key as
		// Unpause's tween.
		BBJuice.Juice(
			GameController.Instance, 
			(float t) => { Time.timeScale = BBMath.Lerp(ts, 0f, t); },
			0.1f,
			BBJuice.Options.RealTime().Single("pause")
		);
		Messenger.Post(GameEvents.Pause);
	}

	/// <summary>
	/// The paused flag clears at once, so swipe handlers respond again before timeScale has
	/// returned to 1.
	/// </summary>
	public static void Unpause(float time = 0.5f) {
		paused = false;
		if (time > 0f) {
			float ts = Time.timeScale;
			BBJuice.Juice(
				GameController.Instance, 
				(float t) => { Time.timeScale = BBMath.Lerp(ts, 1f, t); },
				time,
				BBJuice.Options.RealTime().Delay(0.5f).Single("pause")
			);
		} else {
			// A time of 0 or less restores normal speed at once, with no delay or tween.
			Time.timeScale = 1f;
		}
		Messenger.Post(GameEvents.Unpause);
	}

	public static void ResetGame() {
		float ts = Time.timeScale;
		Messenger.Post(GameEvents.PreResetGame);
		// Skips the slowdown when time is already stopped, such as while paused.
		if (ts != 0f) {
			BBJuice.Juice(
				GameController.Instance, 
				(float t) => { Time.timeScale = BBMath.Lerp(ts, 0f, t); },
				0.125f,
				BBJuice.Options.RealTime()
			);
		}

		// The fade's completion callback posts ResetGame, which HandleResetGame handles by setting
		// timeScale back to 1 and restarting the state machine.
		CameraFade.FadeCameraOut(GameController.Instance.uiCamera, Color.black, 0f, 1f, () => {
			Messenger.Post(GameEvents.ResetGame);
		});
	}

	public static GameController Instance { get; private set; }

	static List<HitResult> _overResults;
	/// <summary>
	/// Indexed by ball number within the over. Each read pads the list with None up to numOverBalls
	/// but never trims it, so indexing by message.over stays in range. HandleResetGame nulls it so
	/// the next read rebuilds it.
	/// </summary>
	public static List<HitResult> OverResults {
		get {
			if (_overResults == null) {
				_overResults = new List<HitResult>();
			}

			while (_overResults.Count < GameController.Instance.numOverBalls) {
				_overResults.Add(HitResult.None);
			}

			return _overResults;
		}
	}

	static List<bool> _overWickets;
	/// <summary>
	/// Same lazy padding as OverResults, with false as the fill value.
	/// </summary>
	public static List<bool> OverWickets {
		get {
			if (_overWickets == null) {
				_overWickets = new List<bool>();
			}

			while (_overWickets.Count < GameController.Instance.numOverBalls) {
				_overWickets.Add(false);
			}

			return _overWickets;
		}
	}

	/// <summary>
	/// Tuning values are read by key from GameControlPanel on every access.
	/// </summary>
	public static float Difficulty {
		get { return GameControlPanel.GetFloat("difficulty"); }
	}

	public static float OverBountyChance {
		get { return GameControlPanel.GetFloat("overBountyChance"); }
	}

	public static float PowerLevelGainFour {
		get { return GameControlPanel.GetFloat("powerLevelGainFour"); }
	}

	public static float PowerLevelGainSix {
		get { return GameControlPanel.GetFloat("powerLevelGainSix"); }
	}

	public static float BallIndicatorOffset {
		get { return GameControlPanel.GetFloat("ballIndicatorOffset"); }
	}

	public static int NumWickets {
		get { return GameControlPanel.GetInt("wickets"); }
	}

	public static int NumOvers {
		get { return GameControlPanel.GetInt("overs"); }
	}

	public bool GameOver {
		// True only while the gameOver state is active. It is false before Awake has created the
		// state.
		get { return gameOver != null && gameOver.Active; } 
	}

	public static int Overs {
		get { return Instance.overs; }
	}

	public static int OverBalls {
		get { return Mathf.Max(0, Instance.overBalls); }
	}
	
	public static int Runs {
		get { return Instance.runs; }
	}

	public static int Wickets {
		get { return Instance.wickets; }
	}

	public static float RunRate {
		// Runs divided by completed overs plus the fraction of the current over. For example, 45
		// runs after 3 overs and 3 of 6 balls gives 45 / 3.5 ≈ 12.86. Before any ball, the divisor
		// is 0.
		get { return Runs / (Overs + (float)OverBalls / (float)Instance.numOverBalls); }
	}

	void OnDestroy() {
        // Only the registered instance clears Instance, so destroying a second controller leaves
        // the first in place.
        if (Instance == this) {
            Instance = null;
        }
    }

    void Awake() {
        // Only the first controller to wake becomes Instance.
        if (Instance == null) {
            Instance = this;
        }
        
        Instantiate(Resources.Load("SoundFactory"));
		

		// Analytics
		GA.API.Design.NewEvent("Game:Started");

		// Create the finite state machine
	    gameHsm = new bbHsmFramework.Hsm("GameHSM");
        // Get a handle on the root state - this is the top level of abstraction of the state machine.
        var game = gameHsm.Root;
        
		var intro = game.CreateState("intro", IntroEnter);
        var inPlay = game.CreateState("inPlay", InPlayEnter, InPlayExit);
        this.gameOver = game.CreateState("gameOver", GameOverEnter, GameOverExit);
        
        // wait has two children: waitForBounty, which gates on machine and HUD readiness, and
        // waitForInput, which takes the swipe that starts play.
        var wait = inPlay.CreateState("wait", WaitEnter);
        this.waitForBounty = wait.CreateState("waitForBounty", WaitForBountyEnter);
        var waitForInput = wait.CreateState("waitForInput", WaitForInputEnter, WaitExit);
        
        var play = inPlay.CreateState("play", PlayEnter, PlayExit);
		
		var over = play.CreateState("over", OverEnter, OverExit);
		var startOver = over.CreateState("startOver");
		var playerReady = over.CreateState("playerReady", PlayerReadyEnter);
		var bowlingWaitForUI = over.CreateState("bowlingWaitForUI");

		var shotgunOver = play.CreateState("shotgunOver", ShotgunOverEnter, ShotgunOverExit);
		var shotgunStartOver = shotgunOver.CreateState("shotgunStartOver");
		var shotgunReady = shotgunOver.CreateState("shotgunReady", ShotgunReadyEnter);
		var shotgunWaitForUI = shotgunOver.CreateState("shotgunWaitForUI");
		
		var outOver = play.CreateState("bowledOut", OutEnter, OutExit);
		var stumpedOut = outOver.CreateState("stumped", StumpedEnter, StumpedExit);
		var lbwOut = outOver.CreateState("lbw", StumpedEnter, StumpedExit);
		var continueOut = outOver.CreateState("continueOut", ContinueOutEnter, ContinueOutExit);
        
        intro.CreateTransition(GameSignals.InPlay, inPlay);

        inPlay.CreateTransition(GameSignals.GameOver, gameOver);

        // Both transitions answer Play from wait. The first has a guard that requires a full power
        // level and leads to the shotgun over.
        wait.CreateTransition(GameSignals.Play, shotgunOver, guardCondition: () => PowerLevel >= 1f);
        wait.CreateTransition(GameSignals.Play, over);

		wait.CreateTransition(GameSignals.Stumped, stumpedOut);
		wait.CreateTransition(GameSignals.LBW, lbwOut);

		// If CheckWaitReady fails, a later Ready retries it. That Ready comes through HandleReady
		// or the focus and pause handlers below.
		waitForBounty.CreateTransition(GameSignals.Ready, waitForInput, guardCondition: CheckWaitReady);
		
		startOver.CreateTransition(GameSignals.Ready, playerReady);
		
		over.CreateTransition(GameSignals.Stumped, stumpedOut);
		over.CreateTransition(GameSignals.LBW, lbwOut);
		
		playerReady.CreateTransition(GameSignals.OverComplete, wait);
		playerReady.CreateTransition(GameSignals.Wait, bowlingWaitForUI);
		bowlingWaitForUI.CreateTransition(GameSignals.UIComplete, playerReady);
		bowlingWaitForUI.CreateTransition(GameSignals.OverComplete, wait);

		shotgunStartOver.CreateTransition(GameSignals.Ready, shotgunReady);
		
		shotgunOver.CreateTransition(GameSignals.Stumped, stumpedOut);
		shotgunOver.CreateTransition(GameSignals.LBW, lbwOut);
		
		shotgunReady.CreateTransition(GameSignals.OverComplete, wait);
		shotgunReady.CreateTransition(GameSignals.Wait, shotgunWaitForUI);
		shotgunWaitForUI.CreateTransition(GameSignals.UIComplete, shotgunReady);
		shotgunWaitForUI.CreateTransition(GameSignals.OverComplete, wait);
		
		// stumped and lbw are siblings of continueOut inside bowledOut, so ContinueOut moves
		// between children without running OutExit.
		stumpedOut.CreateTransition(GameSignals.ContinueOut, continueOut);
		lbwOut.CreateTransition(GameSignals.ContinueOut, continueOut);

		// Leaving continueOut leaves bowledOut, which runs OutExit and counts the wicket.
		continueOut.CreateTransition(GameSignals.Wait, wait);
		continueOut.CreateTransition(GameSignals.Play, over);
		
		Messenger.Listen(GameEvents.ResetGame, HandleResetGame);
		Messenger.Listen(GameEvents.Ready, HandleReady);

		Messenger.Listen<MessageBallResult>(HandleBallResult);

		Messenger.Listen<MessageBomb>(HandleBomb);
		
		announcements.Initialize();
		swipeTrail.gameObject.SetActive(true);
	}

	/// <summary>
	/// On regaining focus while waiting for a bounty, Ready is re-posted so the guarded
	/// waitForBounty transition is tried again.
	/// </summary>
	void OnApplicationFocus(bool focus) {
		if (focus) {
			if (waitForBounty != null && waitForBounty.Active) {
				Messenger.Post(GameEvents.Ready);
			}
		}
	}

	void OnApplicationPause(bool pauseStatus) {
		if (!pauseStatus) {
			if (waitForBounty != null && waitForBounty.Active) {
				Messenger.Post(GameEvents.Ready);
			}
		}
	}

	bool CheckWaitReady() {
		// currentMachine indexes the lineup directly, so the null test only catches a null entry
		// in the list.
		return currentMachine != null && currentMachine.Ready() && HudController.Instance.Ready();
	}

    IEnumerator Start() {
		SoundFactory.PlayLoop("ambience").Play().RandomPosition().SetVolume(0f).Fade(1f, 1f);
		
		// The first ResetGame is posted one frame after Start begins.
		yield return null;
        
        Messenger.Post(GameEvents.ResetGame);
	}

    void Update() {
		
    }
    
    /// <summary>
    /// Registered only while an over or shotgun over is active. It counts the ball before posting
    /// Bowl to the state machine.
    /// </summary>
    void HandleBowlCompleted( MessageSignal message ) {
        overBalls++;

		Messenger.Post(GameEvents.UpdateData);
        gameHsm.Post(GameSignals.Bowl);
	}

	void HandlePlayerReady( MessageSignal message ) {
		gameHsm.Post(GameSignals.PlayerReady);
	}

	void HandleUIComplete( MessageSignal message ) {
		gameHsm.Post(GameSignals.UIComplete);
	}

    /// <summary>
    /// Registered only inside play (PlayEnter/PlayExit), so score messages outside an over are
    /// ignored.
    /// </summary>
    void HandleScore( MessageScore message ) {
        runs += message.score;

		Messenger.Post(GameEvents.UpdateData);
    }

	void HandleBomb( MessageBomb message ) {
		// Spawns the hit effect at the ball's position before the ball is removed.
		ObjectFactory.Prefetch("bombHit").Position(message.ball.transform.position).Spawn();
        message.ball.RemoveImmediate();
	}

    void HandleBallResult( MessageBallResult message ) {
        // message.over is the ball's index within the over (0 to numOverBalls - 1), judging by the
        // end-of-over test below. An Out marks the wicket but keeps the slot's previous result. A
        // Bomb marks the wicket and also replaces the result.
        if (message.result == HitResult.Out || message.result == HitResult.Bomb) {
            OverWickets[message.over] = true;

            // Bombs are the only overwrite for multiple outs in a single over
            if (message.result == HitResult.Bomb) {
                OverResults[message.over] = message.result;
            }
        } else {
            // Any other result clears the slot's wicket and records the result.
            OverWickets[message.over] = false;
            OverResults[message.over] = message.result;
        }

		// Power
		if (message.result == HitResult.FourRuns) {
			PowerLevel += PowerLevelGainFour;
		}
		if (message.result == HitResult.SixRuns) {
			PowerLevel += PowerLevelGainSix;
		}

		// The achievement tests rely on HitResult ordering: scoring results compare above None,
		// and boundaries compare at or above FourRuns.
		if (message.over == numOverBalls - 1) {
			// Achievements for the completed over
			if (OverResults.TrueForAll((HitResult r) => { return r > HitResult.None; })) {
				ZBAProfileController.TestAchievement("[scoreallballs]", 1f);
			}
			if (OverResults.TrueForAll((HitResult r) => { return r >= HitResult.FourRuns; })) {
				ZBAProfileController.TestAchievement("[boundaryeveryball]", 1f);
			}
			if (OverResults.TrueForAll((HitResult r) => { return r >= HitResult.SixRuns; })) {
				ZBAProfileController.TestAchievement("[sixeveryball]", 1f);
			}
		}

		Messenger.Post(GameEvents.UpdateData);
    }

    /// <summary>
    /// Runs through PreResetGame and the fade in ResetGame. It zeroes the counters, recycles
    /// effects, counts a played game, then restarts the state machine into intro.
    /// </summary>
    void HandleResetGame( MessageSignal message ) {
        // Re-initialize the game values
        Time.timeScale = 1f;
		this.overs = 0;
		this.overBalls = 0;
		this.powerLevel = 0f;
        this.runs = 0;
        this.wickets = 0;
        _currentMachineIndex = 0;
        _overResults = null;
        _overWickets = null;

		Messenger.Post(GameEvents.UpdateData);

		// Kill all effects
		ObjectFactory.RecycleAllInCategory("Effects");
		
		ProfileController<ZBAProfileController, ZBAProfileData>.CurrentProfile.metrics.MetricAdd("games", 1f);
		
		// Start the game
        gameHsm.Stop();
        gameHsm.Start();

		// The lineup must exist before InPlayEnter calls CallNextMachine, which happens once the
		// intro fade posts InPlay.
		BuildMachineLineup();
	}

	void BuildMachineLineup( ) {
		machineLineup = new List<BowlingMachine>();
		List<int> diffusion = new List<int>();
		
		// Cycles through the unlocked ids, skipping any without a machine, until there are
		// NumOvers entries. For example, unlocked [0, 2] with five overs gives 0, 2, 0, 2, 0. Each
		// entry gets a random offset for Diffuse.
		while (machineLineup.Count < NumOvers) {
			foreach (int i in ProfileController<ZBAProfileController, ZBAProfileData>.CurrentProfile.UnlockedMachines) {
				if (i >= machines.Count) {
					continue;
				}
				machineLineup.Add(machines[i]);
				diffusion.Add(Sign(UnityEngine.Random.Range(-10, 10), 6, 2));
				if (machineLineup.Count >= NumOvers) {
					break;
				}
			}
		}

		// Sort by rating
		machineLineup.Sort((BowlingMachine x, BowlingMachine y) => { return x.rating - y.rating; });

		Diffuse<BowlingMachine>(ref machineLineup, diffusion);
	}

	/// <summary>
	/// Returns 0 when |value| &lt; max. Otherwise it returns value's sign times Random.Range(1,
	/// diffusion), and that range excludes its upper bound. With the arguments above (value in
	/// -10..9, max 6, diffusion 2), the outcomes are -1 for 5 of 20 values, 0 for 11, and +1 for 4.
	/// </summary>
	int Sign(int value, int max, int diffusion) {
		return Mathf.Abs(value) < max ? 0 : (value / Mathf.Abs(value)) * UnityEngine.Random.Range(1, diffusion);
	}

	/// <summary>
	/// Pads missing offsets with 0. For each index, it removes the item and reinserts it at its
	/// index plus offset. An item moved forward can be visited again. For example, [A, B, C] with
	/// offsets [0, +1, 0]: i=1 moves B to give [A, C, B], and i=2 then leaves B in place.
	/// </summary>
	void Diffuse<T>( ref List<T> target, List<int> diffusion ) {
		while (target.Count > diffusion.Count) {
			diffusion.Add(0);
		}

		for (int i = 0; i < target.Count; i++) {
			T item = target[i];
			target.RemoveAt(i);
			if (target.Count == 0) {
				target.Add(item);
			} else {
				// The index is clamped to the insert positions of the shortened list, so an item at
				// either end stays in range. For example, i=0 with offset -1 reinserts the item at 0.
				target.Insert(Mathf.Clamp(i + diffusion[i], 0, target.Count), item);
			}
		}
	}

	/// <summary>
	/// Listened to only during an over or shotgun over. It records the metric before the state
	/// machine leaves the over.
	/// </summary>
	void HandleStumped(MessageSignal message) {
		ProfileController<ZBAProfileController, ZBAProfileData>.CurrentProfile.metrics.MetricAdd("stumped", 1f);
		gameHsm.Post(GameSignals.Stumped);
	}

	void HandleLBW(MessageSignal message) {
		gameHsm.Post(GameSignals.LBW);
	}

    void IntroEnter() {
        CameraFade.FadeCameraIn(uiCamera, Color.black, 0f, 1f, () => {
            gameHsm.Post(GameSignals.InPlay);
        });
    }

    /// <summary>
    /// The matching removal of this UIComplete listener is in WaitExit, which is the exit action of
    /// waitForInput, not of wait.
    /// </summary>
    void WaitEnter() {
		Messenger.Post(GameEvents.Wait);
        
        // Wait for the user to finish looking at the be done at the UI before continuing to play.
        Messenger.Listen(GameEvents.UIComplete, HandleUIComplete);
	}

	void WaitExit() {
		Messenger.RemoveListener(GameEvents.UIComplete, HandleUIComplete);
        swipe.RemoveCallback("Fullscreen", WaitInput);
	}

	/// <summary>
	/// With a pending over bounty, it announces WaitForBounty; otherwise it posts WaitForInput.
	/// Either way it then posts Ready, which only moves on if CheckWaitReady passes.
	/// </summary>
	void WaitForBountyEnter() {
		if (GlobalObject<BountyRegister>.Instance.currentOverBounty != null) {
			Messenger.Post(GameEvents.WaitForBounty);
		} else {
			gameHsm.Post(GameSignals.WaitForInput);
		}
		gameHsm.Post(GameSignals.Ready);
	}

	void WaitForInputEnter() {
		Messenger.Post(GameEvents.WaitForInput);

		// The input is reset before the callback is added. WaitExit removes the callback when
		// waitForInput exits.
		swipe.ResetInput();
        swipe.AddCallback("Fullscreen", WaitInput);
	}

    void WaitInput(SwipeGestureType type) {
		if (Paused) {
			return;
		}

		// Relies on SwipeGestureType ordering: Down and every value after it start play.
		if (type >= SwipeGestureType.Down) {
            Messenger.Post(GameEvents.Play);
            gameHsm.Post(GameSignals.Play);
        }
    }

    /// <summary>
    /// The counters are zeroed here as well as in HandleResetGame. CallNextMachine then calls in
    /// the first machine of the lineup.
    /// </summary>
    void InPlayEnter() {
        Messenger.Post(GameEvents.InPlay);
        
        // Initialize values. New game for example
        this.overs = 0;
        this.overBalls = 0;
		this.powerLevel = 0f;
        this.runs = 0;
        this.wickets = 0;

		CallNextMachine();
		
		Messenger.Post(GameEvents.UpdateData);

		gameTutorial.Show();
    }

    void InPlayExit() {
        
    }

    bbHsmFramework.IState gameOver;
    void GameOverEnter() {
		
		// Clamps the over count to the game length. The ball count is zeroed only when the last
		// over was full.
		if (overs >= NumOvers) {
			overs = NumOvers;
			if (overBalls >= numOverBalls) {
				overBalls = 0;
				Debug.Log(string.Format("========================= {0} : {1}", overBalls, RunRate));
			}
			Debug.Log(string.Format("========================= {0} : {1}", overs, RunRate));
		}

		Messenger.Post(GameEvents.GameOver);

		ProfileController<ZBAProfileController, ZBAProfileData>.CurrentProfile.metrics.MetricSetMaximum("highscore", Runs);

		// Only the highest tier counts, and the bounds are strict: 101 runs is a century, while
		// exactly 100 is a half century.
		if (Runs > 200) {
			ProfileController<ZBAProfileController, ZBAProfileData>.CurrentProfile.metrics.MetricAdd("doubleCentury", 1f);
		} else if (Runs > 100) {
			ProfileController<ZBAProfileController, ZBAProfileData>.CurrentProfile.metrics.MetricAdd("century", 1f);
		} else if (Runs > 50) {
			ProfileController<ZBAProfileController, ZBAProfileData>.CurrentProfile.metrics.MetricAdd("halfCentury", 1f);
		}

		// Tested on every game over, whether it came from overs or wickets.
		if (Wickets == 0) {
			ZBAProfileController.TestAchievement("[noloss]", 1f);
		}
	}

	void GameOverExit() {
        
	}

	void PlayEnter() {
		Messenger.Post(GameEvents.UpdateData);
		Messenger.Listen<MessageScore>(HandleScore);
	}

	void PlayExit() {
		Messenger.RemoveListener<MessageScore>(HandleScore);
	}
	
	/// <summary>
	/// Listeners live for the over's lifetime and are removed in OverExit. A full over (overBalls
	/// at numOverBalls) or an unstarted one (0) clears the per-ball tracking. Only a full over adds
	/// to overs: with 6 balls per over, overBalls 6 becomes overs + 1 and overBalls 0. Re-entering
	/// mid-over after an out, for example at overBalls 3, keeps the tracking.
	/// </summary>
	void OverEnter() {
        // Listen for the ball being bowled
        Messenger.Listen(GameEvents.PlayerReady, HandlePlayerReady);
        Messenger.Listen(GameEvents.UIComplete, HandleUIComplete);

        Messenger.Listen(GameEvents.BowlCompleted, HandleBowlCompleted);
		
		Messenger.Listen(GameEvents.Stumped, HandleStumped);
		Messenger.Listen(GameEvents.LBW, HandleLBW);

		// Out at the end of the over...
		if (
			overBalls >= numOverBalls
			|| overBalls == 0
		) {
			// Reset the over tracking
			for (int i = 0; i < GameController.Instance.numOverBalls; i++) {
				OverResults[i] = HitResult.None;
				OverWickets[i] = false;
			}

			if (overBalls >= numOverBalls) {
				overs++;
                overBalls = 0;
			}
		}
		
		Messenger.Post(GameEvents.UpdateData);

		// Bounty for the round
		if (GlobalObject<BountyRegister>.Instance.currentOverBounty != null) {
			bountyTutorial.Show();
		}
	}
	
	/// <summary>
	/// Also runs when Stumped or LBW leaves the over mid-way; with overBalls below the over length,
	/// neither block acts.
	/// </summary>
	void OverExit() {
        // Stop listening for the ball to be bowled.
        Messenger.RemoveListener(GameEvents.PlayerReady, HandlePlayerReady);
        Messenger.RemoveListener(GameEvents.UIComplete, HandleUIComplete);
        Messenger.RemoveListener(GameEvents.BowlCompleted, HandleBowlCompleted);
        
        Messenger.RemoveListener(GameEvents.Stumped, HandleStumped);
		Messenger.RemoveListener(GameEvents.LBW, HandleLBW);

        // Out at the end of the over...
        if (overBalls >= numOverBalls) {
			Messenger.Post(GameEvents.UpdateData);

			// First Over
			ZBAProfileController.TestAchievement("[firstover]", 1f);
			
			// Check for the end of the game
			if (
				overs + 1 >= NumOvers
			) {
				overs = NumOvers;
				overBalls = 0;

				if (Wickets == 0) {
					ZBAProfileController.TestAchievement("[noloss]", 1f);
				}

                gameHsm.Post(GameSignals.GameOver);
				GA.API.Design.NewEvent("GameOver:OversCompleted");
                // The early return skips calling the next machine.
                return;
            }
        }

		if (overBalls >= numOverBalls || overBalls == 0) {
			CallNextMachine();
		}
	}

    void WaitForMachineEnter() {
		Messenger.Post(GameEvents.WaitForMachine);
	}

    void HandleReady(MessageSignal message) {
        gameHsm.Post(GameSignals.Ready);
    }

    void PlayerReadyEnter() {
        // AimTime differs between a normal ball (1) and a shotgun ball (0.1). It is set first,
        // because OverBowl bowls at once.
        AimTime = 1f;
        
        // OverBowl either bowls the next ball or ends the over. Wait is then posted to move on to
        // bowlingWaitForUI.
        OverBowl();
        
        gameHsm.Post(GameSignals.Wait);
    }

    void ShotgunReadyEnter() {
		// Shows the shotgun tutorial with an argument of 2 and announces the shotgun ball before
		// bowling.
		shotgunTutorial.Show(2f);
		Messenger.Post(GameEvents.Shotgun);

        AimTime = 0.1f;
        
        OverBowl();
        
        gameHsm.Post(GameSignals.Wait);
    }

    /// <summary>
    /// Same listener set and over rollover as OverEnter, without the bounty tutorial.
    /// </summary>
    void ShotgunOverEnter() {
        // Listen for the ball being bowled
        Messenger.Listen(GameEvents.PlayerReady, HandlePlayerReady);
        Messenger.Listen(GameEvents.UIComplete, HandleUIComplete);
        
        Messenger.Listen(GameEvents.BowlCompleted, HandleBowlCompleted);
		
		Messenger.Listen(GameEvents.Stumped, HandleStumped);
		Messenger.Listen(GameEvents.LBW, HandleLBW);

		// Out at the end of the over...
		if (
			overBalls >= numOverBalls
			|| overBalls == 0
		) {
			// Reset the over tracking
			for (int i = 0; i < GameController.Instance.numOverBalls; i++) {
				OverResults[i] = HitResult.None;
				OverWickets[i] = false;
			}

			if (overBalls >= numOverBalls) {
				overs++;
                overBalls = 0;
			}
		}

		Messenger.Post(GameEvents.UpdateData);
	}

	/// <summary>
	/// Differs from OverExit. At game end, it increments overs instead of setting it to NumOvers
	/// and tests no achievements.
	/// </summary>
	void ShotgunOverExit() {
        // Stop listening for the ball to be bowled.
        Messenger.RemoveListener(GameEvents.PlayerReady, HandlePlayerReady);
        Messenger.RemoveListener(GameEvents.UIComplete, HandleUIComplete);
        Messenger.RemoveListener(GameEvents.BowlCompleted, HandleBowlCompleted);
        
        Messenger.RemoveListener(GameEvents.Stumped, HandleStumped);
		Messenger.RemoveListener(GameEvents.LBW, HandleLBW);

        // Out at the end of the over...
        if (overBalls >= numOverBalls) {
			Messenger.Post(GameEvents.UpdateData);

			// Check for the end of the game
			if (
				overs + 1 >= NumOvers
			) {
				overs++;

				gameHsm.Post(GameSignals.GameOver);
				GA.API.Design.NewEvent("GameOver:OversCompleted");
                return;
            }
        }
        
		if (overBalls >= numOverBalls || overBalls == 0) {
			CallNextMachine();
		}
		
		// Spends the power after a shotgun over, unless the game-over return above skipped this
		// line.
		PowerLevel = 0f;
	}

	void OverBowl() {
        // Bowls while the over has balls left. Otherwise it posts OverComplete, counts the over,
        // and tests the achievement for exactly 111 runs.
        if (this.overBalls < numOverBalls) {
			Messenger.Post(GameEvents.Bowl);
			GA.API.Design.NewEvent("Game:Bowls");
        } else {
            gameHsm.Post(GameSignals.OverComplete);
			ProfileController<ZBAProfileController, ZBAProfileData>.CurrentProfile.metrics.MetricAdd("overs", 1f);

			if (Runs == 111) {
				ZBAProfileController.TestAchievement("[nelson]", 1f);
			}

			GA.API.Design.NewEvent("Game:Overs");
        }
		
		Messenger.Post(GameEvents.UpdateData);
	}
	
	bbHsmFramework.IState waitForBounty;

	void OutEnter() {
		// A one-second juice with an empty update, used only for its end callback, which posts
		// ContinueOut.
		BBJuice.Juice(
			this,
			(float t) => { },
			1f,
			BBJuice.Options.CallbackEnd((o) => {
				gameHsm.Post(GameSignals.ContinueOut);
			})
		);
	}

	void OutExit() {
		// Caps wickets at NumWickets. Reaching it posts GameOver; for example, with NumWickets 3,
		// the third out ends the game.
		if (wickets < NumWickets) {
			wickets++;
		}

		// Is Game Over
		if (wickets >= NumWickets) {
			gameHsm.Post(GameSignals.GameOver);
			GA.API.Design.NewEvent("GameOver:BowledOut");
		}

		Messenger.Post(GameEvents.UpdateData);
	}

	void StumpedEnter() {
	}

	void StumpedExit() {
	}

	void LBWEnter() {
	}

	void LBWExit() {
	}

	void ContinueOutEnter() {
		Messenger.Post(GameEvents.ContinueOut);

		// Same reset-then-add order as WaitForInputEnter, undone in ContinueOutExit.
		swipe.ResetInput();
        swipe.AddCallback("Fullscreen", ContinueSwipe);
	}

	void ContinueOutExit() {
        swipe.RemoveCallback("Fullscreen", ContinueSwipe);
	}
    
    void ContinueSwipe(SwipeGestureType type) {
	if (Paused) {
			return;
		}

		// After an out, a swipe returns to wait if the over is finished. Otherwise Play goes back
		// to a normal over, because continueOut has no transition to the shotgun over.
		if (type >= SwipeGestureType.Down) {
            // End of the over?
            if (overBalls >= numOverBalls) {
				Messenger.Post(GameEvents.Wait);
                gameHsm.Post(GameSignals.Wait);
                return;
            }

            Messenger.Post(GameEvents.Play);
            
            gameHsm.Post(GameSignals.Play);
        }
	}

	/// <summary>
	/// An inactive current machine is called in and the index stays put. Otherwise the index moves
	/// one step, clamped at the lineup's end. Only a change of machine type dismisses the old
	/// machine and calls the new one. For example, with lineup [A, A, B], the index moves 0 to 1
	/// with no swap, then 1 to 2 swaps to B. At the end, next equals current, so nothing changes.
	/// </summary>
	void CallNextMachine() {
		// Current machine not active yet, call it in.
		if (currentMachineIndex >= 0 && !this.currentMachine.gameObject.activeSelf) {
			this.currentMachine.Call();
			return;
		}

        int next = Mathf.Clamp(this.currentMachineIndex + 1, 0, machineLineup.Count - 1);
		if (machineLineup[next].type != this.currentMachine.type) {
			// Dismiss old machien
			if (currentMachine != null) {
				this.currentMachine.Dismiss();
			}

			this.currentMachineIndex = next;
			this.currentMachine.Call();
		} else {
			this.currentMachineIndex = next;
		}
	}

	bbHsmFramework.Hsm gameHsm;
}

/// <summary>
/// Constructing a message already calls SendMessage; Send only wraps the constructor.
/// </summary>
public class MessageScore : Message {
    public int score;
    public HitResult result;
    public int over;

    public MessageScore( HitResult result, int over ) {
        // The score is the numeric value of the HitResult, which HandleScore adds to runs.
        score = (int) result;
        this.result = result;
        this.over = over;
        
        SendMessage();
    }
    
    public static MessageScore Send( HitResult result, int over ) {
        return new MessageScore(result, over);
    }
}

/// <summary>
/// Carries a ball's result and its index within the over to HandleBallResult, and is sent on
/// construction.
/// </summary>
public class MessageBallResult : Message {
    public HitResult result;
    public int over;

    public MessageBallResult( HitResult result, int over ) {
        this.result = result;
        this.over = over;
        
        SendMessage();
    }
    
    public static MessageBallResult Send( HitResult result, int over ) {
        return new MessageBallResult(result, over);
    }
}

/// <summary>
/// Carries a BowlEvent and is sent on construction.
/// </summary>
public class MessageBowl : Message {
    public BowlEvent bowlEvent;

    public MessageBowl( BowlEvent bowlEvent ) {
        this.bowlEvent = bowlEvent;
        
        SendMessage();
    }
    
    public static MessageBowl Send( BowlEvent bowlEvent ) {
        return new MessageBowl(bowlEvent);
    }
}

/// <summary>
/// Carries the ball that HandleBomb replaces with a bomb hit effect, and is sent on construction.
/// </summary>
public class MessageBomb : Message {
    public CricketBall ball;

    public MessageBomb( CricketBall ball ) {
        this.ball = ball;
        
        SendMessage();
    }
    
    public static MessageBomb Send( CricketBall ball ) {
        return new MessageBomb(ball);
    }
}
