using UnityEngine;

public class bbMessageUtility
{
	/// <summary>
	/// Sends the message with its value to the object, receiver optional; nothing for an empty message.
	/// </summary>
	public static void Send(GameObject argGameObject, string argMessage, int argValue)
	{
		if (string.IsNullOrEmpty(argMessage))
		{
			return;
		}
		
		argGameObject.SendMessage(argMessage, argValue, SendMessageOptions.DontRequireReceiver);
	}
}
