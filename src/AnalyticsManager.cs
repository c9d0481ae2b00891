/*
 * Reports game events to a web endpoint: SendAction builds a GET request with the game id, action
 * name, label and value, then starts a coroutine that waits for the request and passes it to the
 * optional callback.
 */
using UnityEngine;
using System;
using System.Collections;

[AddComponentMenu("DorreFen Toolkit/App/AnalyticsManager")]
public class AnalyticsManager : MonoBehaviour {
    public delegate void TransactionComplete(WWW argWww);

    public enum Action {
        GameStart, GameQuit, LevelLost, LevelWon, Player1Up, PlayerDied, PlayerScored
    }

    public String gameId;
    public String host = "http://analytics.example";

    public void SendAction(TransactionComplete argCallback, Action argAction, String argLabel, int argValue) {
        // Only the label is URL-escaped; the action is sent as its enum name through the "G"
        // format, for example "LevelWon".
        WWW www = new WWW(host + "/action.php?g=" + gameId + "&a=" + argAction.ToString("G") + "&l=" + WWW.EscapeURL(argLabel) + "&v=" + argValue);
        StartCoroutine(DoTransaction(www, argCallback));
    }

    public IEnumerator DoTransaction(WWW argWww, TransactionComplete argCallback) {
        yield return argWww;
        if(argCallback != null) {
            argCallback(argWww);
        }
    }
}
