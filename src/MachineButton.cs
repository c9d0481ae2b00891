/*
 * Upgrade-machine button that shows whether its machine type is unlocked, its image, the bounty
 * count needed and a new-item flag. Validate builds this view from the profile, the machine unlock
 * list and the bounty register. It runs on enable and on each RefreshUpgrades message. Update
 * fades out the new flag once the name label is on screen.
 */
using UnityEngine;

public class MachineButton : MonoBehaviour 
{
	public UILabel upgradeName;
	public UILabel requiredBails;
	public MachineType machineType;
	public UITexture texture;
	public UITexture shadow;
	public bool isLocked;
	public GameObject locked;
	public UILabel newItem;
	
	private System.Action onAction;
	
	private void OnEnable()
	{
		// Without a profile, nothing is validated and no refresh listener is added.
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
		if(newItem.gameObject.activeSelf && upgradeName.isVisible && ZBAProfileController.CurrentProfile.ShowingNewMachine((int)machineType))
		{
			// turn off the new flag
			ZBAProfileController.CurrentProfile.HideNewMachine((int)machineType);

			// animate out the new flag
			Color start = Color.white;
			Color end = Color.white; end.a = 0f;
			// The fade to transparent starts after a 2.5 second delay and lasts half a second.
			BBJuice.Juice(newItem, t => newItem.color = BBMath.Lerp(start, end, t), 0.5f, BBJuice.Options.Single("new").Delay(2.5f));	
		}
	}
	
	private void Validate()
	{
		isLocked = !ZBAProfileController.CurrentProfile.IsMachineUnlocked((int)machineType);
	
		MachineUnlock unlock = GlobalObject<ZBAProfileController>.Instance.machineUnlock.Find(u => u.machineType == machineType);
		
		// Machines with no unlock entry keep their current image and locked look; only the new
		// flag below is updated.
		if(unlock != null)
		{
			// display unlock count
			BountyRegister.BountyItem bounty = GlobalObject<BountyRegister>.Instance.unlockBounties.Find(b => b.reward == BountyReward.Machine && b.machineType == machineType);
			
			shadow.mainTexture = texture.mainTexture = unlock.image;
			
			if(bounty != null)
			{
				requiredBails.text = bounty.Count.ToString();
			}
			else
			{
				// A dash is shown when no machine bounty matches this type.
				requiredBails.text = "-";
			}
			
			// display image
			if(isLocked)
			{
				locked.SetActive(true);
				// Black at half alpha darkens the locked image, and the shadow is hidden with it.
				texture.color = Color.black * 0.5f;
				shadow.enabled = false;
			}
			else
			{
				locked.SetActive(false);
				texture.color = Color.white;
				shadow.enabled = true;
			}
		}
		
		newItem.gameObject.SetActive(ZBAProfileController.CurrentProfile.ShowingNewMachine((int)machineType));
		if(newItem.gameObject.activeSelf)
		{
			newItem.color = Color.white;
		}
	}
	
	private void Locked()
	{
		BBJuice.RumblePosition(gameObject, Vector3.one * 0.05f, 0.5f, BBJuice.Options.TweenCubicOut().Single("rumblePosition").UseLocalSpace());		
		BBJuice.RumbleRotation(gameObject, Vector3.forward * 30f, 0.5f, BBJuice.Options.TweenCubicOut().Single("runbleRotation").UseLocalSpace());		
		SoundFactory.PlayOneShot("cardRattle").Play();
	}
}
