/// <summary>
/// Carries a profile slot index; creating it, directly or through Send, sends it immediately.
/// </summary>
public class MessageProfileSelected : Message
{
	public int profile;
	
	public MessageProfileSelected(int profile)
	{
		this.profile = profile;
		
		SendMessage();
	}
	
	public static MessageProfileSelected Send(int profile)
	{
		return new MessageProfileSelected(profile);
	}
}
