/*
 * Defines three message types whose constructors store their payload and then call SendMessage, so
 * creating one also dispatches it; each static Send just constructs and returns that instance.
 */
using UnityEngine;

public class MessageBatContact : Message
{
	public ZacController controller;

	public InputMatrix.StrokeDefinition table;

	public Vector3 inputVector;

	/// <summary>
	/// Both properties are read from the stored table on each access rather than being kept as
	/// separate fields.
	/// </summary>
	public Area battingArea => table.inputDirection;

	public ZacBattingPosture posture => table.posture;

	public MessageBatContact(ZacController controller, InputMatrix.StrokeDefinition table, Vector3 inputVector)
	{
		this.controller = controller;
		this.table = table;
		this.inputVector = inputVector;
		// The fields are assigned before SendMessage so anything handling the send sees the
		// complete payload.
		SendMessage();
	}

	public static MessageBatContact Send(ZacController controller, InputMatrix.StrokeDefinition table, Vector3 inputVector)
	{
		return new MessageBatContact(controller, table, inputVector);
	}
}
public class MessageShoot : Message
{
	public ZacController controller;

	public MessageShoot(ZacController controller)
	{
		this.controller = controller;
		SendMessage();
	}

	public static MessageShoot Send(ZacController controller)
	{
		return new MessageShoot(controller);
	}
}
public class MessageBallIndicate : Message
{
	public Vector3 position;

	public MessageBallIndicate(Vector3 position)
	{
		this.position = position;
		SendMessage();
	}

	public static MessageBallIndicate Send(Vector3 position)
	{
		return new MessageBallIndicate(position);
	}
}
