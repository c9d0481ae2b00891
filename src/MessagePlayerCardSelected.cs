/// <summary>
/// Carries a card index; constructing it, or calling Send, sends it immediately.
/// </summary>
public class MessagePlayerCardSelected : Message
{
	public int card;
	
	public MessagePlayerCardSelected(int card)
	{
		this.card = card;
		
		SendMessage();
	}
	
	public static MessagePlayerCardSelected Send(int card)
	{
		return new MessagePlayerCardSelected(card);
	}
}
