/*
 * Button for one player card in a list. Assigning cardNumber shows or hides it, tilts it with a
 * random settle animation, and lets the roster entry fill its portrait and locked state. Clicking
 * a locked card shakes it and plays a rattle, while an unlocked card sends the card-selected
 * message. A new-card flag is shown from the profile and faded out by Update.
 */
using UnityEngine;

public class CardListButton : MonoBehaviour 
{
	private int _cardNumber;
	
	public UITexture portrait;
	public UISprite frame;
	public UILabel playerName;
	public UILabel newItem;
	public GameObject locked;
	public GameObject unlocked;
	public UIButtonCallback button;
	
	public int cardNumber
	{
		get
		{
			return _cardNumber;
		}
		
		set
		{
			_cardNumber = value;
			
			// Any index outside the roster, such as -1, hides the button instead of filling it.
			if(_cardNumber >= 0 && _cardNumber < UIController.Instance.playerRoster.playerCards.Count)
			{
				gameObject.SetActive(true);

				// randomize the rotation of the card
				BBJuice.StopAll(gameObject);
				// Starts at a random tilt of up to 45 degrees either way, then eases to within 5
				// degrees over a random time of up to one second.
				transform.localRotation = Quaternion.Euler(0f, 0f, Random.Range(-45f, 45f));
				BBJuice.RotateTo(gameObject, Vector3.forward * Random.Range(-5f, 5f), Random.value, BBJuice.Options.TweenCircOut().UseLocalSpace());
			
				UIController.Instance.playerRoster.playerCards[_cardNumber].Set(this);
				newItem.gameObject.SetActive(ZBAProfileController.CurrentProfile.ShowingNewCard(_cardNumber));
				
				if(newItem.gameObject.activeSelf)
				{
					// Resets the alpha, which an earlier fade in Update may have left at zero.
					newItem.color = Color.white;
				}
			}
			else
			{
				gameObject.SetActive(false);
			}
		}
	}

	private void OnEnable()
	{
		button.onClick += Click;
	}
	
	private void OnDisable()
	{
		button.onClick -= Click;
	}
	
	private void Click()
	{
		if(locked.activeSelf)
		{
			BBJuice.RumblePosition(gameObject, Vector3.one * 0.05f, 0.5f, BBJuice.Options.TweenCubicOut().Single("rumblePosition").UseLocalSpace());		
			BBJuice.RumbleRotation(gameObject, Vector3.forward * 30f, 0.5f, BBJuice.Options.TweenCubicOut().Single("runbleRotation").UseLocalSpace());		
			SoundFactory.PlayOneShot("cardRattle").Play();
		}
		else
		{
			MessagePlayerCardSelected.Send(_cardNumber);
		}
	}
	
	private void Update()
	{
		// The flag clears only once the portrait is on screen, and the fade starts once.
		if(newItem.gameObject.activeSelf && portrait.isVisible && ZBAProfileController.CurrentProfile.ShowingNewCard(_cardNumber))
		{
			// turn off the new flag
			ZBAProfileController.CurrentProfile.HideNewCard(_cardNumber);

			// animate out the new flag
			Color start = Color.white;
			Color end = Color.white; end.a = 0f;
			BBJuice.Juice(newItem, t => newItem.color = BBMath.Lerp(start, end, t), 0.5f, BBJuice.Options.Delay(2f).Single("new"));	
		}
	}
}
