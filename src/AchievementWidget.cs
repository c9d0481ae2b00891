using UnityEngine;

/// <summary>
/// Shows one achievement's title, image, score and description, the earned description and a full
/// bar once the profile has earned it.
/// </summary>
public class AchievementWidget : MonoBehaviour
{
	private BountyRegister.AchievementItem achievement;

	public UILabel title;
	public UILabel description;
	public UILabel score;
	public UITexture image;
	public UISprite progress;

	/// <summary>
	/// Setting an index outside the achievement list hides the widget instead of filling it.
	/// </summary>
	public int achievementNumber
	{
		set
		{
			if(value >= 0 && value < GlobalObject<BountyRegister>.Instance.achievementBounties.Count)
			{
				gameObject.SetActive(true);

				achievement = GlobalObject<BountyRegister>.Instance.achievementBounties[value];
				title.text = achievement.title;
				image.mainTexture = achievement.image;
				score.text = achievement.score.ToString();
				Validate();
			}
			else
			{
				gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// A widget not yet given an achievement has nothing to refresh.
	/// </summary>
	public void Validate()
	{
		if(achievement == null) return;

		// Stored progress is a fraction; 1 means earned.
		float earned = ZBAProfileController.CurrentProfile.achievements.MetricGet(achievement.name, 0f);
		description.text = earned >= 1f ? achievement.earnedDescription : achievement.description;
		progress.fillAmount = earned;
	}
}
