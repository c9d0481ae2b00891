/// <summary>
/// Carries an unlocked bounty item and sends itself on construction. Send only wraps the
/// constructor.
/// </summary>
public class MessageEarnedUnlock : Message {

	public BountyRegister.BountyItem item;

	public MessageEarnedUnlock(BountyRegister.BountyItem item) {
		this.item = item;		
		SendMessage();
	}
		
	public static MessageEarnedUnlock Send(BountyRegister.BountyItem item) {
		return new MessageEarnedUnlock(item);
	}
}
