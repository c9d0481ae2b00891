/*
 * Looks up an achievement by name among BountyRegister's achievementBounties. If one matches, its
 * earnedDescription is also announced. The message is sent either way, and achievement stays null
 * when no name matched.
 */
using UnityEngine;

public class MessageAchievementUnlocked : Message
{
	public BountyRegister.AchievementItem achievement;
	
    public MessageAchievementUnlocked(string achievement)
    {
        this.achievement = GlobalObject<BountyRegister>.Instance.achievementBounties.Find(a => a.name == achievement);
        if (this.achievement != null)
        {
        MessageAnnouncement.Send(string.Format("[ffffff]ACHIEVEMENT:[-] {0}", this.achievement.earnedDescription));
        }
        SendMessage();
    }

    public static MessageAchievementUnlocked Send(string achievement)
    {
        return new MessageAchievementUnlocked(achievement);
    }
}
