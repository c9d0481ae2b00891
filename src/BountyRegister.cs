/*
 * Tracks an optional per-over bounty and awards unlocks and achievements from profile events
 * received through Messenger. On each GameEvents.Wait signal, HandleOverStarted may pick an
 * eligible item from overBounties and cache its target. HandleMetricChanged adds metric changes
 * that match the bounty's requirement to currentOverCount, and that setter awards a Bails reward
 * once the target is reached. HandleEarnedBail evaluates the unlockBounties whose bail threshold
 * was just passed, and BountyItem.Evaluate grants the reward and tests the related achievements.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BountyRegister : GlobalObject<BountyRegister>
{    
    #region Exposed
    public List<BountyItem> overBounties;
    public List<AchievementItem> achievementBounties;
    public List<BountyItem> unlockBounties;
    public GA_Settings analyticsSettings;
    public PlayerCardRoster playerCardRoster;
    #endregion Exposed

    /// <summary>
    /// Target for the current over bounty. It is read once from the bounty's Count when the bounty
    /// is chosen, so a random-range item keeps one target for the whole over. Description also
    /// reads it.
    /// </summary>
    private int _targetCount;
    private int _currentOverCount;

    #region Properties
    public BountyItem currentOverBounty { get; set; }
    public bool wicketBounty { get; private set; }
    public bool bountyComplete { get; private set; }
    /// <summary>
    /// Writes are ignored while no bounty is set. The award fires only on the step from below the
    /// target to at or above it. With a target of 3, going from 2 to 4 awards once, and because the
    /// bounty is then cleared, later increments do nothing. Only a Bails reward is handled here.
    /// </summary>
    public int currentOverCount
    {
        get
        {
            return this._currentOverCount;
        }
        set
        {
            if (this.currentOverBounty == null) return;

            int lastOverCount = this._currentOverCount;
            this._currentOverCount = value;

            if (lastOverCount < this._targetCount && this.currentOverCount >= this._targetCount)
            {
                if (this.currentOverBounty.reward == BountyReward.Bails)
                {
                    // AWARD INSTANTLY
                    ZBAProfileController.CurrentProfile.EarnedBail(this.currentOverBounty);
                    // bountyComplete stays set until the next over starts or a reset clears it.
                    this.wicketBounty = this.currentOverBounty.requirement == BountyRequirement.Stumped;
                    this.bountyComplete = true;
                    this.currentOverBounty = null;
                }
            }
        }
    }

    /// <summary>
    /// Removing and then re-adding the listeners keeps this object subscribed after a level load.
    /// </summary>
    protected override void OnLevelWasLoaded(Int32 level)
    {
        base.OnLevelWasLoaded(level);

        this.OnDisable();
        this.OnEnable();
    }

    private void OnEnable()
    {
        Messenger.Listen<MessageProfileMetricChanged>(HandleMetricChanged);

        Messenger.Listen(GameEvents.Wait, HandleOverStarted, -1000);
        Messenger.Listen(GameEvents.PreResetGame, HandlePreResetGame);

        Messenger.Listen<MessageEarnedBail>(HandleEarnedBail);
    }

    private void OnDisable()
    {
        Messenger.RemoveListener<MessageProfileMetricChanged>(HandleMetricChanged);
        Messenger.RemoveListener(GameEvents.PreResetGame, HandlePreResetGame);
        Messenger.RemoveListener(GameEvents.Wait, HandleOverStarted);

        Messenger.RemoveListener<MessageEarnedBail>(HandleEarnedBail);
    }

    /// <summary>
    /// The requirement's enum name is compared with the metric name, ignoring case. The rounded
    /// difference is then added, so a change of 1.6 adds 2. The runs block below runs whether or
    /// not a bounty is active.
    /// </summary>
    private void HandleMetricChanged(MessageProfileMetricChanged message)
    {
        if (this.currentOverBounty != null)
            if (this.currentOverBounty.requirement.ToString().ToLower() == message.metricName.ToLower())
            {
                this.currentOverCount += Mathf.RoundToInt(message.metricValueDifference);
            }

        if (message.metricName.ToLower() == "runs")
        {
            if (message.metricValue > 0)
            {
                ZBAProfileController.TestAchievement("[firstruns]", 1, 1);
            }

            // Each first-milestone test fires only on the change that crosses it. For example,
            // Runs of 52 after a difference of 4 means 48 before, so 50 is crossed. A later change
            // from 52 to 55 does not fire again.
            if (GameController.Runs >= 50 && GameController.Runs - message.metricValueDifference < 50)
            {
                ZBAProfileController.TestAchievement("[first50]", 50, message.metricValue);
            }

            if (GameController.Runs >= 100 && GameController.Runs - message.metricValueDifference < 100)
            {
                ZBAProfileController.TestAchievement("[first100]", 100, message.metricValue);
            }

            if (GameController.Runs >= 200 && GameController.Runs - message.metricValueDifference < 200)
            {
                ZBAProfileController.TestAchievement("[first200]", 200, message.metricValue);
            }

            // From here the tests have no crossing check, so they repeat on every runs change
            // while the value stays at or above the threshold.
            if (GameController.Runs >= 360)
            {
                ZBAProfileController.TestAchievement("[t20360]", 360, message.metricValue);
            }

            if (message.metricValue >= 1000)
            {
                ZBAProfileController.TestAchievement("[career1000]", 1000, message.metricValue);
            }

            if (message.metricValue >= 5000)
            {
                ZBAProfileController.TestAchievement("[career5000]", 5000, message.metricValue);
            }

            if (message.metricValue >= 10000)
            {
                ZBAProfileController.TestAchievement("[career10000]", 10000, message.metricValue);
            }
        }

    }

    private void HandleEarnedBail(MessageEarnedBail message)
    {
        var bountyItems = this.unlockBounties.FindAll
            (
                delegate(BountyItem u) {
                    // Selects unlocks whose bail threshold lies in (lastBails, currentBails], so
                    // each threshold is passed once per increase. Example: bails 4 to 6 matches
                    // Count 5 and 6 but not 4. Count is read once, so a random item's two bounds
                    // test the same value.
                    Int32 count = u.Count;
                    return u.requirement == BountyRequirement.Bails && count <= message.currentBails && count > message.lastBails;
                }
            );

         // Some items will need to reference the profile to determine what has been earned, others may not; evaluate and award if earned
        if (bountyItems != null && bountyItems.Count > 0)
        {
            bountyItems.ForEach
            (
                delegate(BountyItem e) {
                    e.Evaluate();
                }
            );
        }
    }

    private void HandlePreResetGame(MessageSignal message)
    {
        this.currentOverBounty = null;
        this.currentOverCount = 0;
        this.wicketBounty = false;
        this.bountyComplete = false;
    }

    /// <summary>
    /// All three gates must pass: PowerLevel below 1, a Random.value roll at or below
    /// OverBountyChance (0.25 gives roughly one over in four), and either more than 10 overs on the
    /// profile or tutorials turned off. If any gate fails, or no item is eligible, every bounty
    /// field is cleared.
    /// </summary>
    private void HandleOverStarted(MessageSignal message)
    {
        bool created = false;

        if (GameController.PowerLevel < 1f)
        {
            if (UnityEngine.Random.value <= GameController.OverBountyChance)
            {
                if ((ZBAProfileController.CurrentProfile.metrics.MetricGet("overs", 0) > 10) || !ZBAProfileController.CurrentProfile.TutorialsEnabled)
                {
                    // Only bounties whose bail minimum the profile already meets are eligible. If
                    // none qualify, no bounty is created for this over.
                    var items = this.overBounties.FindAll(o => o.MinBails <= ZBAProfileController.CurrentProfile.bails);

                    if (items.Count > 0)
                    {
                        // The bounty is assigned before the count reset, because the setter
                        // ignores writes while no bounty is set. Int Random.Range excludes its
                        // upper bound, so any index from 0 to items.Count - 1 can be picked.
                        this.currentOverBounty = items[UnityEngine.Random.Range(0, items.Count)];
                        this.currentOverCount = 0;
                        this.bountyComplete = false;
                            
                        // For a random item each read of Count gives a new value, so the target is
                        // cached here.
                        this._targetCount = this.currentOverBounty.Count;

                        created = true;
                    }
                }
            }
        }

        if (!created)
        {
            this.currentOverBounty = null;
            this.currentOverCount = 0;
            this.wicketBounty = false;
            this.bountyComplete = false;
        }
    }

    #endregion Properties

    /// <summary>
    /// One configurable bounty. Over bounties pair a requirement and Count with a reward. Unlock
    /// bounties use requirement Bails, with Count as the bail threshold.
    /// </summary>
    [Serializable]
    public class BountyItem
    {
        public String name;
        public String description;
        public BountyReward reward;
        public Int32 bountyIndex = 0;
        public Int32 score = 0;
        public ModifierSubType equipmentType;
        public MachineType machineType;
        public BountyRequirement requirement;
        [SerializeField]
        Int32 count = 0;
        [SerializeField]
        Int32 maxCount = 0;
        /// <summary>
        /// Bails the profile must already hold before this item can be chosen as an over bounty.
        /// </summary>
        [SerializeField]
        Int32 minBails = 0;
        public Boolean random = false;

        #region Properties
        public Int32 MinBails
        {
            get { return this.minBails; }
        }

        /// <summary>
        /// Fills {0} with the register's current target and {1} with a plural suffix: a target of 1
        /// gives an empty suffix, and 3 gives "s". The text therefore matches the bounty in play,
        /// not this item's own Count.
        /// </summary>
        public String Description
        {
            get
            {
                return string.Format
                    (
                        this.description, 
                        BountyRegister.Instance._targetCount, 
                        BountyRegister.Instance._targetCount == 1 ? string.Empty : "s"
                    );
            }
        }

        /// <summary>
        /// For a random item each read returns a new value from count to maxCount inclusive. For
        /// example, count 3 and maxCount 5 give 3, 4 or 5.
        /// </summary>
        public Int32 Count
        {
            get
            {
                if (!this.random)
                {
                    return this.count;
                }

                return UnityEngine.Random.Range(this.count, this.maxCount + 1);
            }
        }
        #endregion Properties

        #region Methods
        /// <summary>
        /// MessageEarnedUnlock is sent, and achievements tested, only when the profile's unlock
        /// call returns true. CardRandom is checked in its own if, separate from the chain that
        /// follows.
        /// </summary>
        public void Evaluate()
        {
            if (this.reward == BountyReward.CardRandom)
            {
                Int32 cardIndex = BountyRegister.Instance.playerCardRoster.RandomCard;

                if (ZBAProfileController.CurrentProfile.UnlockCard(cardIndex))
                {
                    MessageEarnedUnlock.Send(this);
                }
            }

            if (this.reward == BountyReward.ZacCard)
            {
                Int32 cardIndex = BountyRegister.Instance.playerCardRoster.Zac;

                if (ZBAProfileController.CurrentProfile.UnlockCard(cardIndex))
                {
                    MessageEarnedUnlock.Send(this);
                }
            }
            else if (this.reward == BountyReward.Equipment)
            {
                print("Got some equipment!");

                if (ZBAProfileController.CurrentProfile.UnlockModifier((Int32)this.equipmentType))
                {
                    MessageEarnedUnlock.Send(this);

                    // Each equipment subtype has its own achievement key. The [unlockall] test
                    // gets the size of machineUnlock as its target and the number of unlocked
                    // modifiers as its progress.
                    if (this.equipmentType == ModifierSubType.BatPaddle)
                    {
                        ZBAProfileController.TestAchievement("[upgradebat1]", 1, 1);
                    }

                    if (this.equipmentType == ModifierSubType.BatSwift)
                    {
                        ZBAProfileController.TestAchievement("[upgradebat2]", 1, 1);
                    }

                    if (this.equipmentType == ModifierSubType.BatHeavy)
                    {
                        ZBAProfileController.TestAchievement("[upgradebat3]", 1, 1);
                    }

                    if (this.equipmentType == ModifierSubType.Gloves)
                    {
                        ZBAProfileController.TestAchievement("[unlockgloves]", 1, 1);
                    }

                    if (this.equipmentType == ModifierSubType.Helmet)
                    {
                        ZBAProfileController.TestAchievement("[unlockhelmet]", 1, 1);
                    }

                    if (this.equipmentType == ModifierSubType.Pads)
                    {
                        ZBAProfileController.TestAchievement("[unlockpads]", 1, 1);
                    }

                    ZBAProfileController.TestAchievement("[unlockall]", ZBAProfileController.Instance.machineUnlock.Count, ZBAProfileController.CurrentProfile.UnlockedModifiers.Count);
                }
            }
            else if (this.reward == BountyReward.Machine)
            {
                print("Got a new machine!");
                if (ZBAProfileController.CurrentProfile.UnlockMachine((Int32)this.machineType))
                {               
                    MessageEarnedUnlock.Send(this);

                    // Each tier achievement needs all three machines of that tier, so it fires
                    // when the last of the three is unlocked.
                    if (ZBAProfileController.CurrentProfile.IsMachineUnlocked(MachineType.FastV2) && ZBAProfileController.CurrentProfile.IsMachineUnlocked(MachineType.SpinV2) && ZBAProfileController.CurrentProfile.IsMachineUnlocked(MachineType.SwingV2))
                    {
                        ZBAProfileController.TestAchievement("[level2unlock]", 1, 1);
                    }

                    if (ZBAProfileController.CurrentProfile.IsMachineUnlocked(MachineType.FastV3) && ZBAProfileController.CurrentProfile.IsMachineUnlocked(MachineType.SpinV3) && ZBAProfileController.CurrentProfile.IsMachineUnlocked(MachineType.SwingV3))
                    {
                        ZBAProfileController.TestAchievement("[level3unlock]", 1, 1);
                    }

                    if (ZBAProfileController.CurrentProfile.IsMachineUnlocked(MachineType.Boss))
                    {
                        ZBAProfileController.TestAchievement("[bossunlock]", 1, 1);
                    }

                    ZBAProfileController.TestAchievement("[unlockall]", ZBAProfileController.Instance.machineUnlock.Count, ZBAProfileController.CurrentProfile.UnlockedModifiers.Count);
                }
            }
        }
        #endregion Methods
    }

    /// <summary>
    /// Plain achievement data. The constructor leaves image unset, so it comes only from
    /// serialization.
    /// </summary>
    [Serializable]
    public class AchievementItem
    {
        public String name;
        public String title;
        public String description;
        public String earnedDescription;
        public Texture2D image;
        public Int32 score;

        public AchievementItem(String name, String title, String description, String earnedDescription, Int32 score)
        {
            this.name = name;
            this.title = title;
            this.description = description;
            this.earnedDescription = earnedDescription;
            this.score = score;
        }
    }
}   
