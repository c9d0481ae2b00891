/*
 * Asset holding the list of player cards. RandomCard picks a weighted random card that the profile
 * has not yet unlocked. Each PlayerCard fills either a list button or the detailed view from its
 * data when the profile has that card unlocked.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

public class PlayerCardRoster : ScriptableObject 
{
	public List<PlayerCard> playerCards;
	
	public int RandomCard
	{
		get
		{
			List<float> cards = playerCards.ConvertAll(p => p.probability);

			ZBAProfileController.CurrentProfile.ValidateCards(cards);
			// Unlocked cards get weight zero, so [0.5, 0.3, 0.2] with card 0 unlocked becomes [0,
			// 0.3, 0.2].
			ZBAProfileController.CurrentProfile.UnlockedCards.ForEach(i => cards[i] = 0f);
		
			if(cards.FindAll(c => c > 0f).Count > 0)
			{
				return bbMath.WeightedRandomNumber(cards.ToArray());
			}
			
			// When every weight is zero, for example when all cards are unlocked, the result is
			// -1.
			return -1;
		}
	}
	
	public int Zac
	{
		get
		{
			// Returns -1 when no card has that name.
			return playerCards.FindIndex(p => p.playerName == "ZAC");
		}
	}
	
	[Serializable]
	public class PlayerCard
	{
		private string fullname = string.Empty;
		
		public string playerName;
		public string playerSurname;
		public string playerNickName;
		public int birthDay;
		public int birthMonth;
		public int birthYear;
		public string playerRole;
		public string battingStyle;
		public string bowlingStyle;
		[Multiline(2)] public string anecdote;
		public Texture2D photo;
		public Texture2D largePhoto;
		public float probability;

		public string Fullname
		{
			get
			{
				if(string.IsNullOrEmpty(fullname))
				{
					// Trim drops the space when the surname is empty; an empty result is
					// recomputed on each call.
					fullname = string.Format("{0} {1}", playerName, playerSurname).Trim();
				}
				
				return fullname;
			}
		}

		public string Birthdate
		{
			get
			{
				if(birthYear > 0)
				{
					// Prints the day, then the Month name for birthMonth, then the year; day 5
					// becomes "05".
					return string.Format("{2:00} {1:00} {0:00}", birthYear, ((Month)birthMonth).ToString(), birthDay);
				}
				
				return string.Format("{0:00} {1:00}", birthDay, ((Month)birthMonth).ToString());
			}
		}
		
		public void Set(CardListButton button)
		{
			if(ZBAProfileController.CurrentProfileIndex >= 0 && ZBAProfileController.CurrentProfile.IsCardUnlocked(button.cardNumber))
			{
				button.playerName.enabled = true;
				button.playerName.text = Fullname;
				button.portrait.mainTexture = photo;
			
				button.locked.SetActive(false);
				button.unlocked.SetActive(true);
			}
			else
			{
				// Locked cards only swap containers; the name and portrait are left untouched.
				button.locked.SetActive(true);
				button.unlocked.SetActive(false);
			}
		}
		
		public void Set(UIController.PlayerCardViewMenu view)
		{
			if(ZBAProfileController.CurrentProfile.IsCardUnlocked(view.cardNumber))
			{
				view.labelName.text = Fullname;
				view.labelNickName.text = playerNickName;
				view.labelRole.text = playerRole;
				view.labelBatStyle.text = battingStyle;
				view.labelBowlStyle.text = bowlingStyle;
				view.labelAnecdote.text = anecdote;
				view.labelDateOfBirth.text = Birthdate;
				view.texturePhoto.mainTexture = largePhoto;
			}
		}
	}
}
