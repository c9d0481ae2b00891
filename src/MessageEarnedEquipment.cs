/// <summary>
/// Carries an earned ModifierSubType and sends itself on construction. Send only wraps the
/// constructor.
/// </summary>
public class MessageEarnedEquipment : Message {
	
	public ModifierSubType type;

	public MessageEarnedEquipment(ModifierSubType type) {
		this.type = type;
		SendMessage();
	}
		
	public static MessageEarnedEquipment Send(ModifierSubType type) {
		return new MessageEarnedEquipment(type);
	}
}
