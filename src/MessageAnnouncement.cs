/// <summary>
/// Announcement text message; constructing one stores the text and sends it immediately, as Send
/// does.
/// </summary>
public class MessageAnnouncement : Message
{
    public string message;

    public MessageAnnouncement(string message)
    {
        this.message = message;
        SendMessage();
    }
    public static MessageAnnouncement Send(string message)
    {
        return new MessageAnnouncement(message);
    }
}
