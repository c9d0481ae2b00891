/*
 * Keeps up to maxProfiles player profiles in PlayerPrefs, caches them in a static array and has at
 * most one current profile at a time. GetProfile tries the cache, then LoadProfile, then
 * CreateProfile if asked; every path that succeeds ends in Add, so later calls hit the cache.
 * SaveProfile writes the profile's JSON with its dots escaped, prefixed by an MD5 hex hash of that
 * text plus salt and a dot. LoadProfile reverses this and, when useTamperCheck is on, rejects
 * values whose hash doesn't match. Switching the current profile saves the old one first.
 */
using System.Security.Cryptography;
using System.Text;

using PelviVio;

using UnityEngine;

/// <summary>
/// P is the concrete subclass, so Instance and the static profiles array belong to that subclass
/// alone. T needs a parameterless constructor because profiles are built with new T() and then
/// Initialize.
/// </summary>
public class ProfileController<P, T> : GlobalObject<P>
	where P : ProfileController<P,T>
	where T : ProfileData, new() {
			
	public static T [] profiles;
	private T currentProfile;
	
	public int maxProfiles = 4;
	
	[Label("Tamper Check", "Don't load profiles that show evidence of tampering (recommended on)")]
	public bool useTamperCheck = true;
	
	[Label("Base Profile Name", "Text name used in PlayerPrefs")]
	public string baseProfileName = "Profile{0:00}";
	
	[Label("Secret Code", "Used to generate the tamper checksum (recommended 20+ random chars)")]
	public string salt = "Add salt in your overloaded class";
	
	public ProfileController() {
	
	}
		
	public static int CurrentProfileIndex {
		get {
			// The index is read from the profile itself, which Initialize set to the slot it was
			// loaded or created into.
			if(Instance.currentProfile != null) {
				return Instance.currentProfile.index;
			}
			return -1;
		}
		set {
			// Loads or creates the profile for this slot. An index outside 0 to maxProfiles-1
			// gives null and leaves the current profile unchanged.
			T profile = GetProfile(value, true);
			if(profile != null) {
				CurrentProfile = profile;
			}
		}
	}
	
	public static T CurrentProfile {
		get {
			return Instance.currentProfile;
		}
		protected set {
			// The outgoing profile is saved before the switch so its in-memory changes are kept.
			if(CurrentProfile != null) {
				SaveCurrentProfile();
			}
			Instance.currentProfile = value;
		}
	}
	
	public static string ProfileName(int index) {
		// With the default pattern, index 3 gives "Profile03". This string is the PlayerPrefs key
		// for the slot.
		return string.Format(Instance.baseProfileName, index);
	}
	
	public static T GetProfile(int profileIndex, bool createIfMissing = false) {
		// A cached profile is returned before anything stored, so in-memory changes win over the
		// PlayerPrefs copy.
		if(profiles != null && profileIndex >= 0 && profileIndex < profiles.Length && profiles[profileIndex] != null) {
			return profiles[profileIndex];
		}
		
		T profile = LoadProfile(profileIndex);
		// A profile is created only when the key is absent or the stored value failed to load.
		// Creation saves at once, which overwrites a rejected stored value.
		if(createIfMissing && profile == null) {
			return CreateProfile(profileIndex);
		}
		return profile;
	}
	
	public static void Add(int profileIndex, T profile) {
		// The cache is sized once, to maxProfiles. Callers range-check the index before calling,
		// since a larger index would fall outside the array.
		if(profiles == null) {
			profiles = new T[Instance.maxProfiles];
		}
		
		if(profiles[profileIndex] != null) {
			profiles[profileIndex] = profile;
		} else {
			profiles[profileIndex] = profile;
		}
	}
	
	public static T CreateProfile(int profileIndex) {
		if(profileIndex < 0 || profileIndex >= Instance.maxProfiles) {
			return null;
		}
	
		Debug.Log(string.Format("Loading profile {0} ...", profileIndex));
		T profile = new T();
		profile.Initialize(profileIndex);
		// Saved before caching, so the key exists and a later LoadProfile finds it.
		SaveProfile(profile);
		Add(profileIndex, profile);
		return profile;
	}
	
	public static T LoadProfile(int profileIndex) {
		if(profileIndex < 0 || profileIndex >= Instance.maxProfiles) {
			Debug.LogWarning(string.Format("Profile Index out of range, {0}.", profileIndex));
			return null;
		}
		
		// A missing key is the normal empty-slot case and returns null without a warning.
		if(PlayerPrefs.HasKey(ProfileName(profileIndex)) == false) {
			return null;
		}
		
		Debug.Log(string.Format("Loading profile {0} ...", profileIndex));
		string collapse = PlayerPrefs.GetString(ProfileName(profileIndex));
		
		// The stored form is hash, a dot, then the escaped JSON. The JSON itself holds no dots, so
		// a valid value splits into exactly two parts.
		string [] split = collapse.Split('.');
		if(Instance.useTamperCheck == true) {
			// The hash is recomputed over the still-escaped JSON plus salt, as SaveProfile
			// computed it. Editing either part, or changing the salt, rejects the profile.
			if(split.Length != 2 || split[0].Equals(CalculateMD5Hash(split[1], Instance.salt)) == false) {
				Debug.LogWarning(string.Format("Profile [{0}] has been tampered with, not going to load.", ProfileName(profileIndex)));
				return null;
			}
		}
		
		// Escaped dots are restored before parsing; for example, 1&fullstop;5 becomes 1.5 again.
		collapse = split[1].Replace("&fullstop;", ".");
		JsonElement element = Json.DeserializeToElement(collapse);
		JsonObject obj = null;
		if(element.IsJsonObject == true) {
			obj = element.AsJsonObject();
		} else {
			Debug.LogWarning(string.Format("Profile {0} is not a json object: {1}", profileIndex, collapse));
			return null;
		}
				
		// Initialize runs first, so fields missing from the JSON keep their defaults.
		T profile = new T();
		profile.Initialize(profileIndex);
		profile.FromJsonObject(obj);
		
		Add(profileIndex, profile);
		return profile;
	}

	public static T DeleteProfile(T profileData) {
		if(profileData == null) {
			return profileData;
		}
		
		int profileIndex = profileData.index;

		// A deleted current profile stops being current first, so no save of the current profile,
		// such as those made by the reset below, writes it back.
		if(CurrentProfile == profileData) {
			Instance.currentProfile = null;
		}

		// The stored copy is removed, but the object stays cached with reset data. GetProfile
		// later returns this blank object instead of loading or creating one.
		PlayerPrefs.DeleteKey(ProfileName(profileIndex));
		profileData.Initialize(profileIndex);

		return profileData;
	}
	
	public static void SaveProfile(T profileData) {
		if(profileData == null) {
			return;
		}
		
		JsonObject obj = profileData.ToJsonObject();
		
		// A null JSON object skips the save and leaves the stored value as it was.
		if(obj == null) {
			return;
		}
		
		string collapse = obj.ToString();
		collapse = collapse.Replace(".", "&fullstop;");
		// For example, {"a":1.5} is stored as the hash, a dot, then {"a":1&fullstop;5}. The hash
		// is the MD5 of that escaped text plus salt.
		string finalValue = string.Format("{0}.{1}", CalculateMD5Hash(collapse, Instance.salt), collapse);
		PlayerPrefs.SetString(ProfileName(profileData.index), finalValue);
	}

	public static void SaveCurrentProfile() {
		SaveProfile(CurrentProfile);
	}
	
	public static string CalculateMD5Hash(string input, string salt = "") {
		// step 1, calculate MD5 hash from input
		MD5 md5 = MD5.Create();
		// The salt is appended to the input, so the same data under a different salt hashes
		// differently.
		byte[] inputBytes = System.Text.Encoding.ASCII.GetBytes(input + salt);
		byte[] hash = md5.ComputeHash(inputBytes);
 
		// step 2, convert byte array to hex string
		StringBuilder sb = new StringBuilder();
		for (int i = 0; i < hash.Length; i++) {
			// X2 writes each byte as two uppercase hex digits, giving 32 characters for the
			// 16-byte MD5.
			sb.Append(hash[i].ToString("X2"));
		}
		return sb.ToString();
	}
	
	private void OnEnable() {
		// SaveProfile returns at once when no profile is current, so this is harmless before the
		// first profile is chosen.
		SaveCurrentProfile();
	}
	
	private void OnDisable() {
		// Unity also calls OnDisable when the object is destroyed, so the current profile is
		// written out then.
		SaveCurrentProfile();
	}
}
