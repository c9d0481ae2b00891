using UnityEngine;

/// <summary>
/// Shows an upgrade's image, required bounty count and lock and new-item state, refreshed on
/// RefreshUpgrades; a click equips an unlocked upgrade.
/// </summary>
public class UpgradeButton : MonoBehaviour
{
	public UILabel upgradeName;
	public UILabel requiredBails;
	public ModifierType modifierType;
	public ModifierSubType modifierSubType;
	public UITexture texture;
	public GameObject locked;
	public UILabel newItem;

	private void OnEnable()
	{
		// Without a profile, Validate would fail, so the refresh listener is also not added.
		if(ZBAProfileController.CurrentProfile == null) return;

		Validate();

		Messenger.Listen(UIEvents.RefreshUpgrades, HandleRefreshUpgrades);
	}

	private void OnDisable()
	{
		Messenger.RemoveListener(UIEvents.RefreshUpgrades, HandleRefreshUpgrades);
	}

	private void HandleRefreshUpgrades(MessageSignal message)
	{
		Validate();
	}

	/// <summary>
	/// Clears the new flag once the name label is visible, and fades the flag out once.
	/// </summary>
	private void Update()
	{
		if(newItem.gameObject.activeSelf && upgradeName.isVisible && ZBAProfileController.CurrentProfile.ShowingNewModifier((int)modifierSubType))
		{
			// turn off the new flag
			ZBAProfileController.CurrentProfile.HideNewModifier((int)modifierSubType);

			// animate out the new flag
			Color start = Color.white;
			Color end = Color.white; end.a = 0f;
			BBJuice.Juice(newItem, t => newItem.color = BBMath.Lerp(start, end, t), 0.5f, BBJuice.Options.Single("new").Delay(2.5f));
		}
	}

	/// <summary>
	/// The UI kit's click: an unlocked upgrade becomes the one worn in its slot, a locked one
	/// shakes and rattles.
	/// </summary>
	private void OnClick()
	{
		if(ZBAProfileController.CurrentProfile.IsModifierUnlocked((int)modifierSubType))
		{
			ZBAProfileController.CurrentProfile.activeModifiers.MetricSet(modifierType.ToString(), (int)modifierSubType);
			ZBAProfileController.SaveCurrentProfile();
			Messenger.Post(UIEvents.RefreshUpgrades);
		}
		else
		{
			BBJuice.RumblePosition(gameObject, Vector3.one * 0.05f, 0.5f, BBJuice.Options.TweenCubicOut().Single("rumblePosition").UseLocalSpace());
			BBJuice.RumbleRotation(gameObject, Vector3.forward * 30f, 0.5f, BBJuice.Options.TweenCubicOut().Single("rumbleRotation").UseLocalSpace());
			SoundFactory.PlayOneShot("cardRattle").Play();
		}
	}

	private void Validate()
	{
		bool isLocked = !ZBAProfileController.CurrentProfile.IsModifierUnlocked((int)modifierSubType);

		UpgradeItem item = GlobalObject<ZBAProfileController>.Instance.upgradeItems.Find(u => u.subType == modifierSubType);
		texture.mainTexture = item != null ? item.image : null;

		// display unlock count; "-" stands for an upgrade with no matching bounty.
		BountyRegister.BountyItem bounty = GlobalObject<BountyRegister>.Instance.unlockBounties.Find(b => b.reward == BountyReward.Equipment && b.equipmentType == modifierSubType);
		requiredBails.text = bounty != null ? bounty.Count.ToString() : "-";

		// display image; a locked upgrade is a half-transparent black silhouette
		locked.SetActive(isLocked);
		texture.color = isLocked ? Color.black * 0.5f : Color.white;

		newItem.gameObject.SetActive(ZBAProfileController.CurrentProfile.ShowingNewModifier((int)modifierSubType));
		if(newItem.gameObject.activeSelf)
		{
			newItem.color = Color.white;
		}
	}
}
