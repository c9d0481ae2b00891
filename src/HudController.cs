/*
 * Runs the in-game HUD of a cricket batting game. A hierarchical state machine built in Awake
 * decides which nested page is shown: scoreboard, per-ball popup, out message, pause menu, game
 * over, card pick, bounty, wait or achievement toast. Game code talks to it through Messenger
 * events, and each handler turns an event into a GameSignals post on menuHsm. State enter and exit
 * callbacks then call Show and Hide on the page fields. Pages reach back through their controller
 * field to post signals, run coroutines and use the cameras and swipe gesture. Button and message
 * handlers are attached in ConnectButtons or ShowPage and detached in HidePage.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using bbHsmFramework;

public class HudController : MonoBehaviour
{
	/// <summary>
	/// Set only by the first Awake, so a second HudController leaves it pointing at the first;
	/// OnDestroy clears it only when it still refers to this object.
	/// </summary>
	public static HudController Instance { get; private set; }

	/// <summary>
	/// Base for every page. controller is NonSerialized, so it is not stored with the scene and
	/// stays null until InitializePages assigns it at runtime.
	/// </summary>
	[System.Serializable]
	public class HudPage : InterfacePage
	{
		[System.NonSerialized]
		public HudController controller;
	}

	/// <summary>
	/// Shown on entering waitForInput and hidden by WaitExit whenever any wait substate is left;
	/// its overrides only defer to the base page.
	/// </summary>
	[System.Serializable]
	public class WaitScreen : HudController.HudPage
	{
		public override void InitializePage()
		{
			base.InitializePage();
		}

		public override void ShowPage()
		{
			base.ShowPage();
		}
	}

	/// <summary>
	/// Toast that shows unlocked achievements one after another, fed by HandleAchievementUnlocked.
	/// </summary>
	[System.Serializable]
	public class AchievementScreen : HudController.HudPage
	{
		public UILabel achievementName;
		public UILabel achievementDescription;

		/// <summary>
		/// Pending achievements, with the head being the one on screen. The head is dequeued only
		/// after its hide delay, so a non-empty queue means the display loop is running.
		/// </summary>
		private Queue<BountyRegister.AchievementItem> queue;

		/// <summary>
		/// A null achievement is ignored, and the queue is created on first use. The coroutine
		/// starts only when this enqueue makes the count 1, meaning nothing was pending. For
		/// example, two unlocks in the same frame: the first starts the loop, the second makes the
		/// count 2 and is shown after the first's 4.5 seconds.
		/// </summary>
		public void ShowAchievement( BountyRegister.AchievementItem achievement )
		{
			if (achievement == null)
				return;

			if (queue == null)
				queue = new Queue<BountyRegister.AchievementItem>();

			queue.Enqueue(achievement);

			if (queue.Count == 1)
				controller.StartCoroutine(ShowAchievements());
		}

		/// <summary>
		/// For each queued item: show the page, fill both labels from the head, keep it up 4
		/// seconds, hide it, and wait 0.5 seconds before dequeuing. Dequeuing last keeps the count
		/// at 1 or more during display, so ShowAchievement never starts a second loop.
		/// WaitForSeconds follows Unity's scaled time.
		/// </summary>
		private IEnumerator ShowAchievements()
		{
			while (queue.Count > 0)
			{
				Show();

				this.achievementName.text = queue.Peek().title;
				this.achievementDescription.text = queue.Peek().earnedDescription;

				yield return new WaitForSeconds(4f);

				Hide();

				yield return new WaitForSeconds(0.5f);

				queue.Dequeue();
			}
		}

		public override void InitializePage()
		{
			base.InitializePage();
		}

		public override void ShowPage()
		{
			base.ShowPage();
		}
	}

	[System.Serializable]
	public class BountyScreen : HudController.HudPage
	{
		public GameObject bounty;
		public UILabel bountyMessage;

		/// <summary>
		/// With an active over bounty, the description is filled in and the bounty graphic starts
		/// almost upside down (-179 degrees about Z). It spins back to zero over 0.25 seconds on
		/// real time, then UIComplete is posted after a further 1-second end delay. With no bounty,
		/// the graphic is switched off and no UIComplete is posted from here.
		/// </summary>
		public override void ShowPage()
		{
			base.ShowPage();

			if (GlobalObject<BountyRegister>.Instance.currentOverBounty != null)
			{
				bountyMessage.text = GlobalObject<BountyRegister>.Instance.currentOverBounty.Description;
				bounty.transform.localEulerAngles = (Vector3.forward * -179f);
				BBJuice.RotateTo(bounty, Vector3.zero, 0.25f, BBJuice.Options.DelayEnd(1f).RealTime().CallbackEnd(
					(o) =>
					{
						Messenger.Post(GameEvents.UIComplete);
					}));
			}
			else
				bounty.SetActive(false);
		}
	}

	/// <summary>
	/// Pause menu with four sub-panels (main, options, achievements, help) inside pauseContent,
	/// plus a separate tutorial layer. Each Show* method toggles one panel and its navigation
	/// buttons, and the matching pause substate's enter and exit callbacks drive it.
	/// </summary>
	[System.Serializable]
	public class PauseScreen : HudController.HudPage
	{
		public UIButtonCallback continueGame;
		public UIButtonCallback resetGame;
		public UIButtonCallback quitGame;
		public UIButtonCallback showAchievements;
		public UIButtonCallback showHelp;
		public UIButtonCallback showOptions;
		public UIButtonCallback achievementsBack;
		public UIButtonCallback helpBack;
		public UIButtonCallback optionsBack;

		public GameObject pauseContent;
		public GameObject help;
		public GameObject main;
		public GameObject options;
		public GameObject achievements;

		public GameObject tutorialContent;
		public UIPanel tutorialPanel;
		public Transform tutorialOverlay;
		public UILabel tutorialTitle;
		public UILabel tutorialDescription;

		/// <summary>
		/// Turns off all four sub-panels and unhooks their buttons; the pause substate entered next
		/// turns the right one back on. ShowMain(false) also reactivates pauseContent and hides
		/// tutorialContent.
		/// </summary>
		public override void ShowPage()
		{
			base.ShowPage();
			ShowAchievements(false);
			ShowOptions(false);
			ShowMain(false);
			ShowHelp(false);
		}
		
		public override void ConnectButtons()
		{
			base.ConnectButtons();
			continueGame.onClick += ContinueGame;
			resetGame.onClick += ResetGame;
			quitGame.onClick += QuitGame;
		}

		/// <summary>
		/// Also fades the tutorial layer out and drops its swipe callback, so a tutorial left open
		/// cannot unpause a later game.
		/// </summary>
		public override void HidePage()
		{
			base.HidePage();
			continueGame.onClick -= ContinueGame;
			resetGame.onClick -= ResetGame;
			quitGame.onClick -= QuitGame;
			HideTutorial(true);
		}

		/// <summary>
		/// The pause state maps Unpause to inPlay's deep history, which returns to the innermost
		/// inPlay substate that was active when pausing began.
		/// </summary>
		private void ContinueGame()
		{
			controller.menuHsm.Post(GameSignals.Unpause);
		}

		private void ResetGame()
		{
			GameController.ResetGame();
		}

		/// <summary>
		/// Pauses the game and stops menuHsm before the fade starts. The main menu loads in the
		/// fade's completion callback through LoadMainLevel, which also unpauses.
		/// </summary>
		private void QuitGame()
		{
			GameController.Pause();
			controller.menuHsm.Stop();
			CameraFade.FadeCameraOut(controller.uiCamera, Color.black, 0.0f, 1.0f, () =>
			{
				controller.LoadMainLevel();
			});
		}

		/// <summary>
		/// Any swipe gesture closes the tutorial. The Unpause post leaves pauseTutorial through the
		/// pause parent's transition, and PauseExit then resumes the game.
		/// </summary>
		private void TapToCloseTutorial(SwipeGestureType gesture)
		{
			TutorialInfo.current.Hide();
			ContinueGame();
		}

		/// <summary>
		/// Entered only through pauseTutorial, whose transition requires TutorialInfo.current to be
		/// non-null. The overlay is placed by projecting through both cameras. Alpha fades from its
		/// current value to 1 over 0.25 seconds on real time. The swipe callback is registered
		/// last, so taps start closing the tutorial only once it is up.
		/// </summary>
		public void ShowTutorial()
		{
			pauseContent.SetActive(false);
			tutorialContent.SetActive(true);

			tutorialOverlay.position = TutorialInfo.current.Position(controller.gameCamera, controller.uiCamera);
			tutorialTitle.text = TutorialInfo.current.title;
			tutorialDescription.text = TutorialInfo.current.description;

			float startAlpha = tutorialPanel.alpha;

			BBJuice.Juice(tutorialPanel, (t) =>
			{
				tutorialPanel.alpha = BBMath.Lerp(startAlpha, 1f, t);
			}, 0.25f, BBJuice.Options.RealTime());

			controller.swipe.AddCallback(TapToCloseTutorial);
		}

		/// <summary>
		/// The swipe callback is removed first so a tap during the fade-out cannot unpause again.
		/// The animated path fades from the current alpha to 0 and deactivates the layer at the
		/// end; the other path does both at once.
		/// </summary>
		public void HideTutorial(bool animated = true)
		{
			controller.swipe.RemoveCallback(TapToCloseTutorial);

			if (animated)
			{
				float startAlpha = tutorialPanel.alpha;

				BBJuice.Juice(tutorialPanel, (t) =>
				{
					tutorialPanel.alpha = BBMath.Lerp(startAlpha, 0f, t);
				}, 0.25f, BBJuice.Options.RealTime().CallbackEnd((o) =>
				{
					tutorialContent.SetActive(false);
				}));
			}
			else
			{
				tutorialPanel.alpha = 0f;
				tutorialContent.SetActive(false);
			}
		}
		
		/// <summary>
		/// pauseContent is reactivated and the tutorial layer hidden whether show is true or false.
		/// The three navigation buttons are hooked only while main is visible; removing a handler
		/// that is not attached leaves a C# delegate unchanged.
		/// </summary>
		public void ShowMain(bool show)
		{
			pauseContent.SetActive(true);
			tutorialContent.SetActive(false);
			main.SetActive(show);

			if (show)
			{
				showOptions.onClick += GotoOptions;
				showAchievements.onClick += GotoAchievements;
				showHelp.onClick += GotoHelp;
			}
			else
			{
				showOptions.onClick -= GotoOptions;
				showAchievements.onClick -= GotoAchievements;
				showHelp.onClick -= GotoHelp;
			}
		}

		public void ShowOptions(bool show)
		{
			options.SetActive(show);

			if (show)
				optionsBack.onClick += GoBack;
			else
				optionsBack.onClick -= GoBack;
		}

		public void ShowAchievements( bool show )
		{
			achievements.SetActive(show);

			if (show)
				achievementsBack.onClick += GoBack;
			else
				achievementsBack.onClick -= GoBack;
		}

		public void ShowHelp( bool show )
		{
			help.SetActive(show);

			if (show)
				helpBack.onClick += GoBack;
			else
				helpBack.onClick -= GoBack;
		}

		/// <summary>
		/// Back and the three Goto signals have transitions only on the pause substates, so they
		/// drive navigation only while paused.
		/// </summary>
		private void GoBack()
		{
			controller.menuHsm.Post(UIController.UISignals.Back);
		}

		private void GotoAchievements()
		{
			controller.menuHsm.Post(UIController.UISignals.AchievementsButton);
		}

		private void GotoOptions()
		{
			controller.menuHsm.Post(UIController.UISignals.OptionsButton);
		}

		private void GotoHelp()
		{
			controller.menuHsm.Post(UIController.UISignals.HelpButton);
		}
	}

	/// <summary>
	/// Shows final stats over a background that InitializePage makes transparent white. ShowPage
	/// fades it to opaque white over 1 second, and HidePage fades it back.
	/// </summary>
	[System.Serializable]
	public class GameOverScreen : HudController.HudPage
	{
		public UIButtonCallback gotoMenuButton;
		public UIButtonCallback retryButton;

		public UILabel totalText;
		public UILabel wicketsText;
		public UILabel oversText;
		public UILabel rateText;
		public UILabel remainingText;

		public UITexture background;

		public override void InitializePage()
		{
			base.InitializePage();

			background.color = new Color(1f, 1f, 1f, 0f);
		}

		public override void ShowPage()
		{
			base.ShowPage();

			totalText.text = GameController.Runs.ToString();
			wicketsText.text = GameController.Wickets.ToString();
			oversText.text = GameController.Overs.ToString();
			// Overs left in the innings; for example, NumOvers 5 with Overs 3 shows "2".
			remainingText.text = (GameController.NumOvers - GameController.Overs).ToString();
			
			// Until an over has been completed, the rate shows "-". After that RunRate is printed
			// with one decimal, so 8.333 becomes "8.3".
			if ( GameController.Overs > 0 )
				rateText.text = GameController.RunRate.ToString("0.0");
			else
				rateText.text = "-";

			// The fade starts from the current colour, so showing the page while a hide fade is
			// still running continues from where that fade had reached.
			var a = background.color;
			var b = Color.white;
			BBJuice.Juice(background, (t) =>
			{
				background.color = BBMath.Lerp(a, b, t);
			}, 1f);
		}

		public override void ConnectButtons()
		{
			base.ConnectButtons();
			gotoMenuButton.onClick += controller.GotoMainMenu;
			retryButton.onClick += controller.Retry;
		}

		public override void HidePage()
		{
			base.HidePage();

			var a = background.color;
			var b = Color.white;
			b.a = 0f;
			BBJuice.Juice(background, (t) =>
			{
				background.color = BBMath.Lerp(a, b, t);
			}, 1f);

			gotoMenuButton.onClick -= controller.GotoMainMenu;
			retryButton.onClick -= controller.Retry;
		}
	}
	
	/// <summary>
	/// Message page for a dismissal. Its hint explains the miss that caused it, and tapToContinue
	/// stays hidden until the continueOut state calls ShowContinue.
	/// </summary>
	[System.Serializable]
	public class OutScreen : HudController.HudPage
	{
		public UILabel message;
		public UILabel hint;
		public UILabel tapToContinue;

		public override void ShowPage()
		{
			base.ShowPage();
			// Reads the result of the over's latest ball, OverResults[OverBalls - 1], so OverBalls
			// must be at least 1 and no larger than OverResults.Count.
			ShowResult(GameController.OverResults[GameController.OverBalls - 1]);
			this.tapToContinue.enabled = false;
		}

		/// <summary>
		/// Each miss-type result (NoShot, None, Early, Late, Wrong, Bomb) sets its text, starts
		/// unrotated, pops in over 0.2 seconds with a circular ease-in, then shakes through
		/// ShakeScore. Any other result keeps the defaults: a 1-second spin from about 180 degrees
		/// (plus or minus 1) with HideScore at the end. All popups wait 0.5 seconds first and share
		/// the "hint" tag with ShakeScore and HideScore.
		/// </summary>
		private void ShowResult( HitResult result )
		{
			hint.gameObject.SetActive(true);
			print(result);
			Transform tm = hint.transform;
			Vector3 scale = Vector3.zero;
			Vector3 targetScale = Vector3.one;
			Quaternion rotation = Quaternion.Euler(0, 0, 180f + UnityEngine.Random.Range(-1f, 1f));
			Quaternion targetRotation = Quaternion.identity;
			float time = 1f;

			var options = BBJuice.Options.Delay(0.5f).CallbackEnd((o) =>
			{
				HideScore();
			}).Single("hint");
			switch (result)
			{
				case HitResult.NoShot:
				case HitResult.None:
					{
						hint.text = "You must\nswipe in\na direction\nto hit!";
						tm.localRotation = rotation = Quaternion.identity;
						options.TweenCircIn().CallbackEnd((o) =>
						{
							ShakeScore();
						});
						time = 0.2f;
						break;
					}
				case HitResult.Early:
					{
						hint.text = "Too\nEarly!";
						tm.localRotation = rotation = Quaternion.identity;
						options.TweenCircIn().CallbackEnd((o) =>
						{
							ShakeScore();
						});
						time = 0.2f;
						break;
					}
				case HitResult.Late:
					{
						hint.text = "Too\nLate!";
						tm.localRotation = rotation = Quaternion.identity;
						options.TweenCircIn().CallbackEnd((o) =>
						{
							ShakeScore();
						});
						time = 0.2f;
						break;
					}
				case HitResult.Wrong:
					{
						hint.text = "Wrong\nShot!";
						tm.localRotation = rotation = Quaternion.identity;
						options.TweenCircIn().CallbackEnd((o) =>
						{
							ShakeScore();
						});
						time = 0.2f;
						break;
					}
				case HitResult.Bomb:
					{
						hint.text = "Don't hit\nthe bombs!";
						tm.localRotation = rotation = Quaternion.identity;
						options.TweenCircIn().CallbackEnd((o) =>
						{
							ShakeScore();
						});
						time = 0.2f;
						break;
					}
			}

			// Because && binds tighter than ||, the text is cleared when an unfinished Stumped
			// bounty is active, or whenever wicketBounty is set. The pop animation still runs with
			// an empty label.
			if (GlobalObject<BountyRegister>.Instance.currentOverBounty != null &&
				!GlobalObject<BountyRegister>.Instance.bountyComplete &&
				GlobalObject<BountyRegister>.Instance.currentOverBounty.requirement == BountyRequirement.Stumped ||
				GlobalObject<BountyRegister>.Instance.wicketBounty)
			{
				hint.text = string.Empty;
			}
			
			// The tween is owned by the page object and moves rotation and scale of the hint
			// transform captured in tm from the start values to the targets over time.
			BBJuice.Juice(this, (t) =>
			{
				tm.localRotation = BBMath.Lerp(rotation, targetRotation, t);
				tm.localScale = BBMath.Lerp(scale, targetScale, t);
			}, time, options);
		}

		/// <summary>
		/// Shakes the hint 50 units for 0.25 seconds, holds 1 second, then hides it.
		/// </summary>
		private void ShakeScore()
		{
			BBJuice.RumblePosition(hint.gameObject, Vector3.one * 50f, 0.25f,
				BBJuice.Options.DelayEnd(1f).UseLocalSpace().Single("hint").CallbackEnd((o) =>
				{
					HideScore();
				})
			);
		}

		/// <summary>
		/// Shrinks the hint to zero over 0.125 seconds, deactivates it, and posts UIComplete. Every
		/// popup path that ends here signals the game once.
		/// </summary>
		private void HideScore()
		{
			BBJuice.ScaleTo(hint.gameObject, Vector3.zero, 0.125f, BBJuice.Options.CallbackEnd((o) =>
			{
				hint.gameObject.SetActive(false);
				Messenger.Post(GameEvents.UIComplete);
			}).TweenCircOut().Single("hint"));
		}

		public void ShowContinue()
		{
			this.tapToContinue.enabled = true;
		}
	}

	/// <summary>
	/// Per-ball popup page showing a run number or a hint, plus the bounty banner and a bail
	/// counter that fills as earned bails fly into it.
	/// </summary>
	[System.Serializable]
	public class PlayScreen : HudController.HudPage
	{
		public UILabel score;
		public UILabel runs;
		public UILabel hint;
		public GameObject bounty;
		public UILabel bountyTitle;
		public UILabel bountyMessage;

		public UILabel bails;

		public UISprite bail;
		
		/// <summary>
		/// Both popups and the bail sprite start hidden. The counter is read from the current
		/// profile. The three message listeners are active only between ShowPage and HidePage, so
		/// hiding this page, as PauseEnter does, stops its reactions until it is shown again. The
		/// banner shows the active bounty, otherwise "Bounty Complete", otherwise nothing.
		/// </summary>
		public override void ShowPage()
		{
			base.ShowPage();
			this.bail.gameObject.SetActive(false);
			this.score.gameObject.SetActive( false );
			this.hint.gameObject.SetActive( false );
			this.bails.text = ProfileController<ZBAProfileController, ZBAProfileData>.CurrentProfile.bails.ToString();
			Messenger.Listen<MessageBallResult>(HandleBallResult);
			Messenger.Listen<MessageEarnedBail>(HandleEarnedBail);
			Messenger.Listen<MessageEarnedUnlock>(HandleEarnedUnlock);
			if (GlobalObject<BountyRegister>.Instance.currentOverBounty != null)
			{
				bounty.SetActive(true);
				bountyTitle.text = "Bounty";
				bountyMessage.text = GlobalObject<BountyRegister>.Instance.currentOverBounty.Description;
				
			}
			else if(GlobalObject<BountyRegister>.Instance.bountyComplete)
			{
				bounty.SetActive(true);
				bountyTitle.text = "Bounty Complete";
				bountyMessage.text = string.Empty;
			}
			else
				bounty.SetActive(false);
        }

		public override void HidePage()
		{
			base.HidePage();
			Messenger.RemoveListener<MessageBallResult>(HandleBallResult);
			Messenger.RemoveListener<MessageEarnedBail>(HandleEarnedBail);
			Messenger.RemoveListener<MessageEarnedUnlock>(HandleEarnedUnlock);
		}

		/// <summary>
		/// The bail sprite pops in from zero scale over 0.1 seconds and then flies to the counter
		/// in MoveBail; the banner switches to "Bounty Complete".
		/// </summary>
		public void HandleEarnedBail( MessageEarnedBail message )
		{
			bail.gameObject.SetActive(true);
			bail.transform.localScale = Vector3.one;
			BBJuice.ScaleFrom(bail.gameObject, Vector3.zero, 0.1f, BBJuice.Options.CallbackEnd((o) =>
			{
				MoveBail();
			}));

			bountyTitle.text = "Bounty Complete";
			bountyMessage.text = string.Empty;
			bounty.SetActive(true);
		}

		private void HandleEarnedUnlock( MessageEarnedUnlock message )
		{
			bounty.SetActive(true);
			bountyTitle.text = "Unlocked";
			bountyMessage.text = message.item.description;

			// The bracketed codes are label colour markup, with [-] ending the colour before the
			// unlocked item's description.
			MessageAnnouncement.Send(string.Format("[ffffff]UNLOCK:[-] {0}", message.item.description));

			BBJuice.RumblePosition(bounty, Vector3.one * 0.1f, 0.25f, BBJuice.Options.UseLocalSpace());
		}

		/// <summary>
		/// After 0.5 seconds, over 0.25 seconds, the bail moves from its current position to the
		/// counter's position (re-read each frame), turns two full circles (720 degrees) and
		/// shrinks to zero. At the end it is hidden, put back at its local origin, and the counter
		/// is refreshed. The displayed count therefore changes only when the bail arrives.
		/// </summary>
		private void MoveBail()
		{
			Vector3 pos = bail.transform.position;
			Vector3 size = bail.transform.localScale;
			BBJuice.Juice(bail, (t) =>
			{
				bail.transform.position = BBMath.Lerp(pos, bails.transform.position, t);
				bail.transform.localEulerAngles = (Vector3.forward * t * 720f);
				bail.transform.localScale = BBMath.Lerp(size, Vector3.zero, t);
			}, 0.25f, BBJuice.Options.Delay(0.5f).TweenCircInOut().CallbackEnd((o) =>
			{
				bail.gameObject.SetActive(false);
				bail.transform.localPosition = Vector3.zero;
				bails.text = ProfileController<ZBAProfileController, ZBAProfileData>.CurrentProfile.bails.ToString();
			}));
		}

		/// <summary>
		/// Clears both popups, records metrics, then pops exactly one of them. Scoring results show
		/// the number on score. Misses show text on hint and then shake. Results not listed fall
		/// through to an empty hint. The tween shares the "score" tag with Shake and HideScore.
		/// </summary>
		public void HandleBallResult(MessageBallResult message)
		{
			GameObject activeObject = null;
			Transform tm = null;
			this.score.gameObject.SetActive(false);
			this.hint.gameObject.SetActive(false);
			Vector3 scale = Vector3.zero;
			Vector3 targetScale = Vector3.one;
			Quaternion rotation = Quaternion.Euler(0, 0, 180f + UnityEngine.Random.Range(-1f, 1f));
			Quaternion targetRotation = Quaternion.identity;
			float time = 1f;

			var options = BBJuice.Options.Delay(0.5f).Single("score");
			// Only results whose numeric value is positive count. Hit{0} formats the enum name, so
			// SixRuns adds to "HitSixRuns", and "Runs" gains the enum's numeric value.
			if ((int)message.result > 0)
			{
				ProfileController<ZBAProfileController, ZBAProfileData>.CurrentProfile.metrics.MetricAdd(string.Format("Hit{0}", message.result), 1f);
				ProfileController<ZBAProfileController, ZBAProfileData>.CurrentProfile.metrics.MetricAdd("Runs", (float)message.result);
			}

			// Reset on every ball, because OneRun is the only case that switches it to singular.
			this.runs.text = "RUNS";

			switch (message.result)
			{
				// Run results: 6 and 4 count as Boundaries. 2 and 1 add their run count to Singles
				// and one to Singles2 or Singles1. Only the six keeps the random half-turn spin
				// and grows to 1.2 scale; the others start upright. Each uses an elastic ease-out,
				// holds 0.2 seconds and then hides. Six and four also play a crowd sound.
				case HitResult.SixRuns:
					{
						activeObject = score.gameObject;
						tm = activeObject.transform;
						ProfileController<ZBAProfileController, ZBAProfileData>.CurrentProfile.metrics.MetricAdd("Boundaries", 1f);
						this.score.text = "6";
						options.CallbackEnd((o) =>
						{ 
							HideScore(activeObject);
						}).TweenElasticOut().DelayEnd(0.2f);
						targetScale = Vector3.one * 1.2f;
						SoundFactory.PlayOneShot("crowd6").Play();
						break;
					}
				case HitResult.FourRuns:
					{
						activeObject = score.gameObject;
						tm = activeObject.transform;
						ProfileController<ZBAProfileController, ZBAProfileData>.CurrentProfile.metrics.MetricAdd("Boundaries", 1f);
						this.score.text = "4";
						rotation = Quaternion.identity;
						options.CallbackEnd((o) =>
						{
							HideScore(activeObject);
						}).TweenElasticOut().DelayEnd(0.2f);
						SoundFactory.PlayOneShot("crowd4").Play();
						break;
					}
				case HitResult.TwoRuns:
					{
						activeObject = score.gameObject;
						tm = activeObject.transform;
						ProfileController<ZBAProfileController, ZBAProfileData>.CurrentProfile.metrics.MetricAdd("Singles", 2f);
						ProfileController<ZBAProfileController, ZBAProfileData>.CurrentProfile.metrics.MetricAdd("Singles2", 1f);
						this.score.text = "2";
						rotation = Quaternion.identity;
						options.CallbackEnd((o) =>
						{
							HideScore(activeObject);
						}).TweenElasticOut().DelayEnd(0.2f);
						break;
					}
				case HitResult.OneRun:
					{
						activeObject = score.gameObject;
						tm = activeObject.transform;
						ProfileController<ZBAProfileController, ZBAProfileData>.CurrentProfile.metrics.MetricAdd("Singles", 1f);
						ProfileController<ZBAProfileController, ZBAProfileData>.CurrentProfile.metrics.MetricAdd("Singles1", 1f);
						this.score.text = "1";
						this.runs.text = "RUN";
						rotation = Quaternion.identity;
						options.CallbackEnd((o) =>
						{
							HideScore(activeObject);
						}).TweenElasticOut().DelayEnd(0.2f);
						break;
					}
				case HitResult.NoShot:
				case HitResult.None:
					{
						activeObject = hint.gameObject;
						tm = activeObject.transform;
						// A missed bomb ball gets no text, so the player is not told to swipe at a
						// bomb.
						if (CricketBall.currentBall != null && CricketBall.currentBall.type == BallType.Bomb)
							this.hint.text = string.Empty;
						else
							this.hint.text = "You must\nswipe in\na direction\nto hit!";
						tm.localRotation = rotation = Quaternion.identity;
						options.TweenCircIn().CallbackEnd((o) =>
						{
							Shake(activeObject);
						});
						time = 0.2f;
						break;
					}
				case HitResult.Early:
					{
						activeObject = hint.gameObject;
						tm = activeObject.transform;
						hint.text = "Too\nEarly!";
						tm.localRotation = rotation = Quaternion.identity;
						options.TweenCircIn().CallbackEnd((o) =>
						{
							Shake(activeObject);
						});
						time = 0.2f;
						break;
					}
				case HitResult.Late:
					{
						activeObject = hint.gameObject;
						tm = activeObject.transform;
						hint.text = "Too\nLate!";
						tm.localRotation = rotation = Quaternion.identity;
						options.TweenCircIn().CallbackEnd((o) =>
						{
							Shake(activeObject);
						});
						time = 0.2f;
						break;
					}
				case HitResult.Wrong:
					{
						activeObject = hint.gameObject;
						tm = activeObject.transform;
						hint.text = "Wrong\nShot!";
						tm.localRotation = rotation = Quaternion.identity;
						options.TweenCircIn().CallbackEnd((o) =>
						{
							Shake(activeObject);
						});
						time = 0.2f;
						break;
					}
				case HitResult.Zero:
					{
						activeObject = hint.gameObject;
						tm = activeObject.transform;
						hint.text = "No\nruns...";
						tm.localRotation = rotation = Quaternion.identity;
						options.TweenCircIn().CallbackEnd((o) =>
						{
							Shake(activeObject);
						});
						time = 0.2f;
						break;
					}
			}

			// Results with no case land here: an empty hint plays the default 1-second spin.
			// options has no end callback on this path, so no HideScore or UIComplete follows from
			// this popup.
			if(activeObject == null)
			{
				
				activeObject = hint.gameObject;
				tm = activeObject.transform;
				this.hint.text = string.Empty;
			}

			activeObject.SetActive(true);

			if (ProfileController<ZBAProfileController, ZBAProfileData>.CurrentProfile.TutorialsEnabled && (int)message.result < 0)
				this.score.text = string.Empty;

			BBJuice.Juice(this, (t) =>
			{
				tm.localRotation = BBMath.Lerp(rotation, targetRotation, t);
				tm.localScale = BBMath.Lerp(scale, targetScale, t);
			}, time, options);
		}

		/// <summary>
		/// Same as OutScreen's shake but holds 1.5 seconds, and takes the object to hide as a
		/// parameter because it may be score or hint.
		/// </summary>
		private void Shake(GameObject gameObject)
		{
			BBJuice.RumblePosition(gameObject, Vector3.one * 50f, 0.25f,
				BBJuice.Options.DelayEnd(1.5f).UseLocalSpace().Single("score").CallbackEnd((o) =>
				{
					HideScore(gameObject);
				})
			);
		}

		/// <summary>
		/// Shrinks the given popup to zero over 0.125 seconds, deactivates it and posts UIComplete.
		/// </summary>
		private void HideScore(GameObject gameObject)
		{
			BBJuice.ScaleTo(gameObject, Vector3.zero, 0.125f, BBJuice.Options.CallbackEnd((o) =>
			{
				gameObject.SetActive(false);
				Messenger.Post(GameEvents.UIComplete);
			}).TweenCircOut().Single("score"));
		}
    }

	/// <summary>
	/// Scoreboard showing overs, balls, runs, wickets, run rate, a power bar, and one indicator
	/// label per ball of the over.
	/// </summary>
	[System.Serializable]
	public class InPlayScreen : HudController.HudPage
	{
		public UILabel overs;
		public UILabel runs;
		public UILabel overBalls;
		public UILabel wickets;
		public UILabel rate;
		public UISprite power;
		public GameObject ballIndicatorPrototype;
		public UIGrid ballIndicatorGrid;
		public List<UILabel> ballIndicators;
		public UIButtonCallback pauseButton;

		/// <summary>
		/// Indicators are built only when the list is null or empty, one clone of the prototype per
		/// ball from GameController.Instance.numOverBalls. Clones are named ball00, ball01 and so
		/// on. Setting transform.parent keeps the world transform, so local scale is copied back
		/// from the prototype. The prototype is then deactivated and the grid laid out before the
		/// base initialisation.
		/// </summary>
		public override void InitializePage()
		{
			if (this.ballIndicators == null || this.ballIndicators.Count == 0)
			{
				this.ballIndicators = new List<UILabel>();
				GameObject go;
				for (int i = 0; i < GameController.Instance.numOverBalls; i++)
				{
					go = GameObject.Instantiate(ballIndicatorPrototype);
					go.transform.parent = ballIndicatorGrid.transform;
					go.name = string.Format("ball{0:00}", i);
					go.SetActive(true);
					go.transform.localScale = ballIndicatorPrototype.transform.localScale;
					// Takes the first UILabel under the clone, inactive ones included.
					// Component.name is the GameObject's name, so the next line blanks the name of
					// the object holding that label.
					this.ballIndicators.Add(go.GetComponentsInChildren<UILabel>(true)[0]);
					this.ballIndicators[ballIndicators.Count - 1].name = string.Empty;
				}
				ballIndicatorPrototype.SetActive(false);
			}
			
			ballIndicatorGrid.Reposition();

			base.InitializePage();
		}

		public override void ShowPage()
		{
			base.ShowPage();
			
			// Emptying the bar here makes UpdateData animate the fill up from zero each time the
			// page is shown.
			power.fillAmount = 0f;

			UpdateData();
		}

		public override void ConnectButtons()
		{
			base.ConnectButtons();
			pauseButton.onPressed += PauseGame;
		}

		public override void HidePage()
		{
			base.HidePage();
			pauseButton.onPressed -= PauseGame;
		}

		/// <summary>
		/// Reacts only to the press, not the release, so one tap posts Pause once.
		/// </summary>
		private void PauseGame( bool pressed )
		{
			if (pressed)
				controller.menuHsm.Post(GameSignals.Pause);
		}

		/// <summary>
		/// The fill tween runs from the current fill to GameController.PowerLevel over 1 second
		/// with an elastic ease, re-reading PowerLevel each frame; the "power" tag is shared by
		/// every call.
		/// </summary>
		public void UpdateData()
		{
			this.overs.text = GameController.Overs.ToString();
			this.overBalls.text = GameController.OverBalls.ToString();
			this.runs.text = GameController.Runs.ToString();
			this.wickets.text = GameController.Wickets.ToString();

			float startFill = power.fillAmount;
			BBJuice.Juice(power, (t) =>
			{
				power.fillAmount = BBMath.Lerp(startFill, GameController.PowerLevel, t);
			}, 1f, BBJuice.Options.TweenElasticOut().Single("power"));


			// When the bar was not already full and power has reached 1, the bar's parent is reset
			// to identity. It then gets a 1-second rotation and position rumble and an endless
			// 1.1-scale ping-pong loop tagged "powerLoop".
			if (startFill != 1f && GameController.PowerLevel >= 1f)
			{
				power.transform.parent.localRotation = Quaternion.identity;
				power.transform.parent.localPosition = Vector3.zero;
				power.transform.parent.localScale = Vector3.one;
				BBJuice.RumbleRotation(power.transform.parent.gameObject, Vector3.forward * 25f, 1f, BBJuice.Options.UseLocalSpace().Single("rumbleRotation"));
				BBJuice.RumblePosition(power.transform.parent.gameObject, new Vector3(10f, 10f, 0f), 1f, BBJuice.Options.UseLocalSpace().Single("rumblePosition"));
				BBJuice.ScaleTo(power.transform.parent.gameObject, new Vector3(1.1f, 1.1f, 1f), 1.5f, BBJuice.Options.PingPong().UseLocalSpace().Identifier("powerLoop").TweenCubicInOut());
			}

			// When power is below full, every tween on the parent, including that loop, is stopped
			// and the parent restored to identity.
			if (power.fillAmount != 1f && GameController.PowerLevel != 1f)
			{
				BBJuice.StopAll(power.transform.parent.gameObject);
				power.transform.parent.localRotation = Quaternion.identity;
				power.transform.parent.localPosition = Vector3.zero;
				power.transform.parent.localScale = Vector3.one;
			}

			if (GameController.Overs > 0)
				rate.text = GameController.RunRate.ToString("0.0");
			else
				rate.text = "-";

			// For each recorded ball: a wicket shows "W", a result of value 0 shows nothing, a
			// negative result shows "0", and a positive one shows its number. OverResults.Count
			// must not exceed the indicator count or OverWickets' length. Indicators past Count
			// keep the text they already had.
			for (int i = 0; i < GameController.OverResults.Count; i++)
			{
				if (GameController.OverWickets[i])
					ballIndicators[i].text = "W";
				else if ((int)GameController.OverResults[i] == 0)
					ballIndicators[i].text = string.Empty;
				else if ((int)GameController.OverResults[i] < 0)
					ballIndicators[i].text = "0";
				else
					ballIndicators[i].text = ((int)GameController.OverResults[i]).ToString();
			}
		}
	}

	[System.Serializable]
	public class OverScreen : HudController.HudPage
	{
	}

	/// <summary>
	/// Card pick shown after a card is earned: three face-down buttons, of which the picked one
	/// flips into the earned player's card.
	/// </summary>
	[System.Serializable]
	public class PickACardScreen : HudController.HudPage
	{
		public UIButtonCallback[] callbacks;
		public GameObject card;
		public UITexture playerPortrait;
		public UILabel playerName;
		public GameObject tapToContinue;

		public override void ShowPage()
		{
			base.ShowPage();
			// Cards still locked, which is the roster size minus the profile's unlocked cards.
			int remainingCards = GlobalObject<BountyRegister>.Instance.playerCardRoster.playerCards.Count - ProfileController<ZBAProfileController, ZBAProfileData>.CurrentProfile.UnlockedCards.Count;
			Debug.Log(string.Format("Remaining Cards: {0}", remainingCards));
			for (int i = 0; i < callbacks.Length; i++)
			{
				callbacks[i].gameObject.SetActive(true);
				callbacks[i].transform.localScale = Vector3.one;
				callbacks[i].transform.localPosition = Vector3.zero;
				callbacks[i].transform.localEulerAngles = Vector3.forward * UnityEngine.Random.Range(-5f, 5f);
			}

			// callbacks needs at least three entries. With one card left the middle choice is
			// hidden; with none, only the middle one stays.
			if (remainingCards == 1)
				callbacks[1].gameObject.SetActive(false);
			else if (remainingCards == 0)
			{
				callbacks[0].gameObject.SetActive(false);
				callbacks[2].gameObject.SetActive(false);
			}

			tapToContinue.SetActive(false);
			card.SetActive(false);
		}

		public override void ConnectButtons()
		{
			base.ConnectButtons();

			callbacks[0].onClick += Pressed01;
			callbacks[1].onClick += Pressed02;
			callbacks[2].onClick += Pressed03;
		}

		/// <summary>
		/// After unhooking the buttons, the "[allcards]" achievement is tested with the roster size
		/// and the unlocked count.
		/// </summary>
		public override void HidePage()
		{
			base.HidePage();
			callbacks[0].onClick -= Pressed01;
			callbacks[1].onClick -= Pressed02;
			callbacks[2].onClick -= Pressed03;

			ZBAProfileController.TestAchievement("[allcards]",
				GlobalObject<BountyRegister>.Instance.playerCardRoster.playerCards.Count,
				ProfileController<ZBAProfileController, ZBAProfileData>.CurrentProfile.UnlockedCards.Count);
		}

		private void Pressed01()
		{ 
			FlipCard(0);
		}

		private void Pressed02()
		{
			FlipCard(1);
		}

		private void Pressed03()
		{
			FlipCard(2);
		}

		/// <summary>
		/// Cards right of the pick slide 1500 units right, and cards left of it slide left. The
		/// pick squashes to zero width after 0.125 seconds, then is swapped for the card object at
		/// the same transform. The card moves to the centre, turns upright, and grows to double
		/// size. The card shown is always controller.earnedCard; the chosen slot only decides which
		/// button animates.
		/// </summary>
		private void FlipCard(int pickedIndex)
		{
			for (int i = 0; i < callbacks.Length; i++)
			{
				if (i > pickedIndex)
					HideCard(callbacks[i].gameObject, 1);
				else if(i < pickedIndex)
					HideCard(callbacks[i].gameObject, -1);
			}

			Transform tm = callbacks[pickedIndex].transform;

			BBJuice.ScaleTo(tm.gameObject, new Vector3(0f, 1f, 1f), 0.25f, BBJuice.Options.Delay(0.125f).TweenCircOut().CallbackEnd(
				(o) =>
				{
					tm.gameObject.SetActive(false);
					this.card.SetActive(true);
					this.card.transform.localScale = tm.localScale;
					this.card.transform.position = tm.position;
					this.card.transform.localRotation = tm.localRotation;

					this.playerName.text = GlobalObject<BountyRegister>.Instance.playerCardRoster.playerCards[controller.earnedCard].Fullname;
					this.playerPortrait.mainTexture = GlobalObject<BountyRegister>.Instance.playerCardRoster.playerCards[controller.earnedCard].photo;

					BBJuice.MoveTo(this.card, Vector3.zero, 0.5f, BBJuice.Options.TweenCubicInOut().UseLocalSpace());
					BBJuice.RotateTo(this.card, Vector3.zero, 0.5f, BBJuice.Options.UseLocalSpace().TweenCircInOut().Delay(0.0125f));
					BBJuice.ScaleTo(this.card, new Vector3(2f, 2f, 2f), 0.25f, BBJuice.Options.TweenCircIn().CallbackEnd(ShowTapToContinue));
				}));
		}

		/// <summary>
		/// The swipe callback is added only after the card finishes growing, so an earlier tap
		/// cannot skip the reveal.
		/// </summary>
		private void ShowTapToContinue( object obj )
		{
			this.tapToContinue.SetActive(true);
			this.controller.swipe.AddCallback(Continue);
		}

		/// <summary>
		/// Removing the callback after the post keeps later swipes from posting CardPicked again.
		/// </summary>
		private void Continue( SwipeGestureType swipe )
		{
			this.controller.menuHsm.Post(GameSignals.CardPicked);
			this.controller.swipe.RemoveCallback(Continue);
		}

		/// <summary>
		/// direction is +1 or -1, moving the card 1500 units along local x with a back-out ease.
		/// </summary>
		private void HideCard( GameObject gameObject, int direction )
		{
			BBJuice.MoveTo(gameObject, gameObject.transform.localPosition + Vector3.right * direction * 1500f, 0.25f, BBJuice.Options.UseLocalSpace().TweenBackOut());
		}
	}

	/// <summary>
	/// Page instances set up in the inspector; InitializePages initialises each one and links it to
	/// this controller.
	/// </summary>
	public GameOverScreen gameOver;
	public WaitScreen wait;
	public BountyScreen bounty;
	public InPlayScreen inPlay;
	public PlayScreen play;
	public OutScreen bowledOut;
	public PauseScreen pause;
	public PickACardScreen pickACard;
	public AchievementScreen achievement;

	public Camera uiCamera;
	public Camera gameCamera;
	public SwipeGesture swipe;

	private List<InterfacePage> pages;
	/// <summary>
	/// Built in Awake, then stepped each frame by Update and by every Messenger handler.
	/// </summary>
	private bbHsmFramework.Hsm menuHsm;

	private int earnedBails;
	/// <summary>
	/// Index into the player card roster of a card waiting to be picked, or -1 for none. It starts
	/// at the int default 0 and is set to -1 by HandleResetGame and PickACardExit.
	/// </summary>
	private int earnedCard;
	/// <summary>
	/// Kept as a field so Ready can test it.
	/// </summary>
	private bbHsmFramework.IState _wait;

	private void OnDestroy()
	{
		if (Instance == this)
			Instance = null;
	}

	/// <summary>
	/// The tree: root holds intro, inPlay, gameOver, pause, gotoMainMenu and pickACard. inPlay
	/// holds wait (waitTest, waitForBounty, waitForInput), play (over) and bowledOut (stumped, lbw,
	/// continueOut). Pause holds main, options, achievements, help and tutorial. Pages are
	/// initialised first so the enter callbacks find them ready.
	/// </summary>
	private void Awake()
	{
		if (HudController.Instance == null)
			HudController.Instance = this;

		InitializePages();
		menuHsm = new bbHsmFramework.Hsm("HudHSM");
		var root = menuHsm.Root;
		var intro = root.CreateState("intro");
		var inPlay = root.CreateState("inPlay", InPlayEnter, InPlayExit);
		var gameOver = root.CreateState("gameOver", GameOverEnter, GameOverExit);
		var pause = root.CreateState("pause", PauseEnter, PauseExit);
		_wait = inPlay.CreateState("wait", WaitEnter, WaitExit);
		var waitTest = _wait.CreateState("waitTest");
		var waitForBounty = _wait.CreateState("waitForBounty", WaitForBountyEnter);
		var waitForInput = _wait.CreateState("waitForInput", WaitForInputEnter);
		var play = inPlay.CreateState("play", PlayEnter, PlayExit);
		var over = play.CreateState("over", OverEnter, OverExit);
		var bowled = inPlay.CreateState("bowledOut", OutEnter, OutExit);
		var stumped = bowled.CreateState("stumped", StumpedEnter, StumpedExit);
		// lbw reuses the stumped callbacks, so it shows the same message and sound.
		var lbw = bowled.CreateState("lbw", StumpedEnter, StumpedExit);
		var continueOut = bowled.CreateState("continueOut", ContinueOutEnter, ContinueOutExit);
		var gotoMainMenu = menuHsm.Root.CreateState("gotoMainMenu", GotoMainMenuEnter);
		var pickACard = root.CreateState("pickACard", PickACardEnter, PickACardExit);
		var pauseMain = pause.CreateState("pauseMain", PauseMainEnter, PauseMainExit);
		var pauseOptions = pause.CreateState("pauseOptions", PauseOptionsEnter, PauseOptionsExit);
		var pauseAchievements = pause.CreateState("pauseAchievements", PauseAchievementsEnter, PauseAchievementsExit);
		var pauseHelp = pause.CreateState("pauseHelp", PauseHelpEnter, PauseHelpExit);
		var pauseTutorial = pause.CreateState("pauseTutorial", TutorialEnter, TutorialExit);


		intro.CreateTransition(GameSignals.InPlay, inPlay);
		inPlay.CreateTransition(GameSignals.GameOver, gameOver);
		// UpdateData runs InPlayUpdateData as an action rather than naming a target state.
		inPlay.CreateTransition(GameSignals.UpdateData, InPlayUpdateData);
		inPlay.CreateTransition(GameSignals.Pause, pause);
		// The per-frame Update signal polls for Escape or Menu only while inPlay is active.
		inPlay.CreateTransition(bbHsmFramework.Hsm.Signal.Update, UpdateInPlay);
		// Entering pauseTutorial also enters its parent pause state, so PauseEnter pauses the game
		// and hides the play pages.
		inPlay.CreateTransition(GameSignals.Tutorial, pauseTutorial, null, null, () => TutorialInfo.current != null);
		gameOver.CreateTransition(GameSignals.InPlay, inPlay);
		root.CreateTransition(GameSignals.GotoMainMenu, gotoMainMenu);
		_wait.CreateTransition(GameSignals.Play, over);
		_wait.CreateTransition(GameSignals.Stumped, stumped);
		_wait.CreateTransition(GameSignals.LBW, lbw);
		waitTest.CreateTransition(GameSignals.WaitForInput, waitForInput);
		waitTest.CreateTransition(GameSignals.WaitForBounty, waitForBounty);
		waitForBounty.CreateTransition(GameSignals.WaitForInput, waitForInput);
		// For the same Wait signal, the transition guarded by a pending card is listed before the
		// plain one to wait; continueOut repeats this pair.
		over.CreateTransition(GameSignals.Wait, pickACard, null, null, () => earnedCard >= 0);
		over.CreateTransition(GameSignals.Wait, _wait);
		over.CreateTransition(GameSignals.Stumped, stumped);
		over.CreateTransition(GameSignals.LBW, lbw);
		pause.CreateTransition(GameSignals.Unpause, inPlay.DeepHistory);
		pauseMain.CreateTransition(UIController.UISignals.OptionsButton, pauseOptions);
		pauseMain.CreateTransition(UIController.UISignals.HelpButton, pauseHelp);
		pauseMain.CreateTransition(UIController.UISignals.AchievementsButton, pauseAchievements);
		pauseOptions.CreateTransition(UIController.UISignals.Back, pauseMain);
		pauseHelp.CreateTransition(UIController.UISignals.Back, pauseMain);
		pauseAchievements.CreateTransition(UIController.UISignals.Back, pauseMain);
		stumped.CreateTransition(GameSignals.ContinueOut, continueOut);
		lbw.CreateTransition(GameSignals.ContinueOut, continueOut);
		continueOut.CreateTransition(GameSignals.Wait, pickACard, null, null, () => earnedCard >= 0);
		continueOut.CreateTransition(GameSignals.Wait, _wait);
		continueOut.CreateTransition(GameSignals.Play, over);
		pickACard.CreateTransition(GameSignals.CardPicked, _wait);
		Messenger.Listen(GameEvents.ResetGame, HandleResetGame);
		Messenger.Listen(GameEvents.PreResetGame, HandlePreResetGame);
		Messenger.Listen(GameEvents.Wait, HandleWait);
		Messenger.Listen(GameEvents.WaitForBounty, HandleWaitForBounty);
		Messenger.Listen(GameEvents.WaitForInput, HandleWaitForInput);
		Messenger.Listen(GameEvents.InPlay, HandleInPlay);
		Messenger.Listen(GameEvents.Play, HandlePlay);
		Messenger.Listen(GameEvents.Bowl, HandleBowl);
		Messenger.Listen(GameEvents.UpdateData, HandleUpdateData);
		Messenger.Listen(GameEvents.Stumped, HandleStumped);
		Messenger.Listen(GameEvents.LBW, HandleLBW);
		Messenger.Listen(GameEvents.ContinueOut, HandleContinueOut);
		Messenger.Listen(GameEvents.GameOver, HandleGameOver);
		Messenger.Listen<MessageEarnedBail>(HandleEarnedBail);
		Messenger.Listen<MessageEarnedCard>(HandleEarnedCard);
		Messenger.Listen<MessageAchievementUnlocked>(HandleAchievementUnlocked);
		Messenger.Listen<MessageTutorial>(HandleTutorial);
		earnedBails = 0;
	}

	/// <summary>
	/// Initialize runs before controller is assigned, so anything Initialize reaches cannot use
	/// controller yet.
	/// </summary>
	private void InitializePages()
	{
		InterfacePage.InitializeController(this, (HudPage p) =>
		{
			p.Initialize();
			p.controller = this;
		});
	}

	private void Start()
	{
		CameraFade.BlockCamera(uiCamera, Color.black);
	}

	private void UpdateInPlay()
	{
		if (Input.GetKeyDown(KeyCode.Escape) || Input.GetKeyDown(KeyCode.Menu))
			menuHsm.Post(GameSignals.Pause);
	}

	/// <summary>
	/// Forwards every frame to the state machine as the Update signal.
	/// </summary>
	private void Update()
	{
		menuHsm.Post(bbHsmFramework.Hsm.Signal.Update);
	}

	private void GotoMainMenu()
	{
		menuHsm.Post(GameSignals.GotoMainMenu);
	}

	private void Retry()
	{
		Messenger.Post(GameEvents.ResetGame);
	}

	/// <summary>
	/// Hides every HUD page before a reset, so no page stays up when menuHsm restarts.
	/// </summary>
	private void HandlePreResetGame( MessageSignal message )
	{
		InterfacePage.ProcessPages(this, (HudPage p) =>
		{
			p.Hide();
		});
	}

	/// <summary>
	/// Restarts the machine from its initial state and drops any pending card.
	/// </summary>
	private void HandleResetGame(MessageSignal message)
	{
		menuHsm.Stop();
		menuHsm.Start();
		earnedCard = -1;
	}

	private void HandleTutorial( MessageTutorial message )
	{
		menuHsm.Post(GameSignals.Tutorial);
	}

	private void HandleEarnedBail( MessageEarnedBail message )
	{
		// Accumulates the bails earned, currentBails less lastBails, over the session. It is reset
		// only in Awake.
		earnedBails += message.currentBails - message.lastBails;
	}

	/// <summary>
	/// Records which card was earned; the next Wait signal then routes to pickACard.
	/// </summary>
	private void HandleEarnedCard(MessageEarnedCard message)
	{
		print("earned" + message.card);
		earnedCard = message.card;
	}

	private void HandleAchievementUnlocked( MessageAchievementUnlocked message )
	{
		achievement.ShowAchievement(message.achievement);
	}

	private void HandleInPlay(MessageSignal message)
	{
		menuHsm.Post(GameSignals.InPlay);
	}

	private void HandlePlay(MessageSignal message)
	{
		menuHsm.Post(GameSignals.Play);
	}

	private void HandlePause(MessageSignal message)
	{
		menuHsm.Post(GameSignals.Pause);
	}

	private void HandleUnpause(MessageSignal message)
	{
		menuHsm.Post(GameSignals.Unpause);
	}

	/// <summary>
	/// With a pending card, Wait is posted instead of GameOver, so the card pick comes first.
	/// PickACardExit then posts GameOver when GameController reports the game is over.
	/// </summary>
	private void HandleGameOver(MessageSignal message)
	{
		if (earnedCard < 0)
			menuHsm.Post(GameSignals.GameOver);
		else
			menuHsm.Post(GameSignals.Wait);
	}

	private void HandleWaitForBounty(MessageSignal message)
	{
		menuHsm.Post(GameSignals.WaitForBounty);
	}

	private void HandleWaitForInput(MessageSignal message)
	{
		menuHsm.Post(GameSignals.WaitForInput);
	}

	private void HandleWait(MessageSignal message)
	{
		menuHsm.Post(GameSignals.Wait);
	}

	private void HandleBowl(MessageSignal message)
	{
		menuHsm.Post(GameSignals.Bowl);
	}

	private void HandleUpdateData(MessageSignal message)
	{
		menuHsm.Post(GameSignals.UpdateData);
	}

	private void HandleStumped(MessageSignal message)
	{
		menuHsm.Post(GameSignals.Stumped);
	}

	private void HandleLBW(MessageSignal message)
	{
		menuHsm.Post(GameSignals.LBW);
	}

	private void HandleContinueOut(MessageSignal message)
	{
		menuHsm.Post(GameSignals.ContinueOut);
	}

	// INPLAY

	private void InPlayEnter()
	{
		// inPlay's pages are shown by its own callbacks and by OverEnter; pause hides and reshows
		// them.
		this.inPlay.Show();
	}

	private void InPlayExit()
	{
		this.inPlay.Hide();
	}

	// GAMEOVER

	private void GameOverEnter()
	{
		this.gameOver.Show();
	}

	private void GameOverExit()
	{
		this.gameOver.Hide();
	}

	// MAINMENU

	private void GotoMainMenuEnter()
	{
		// The main menu loads only after the UI camera fade finishes.
		CameraFade.FadeCameraOut(uiCamera, Color.black, 0f, 1f, LoadMainLevel);
	}

	private void LoadMainLevel()
	{
		// Unpauses with 0 before loading, so the paused state does not carry into the main menu
		// scene.
		GameController.Unpause(0f);
		LevelLoader.LoadLevel("MainMenu");
	}

	// WAIT

	private void WaitEnter()
	{
		// Posts Ready whenever any wait substate is entered through its parent.
		Messenger.Post(GameEvents.Ready);
	}

	private void WaitExit()
	{
		// Hides both the wait and bounty pages whichever substate was showing.
		this.wait.Hide();
		this.bounty.Hide();
	}

	private void WaitForInputEnter()
	{
		this.wait.Show();
	}

	private void WaitForBountyEnter()
	{
		this.bounty.Show();
	}

	public bool Ready()
	{
		// Reports _wait.Active.
		return _wait.Active;
	}

	// PICKACAR

	private void PickACardEnter()
	{
		this.pickACard.Show();
	}

	private void PickACardExit()
	{
		this.pickACard.Hide();
		// Clears the pending card, then posts GameOver if the game ended while the card was being
		// picked.
		this.earnedCard = -1;

		if (GameController.Instance.GameOver)
			menuHsm.Post(GameSignals.GameOver);
	}

	// PAUSE

	private void PauseEnter()
	{
		// Pauses the game and hides the play and inPlay pages; hiding play also removes its
		// message listeners.
		GameController.Pause();
		this.pause.Show();
		this.play.Hide();
		this.inPlay.Hide();
	}

	private void PauseExit()
	{
		// Resumes with 0.5 and shows both play and inPlay again, whichever inPlay substate the
		// deep history restores; showing play re-registers its listeners.
		GameController.Unpause(0.5f);
		this.pause.Hide();
		this.play.Show();
		this.inPlay.Show();
	}

	private void PauseMainEnter()
	{
		this.pause.ShowMain(true);
	}

	private void PauseMainExit()
	{
		this.pause.ShowMain(false);
	}

	private void PauseOptionsEnter()
	{
		this.pause.ShowOptions(true);
	}

	private void PauseOptionsExit()
	{
		this.pause.ShowOptions(false);
	}

	private void PauseAchievementsEnter()
	{
		this.pause.ShowAchievements(true);
	}

	private void PauseAchievementsExit()
	{
		this.pause.ShowAchievements(false);
	}

	private void PauseHelpEnter()
	{
		this.pause.ShowHelp(true);
		GA.API.Design.NewEvent("OpenHelpGame");
	}

	private void PauseHelpExit()
	{
		this.pause.ShowHelp(false);
	}

	private void TutorialEnter()
	{
		this.pause.ShowTutorial();
	}

	private void TutorialExit()
	{
	}

	// PLAY

	private void PlayEnter()
	{
		this.play.Show();
	}

	private void PlayExit()
	{
		this.play.Hide();
	}

	private void InPlayUpdateData()
	{
		this.inPlay.UpdateData();
	}

	// OVER

	private void OverEnter()
	{
		// Shows both scoreboard and popup pages again, as when coming back from wait or a
		// dismissal.
		this.inPlay.Show();
		this.play.Show();
	}

	private void OverExit()
	{
	}

	// OUT
	
	private void OutEnter()
	{
		bowledOut.Show();
    }

	private void OutExit()
	{
		bowledOut.Hide();
		// The message is cleared on exit so the next dismissal starts blank until StumpedEnter
		// sets it.
		bowledOut.message.text = string.Empty;
	}

	// STUMPED

	private void StumpedEnter()
	{
		// Shared by stumped and lbw: sets the message, plays the crowd sound, and resets the
		// message scale in case an earlier animation left it changed.
		bowledOut.message.text = "YOU'RE\nOUT!";
		SoundFactory.PlayOneShot("crowdAhh").Play();

		bowledOut.message.transform.localScale = Vector3.one;
    }

	private void StumpedExit()
	{
	}

	// LBW

	private void LBWEnter()
	{
		bowledOut.message.text = "LBW!";
		bowledOut.message.transform.localScale = Vector3.one;
	}

	private void LBWExit()
	{
	}

	// CONTINUEOUT

	private void ContinueOutEnter()
	{
		// Reveals the tap-to-continue label on the out page.
		bowledOut.ShowContinue();
	}

	private void ContinueOutExit()
	{
	}
}
