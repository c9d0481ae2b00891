/*
 * Holds one player's game state: bails, four metric tables, unlocked modifier, machine and card
 * indices, the "new" flags for those unlocks, and tutorial flags. It is written to and read from
 * JSON under fixed key names, and FromJsonObject fills in defaults for any key that is absent.
 * Nearly every mutator saves through ZBAProfileController.SaveCurrentProfile, which writes the
 * current profile, so changes to a profile that is not current reach PlayerPrefs only when that
 * profile is saved some other way. Unlocking adds the index, keeps the list sorted ascending,
 * saves and usually flags the index as new until a Hide method clears it.
 */
using System.Collections.Generic;
using PelviVio;
using UnityEngine;

[System.Serializable]
public class ZBAProfileData : ProfileData {
    public int bails;

    /// <summary>
    /// Each table is saved under its field name as a JSON object of name to float.
    /// </summary>
    public ProfileData.Metric metrics;
    public ProfileData.Metric achievements;
    public ProfileData.Metric characterProgress;
    public ProfileData.Metric activeModifiers;

    protected bool tutorialsEnabled;

    /// <summary>
    /// These lists are kept ascending by the Unlock methods. They are private so that additions go
    /// through those methods.
    /// </summary>
    private List<int> unlockedModifiers;
    private List<int> unlockedMachines;
    private List<int> unlockedCards;

    /// <summary>
    /// Indices flagged as newly unlocked. Only the Show methods add to them and only the Hide
    /// methods remove from them.
    /// </summary>
    public List<int> newModifiers;
    public List<int> newMachines;
    public List<int> newCards;
    public List<string> shownTutorials;

    /// <summary>
    /// Sets the same defaults as Initialize but unlocks nothing, so no event or save is triggered.
    /// </summary>
    public ZBAProfileData() {
        metrics = new ProfileData.Metric();
        achievements = new ProfileData.Metric();
        characterProgress = new ProfileData.Metric();
        activeModifiers = new ProfileData.Metric();
        bails = 0;
        unlockedCards = new List<int>();
        unlockedModifiers = new List<int>();
        unlockedMachines = new List<int>();

        newCards = new List<int>();
        newModifiers = new List<int>();
        newMachines = new List<int>();

        shownTutorials = new List<string>();

        tutorialsEnabled = true;
    }

    public override void Initialize(int index) {
        base.Initialize(index);
        metrics = new ProfileData.Metric();
        achievements = new ProfileData.Metric();
        characterProgress = new ProfileData.Metric();
        activeModifiers = new ProfileData.Metric();
        bails = 0;
        unlockedCards = new List<int>();
        unlockedModifiers = new List<int>();
        unlockedMachines = new List<int>();

        newCards = new List<int>();
        newModifiers = new List<int>();
        newMachines = new List<int>();

        shownTutorials = new List<string>();

        tutorialsEnabled = true;

        // Modifier 0 and machine 0 are unlocked on every reset. Each call raises an event and
        // saves the current profile; modifier 0 is also flagged new, while machine 0 is not.
        UnlockModifier(0);
        UnlockMachine(0);
    }

    public void EarnedBail(BountyRegister.BountyItem item) {
        Debug.Log("Earned a bail!");
        // The message uses this profile's count before and after, and is sent before the count
        // changes. The increment itself goes to the current profile.
        MessageEarnedBail.Send(bails, bails + 1, item);
        ZBAProfileController.CurrentProfile.AddBail();
    }

    public List<int> UnlockedModifiers {
        get {
            // This returns the live list, so changes made by callers skip sorting and saving.
            return unlockedModifiers;
        }
    }

    public List<int> UnlockedMachines {
        get {
            return unlockedMachines;
        }
    }

    public List<int> UnlockedCards {
        get {
            // Unlike the other two getters, this one replaces a null list with an empty one.
            if(unlockedCards == null) {
                unlockedCards = new List<int>();
            }
            return unlockedCards;
        }
    }

    public void ValidateCards(List<float> cards) {
        // Drops indices outside 0 to cards.Count-1; for example, with 10 entries, 10 and above go.
        // Only the count of cards is used.
        unlockedCards.RemoveAll(i => i < 0 || i >= cards.Count);
    }

    public int UnlockedMachine {
        get {
            // Machine 0 is re-added if missing, so the list is never empty. Random.Range excludes
            // its upper bound for ints, so each machine has an equal chance: [0,2,5] gives each
            // 1/3.
            if(unlockedMachines.Contains(0) == false) {
                unlockedMachines.Add(0);
            }
            return unlockedMachines[UnityEngine.Random.Range(0, unlockedMachines.Count)];
        }
    }

    public override void FromJsonObject(JsonObject obj) {
        bails = obj.Get("bails", 0);
        JsonElement element;
        if(obj.TryGetValue("metrics", out element) == true) {
            metrics = new ProfileData.Metric(element);
        } else {
            metrics = new ProfileData.Metric();
        }

        if(obj.TryGetValue("achievements", out element) == true) {
            achievements = new ProfileData.Metric(element);
        } else {
            achievements = new ProfileData.Metric();
        }

        if(obj.TryGetValue("characterProgress", out element) == true) {
            characterProgress = new ProfileData.Metric(element);
        } else {
            characterProgress = new ProfileData.Metric();
        }

        if(obj.TryGetValue("activeModifiers", out element) == true) {
            activeModifiers = new ProfileData.Metric(element);
        } else {
            activeModifiers = new ProfileData.Metric();
        }

        int [] empty = new int[0];
        // Adding index 0 here goes through the Unlock methods, so it can also raise an event, save
        // and flag the index new. The new-item lists are read last and replace any such flag.
        unlockedModifiers = new List<int>(obj.Get("unlockedModifiers", empty));
        UnlockModifier(0);
        unlockedMachines = new List<int>(obj.Get("unlockedMachines", empty));
        // When 0 is already present, the modifier list keeps its stored order, because only
        // UnlockMachine sorts on that path.
        UnlockMachine(0);
        unlockedCards = new List<int>(obj.Get("unlockedCards", empty));

        // Negative card indices are dropped here; the upper bound is checked only by
        // ValidateCards.
        unlockedCards.RemoveAll(c => c < 0);

        shownTutorials = new List<string>(obj.Get("shownTutorials", new string[] { }));
        tutorialsEnabled = obj.Get("tutorialsEnabled", true);

        newModifiers = new List<int>(obj.Get("newModifiers", empty));
        newMachines = new List<int>(obj.Get("newMachines", empty));
        newCards = new List<int>(obj.Get("newCards", empty));
    }

    public override JsonObject ToJsonObject() {
        // These keys match the ones FromJsonObject reads. index is not written, because it comes
        // from the slot on load.
        JsonObject obj = base.ToJsonObject();
        obj.Add("bails", bails);
        obj.Add("metrics", Json.ElementFromObject(metrics.metrics));
        obj.Add("achievements", Json.ElementFromObject(achievements.metrics));
        obj.Add("characterProgress", Json.ElementFromObject(characterProgress.metrics));
        obj.Add("activeModifiers", Json.ElementFromObject(activeModifiers.metrics));
        obj.Add("unlockedCards", new JsonArray(unlockedCards));
        obj.Add("unlockedModifiers", new JsonArray(unlockedModifiers));
        obj.Add("unlockedMachines", new JsonArray(unlockedMachines));
        obj.Add("newCards", new JsonArray(newCards));
        obj.Add("newModifiers", new JsonArray(newModifiers));
        obj.Add("newMachines", new JsonArray(newMachines));
        obj.Add("shownTutorials", new JsonArray(shownTutorials));
        obj.Add("tutorialsEnabled", new JsonPrimitive(tutorialsEnabled));
        return obj;
    }

    public void AddBail() {
        // The count is written at once. The write saves the current profile, which EarnedBail
        // relies on.
        ++bails;
        ZBAProfileController.SaveCurrentProfile();
    }

    public bool UnlockCard(int cardIndex) {
        if(unlockedCards == null) {
            unlockedCards = new List<int>();
        }

        // Negative and already-unlocked indices both return false with the same log message.
        if(cardIndex < 0 || IsCardUnlocked(cardIndex) == true) {
            Debug.Log(string.Format("Card is already unlocked: {0}", cardIndex));
            return false;
        }

        // cardIndex must be a valid index into playerCards, because the card's Fullname with
        // spaces removed names the event.
        GA.API.Design.NewEvent(string.Format("Unlocked:Card:{0}", GlobalObject<BountyRegister>.Instance.playerCardRoster.playerCards[cardIndex].Fullname.Replace(" ", string.Empty)));

        unlockedCards.Add(cardIndex);
        // The list stays ascending; adding 2 to [1,5] gives [1,2,5].
        unlockedCards.Sort((x, y) => x - y);
        // The order is: store, notify, save, then flag new, and flagging saves again.
        MessageEarnedCard.Send(cardIndex);
        ZBAProfileController.SaveCurrentProfile();
        ShowNewCard(cardIndex);
        return true;
    }

    public bool IsCardUnlocked(int cardIndex) {
        return unlockedCards != null && unlockedCards.Contains(cardIndex) == true;
    }

    public bool UnlockModifier(int modifierIndex) {
        if(unlockedModifiers == null) {
            unlockedModifiers = new List<int>();
        }

        if(IsModifierUnlocked(modifierIndex) == true) {
            return false;
        }

        // The event name shows the index as a ModifierSubType name.
        GA.API.Design.NewEvent(string.Format("Unlocked:Modifier:{0}", (ModifierSubType) modifierIndex));

        unlockedModifiers.Add(modifierIndex);
        unlockedModifiers.Sort((x, y) => x - y);
        ZBAProfileController.SaveCurrentProfile();
        ShowNewModifier(modifierIndex);
        return true;
    }

    public bool IsModifierUnlocked(int modifierIndex) {
        return unlockedModifiers != null && unlockedModifiers.Contains(modifierIndex) == true;
    }

    public bool UnlockMachine(int machineIndex) {
        if(unlockedMachines == null) {
            unlockedMachines = new List<int>();
        }

        if(IsMachineUnlocked(machineIndex) == true) {
            // The list is sorted even on this path, so a stored [3,0,1] becomes [0,1,3] when
            // FromJsonObject calls this with 0.
            unlockedMachines.Sort((x, y) => x - y);
            return false;
        }

        GA.API.Design.NewEvent(string.Format("Unlocked:Machine:{0}", (MachineType) machineIndex));

        unlockedMachines.Add(machineIndex);
        unlockedMachines.Sort((x, y) => x - y);
        ZBAProfileController.SaveCurrentProfile();
        // Machine 0 is never flagged new.
        if(machineIndex > 0) {
            ShowNewMachine(machineIndex);
        }
        return true;
    }

    public bool IsMachineUnlocked(int machineIndex) {
        return unlockedMachines != null && unlockedMachines.Contains(machineIndex) == true;
    }

    public bool IsMachineUnlocked(MachineType machineType) {
        // This does the same check as the int overload, using the enum's numeric value.
        return unlockedMachines != null && unlockedMachines.Contains((int) machineType) == true;
    }

    public bool TutorialsEnabled {
        get {
            return tutorialsEnabled;
        }
        set {
            tutorialsEnabled = value;
            // Changing the flag saves at once.
            ZBAProfileController.SaveCurrentProfile();
        }
    }

    public bool WasTutorialShown(string tutorialIdentifier) {
        return shownTutorials != null && shownTutorials.Contains(tutorialIdentifier) == true;
    }

    public void TutorialShown(string tutorialIdentifier) {
        if(shownTutorials == null) {
            shownTutorials = new List<string>();
        }

        // Duplicates are skipped, but the profile is saved either way.
        if(shownTutorials.Contains(tutorialIdentifier) == false) {
            shownTutorials.Add(tutorialIdentifier);
        }
        ZBAProfileController.SaveCurrentProfile();
    }

    public void ClearTutorialsShown() {
        if(shownTutorials == null) {
            shownTutorials = new List<string>();
        }
        // After clearing, WasTutorialShown returns false for every identifier. The cleared state
        // is saved at once.
        shownTutorials.Clear();

        ZBAProfileController.SaveCurrentProfile();
    }

    public bool ShowingNewMachine(int machineIndex) {
        // A null list means nothing is flagged.
        if(newMachines == null) {
            return false;
        }
        return newMachines.Contains(machineIndex);
    }

    public bool ShowingNewCard(int cardIndex) {
        if(newCards == null) {
            return false;
        }
        return newCards.Contains(cardIndex);
    }

    public bool ShowingNewModifier(int modifierIndex) {
        if(newModifiers == null) {
            return false;
        }
        return newModifiers.Contains(modifierIndex);
    }

    public bool HasNewMachine() {
        if(newMachines == null) {
            return false;
        }
        return newMachines.Count > 0;
    }

    public bool HasNewCard() {
        if(newCards == null) {
            return false;
        }
        return newCards.Count > 0;
    }

    public bool HasNewModifier() {
        if(newModifiers == null) {
            return false;
        }
        return newModifiers.Count > 0;
    }

    public bool HasNewUnlock() {
        // Cards are not counted here; HasNewCard checks them separately.
        return HasNewModifier() || HasNewMachine();
    }

    private void ShowNewMachine(int machineIndex) {
        if(newMachines == null) {
            newMachines = new List<int>();
        }
        // A machine already flagged is not added twice, but the save still runs.
        if(newMachines.Contains(machineIndex) == false) {
            newMachines.Add(machineIndex);
            Debug.Log(string.Format("Machine: {0}", machineIndex));
        }
        ZBAProfileController.SaveCurrentProfile();
    }

    private void ShowNewCard(int cardIndex) {
        if(newCards == null) {
            newCards = new List<int>();
        }
        if(newCards.Contains(cardIndex) == false) {
            newCards.Add(cardIndex);
            Debug.Log(string.Format("Card: {0}", cardIndex));
        }
        ZBAProfileController.SaveCurrentProfile();
    }

    private void ShowNewModifier(int modifierIndex) {
        if(newModifiers == null) {
            newModifiers = new List<int>();
        }
        if(newModifiers.Contains(modifierIndex) == false) {
            newModifiers.Add(modifierIndex);
            Debug.Log(string.Format("Modifier: {0}", modifierIndex));
        }
        ZBAProfileController.SaveCurrentProfile();
    }

    public void HideNewMachine(int machineIndex) {
        if(newMachines == null) {
            newMachines = new List<int>();
        }
        if(newMachines.Contains(machineIndex) == true) {
            // RemoveAll clears every copy of the index. The save runs even when the index was not
            // flagged.
            newMachines.RemoveAll(n => n == machineIndex);
        }
        ZBAProfileController.SaveCurrentProfile();
    }

    public void HideNewCard(int cardIndex) {
        if(newCards == null) {
            newCards = new List<int>();
        }
        if(newCards.Contains(cardIndex) == true) {
            newCards.RemoveAll(n => n == cardIndex);
        }
        ZBAProfileController.SaveCurrentProfile();
    }

    public void HideNewModifier(int modifierIndex) {
        if(newModifiers == null) {
            newModifiers = new List<int>();
        }
        if(newModifiers.Contains(modifierIndex) == true) {
            newModifiers.RemoveAll(n => n == modifierIndex);
        }
        ZBAProfileController.SaveCurrentProfile();
    }
}
