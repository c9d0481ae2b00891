/// <summary>
/// Carries a bail count change with the bounty that earned it. Building one first announces the
/// bounty's Description and then sends this message. Send only wraps the constructor.
/// </summary>
public class MessageEarnedBail : Message {
	
	public int lastBails;
	public int currentBails;
	public BountyRegister.BountyItem item;
	
	public MessageEarnedBail(int lastBails, int currentBails, BountyRegister.BountyItem item) {
		this.lastBails = lastBails;
		this.currentBails = currentBails;
		this.item = item;

		MessageAnnouncement.Send(string.Format("[ffffff]BOUNTY:[-] {0}", item.Description));

		SendMessage();
	}
		
	public static MessageEarnedBail Send(int lastBails, int currentBails, BountyRegister.BountyItem item) {
		return new MessageEarnedBail(lastBails, currentBails, item);
	}
}
