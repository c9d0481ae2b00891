/*
 * Runs the front-end menus of a Unity scene. A hierarchical state machine built in Awake holds one
 * state per menu page, and each state's enter and exit handlers call Show and Hide on the matching
 * serialized page object. Pages are nested UIPage subclasses that hold a back-reference to this
 * controller, attach their buttons, swipe callbacks and message listeners in ConnectButtons, and
 * detach them in HidePage. The controller's button and message handlers only post signals to the
 * machine, so the transition table decides where each button leads. Entering the loading state
 * fades music and camera out and then loads the game scene.
 */
using UnityEngine;
using bbHsmFramework;
using bbHsmFrameworkInternals;
using System;
using System.Collections;
using System.Collections.Generic;

public class UIController : MonoBehaviour
{
	//Program Items
	public static UIController Instance { get; private set; }

	//Children Types
	[System.Serializable]
	public class UIPage : InterfacePage
	{
		/// <summary>
		/// Excluded from serialization so the inspector never stores it. The Awake page initializer
		/// assigns it after calling each page's Initialize, so code reached from Initialize can
		/// find it null.
		/// </summary>
		[NonSerialized]
		public UIController controller;
	}

	[System.Serializable]
	public class ProfileMenu : UIPage
	{
		public ProfileButton profileObject;
		public List<ProfileButton> profileButtons;
		public UIGrid profileContainer;
		public UIDraggablePanel profileDrag;

		public override void InitializePage()
		{
			base.InitializePage();
			
			if (profileButtons == null){
			profileButtons = new List<ProfileButton>();
			}
			
			// When the list does not hold exactly four entries, four buttons are cloned from
			// profileObject into the grid, with profile indices 0 to 3. A list that already holds
			// four in the inspector is reused untouched.
			if (profileButtons.Count != 4){
				for (int i=0;i<4;i++){
					var profileInstance = GameObject.Instantiate(profileObject) as ProfileButton;
					profileInstance.transform.parent = profileContainer.transform;
					// Setting transform.parent keeps the world transform, so the local scale is
					// reset to one to fit the container's local space.
					profileInstance.transform.localScale = Vector3.one;
					profileInstance.profile = i;
					profileButtons.Add(profileInstance);
					}
				}
		}

		public override void ShowPage()
		{
			base.ShowPage();
			// The coroutine runs on the controller MonoBehaviour, which is why every page needs
			// its controller reference before it is shown.
			controller.StartCoroutine(Reposition());
		}

		IEnumerator Reposition()
		{
			// Waits one frame so the grid lays out and the drag panel clamps after this frame's
			// show has taken effect.
			yield return null;
			profileContainer.Reposition();
			profileDrag.RestrictWithinBounds(true);
		}

		public override void ConnectButtons()
		{
			base.ConnectButtons();
			// A selected profile becomes the current profile index and moves the machine to the
			// main menu. HidePage removes the listener so that showing the page again does not
			// register the handler twice.
			Messenger.Listen<MessageProfileSelected>(controller.HandleProfileSelected);
		}

		public override void HidePage()
		{
			base.HidePage();
			Messenger.RemoveListener<MessageProfileSelected>(controller.HandleProfileSelected);
		}
	}

	[System.Serializable]
	public class MainMenu : UIPage
	{
		public UIButtonCallback playButton;
		public UIButtonCallback upgradeButton;
		public UIButtonCallback backButton;
		public UIButtonCallback achievementsButton;
		public UIButtonCallback helpButton;
		public UIButtonCallback optionsButton;
		public UIButtonCallback playerCardListButton;
		
		public UILabel newCard;
		public UILabel newUnlock;
		public UILabel numCards;

		public override void ShowPage()
		{
			base.ShowPage();
			numCards.text = ProfileController<ZBAProfileController, ZBAProfileData>.CurrentProfile.UnlockedCards.Count.ToString();

			// Any earlier rumble on the button is stopped first, so repeated showings do not stack
			// loops on the same object.
			BBJuice.StopAll(upgradeButton.gameObject);
			if (ProfileController<ZBAProfileController, ZBAProfileData>.CurrentProfile.HasNewUnlock())
			{
				newUnlock.gameObject.SetActive(true);
				// Each call draws its own random start delay between 0 and 1 second. The card
				// button adds 0.5, so with draws of 0.3 and 0.3 the upgrade button starts at 0.3 s
				// and the card button at 0.8 s, and each then loops with a 0.75 s pause.
				BBJuice.RumbleRotation(upgradeButton.gameObject, new Vector3(0,0,10), 0.25f, BBJuice.Options.Single("rumble").Delay(UnityEngine.Random.value).DelayLoop(0.75f).Loop());
			} else {
				newUnlock.gameObject.SetActive(false);
			}

			BBJuice.StopAll(playerCardListButton.gameObject);
			if (ProfileController<ZBAProfileController, ZBAProfileData>.CurrentProfile.HasNewCard())
			{
				newCard.gameObject.SetActive(true);
				BBJuice.RumbleRotation(playerCardListButton.gameObject, new Vector3(0,0,10), 0.25f, BBJuice.Options.Single("rumble").Delay(UnityEngine.Random.value + 0.5f).DelayLoop(0.75f).Loop());
			} else {
				newCard.gameObject.SetActive(false);
			}
		}

		/// <summary>
		/// Every handler added here is removed in HidePage. Without that, a page shown twice would
		/// hold two copies of each delegate and post every signal twice.
		/// </summary>
		public override void ConnectButtons()
		{	
			base.ConnectButtons();
			playButton.onClick += controller.PlayButton;
			upgradeButton.onClick += controller.UpgradesButton;
			backButton.onClick += controller.BackButton;
			achievementsButton.onClick += controller.AchievementsButton;
			helpButton.onClick += controller.HelpButton;
			optionsButton.onClick += controller.OptionsButton;
			playerCardListButton.onClick += controller.PlayerCardsListButton;
		}

		public override void HidePage()
		{
			base.HidePage();
			playButton.onClick -= controller.PlayButton;
			upgradeButton.onClick -= controller.UpgradesButton;
			backButton.onClick -= controller.BackButton;
			achievementsButton.onClick -= controller.AchievementsButton;
			helpButton.onClick -= controller.HelpButton;
			optionsButton.onClick -= controller.OptionsButton;
			playerCardListButton.onClick -= controller.PlayerCardsListButton;
		}
	}

	[System.Serializable]
	public class OptionsMenu : UIPage
	{
		public UISlider sfxVolumeSlider;
		public UISlider musicVolumeSlider;
		public UIToggle tutorialToggle;
		public UILabel version;
		
		public UIButtonCallback backButton;
		
		public override void ShowPage()
		{
			base.ShowPage();

			version.text = VersionInfo.BundleVersion;
		}
		
		public override void ConnectButtons()
		{
			base.ConnectButtons();
			backButton.onClick += controller.BackButton;
		}


		public override void HidePage()
		{
			base.HidePage();
			backButton.onClick -= controller.BackButton;
		}
	}

	/// <summary>
	/// Two button lists share one grid, and the toggle switches which list is active while the
	/// other is hidden.
	/// </summary>
	[System.Serializable]
	public class UpgradeMenu : UIPage
	{
		public UpgradeButton upgradeButtonPrototype;
		public MachineButton machineButtonPrototype;
		public List<UpgradeButton> upgradeButtons;
		public List<MachineButton> machineButtons;

		public UIGrid grid;
		public UIDraggablePanel drag;
		public UIButtonCallback toggleButton;
		public UILabel toggleLabel;
		public UILabel titleLabel;
		public UILabel newItem;

		public UILabel bailCount;
		public UILabel bailLabel;

		public UIButtonCallback backButton;
		public GameObject machinesNotice;

		/// <summary>
		/// Records which list is currently visible; Toggle reads it to pick the other view.
		/// </summary>
		private bool showUpgrades = false;

		/// <summary>
		/// Both item lists are read live from the global profile controller, but the button lists
		/// are built only once, from the counts at that moment.
		/// </summary>
		public List<UpgradeItem> upgradeItems
		{
			get{
				return GlobalObject<ZBAProfileController>.Instance.upgradeItems;
			}
		}
		public List<MachineUnlock> machineItems
		{
			get{
				return GlobalObject<ZBAProfileController>.Instance.machineUnlock;
			}
		}
		
		/// <summary>
		/// Building machines first and then upgrades creates both button sets at start and leaves
		/// the upgrades view visible.
		/// </summary>
		public override void InitializePage()
		{
			base.InitializePage();

			ShowMachines();
			ShowUpgrades();
			showUpgrades = true;
		}

		private void ShowUpgrades()
		{
			// Each coroutine start is skipped while controller is null, which covers the Awake
			// initializer calling Initialize before it assigns controller.
			if (controller != null) controller.StartCoroutine(ResetPosition());
			showUpgrades = true;
			toggleLabel.text = "Machines";
			titleLabel.text = "UPGRADES";
			machinesNotice.SetActive(false);
			// While upgrades are shown, the badge reflects HasNewMachine; ShowMachines uses
			// HasNewModifier. So the badge tracks the list the toggle switches to. A null profile
			// hides it.
			newItem.gameObject.SetActive(ProfileController<ZBAProfileController, ZBAProfileData>.CurrentProfile != null && ProfileController<ZBAProfileController, ZBAProfileData>.CurrentProfile.HasNewMachine());
			//Upgrade Items
			if (upgradeButtons == null || upgradeButtons.Count == 0)
			{
				upgradeButtons = new List<UpgradeButton>();
				for (int i=0;i<upgradeItems.Count;i++)
				{	
					var upgradeInstance = GameObject.Instantiate(upgradeButtonPrototype) as UpgradeButton;
					upgradeInstance.transform.parent = grid.transform;
					upgradeInstance.transform.localScale = Vector3.one;
					upgradeInstance.upgradeName.text = upgradeItems[i].name;
					upgradeInstance.modifierType = upgradeItems[i].type;
					upgradeInstance.modifierSubType = upgradeItems[i].subType;

					upgradeButtons.Add(upgradeInstance);
				}
			}
			foreach (var upgradeButton in upgradeButtons){
				upgradeButton.gameObject.SetActive(true);
				// Each showing gives every button a fresh random tilt of -5 to 5 degrees about the
				// z axis.
				upgradeButton.transform.localEulerAngles = Vector3.forward * UnityEngine.Random.Range(-5f, 5f);
			}
			//Machine Items
			if (machineButtons != null){
			foreach (var machineButton in machineButtons){
				machineButton.gameObject.SetActive(false);
			}
			}
			if (controller != null) controller.StartCoroutine(Reposition());
		}
		private void ShowMachines()
		{
			if (controller != null) controller.StartCoroutine(ResetPosition());
			showUpgrades = false;
			toggleLabel.text = "Upgrades";
			titleLabel.text = "MACHINES";
			machinesNotice.SetActive(true);
			newItem.gameObject.SetActive(ProfileController<ZBAProfileController, ZBAProfileData>.CurrentProfile != null && ProfileController<ZBAProfileController, ZBAProfileData>.CurrentProfile.HasNewModifier());
			//Machine Items
			if (machineButtons == null || machineButtons.Count == 0)
			{
				machineButtons = new List<MachineButton>();
				for (int i=0;i<machineItems.Count;i++)
				{	
					var machineInstance = GameObject.Instantiate(machineButtonPrototype) as MachineButton;
					machineInstance.transform.parent = grid.transform;
					machineInstance.transform.localScale = Vector3.one;
					machineInstance.upgradeName.text = machineItems[i].name;
					machineInstance.machineType = machineItems[i].machineType;

					machineButtons.Add(machineInstance);
				}
			}
			foreach (var machineButton in machineButtons){
				machineButton.gameObject.SetActive(true);
				machineButton.transform.localEulerAngles = Vector3.forward * UnityEngine.Random.Range(-5f, 5f);
			}
			//Upgrade Items
			if (upgradeButtons != null){
			foreach (var upgradeButton in upgradeButtons){
				upgradeButton.gameObject.SetActive(false);
			}
			}
			// Posted through Messenger each time the machines view is built or shown.
			Messenger.Post(UIEvents.RefreshUpgrades);
			if (controller != null) controller.StartCoroutine(Reposition());
		}

		public override void ShowPage()
		{
			base.ShowPage();
			// Showing the page always opens the upgrades view, whatever view was left on the last
			// visit.
			ShowUpgrades();

			// With 0 bails the text reads "NO BAILS", with 1 it reads "1 BAIL", and with 3 it
			// reads "3 BAILS".
			bailCount.text = ProfileController<ZBAProfileController, ZBAProfileData>.CurrentProfile.bails > 0 ? ProfileController<ZBAProfileController, ZBAProfileData>.CurrentProfile.bails.ToString() : "NO";
			bailLabel.text = ProfileController<ZBAProfileController, ZBAProfileData>.CurrentProfile.bails == 1 ? " BAIL" : " BAILS";
		}

		/// <summary>
		/// Repositions the grid one frame after the list change, then resets the drag panel one
		/// frame after that, so the scroll returns to its start against the new layout.
		/// </summary>
		IEnumerator Reposition()
		{
			yield return null;
			grid.Reposition();
			controller.StartCoroutine(ResetPosition());
		}
		IEnumerator ResetPosition()
		{
			yield return null;
			drag.ResetPosition();
		}
		public override void ConnectButtons()
		{
			base.ConnectButtons();
			backButton.onClick += controller.BackButton;
			toggleButton.onClick += Toggle;
		}

		public override void HidePage()
		{
			base.HidePage();
			backButton.onClick -= controller.BackButton;
			toggleButton.onClick -= Toggle;
		}

		private void Toggle()
		{
			if (showUpgrades == false) ShowUpgrades();
			else ShowMachines();
		}
	}

	[System.Serializable]
	public class AchievementsMenu : UIPage
	{
		public UIButtonCallback backButton;
		public AchievementWidget widgetPrototype;
		/// <summary>
		/// Five widgets are built lazily and reused for every page. Each one's achievementNumber
		/// selects what it shows.
		/// </summary>
		private List<AchievementWidget> widgets;
		
		//New Stuff
		public UILabel title;
		public UIButtonCallback toggle;
		public UILabel toggleLabel;

		//page system
		public UIAnchor pipsAnchor;
		public List<PagePip> pagePips;

		public UIGrid grid;
		public UIGrid gridStats;

		public UIAnchor anchor;
		/// <summary>
		/// Index of the visible achievements page, kept within 0 to 4 by SetPage.
		/// </summary>
		private int _page;

		public override void InitializePage()
		{
			base.InitializePage();

			//Test for all cards achievement.
			if (ProfileController<ZBAProfileController, ZBAProfileData>.CurrentProfile != null) {
				// Tests the all-cards achievement with the roster's total card count and the
				// profile's unlocked count. It runs only when a profile is loaded.
				ZBAProfileController.TestAchievement("[allcards]", GlobalObject<BountyRegister>.Instance.playerCardRoster.playerCards.Count, ProfileController<ZBAProfileController, ZBAProfileData>.CurrentProfile.UnlockedCards.Count);
			}

			//Lazy load achievement widgets.
			if (widgets == null){
				widgets = new List<AchievementWidget>();
				for (int i=0;i<5;i++){
					var widgetInstance = GameObject.Instantiate(widgetPrototype) as AchievementWidget;

					widgetInstance.transform.parent = grid.transform;
					widgetInstance.transform.localScale = widgetPrototype.transform.localScale;
					widgetInstance.name = string.Format("{0}{1:00}",widgetPrototype.name,i+1);

					widgets.Add( widgetInstance );
				}
			}

			// Starting with exactly one grid active matters, because Toggle flips both grids and
			// relies on them staying opposite.
			grid.gameObject.SetActive(true);
			gridStats.gameObject.SetActive(false);
		}

		public override void ShowPage()
		{
			base.ShowPage();

			//Achievement bk tested for safety
			ZBAProfileController.TestAchievement("[allcards]", GlobalObject<BountyRegister>.Instance.playerCardRoster.playerCards.Count, ProfileController<ZBAProfileController, ZBAProfileData>.CurrentProfile.UnlockedCards.Count);

			//Activate all achievement widgets to the sub profile data.
			widgets.ForEach(w => w.Validate());

			controller.StartCoroutine(Reposition());

			// Returns to the first page without sound or slide. The pips and widget numbers are
			// set directly.
			SetPage(0, false);
		}


		public override void ConnectButtons()
		{
			base.ConnectButtons();
			// Swipes reach SwipePage only while the page is connected; HidePage removes the same
			// "Fullscreen" callback.
			controller.swipeGesture.AddCallback("Fullscreen",SwipePage);
			backButton.onClick += controller.BackButton;
			toggle.onClick += Toggle;
		}

		public override void HidePage()
		{
			base.HidePage();
			controller.swipeGesture.RemoveCallback("Fullscreen", SwipePage);
			backButton.onClick -= controller.BackButton;
			toggle.onClick -= Toggle;
		}

		/// <summary>
		/// Slides the content out to the right over 0.25 s. At the end it swaps grids, titles and
		/// pip position, then slides the content in from the left.
		/// </summary>
		void Toggle()
		{
			Vector2 outgoingPosition = Vector2.right;
			Vector2 incomingPosition = -Vector2.right;
			var startOffset = anchor.relativeOffset;

			BBJuice.Juice(anchor,(float t) =>{
				anchor.relativeOffset = BBMath.Lerp(startOffset, outgoingPosition, t);
			},0.25f,BBJuice.Options.TweenCircOut().CallbackEnd((o) => {
				// Flipping both grids keeps exactly one active, as long as they started opposite.
				grid.gameObject.SetActive(!grid.gameObject.activeSelf);
				gridStats.gameObject.SetActive(!gridStats.gameObject.activeSelf);

				if (grid.gameObject.activeSelf) 
				{
					title.text = "Achievements";
					toggleLabel.text = "Stats";

					// The page pips return to place when achievements are shown and drop by 0.1
					// when stats are shown, since paging applies only to achievements.
					BBJuice.Juice(pipsAnchor,(float t)=> {
						pipsAnchor.relativeOffset = BBMath.Lerp(Vector2.up * -0.1f,Vector2.zero,t);
					},0.125f,BBJuice.Options.TweenCircOut());
				}
				if (gridStats.gameObject.activeSelf)
				{
					title.text = "Stats";
					toggleLabel.text = "Achievements";

					BBJuice.Juice(pipsAnchor,(float t)=> {
						pipsAnchor.relativeOffset = BBMath.Lerp(Vector2.zero,Vector2.up * -0.1f,t);
					},0.125f,BBJuice.Options.TweenCircIn());
				}

				BBJuice.Juice(anchor,(float t) =>{
					anchor.relativeOffset = BBMath.Lerp(incomingPosition, Vector2.zero, t);
				},0.25f,BBJuice.Options.TweenCircOut());
			}));
		}

		///////////////
		//Page System//
		///////////////

		void SetPage(int page, bool animated = true)
		{
			// Slide direction is chosen from the requested page before wrapping. Swiping left from
			// page 4 requests 5, which is greater than 4, so the content slides left and then
			// wraps to page 0.
			Vector2 outgoingPosition = Vector2.zero;
			Vector2 incomingPosition = Vector2.zero;
			if (page < _page)
			{
				outgoingPosition = Vector2.right;
				incomingPosition = -Vector2.right;
			}
			if (page > _page)
			{
				outgoingPosition = -Vector2.right;
				incomingPosition = Vector2.right;
			}
			_page = page;
			// There are five pages, and out-of-range requests wrap: -1 becomes 4 and 5 becomes 0.
			if (_page < 0) _page = 4;
			if (_page > 4) _page = 0;

			for (int i=0;i<pagePips.Count;i++){
				pagePips[i].SetActive( _page == i, animated);
			}

			// When animated, widget numbers change in the end callback of the slide-out, so the
			// content switches while it is off screen.
			if (animated)
			{
				SoundFactory.PlayOneShot("cardPageSwipe").Play();
				var startOffset = anchor.relativeOffset;
				BBJuice.Juice(anchor,(float t) =>{
					anchor.relativeOffset = BBMath.Lerp(startOffset, outgoingPosition, t);
				},0.25f,BBJuice.Options.TweenCircOut().CallbackEnd((o) => {
					for (int i=0;i<widgets.Count;i++){
						// Page 3 gives the five widgets achievement numbers 15 to 19.
						widgets[i].achievementNumber = _page * 5 + i;
					}
					BBJuice.Juice(anchor,(float t) =>{
						anchor.relativeOffset = BBMath.Lerp(incomingPosition, Vector2.zero, t);
					},0.25f,BBJuice.Options.TweenCircOut());
				}));
			} else {
				for (int i=0;i<widgets.Count;i++){
					widgets[i].achievementNumber = _page * 5 + i;
				}
			}
		}
		void SwipePage(SwipeGestureType type)
		{
			// Swipes are ignored while the stats grid is showing.
			if (grid.gameObject.activeSelf)
			{
				if (type == SwipeGestureType.SwipeLeft) SetPage(_page + 1);
				if (type == SwipeGestureType.SwipeRight) SetPage(_page - 1);
			}
		}
		IEnumerator Reposition()
		{
			yield return null;
			grid.Reposition();
		}
	}

	[System.Serializable]
	public class PlayerCardListMenu : UIPage
	{
		public CardListButton cardListObject;
		public List<CardListButton> cardListObjects;
		public UIGrid cardListObjectsContainer;
		public UIButtonCallback backButton;
		public UIAnchor anchor;
		
		public override void InitializePage()
		{
			base.InitializePage();
			
			if (cardListObjects == null){
				cardListObjects = new List<CardListButton>();
			}
			
			// Builds nine card buttons when the list does not hold exactly nine.
			if (cardListObjects.Count != 9){
				for (int i=0; i<9; i++){
					var cardListInstance = GameObject.Instantiate(cardListObject) as CardListButton;
					cardListInstance.transform.parent = cardListObjectsContainer.transform;
					cardListInstance.transform.localScale = Vector3.one;
					// Indices 0 to 5 become Card00 to Card05, index 6 becomes Card07, 7 becomes
					// Card06, and 8 becomes Card08.
					if(i < 6)
					{
						cardListInstance.name = string.Format("Card{0:00}",i);
					}
					if(i == 6)
					{
						cardListInstance.name = "Card07";
					}
					if(i == 7)
					{
						cardListInstance.name = "Card06";
					}
					if(i == 8)
					{
						cardListInstance.name = "Card08";
					}
					cardListObjects.Add(cardListInstance);
				}
			}
		}

		public UILabel unlockedCards;
		public List<PagePip> pagePips;

		/// <summary>
		/// Index of the visible card page, kept within 0 to 2 by SetPage.
		/// </summary>
		private int _page;
		
		public override void ShowPage()
		{	
			base.ShowPage();
			controller.StartCoroutine(Reposition());
			
			// For example, it shows "Unlocked 4 of 27 player cards" from the profile's unlocked
			// count and the roster total.
			unlockedCards.text = string.Format("Unlocked {0} of {1} player cards", ProfileController<ZBAProfileController, ZBAProfileData>.CurrentProfile.UnlockedCards.Count, GlobalObject<BountyRegister>.Instance.playerCardRoster.playerCards.Count);
			// The starting page comes from the "currentCardPage" preference, defaulting to 0, and
			// is applied without animation.
			SetPage(PlayerPrefs.GetInt("currentCardPage", 0), false);
		}

		/// <summary>
		/// Uses the same slide-and-wrap scheme as the achievements pager, but over three pages of
		/// nine. Requests of -1 and 3 wrap to 2 and 0, and page 2 numbers the buttons 18 to 26.
		/// </summary>
		void SetPage(int page, bool animated = true)
		{
			Vector2 outgoingPosition = Vector2.zero;
			Vector2 incomingPosition = Vector2.zero;
			if (page < _page)
			{
				outgoingPosition = Vector2.right;
				incomingPosition = -Vector2.right;
			}
			if (page > _page)
			{
				outgoingPosition = -Vector2.right;
				incomingPosition = Vector2.right;
			}
			_page = page;
			if (_page < 0) _page = 2;
			if (_page > 2) _page = 0;

			for (int i=0;i<pagePips.Count;i++){
				pagePips[i].SetActive( _page == i, animated );
			}

			if (animated)
			{
				SoundFactory.PlayOneShot("cardPageSwipe").Play();
				var startOffset = anchor.relativeOffset;
				BBJuice.Juice(anchor,(float t) =>{
					anchor.relativeOffset = BBMath.Lerp(startOffset, outgoingPosition, t);
				},0.25f,BBJuice.Options.TweenCircOut().CallbackEnd((o) => {
					for (int i=0;i<cardListObjects.Count;i++){
						cardListObjects[i].cardNumber = _page * 9 + i;
					}
					BBJuice.Juice(anchor,(float t) =>{
						anchor.relativeOffset = BBMath.Lerp(incomingPosition, Vector2.zero, t);
					},0.25f,BBJuice.Options.TweenCircOut());
				}));
			} else {
				for (int i=0;i<cardListObjects.Count;i++){
					cardListObjects[i].cardNumber = _page * 9 + i;
				}
			}
		}
		/// <summary>
		/// A left swipe moves to the next page and a right swipe to the previous one.
		/// </summary>
		void SwipePage(SwipeGestureType type)
		{
			if (type == SwipeGestureType.SwipeLeft) SetPage(_page + 1);
			if (type == SwipeGestureType.SwipeRight) SetPage(_page - 1);
		}

		IEnumerator Reposition()
		{
			yield return null;
			cardListObjectsContainer.Reposition();
		}
		public override void ConnectButtons()
		{
			base.ConnectButtons();
			backButton.onClick += controller.BackButton;
			controller.swipeGesture.AddCallback("Fullscreen",SwipePage);
			// Selecting a card fills the card view and moves the machine there. HidePage removes
			// this listener and the swipe callback again.
			Messenger.Listen<MessagePlayerCardSelected>(controller.HandlePlayerCardSelected);
		}
		
		public override void HidePage()
		{
			base.HidePage();
			backButton.onClick -= controller.BackButton;
			controller.swipeGesture.RemoveCallback("Fullscreen",SwipePage);
			Messenger.RemoveListener<MessagePlayerCardSelected>(controller.HandlePlayerCardSelected);
		}
	}

	[System.Serializable]
	public class PlayerCardViewMenu : UIPage
	{
		/// <summary>
		/// Backing field for the roster index of the card on display.
		/// </summary>
		int _cardNumber;
		public int cardNumber
		{
			// Assigning the property fills this page from the roster card at that index. SetCard
			// writes the field first and assigns the property later, so the refresh can happen
			// after the slide-out.
			set
			{ 
				_cardNumber = value;
				controller.playerRoster.playerCards[_cardNumber].Set(this);
			}
			get
			{
				return _cardNumber;
			}
		}

		public UILabel labelName;
		public UILabel labelNickName;
		public UILabel labelDateOfBirth;
		public UILabel labelRole;
		public UILabel labelBatStyle;
		public UILabel labelBowlStyle;
		public UILabel labelAnecdote;
		public UITexture texturePhoto;
		public UIButtonCallback backButton;

		public UIAnchor anchor;

		public override void ConnectButtons()
		{
			base.ConnectButtons();
			backButton.onClick += controller.BackButton;
			controller.swipeGesture.AddCallback("Fullscreen",SwipeCard);
		}

		public override void HidePage()
		{
			base.HidePage();
			backButton.onClick -= controller.BackButton;
			controller.swipeGesture.RemoveCallback("Fullscreen", SwipeCard);
		}
		
		/// <summary>
		/// Steps through the profile's unlocked cards by cardDelta, wrapping at both ends. With
		/// unlocked [2,5,9], current 9 and delta +1, the index is 3, which wraps to 0, giving card
		/// 2. If the current card is not in the list, FindIndex gives -1, so +1 lands on the first
		/// card and -1 gives -2, which wraps to the last.
		/// </summary>
		void SetCard (int cardDelta, bool animated = true)
		{
			Vector2 outgoingPosition = Vector2.zero;
			Vector2 incomingPosition = Vector2.zero;
			if (cardDelta < 0)
			{
				outgoingPosition = Vector2.right;
				incomingPosition = -Vector2.right;
			}
			else if (cardDelta > 0)
			{
				outgoingPosition = -Vector2.right;
				incomingPosition = Vector2.right;
			}
			int index = ProfileController<ZBAProfileController, ZBAProfileData>.CurrentProfile.UnlockedCards.FindIndex(c => c == _cardNumber) + cardDelta;
			if (index < 0) index = ProfileController<ZBAProfileController, ZBAProfileData>.CurrentProfile.UnlockedCards.Count-1;
			if (index >= ProfileController<ZBAProfileController, ZBAProfileData>.CurrentProfile.UnlockedCards.Count) index = 0;
			_cardNumber = ProfileController<ZBAProfileController, ZBAProfileData>.CurrentProfile.UnlockedCards[index];

			// When animated, the page's content is refreshed only after it has slid off screen,
			// and then it slides back in from the opposite side.
			if (animated)
			{
				SoundFactory.PlayOneShot("cardPageSwipe").Play();
				var startOffset = anchor.relativeOffset;
				BBJuice.Juice(anchor,(float t) =>{
					anchor.relativeOffset = BBMath.Lerp(startOffset, outgoingPosition, t);
				},0.25f,BBJuice.Options.TweenCircOut().CallbackEnd((o) => {
					this.cardNumber = _cardNumber;
					BBJuice.Juice(anchor,(float t) =>{
						anchor.relativeOffset = BBMath.Lerp(incomingPosition, Vector2.zero, t);
					},0.25f,BBJuice.Options.TweenCircOut());
				}));
			} else {
				this.cardNumber = _cardNumber;
			}
		}

		/// <summary>
		/// A left swipe shows the next unlocked card and a right swipe shows the previous one.
		/// </summary>
		void SwipeCard(SwipeGestureType type)
		{
			if (type == SwipeGestureType.SwipeLeft) SetCard(1);
			if (type == SwipeGestureType.SwipeRight) SetCard(-1);
		}
	}

	[System.Serializable]
	public class LoadingScreen : UIPage
	{
	}

	[System.Serializable]
	public class HelpScreen : UIPage
	{
		public UIButtonCallback backButton;
		
		public override void ConnectButtons()
		{
			base.ConnectButtons();
			backButton.onClick += controller.BackButton;
		}
		public override void HidePage()
		{
			base.HidePage();
			backButton.onClick -= controller.BackButton;
		}
	}

	//Interface
	public static class UISignals {
		/// <summary>
		/// Each Define call yields an int id, assigned once when the class is first used. These ids
		/// key the transitions built in Awake.
		/// </summary>
		public static int SelectProfileButton = EventSignal.Define("selectProfileButton");
		public static int PlayButton = EventSignal.Define("PlayButton");
		public static int UpgradeButton = EventSignal.Define("UpgradeButton");
		public static int AchievementsButton = EventSignal.Define("achievementsButton");
		public static int HelpButton = EventSignal.Define("helpButton");
		public static int OptionsButton = EventSignal.Define("optionsButton");
		public static int ProfileButton = EventSignal.Define("profileButton");
		public static int PlayerCardsListButton = EventSignal.Define("playerCardsListButton");
		public static int MainMenuButton = EventSignal.Define("mainMenuButton");
		public static int Back = EventSignal.Define("back");
		public static int PlayerCardsViewButton = EventSignal.Define("playerCardsViewButton");
	}

	//Declarations
	public ProfileMenu uiProfileScreen;
	public MainMenu uiMainMenu;
	public OptionsMenu uiOptionsMenu;
	public AchievementsMenu uiAchievementsMenu;
	public PlayerCardListMenu uiPlayerCardListMenu;
	public PlayerCardViewMenu uiPlayerCardViewMenu;
	public UpgradeMenu uiUpgradeScreen;
	public HelpScreen uiHelpScreen;

	public Camera gameCamera;
	/// <summary>
	/// Shared by the achievements, card list and card view pages. Each registers its "Fullscreen"
	/// callback in ConnectButtons and removes it in HidePage.
	/// </summary>
	public SwipeGesture swipeGesture;
	/// <summary>
	/// Indexed by the card view's cardNumber to fill that page.
	/// </summary>
	public PlayerCardRoster playerRoster;

	Hsm menuHsm;

	void Awake()
	{
		if (Instance == null) Instance = this;
		// Creates the sound factory from Resources before any page or Start code calls
		// SoundFactory.
		GameObject.Instantiate(Resources.Load("SoundFactory"));

		//Initialize Engine
		InterfacePage.InitializeController<UIController, UIPage>(this, (p) =>
		{
			// Initialize runs before controller is assigned, so controller is unset during
			// Initialize.
			p.Initialize();
			p.controller = this;
		});

		// Nine sibling states under the root. Each one's enter and exit handlers show and hide one
		// page; the loading state instead starts the fade to the game scene.
		menuHsm = new Hsm("UIHSM");

		var root = menuHsm.Root;
		var profileMenu = root.CreateState("profileMenu", ProfileMenuEnter, ProfileMenuExit);
		var mainMenu = root.CreateState("mainMenu", MainMenuEnter, MainMenuExit);
		var optionsMenu = root.CreateState("optionsMenu", OptionsMenuEnter, OptionsMenuExit);
		var upgradeMenu = root.CreateState("upgradeMenu", UpgradeMenuEnter, UpgradeMenuExit);
		var helpMenu = root.CreateState("helpMenu", HelpMenuEnter, HelpMenuExit);
		var achievementsMenu = root.CreateState("achievementMenu", AchievementMenuEnter, AchievementMenuExit);
		var playerCardListMenu = root.CreateState("playerCardsList",PlayerCardListEnter,PlayerCardListExit);
		var playerCardViewMenu = root.CreateState("playerCardsView",PlayerCardViewEnter,PlayerCardViewExit);
		var loadingScreen = root.CreateState("loadingGame", LoadingEnter, LoadingExit);

		// Back leads to a different place depending on the state: main menu goes to profiles, card
		// view goes to the card list, and the other pages go to the main menu. The profile and
		// loading states have no Back transition.
		profileMenu.CreateTransition(UISignals.SelectProfileButton,mainMenu);
		mainMenu.CreateTransition(UISignals.PlayButton, loadingScreen);
		mainMenu.CreateTransition(UISignals.Back, profileMenu);
		mainMenu.CreateTransition(UISignals.OptionsButton, optionsMenu);
		mainMenu.CreateTransition(UISignals.AchievementsButton, achievementsMenu);
		mainMenu.CreateTransition(UISignals.UpgradeButton, upgradeMenu);
		mainMenu.CreateTransition(UISignals.PlayerCardsListButton,playerCardListMenu);
		mainMenu.CreateTransition(UISignals.HelpButton,helpMenu);
		playerCardListMenu.CreateTransition(UISignals.PlayerCardsViewButton,playerCardViewMenu);		
		optionsMenu.CreateTransition(UISignals.Back, mainMenu);
		achievementsMenu.CreateTransition(UISignals.Back, mainMenu);
		playerCardListMenu.CreateTransition(UISignals.Back, mainMenu);
		playerCardViewMenu.CreateTransition(UISignals.Back, playerCardListMenu);
		upgradeMenu.CreateTransition(UISignals.Back, mainMenu);
		helpMenu.CreateTransition(UISignals.Back, mainMenu);
	}

	void Start()
	{
		// The machine must be started before any signal is posted. If a profile index is already
		// set, the profile screen is skipped straight away.
		menuHsm.Start();
		if(ProfileController<ZBAProfileController, ZBAProfileData>.CurrentProfileIndex >= 0){
			menuHsm.Post(UISignals.SelectProfileButton);
		}

		// The music loop starts silent and fades in. The handle is kept so LoadingEnter can fade
		// it out.
		music = SoundFactory.PlayLoop("zacMusicGameLoop").Play().SetVolume(0).Fade(1f, 1f);

		// Fades the camera in from black.
		CameraFade.FadeCameraIn(gameCamera, Color.black, 0, 1f);
	}
	
	void Update()
	{

	}

	//Events
	void MainMenuEnter()
	{
		uiMainMenu.Show();
	}
	void MainMenuExit()
	{
		uiMainMenu.Hide();
	}

	void ProfileMenuEnter()
	{
		uiProfileScreen.Show();
	}
	void ProfileMenuExit()
	{
		uiProfileScreen.Hide();
	}

	
	void HelpMenuEnter()
	{
		uiHelpScreen.Show();
		//Lets track how many times the help menu is opened.
		GA.API.Design.NewEvent("OpenHelpMenu");
	}
	void HelpMenuExit()
	{
		uiHelpScreen.Hide();
	}
	
	void UpgradeMenuEnter()
	{
		uiUpgradeScreen.Show();
	}
	void UpgradeMenuExit()
	{
		uiUpgradeScreen.Hide();
	}

	void OptionsMenuEnter()
	{
		uiOptionsMenu.Show();
	}
	void OptionsMenuExit()
	{
		uiOptionsMenu.Hide();
	}

	void AchievementMenuEnter()
	{
		uiAchievementsMenu.Show();
	}
	void AchievementMenuExit()
	{
		uiAchievementsMenu.Hide();
	}
	
	void PlayerCardListEnter()
	{
		uiPlayerCardListMenu.Show();
	}
	void PlayerCardListExit()
	{
		uiPlayerCardListMenu.Hide();
	}
	
	void PlayerCardViewEnter()
	{
		uiPlayerCardViewMenu.Show();
	}
	void PlayerCardViewExit()
	{
		uiPlayerCardViewMenu.Hide();
	}
	
	void LoadingEnter()
	{
		// LoadGameLevel is passed as the callback for the camera fade-out, and the music fades
		// alongside it.
		music.Fade(0,1f);
		CameraFade.FadeCameraOut(gameCamera, Color.black, 0, 1f, LoadGameLevel);
	}
	void LoadingExit()
	{
		
	}

	void LoadGameLevel()
	{
		LevelLoader.LoadLevel("GameScene");
	}
	public void HandleProfileSelected(MessageProfileSelected message)
	{
		// The profile index is stored before the signal is posted, so the main menu's ShowPage
		// reads the newly chosen profile.
		ProfileController<ZBAProfileController, ZBAProfileData>.CurrentProfileIndex = message.profile;
		menuHsm.Post(UISignals.SelectProfileButton);
	}
	public void HandlePlayerCardSelected(MessagePlayerCardSelected message)
	{
		// The card is set before the transition, so the view page is already filled when its state
		// enters and shows it.
		uiPlayerCardViewMenu.cardNumber = message.card;
		menuHsm.Post(UISignals.PlayerCardsViewButton);
	}

	SoundFactoryHandle music;

	/// <summary>
	/// Like the other button handlers below, this only posts a signal. The transition table decides
	/// the outcome, and a signal with no transition from the current state leads nowhere.
	/// </summary>
	public void PlayButton()
	{
		menuHsm.Post(UISignals.PlayButton);	
	}

	public void UpgradesButton()
	{
		menuHsm.Post(UISignals.UpgradeButton);
	}

	public void HelpButton()
	{
		menuHsm.Post(UISignals.HelpButton);
	}

	public void OptionsButton()
	{
		menuHsm.Post(UISignals.OptionsButton);
	}

	public void AchievementsButton()
	{
		menuHsm.Post(UISignals.AchievementsButton);
	}

	/// <summary>
	/// Shared by every page's back button. The current state's Back transition picks the
	/// destination.
	/// </summary>
	public void BackButton()
	{
		menuHsm.Post(UISignals.Back);
	}

	public void PlayerCardsListButton()
	{
		menuHsm.Post(UISignals.PlayerCardsListButton);
	}
}
