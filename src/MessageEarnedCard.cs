/*
 * Carries an earned card index and sends itself as soon as it is constructed, as Send does.
 */
using UnityEngine;

public class MessageEarnedCard : Message
{
    public int card;

    public MessageEarnedCard(int card)
    {
        this.card = card;
        SendMessage();
    }

    public static MessageEarnedCard Send(int card)
    {
        return new MessageEarnedCard(card);
    }
}
